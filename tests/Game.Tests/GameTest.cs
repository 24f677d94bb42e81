using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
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
            // The game keeps its save slot, database connections and armour bonus in statics: each test starts them as a new process does.
            DataBaseManager.DropGamaDataCache();
            typeof(DataBaseManager).GetField("_balanceDataBase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            DataBaseManager.InventoryBonusSlots = 0;
            GALMEZA.Game.SaveLoadModule.SaveController.GlobalSaveId = 99;
            GlobalGameManager.IsNewGame = false;   // a new game stays new to its end
            TimeManager.IsInited = false;
            TimeManager.TimeServerUrl = "http://127.0.0.1:9/";   // no clock and no internet unless the test starts its LoopbackSite
            Environment.SetEnvironmentVariable("GAME_INTERNET_CHECK_URL", TimeManager.TimeServerUrl);
            TimeManager.setTime = 0f;
            Engine.FrameTime = 1f / 60f;
            typeof(ErrorDialog).GetField("_enumerator", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);   // a dialog scene load cut off by a former test
            foreach (var t in typeof(ShopManager).Assembly.GetTypes())   // an auto-singleton destroyed by a former test is created again
                if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(AutoSingletonMonoBehaviour<>))
                    t.BaseType.GetField("_isDestroyed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>A continued game on the host: a first run's save, then the host's start again; the island streams in around the player.</summary>
        protected static UnityEngine.SceneManagement.Scene HostContinuedGame()
        {
            Engine.Reset();   // none of the test class's own objects
            Host.GameScenes.Load();
            Engine.Frame(10);
            UnityEngine.Object.FindObjectOfType<GALMEZA.Game.SaveLoadModule.SaveController>().SaveAll(GALMEZA.Game.SaveLoadModule.SaveController.GlobalSaveId);
            Engine.Reset();
            Host.GameScenes.Load();
            Engine.Frame(30);
            return UnityEngine.SceneManagement.SceneManager.GetSceneByName("PalmIsland");
        }

        /// <summary>Runs frames until the condition holds, for up to ten seconds (downloads finish on background tasks, which a
        /// busy thread pool or a run's first request may start late).</summary>
        protected static void FramesUntil(Func<bool> done)
        {
            for (var wait = System.Diagnostics.Stopwatch.StartNew(); wait.ElapsedMilliseconds < 10000 && !done();)
            {
                Engine.Frame();
                Thread.Sleep(1);
            }
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }

    /// <summary>A small web site on loopback: what the internet check and the game clock reach here.</summary>
    public sealed class LoopbackSite : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public readonly string Url;
        /// <summary>How far the site's clock (its Date header) is ahead of this machine's.</summary>
        public TimeSpan Ahead;

        public LoopbackSite()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(() =>
            {
                try { while (true) { var c = _listener.GetContext(); c.Response.StatusCode = 200; c.Response.Headers.Set("Date", (DateTime.UtcNow + Ahead).ToString("r")); c.Response.Close(); } }
                catch (Exception) { }
            });
            Environment.SetEnvironmentVariable("GAME_INTERNET_CHECK_URL", Url);
            TimeManager.TimeServerUrl = Url;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
