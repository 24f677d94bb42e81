// The player's finger while the opening tutorial runs: it swipes the touch pad, pushes the stick forward, then taps Use (the
// HUD's button, also CnControls' button "Use"), the input each phase of the new-game cutscene waits for. Once the tutorial is
// done it lets go and touches nothing.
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
            Input.SetTouchCount(t > 2f && t < 40f ? 1 : 0);
            CnInputManager.SetAxis("Screen Touch X", t > 2f && t < 14f ? 1f : 0f);
            CnInputManager.SetAxis("Vertical", t >= 14f && t < 40f ? 1f : 0f);
            CnInputManager.SetButton("Use", false);
            if (t >= 40f && Time.frameCount % 60 == 0)
            {
                CnInputManager.SetButton("Use", true);
                var controls = Object.FindObjectOfType<Game.UI.PlayerControllsUIController>();
                if (controls != null && controls.UseButton.activeInHierarchy) controls.UseButton.GetComponent<Button>().onClick.Invoke();
            }
        }
    }
}
