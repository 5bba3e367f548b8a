/*
 * Holds one inspector-assigned AchievementData reference per achievement and gathers them into a
 * single array each time the asset is enabled. The array is not saved with the asset, so it exists
 * only after OnEnable has run, and code that reads it earlier sees null.
 */
using UnityEngine;

public class AchievementTable : BaseScriptableObject
{
#region member
	/// <summary>
	/// Rebuilt from the fields below by initList rather than serialized, so the entry order is set
	/// by initList and not by the inspector.
	/// </summary>
	[System.NonSerialized]
	public AchievementData[] achievements;

	public AchievementData collect1MemoryBar;
	public AchievementData collect1Key;
	public AchievementData wakeAnyBigMama;
	public AchievementData collect8Keys;
	public AchievementData unlockAllFaceblocks;
	public AchievementData unlockAllMayaPictures;
	public AchievementData collect120MemoryBlocks;
	public AchievementData collect40MemoryBars;
	public AchievementData completion100Percent;
	public AchievementData repairRobot1;
	public AchievementData repairRobot2;
	public AchievementData repairRobot3;
	public AchievementData repairRobot4;
	public AchievementData repairRobot5;
	public AchievementData repairRobot6;
	public AchievementData repairRobot7;
	public AchievementData repairRobot8;
	public AchievementData useRewind25Times;
	public AchievementData unlockAllMusicTracks;
	public AchievementData watchTheCredits;
	public AchievementData joinTheSteamGroup;

	public AchievementData constraintInventoryLevel1_2;
	public AchievementData constraintInventoryLevel1_4;
	public AchievementData constraintInventoryLevel3_3;
	public AchievementData constraintInventoryLevel4_1;
	public AchievementData constraintDontKillLastSlimeLevel5_4;
	public AchievementData constraintDontUseRewindLevel6_4;
	public AchievementData constraintDontKillSlimesLevel6_5;
	public AchievementData constraintKillBigMamarinaLevelB_2;
	public AchievementData constraintInventoryLevel4_2;

#endregion // member

#region functions

/// <summary>
/// Copies the 30 fields into achievements in declaration order, so collect1MemoryBar is index 0 and
/// constraintInventoryLevel4_2 is index 29. A new field needs a matching entry here, or it will not
/// appear in the array.
/// </summary>
private void initList() {
	achievements = new AchievementData[] {
		collect1MemoryBar,
		collect1Key,
		wakeAnyBigMama,
		collect8Keys,
		unlockAllFaceblocks,
		unlockAllMayaPictures,
		collect120MemoryBlocks,
		collect40MemoryBars,
		completion100Percent,
		repairRobot1,
		repairRobot2,
		repairRobot3,
		repairRobot4,
		repairRobot5,
		repairRobot6,
		repairRobot7,
		repairRobot8,
		useRewind25Times,
		unlockAllMusicTracks,
		watchTheCredits,
		joinTheSteamGroup,

		constraintInventoryLevel1_2,
		constraintInventoryLevel1_4,
		constraintInventoryLevel3_3,
		constraintInventoryLevel4_1,
		constraintDontKillLastSlimeLevel5_4,
		constraintDontUseRewindLevel6_4,
		constraintDontKillSlimesLevel6_5,
		constraintKillBigMamarinaLevelB_2,
		constraintInventoryLevel4_2
	};
}

protected override void OnEnable() {
	// Base setup runs first and the list is rebuilt after it, so the array matches the current
	// field values on every enable.
	base.OnEnable();
	initList();
}

#endregion // functions

}
