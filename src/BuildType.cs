///
/// Build type
///

public enum BuildType : byte
{
	Null = 0,
	Foundation = 1,
	Floor = 2,
	Wall = 3,
	Stairs = 4,
	Pole	= 5,
    Roof = 6,
	/// <summary>
	/// Values skip from 6 to 100 and 200; byte storage caps them at 255.
	/// </summary>
	FarmFence = 100,
	XmasBall = 200
}
