/*
 * Shows the frame rate in the assigned Text by subscribing to the shared counter for targetRate
 * while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Reusable
{
    [RequireComponent(typeof(Text))]
    public class FramesCounterUIController : MonoBehaviour
    {
        public const string DISPLAY_FORMAT = "FPS {0}";

        public Text display;
        public float targetRate = 0.3f;

        private void OnEnable()
        {
            FramesCounterManager.Instance.GetCouner(targetRate).OnChange += UpdateUI;
        }
        private void OnDisable()
        {
            // targetRate is used again to find the same counter, so it should not change while the
            // component is enabled.
            FramesCounterManager.Instance.GetCouner(targetRate).OnChange -= UpdateUI;
        }

        public void UpdateUI(int fps)
        {
            display.text = string.Format(DISPLAY_FORMAT, fps);
        }
    }
}
