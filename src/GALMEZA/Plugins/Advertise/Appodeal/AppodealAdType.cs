// The ad types as the Appodeal int mask bits (RewardedVideo = 128 as ShopManager passes; the others distinct bits).
namespace GALMEZA.Plugins.Advertise.Appodeal
{
    public enum AppodealAdType
    {
        Interstitial = 1,
        RewardedVideo = 128,
        NonSkippableVideo = 256
    }
}
