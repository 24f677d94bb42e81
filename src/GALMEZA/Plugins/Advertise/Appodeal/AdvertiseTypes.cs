// Ad types an AdvertiseCaller requests, OR-ed into the same mask as AppodealAdType.
namespace GALMEZA.Plugins.Advertise.Appodeal
{
    public enum AdvertiseTypes
    {
        INTERSTITIAL = (int)AppodealAdType.Interstitial,
        REWARDED_VIDEO = (int)AppodealAdType.RewardedVideo,
        NON_SKIPPABLE_VIDEO = (int)AppodealAdType.NonSkippableVideo
    }
}
