/// <summary>
/// A faceblock of the gallery: not collected yet, collected (the pop-up is shown), or looked at in the gallery.
/// </summary>
public enum FaceblockState
{
	/// <summary>
	/// As the first member (value 0), Locked is the default state.
	/// </summary>
	Locked,
	Unlocked,
	Viewed
}
