// Library stand-in: Appodeal ads SDK; no ad network here, so nothing ever loads or shows and the listeners are only kept.
using System.Collections.Generic;
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed(bool finished);
    }

    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded();
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoClosed(bool finished);
        void onNonSkippableVideoFinished();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        static readonly HashSet<string> s_disabledNetworks = new HashSet<string>();

        public static string AppKey { get; private set; }
        public static int InitializedAdTypes { get; private set; }
        public static IInterstitialAdListener InterstitialListener { get; private set; }
        public static IRewardedVideoAdListener RewardedVideoListener { get; private set; }
        public static INonSkippableVideoAdListener NonSkippableVideoListener { get; private set; }

        public static void disableNetwork(string network) { s_disabledNetworks.Add(network); }

        public static void initialize(string appKey, int adTypes)
        {
            AppKey = appKey;
            InitializedAdTypes = adTypes;
            Debug.Log("[Appodeal] initialized for ad types " + adTypes + " (no ad network here)");
        }

        /// <summary>
        /// Nothing is cached here, and isLoaded and show always give false, so the listeners kept
        /// below are never called; the Appodeal SDK loads ads, reports whether one is ready, shows
        /// it and calls these listeners.
        /// </summary>
        public static void cache(int adTypes) { }
        public static bool isLoaded(int adTypes) { return false; }
        public static bool show(int adTypes) { return false; }
        public static void onResume() { }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { InterstitialListener = listener; }
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { RewardedVideoListener = listener; }
        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) { NonSkippableVideoListener = listener; }
    }
}
