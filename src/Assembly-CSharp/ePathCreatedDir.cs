// The corner a path turns by, when the editor draws a path through a block (BtmBlockBase.SetPathCreatedDir).
public enum ePathCreatedDir
{
	LeftBottom,
	LeftTop,
	RightBottom,
	RightTop,
}
