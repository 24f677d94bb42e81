// Marker of a survivor that eats (PlayerStats); nothing calls through it.
namespace GALMEZA.Interfaces.Survival
{
    public interface IEat
    {
    }
}
