/*
 * Receives Appodeal non-skippable video callbacks. When a show was queued through CountAdsToShow,
 * the next load shows the video and raises the shared OnAdShow action. The shown, closed, finished
 * and failure callbacks only log, so a failed load leaves the queued count in place for the next
 * load.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

using UnityEngine;

namespace GALMEZA.Plugins.Advertise.Appodeal
{
    using Appodeal = AppodealAds.Unity.Api.Appodeal;
    public class NonSkippableVideoAdListener : AdListener, INonSkippableVideoAdListener
    {
        public override int ListenerType
        {
            get
            {
                return (int)AppodealAdType.NonSkippableVideo;
            }
        }

        public override void Init(bool state)
        {
            if (state)
            {
                Appodeal.setNonSkippableVideoCallbacks(this);
            }
            else
            {
                CountAdsToShow = 0;
            }
        }

        public void onNonSkippableVideoLoaded()
        {
            Print("Non Skippable Video Loaded " + CountAdsToShow);
            if (CountAdsToShow > 0)
            {
                GoogleAnalyticsService.SendPage("Ads", "CountAdsToShow: " + CountAdsToShow, true);
                // Any count above zero yields one show, and the count returns to zero before
                // Appodeal.show is called.
                CountAdsToShow = 0;
                Appodeal.show(ListenerType);
                OnAdShow();
            }
        }

        public void onNonSkippableVideoFailedToLoad()
        {
            Print("Video failed");
        }

        public void onNonSkippableVideoShown()
        {
            Print("Video shown");
        }

        public void onNonSkippableVideoClosed(bool finished)
        {
            Print("Video closed");
        }

        public void onNonSkippableVideoFinished()
        {
            Print("Video Finished");
        }
    }
}
