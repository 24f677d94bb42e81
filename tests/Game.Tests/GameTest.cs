using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test on a fresh data folder (the stand-in's GAME_DATA_PATH) and a fresh engine.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;

        protected GameTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Engine.Reset();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
