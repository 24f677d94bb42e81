/*
 * Swipe step of fishing UI. It writes a progress value to an image's fill, which Unity expects
 * from 0 to 1, and skips this when no image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Game;
using Game;

namespace Game.Fishing
{
    public class FishingSwipeUIController : UIController
    {
        [SerializeField] private Image _fillProgress;

        public void SetFill(float percents)
        {
            if (_fillProgress)
                _fillProgress.fillAmount = percents;
        }
    }

}
