/// <summary>
/// Where the player is with a chapter: not shown yet, shown but locked, playable, and (robot chapters) its robot repaired
/// with every memory block of its levels.
/// </summary>
public enum ChapterState
{
	Hidden,
	Locked,
	Unlocked,
	Repaired
}
