// Engine stand-in: Application (data folders from the environment and beside the assemblies, log event, plain platform answers).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        /// <summary>GAME_DATA_PATH when set (read each time), else a folder under the user's home; created.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", identifier);
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string identifier => "com.example.game";
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
        public static void Quit() => Engine.Quit();
        public static void CaptureScreenshot(string filename, int superSize)
        {
            // no rendering: an empty placeholder file where the picture would be
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[0]);
        }
    }
}
