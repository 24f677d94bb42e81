// Marker of an object that saves and loads its state (PlayerStats); nothing calls through it.
namespace GALMEZA.Interfaces.Survival
{
    public interface ISaveObject
    {
    }
}
