// The reward of an AdvertiseCaller; its number indexes AdvertiseCaller.RewardsList.
namespace GALMEZA.Plugins.Advertise.Appodeal
{
    public enum RewardTypes
    {
        None = 0,
        Soft = 1,
        Pet = 2
    }
}
