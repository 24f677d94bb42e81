/*
 * Pull step of fishing. On activation the target image is centered during the tutorial, or
 * otherwise placed at a random anchored position within set limits. Pull hides the tip and
 * forwards the press to FishingSystem.
 */
using GALMEZA.Game;
using GALMEZA.Patterns;
using UnityEngine;
using Game;
using Game.UI;

namespace Game.Fishing
{
    public class FishingPullUIController : UIController
    {
        [SerializeField]
        private RectTransform rotateImage;

        [SerializeField]
        private GameObject tip;

        /// <summary>
        /// x and y bound the anchored X position; z and w bound the anchored Y position.
        /// </summary>
        [SerializeField]
        private Vector4 randomLimitsVector2;

        public override void OnActivate(bool state)
        {
            if (!state) return;

            
            if (Singleton<FishingSystem>.Instance.IsTutorial)
                rotateImage.localPosition = Vector3.zero;
            else
                this.Randomize();
        }

        public void Pull()
        {
            SetTip(false);
            Singleton<FishingSystem>.Instance.PullBtn();
        }

        /// <summary>
        /// Each call restarts a one-second timer that shows the tip. Because Retip calls
        /// SetTip(true) again, the tip is reshown every second for as long as the coroutine runs.
        /// </summary>
        public void SetTip(bool state)
        {
            tip.SetActive(state);

            if (_retip != null)
                StopCoroutine(_retip);

            _retip = Retip();
            StartCoroutine(_retip);
        }

        System.Collections.IEnumerator _retip;

        System.Collections.IEnumerator Retip()
        {
            yield return new WaitForSeconds(1f);
            SetTip(true);
        }

        private void Randomize()
        {
            // Resetting localPosition clears any depth offset, since the new anchored position
            // sets only X and Y.
            rotateImage.localPosition = Vector3.zero;
            rotateImage.anchoredPosition = new Vector3(Random.Range(randomLimitsVector2.x, randomLimitsVector2.y), Random.Range(randomLimitsVector2.z, randomLimitsVector2.w), 0);
        }
    }
}
