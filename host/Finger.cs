// The player's finger while the opening tutorial runs: it swipes the touch pad, pushes the stick while the stick shows, and
// taps the HUD's Use button while it shows (its onClick, PlayerControllsUIController.Use), the input each phase of the
// new-game cutscene waits for. Once the tutorial is done it lets go and touches nothing.
using CnControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Finger
    {
        static float s_start = -1f;

        public static void Touch()
        {
            if (Cutscenes.NewGameCutscene.IsDone || !SceneManager.GetSceneByName("NewGameCutscene").isLoaded)
            {
                CnInputManager.SetAxis("Screen Touch X", 0f);
                CnInputManager.SetAxis("Vertical", 0f);
                Input.SetTouchCount(0);
                return;
            }
            if (s_start < 0f) s_start = Time.time;
            float t = Time.time - s_start;
            var controls = Object.FindObjectOfType<Game.UI.PlayerControllsUIController>();
            Input.SetTouchCount(t > 2f && t < 40f ? 1 : 0);
            CnInputManager.SetAxis("Screen Touch X", t > 2f && t < 14f ? 1f : 0f);
            CnInputManager.SetAxis("Vertical", controls != null && controls.Joystick.gameObject.activeInHierarchy ? 1f : 0f);
            if (controls != null && controls.UseButton.activeInHierarchy && Time.frameCount % 180 == 0)
                controls.UseButton.GetComponent<Button>().onClick.Invoke();
        }
    }
}
