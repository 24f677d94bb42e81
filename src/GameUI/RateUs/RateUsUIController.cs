/*
 * Button handlers for the rating prompt: each records the player's choice on RateUsManager and
 * then hides the prompt. Yes also opens the app's store page, and Later also starts a timer.
 */
using UnityEngine;

namespace GameUI.RateUs
{
    public sealed class RateUsUIController : MonoBehaviour
    {        
        /// <summary>
        /// Built from the running app's identifier, so each build points to its own store listing.
        /// </summary>
        public string APP_URL
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=" + Application.identifier;
            }
        }

        private void RedirectToStore()
        {        
			Debug.Log("APP_URL: " + APP_URL);

			AndroidNativeUtility.OpenAppRatingPage(APP_URL);
        }

        public void Btn_Yes()
        {
            RateUsManager.Instance.SetState(RateUsState.Yes);

            RedirectToStore();
            RateUsManager.Instance.Hide();
        }

        public void Btn_No()
        {
            RateUsManager.Instance.SetState(RateUsState.No);
            RateUsManager.Instance.Hide();
        }

        public void Btn_Later()
        {
            RateUsManager.Instance.SetState(RateUsState.Later);
            RateUsManager.Instance.AddTimer();
            RateUsManager.Instance.Hide();
        }
    }
}
