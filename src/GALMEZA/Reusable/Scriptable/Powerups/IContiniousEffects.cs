// Marker of a powerup effect that lasts over time (SimpleEndlessEffect); nothing calls through it.
namespace GALMEZA.Reusable.Scriptable.Powerups {
    public interface IContiniousEffects {
    }
}
