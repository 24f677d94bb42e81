// Library replacement: CnControls (on-screen joystick and touch input); axes and buttons are set by the host or a test through CnInputManager.SetAxis/SetButton.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        class ButtonState
        {
            public bool Pressed;
            public int ChangeFrame = -1;
            public Vector3 Position;
        }

        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly Dictionary<string, ButtonState> s_buttons = new Dictionary<string, ButtonState>();

        /// <summary>Sets an axis; it keeps the value until set again (0 when never set).</summary>
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

        /// <summary>Presses or releases a button at a screen position; GetButtonDown/GetButtonUp answer true during the next frame.</summary>
        public static void SetButton(string buttonName, bool pressed, Vector3 position)
        {
            ButtonState state;
            if (!s_buttons.TryGetValue(buttonName, out state)) s_buttons[buttonName] = state = new ButtonState();
            if (state.Pressed != pressed) state.ChangeFrame = Time.frameCount + 1;
            state.Pressed = pressed;
            state.Position = position;
        }

        public static void SetButton(string buttonName, bool pressed)
        {
            SetButton(buttonName, pressed, s_buttons.ContainsKey(buttonName) ? s_buttons[buttonName].Position : Vector3.zero);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButton(string buttonName) { return State(buttonName).Pressed; }
        public static bool GetButtonDown(string buttonName) { var s = State(buttonName); return s.Pressed && s.ChangeFrame == Time.frameCount; }
        public static bool GetButtonUp(string buttonName) { var s = State(buttonName); return !s.Pressed && s.ChangeFrame == Time.frameCount; }

        /// <summary>Screen position of the last press or release of the button.</summary>
        public static Vector3 GetButtonPossition(string buttonName) { return State(buttonName).Position; }

        static ButtonState State(string buttonName)
        {
            ButtonState state;
            return s_buttons.TryGetValue(buttonName, out state) ? state : new ButtonState();
        }
    }

    /// <summary>The on-screen stick; input reaches the game through CnInputManager.</summary>
    public class SimpleJoystick : MonoBehaviour
    {
        public bool HideOnRelease;
    }
}
