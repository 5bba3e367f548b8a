/// <summary>
/// Holds fixed game counts and completion weights, and exposes the default chapter table and block
/// palette from the running BtmMain instance's gameplay table.
/// </summary>
public static class MetaGame
{
	public const int levelsPerChapter		= 6;
	public const int memoryBlocksPerLevel	= 3;

	public const float completionLevelExit		= 0.004f;
	public const float completionMemoryBlock	= 0.004f;
	public const float completionMemoryBar		= 0.004f;
	public const float completionBonusLevelKey	= 0.012f;
	public const float completionBigMama		= 0.02f;

	public const int normalLevelsPerChapter	= 5;
	public const int officialChapterCount	= 8;
	public const int bigMamaCount			= 3;
	public const int bonusLevelIndex		= 5;

	/// <summary>
	/// Evaluates to 40 × 3 = 120.
	/// </summary>
	public const int maxMemoryBlockCount	= 40 * memoryBlocksPerLevel;
	public const int maxMemoryBarCount		= 40;

	public const float completionTotal	= 1.0000001f;

	public const float completionChapterNormal		= 0.11600001f;
	public const float completionChapterNoBonus		= 0.10000001f;
	public const float completionChapterBigMama		= 0.024f;

	/// <summary>
	/// Both properties read through BtmMain.Instance on every call, so that instance must already
	/// exist.
	/// </summary>
	public static BtmLevelChapters table { get { return BtmMain.Instance.GameplayTable.m_defaultChapters; } }
	public static BtmBlockPalette blockPalette { get { return BtmMain.Instance.GameplayTable.m_defaultBlockPalette; } }
}
