// Marker of an Appodeal callback listener (AdListener); nothing calls through it.
namespace GALMEZA.Plugins.Advertise.Appodeal
{
    public interface IAdListener
    {
    }
}
