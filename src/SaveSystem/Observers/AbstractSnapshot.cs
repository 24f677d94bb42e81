/*
 * Base for save snapshots; GetData returns the text written to a save slot.
 */
namespace SaveSystem.Observers
{
    public abstract class AbstractSnapshot
    {
        public abstract string GetData();
    }
}
