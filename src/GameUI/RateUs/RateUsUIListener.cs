/*
 * Opens the rating prompt by forwarding Show to RateUsManager.
 */
using UnityEngine;

namespace GameUI.RateUs
{
    public class RateUsUIListener : MonoBehaviour
    {
        public void Show()
        {
            RateUsManager.Instance.Show();
        }
    }
}
