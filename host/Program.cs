// The start: plays the Unity player's part. Sets the data folder, loads the game scene or the quiz's (built in code by GameScenes),
// runs the player loop a frame at a time for the frames or game seconds its arguments give, then leaves as the player does.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = 0;
            float seconds = 180f;
            string scene = "GameScene";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
                else if (args[i] == "--seconds") seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
                else if (args[i] == "--scene" && (args[i + 1] == "GameScene" || args[i + 1] == GameScenes.Quiz)) scene = args[i + 1];
                else { Console.Error.WriteLine("usage: host [--frames N | --seconds S] [--scene GameScene|Quiz]"); return 2; }
            }
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_PATH")))
                Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "data"));
            Directory.CreateDirectory(Application.persistentDataPath);
            Debug.Log("[Host] data folder: " + Application.persistentDataPath);
            TimeManager.TimeServerUrl = Environment.GetEnvironmentVariable("GAME_TIME_SERVER_URL") ?? "http://127.0.0.1:8085/";   // stubs/TimeServer
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_INTERNET_CHECK_URL")))
                Environment.SetEnvironmentVariable("GAME_INTERNET_CHECK_URL", TimeManager.TimeServerUrl);   // on loopback, as the clock

            if (scene == GameScenes.Quiz) GameScenes.LoadQuiz();
            else GameScenes.Load();
            if (frames <= 0) frames = Mathf.CeilToInt(seconds / Engine.FrameTime);
            for (int i = 0; i < frames; i++)
            {
                Finger.Touch();
                Engine.Frame();
            }

            Debug.Log("[Host] leaving after " + Time.frameCount + " frames, " + Time.time.ToString("F1") + " s of game time");
            if (PlayerStats.Instance)
                Debug.Log(string.Format("[Host] player: health {0:F0}, food {1:F0}, water {2:F0}, energy {3:F0}; {4} kinds of items", PlayerStats.Instance.Health.CurrentValue,
                    PlayerStats.Instance.Hunger.CurrentValue, PlayerStats.Instance.Thirst.CurrentValue, PlayerStats.Instance.Energy.CurrentValue,
                    DataBaseManager.GameDataBase.GetCachedTableOrCreate<Game.DataBase.InventoryRecord>().Count));
            Engine.Pause(true);
            Engine.Quit();
            return 0;
        }
    }
}
