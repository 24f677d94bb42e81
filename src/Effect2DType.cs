/// <summary>
/// Kinds of 2D effect: moving an icon or pickup progress.
/// </summary>
public enum Effect2DType
{
    MoveIcon,
    PickupProgress
}
