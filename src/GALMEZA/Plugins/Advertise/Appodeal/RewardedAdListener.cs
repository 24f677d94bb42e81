/*
 * Receives Appodeal rewarded video callbacks and pays out the rewards queued in the static
 * OnRewardSuccess event. Callers add a reward before requesting the ad. When the video finishes,
 * every queued reward runs once and the event is cleared. A failed load also clears it, so rewards
 * never carry over to a later video. A load with a queued show count shows the video at once.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using UnityEngine;

namespace GALMEZA.Plugins.Advertise.Appodeal
{
    using Appodeal = AppodealAds.Unity.Api.Appodeal;
    public class RewardedAdListener : AdListener, IRewardedVideoAdListener
    {
        /// <summary>
        /// Shared by all instances; RequestAds reads it through HaveRewardCallback to let rewarded
        /// requests through even when ads are disabled.
        /// </summary>
        static public event Action OnRewardSuccess = null;

        public override void Init(bool state)
        {
            if(state)
            {
                Appodeal.setRewardedVideoCallbacks(this);
            }
            else
            {
                CountAdsToShow = 0;
            }
        }

        public override int ListenerType
        {
            get
            {
                return (int)AppodealAdType.RewardedVideo;
            }
        }

        public void onRewardedVideoLoaded()
        {
            Print("Rewarded Video Loaded " + CountAdsToShow);
            if (CountAdsToShow > 0)
            {
                GoogleAnalyticsService.SendPage("Ads", "CountAdsToShow: " + CountAdsToShow, true);
                CountAdsToShow = 0;
                Appodeal.show(ListenerType);
                OnAdShow();
            }
        }

        public void onRewardedVideoFailedToLoad()
        {
            Print("Video failed. Clearing all Callbacks");
            OnRewardSuccess = null;
        }

        public void onRewardedVideoShown()
        {
            Print("Video shown");
        }

        public static bool HaveRewardCallback()
        {
            return OnRewardSuccess != null;
        }

        public void onRewardedVideoFinished(int amount, string name)
        {
            Print("Reward: " + amount + " " + name);
            if (OnRewardSuccess != null)
            {
                OnRewardSuccess();
                OnRewardSuccess = null;
            }

            // Raised after every finished video, whether or not a reward was queued.
            OnAdShow();
        }

        public void onRewardedVideoClosed(bool finished)
        {
            Print("Video closed");
        }
    }
}
