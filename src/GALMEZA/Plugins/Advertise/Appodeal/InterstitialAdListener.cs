/*
 * Receives Appodeal interstitial callbacks and shows the ad as soon as it loads if a show was
 * queued for it. AdvertiseManager queues a show by raising CountAdsToShow. The loaded callback
 * then logs, shows the ad and raises the shared OnAdShow action. The other callbacks only log.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

using UnityEngine;

namespace GALMEZA.Plugins.Advertise.Appodeal
{
    using Appodeal = AppodealAds.Unity.Api.Appodeal;
    public class InterstitialAdListener : AdListener, AppodealAds.Unity.Common.IInterstitialAdListener
    {
        public override int ListenerType
        {
            get
            {
                return (int) AppodealAdType.Interstitial;
            }
        }

        public override void Init(bool state)
        {
            // Turning the listener on registers it with Appodeal; turning it off only drops
            // pending shows, so later loads show nothing.
            if (state)
            {
                Appodeal.setInterstitialCallbacks(this);
            }
            else
            {
                CountAdsToShow = 0;
            }
        }

        public void onInterstitialLoaded(bool isPrecache)
        {
            if (isPrecache)
            {
                Print("Interstitial loaded isPrecache" + isPrecache);
            }
            Print("Interstitial loaded " + CountAdsToShow);

            if(CountAdsToShow > 0)
            {
                GoogleAnalyticsService.SendPage("Ads", "CountAdsToShow: " + CountAdsToShow, true);
                // The count is reset before showing, so several queued requests end in a single
                // show.
                CountAdsToShow = 0;
                Appodeal.show(ListenerType);
                OnAdShow();
            }
        }

        public void onInterstitialFailedToLoad()
        {
            Print("Interstitial failed");
        }

        public void onInterstitialShown()
        {
            Print("Interstitial opened");
        }

        public void onInterstitialClosed()
        {
            Print("Interstitial closed. ");
        }

        public void onInterstitialClicked()
        {
            Print("Interstitial clicked");
        }
    }
}
