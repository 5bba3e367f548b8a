// The platforms a BuildSheet builds the game for (a mask: see [BitMask]).
[System.Flags]
public enum BuildPlatform
{
	Windows	= 1 << 0,
	Mac		= 1 << 1,
	Linux	= 1 << 2,
}
