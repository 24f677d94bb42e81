// A thing with a movement speed (read by powerups through GetComponent).
using GALMEZA.Reusable;

namespace GALMEZA.Interfaces.Survival
{
    public interface ISpeed
    {
        RangedFloatValue Speed { get; }
    }
}
