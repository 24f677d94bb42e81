// A thing with health (read by powerups through GetComponent).
using GALMEZA.Reusable;

namespace GALMEZA.Interfaces.Survival
{
    public interface IHealth
    {
        RangedFloatValue Health { get; }
    }
}
