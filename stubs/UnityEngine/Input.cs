// Engine stand-in: Input answers what a host or test set through its Set* methods (no device is read).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Minus = 45, Equals = 61,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftShift = 304, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

        /// <summary>
        /// An axis never given to SetAxis gives 0 here, whereas Unity throws an ArgumentException
        /// for a name that is not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetKey(KeyCode key) => s_keys.Contains(key);
        public static bool GetMouseButton(int button) => s_keys.Contains(KeyCode.Mouse0 + button);
        public static int touchCount { get; private set; }

        // ---- the stand-in's own setters ----
        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;
        public static void SetKey(KeyCode key, bool down) { if (down) s_keys.Add(key); else s_keys.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetTouchCount(int count) => touchCount = count;
        public static void ResetInput() { s_axes.Clear(); s_keys.Clear(); touchCount = 0; }
    }
}
