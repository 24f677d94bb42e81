// Where the helper window shows a message (config field PositionID, by name): on the left or the right.
namespace HelperSystem.Data
{
    public enum HelperUIPositionType
    {
        Left,
        Right
    }
}
