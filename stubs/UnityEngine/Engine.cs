// Engine stand-in: the one static entry the host and tests use to run the player loop.
namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Unscaled seconds each frame advances the clock by.</summary>
        public static float FrameTime { get; set; } = 1f / 60f;
        public static bool HasQuit { get; private set; }

        /// <summary>Runs frames: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Frame(int count = 1) { for (int i = 0; i < count; i++) Lifecycle.Frame(); }
        public static void RunFor(float seconds) => Frame(Mathf.CeilToInt(seconds / FrameTime - 1e-4f));

        /// <summary>Sends OnApplicationFocus(!paused) and OnApplicationPause(paused), as a phone does going to the background and back.</summary>
        public static void Pause(bool paused)
        {
            Lifecycle.Broadcast("OnApplicationFocus", !paused);
            Lifecycle.Broadcast("OnApplicationPause", paused);
            if (paused) PlayerPrefs.Save();
        }

        /// <summary>OnApplicationQuit, then every object destroyed and PlayerPrefs saved.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            Lifecycle.Broadcast("OnApplicationQuit");
            Lifecycle.DestroyAll();
            PlayerPrefs.Save();
        }

        /// <summary>For tests: destroys every object, forgets scenes and loaded resources, restarts the clock, reloads PlayerPrefs from the current data folder.</summary>
        public static void Reset()
        {
            Lifecycle.DestroyAll();
            SceneManagement.SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            PlayerPrefs.Reload();
            HasQuit = false;
        }
    }
}
