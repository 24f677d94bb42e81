// Marker of a survivor that drinks (PlayerStats); nothing calls through it.
namespace GALMEZA.Interfaces.Survival
{
    public interface IWater
    {
    }
}
