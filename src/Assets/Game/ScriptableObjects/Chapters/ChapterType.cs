/// <summary>
/// What a chapter of the chapter table holds: levels to play, a cinematic, or a letter to read.
/// </summary>
public enum ChapterType
{
	/// <summary>
	/// isGame, isCinematic and isLetter on BtmLevelChapter test these values.
	/// </summary>
	Game,
	Cinematic,
	Letter
}
