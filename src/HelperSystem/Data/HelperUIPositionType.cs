// Missing type: where the helper window shows a message (config field PositionID, by name); values not named in the code, left/right as HelperUtils.GetSide.
namespace HelperSystem.Data
{
    public enum HelperUIPositionType
    {
        Left,
        Right
    }
}
