/*
 * Builds the saved state of each achievement from an AchievementTable and exposes by name the ones
 * the game triggers. The constructor makes one AchievementSave per table entry, then resolves each
 * named field by finding its AchievementData in the table, so the named fields and the array share
 * the same objects. save writes the ids of completed entries to a JSON array; load marks entries
 * with matching ids completed.
 */
using System;
using Boomlagoon.Json;

/// <summary>
/// The achievements of the save, one per AchievementData of the AchievementTable, in the table's order.
/// </summary>
public class AchievementProfile
{
	/// <summary>
	/// The entry at i is built from _table.achievements[i].
	/// </summary>
	public readonly AchievementSave[] achievements;

	public readonly AchievementSave collect1MemoryBar;
	public readonly AchievementSave collect1Key;
	public readonly AchievementSave wakeAnyBigMama;
	public readonly AchievementSave collect8Keys;
	public readonly AchievementSave unlockAllFaceblocks;
	public readonly AchievementSave unlockAllMayaPictures;
	public readonly AchievementSave collect120MemoryBlocks;
	public readonly AchievementSave collect40MemoryBars;
	public readonly AchievementSave completion100Percent;
	/// <summary>By robot chapter (BtmGameProfile.getRobotChapterIndex).</summary>
	public readonly AchievementSave[] repairRobots;
	public readonly AchievementSave useRewind25Times;
	public readonly AchievementSave unlockAllMusicTracks;
	public readonly AchievementSave watchTheCredits;
	public readonly AchievementSave joinTheSteamGroup;

	public readonly AchievementSave constraintDontKillLastSlimeLevel5_4;
	public readonly AchievementSave constraintDontUseRewindLevel6_4;
	public readonly AchievementSave constraintDontKillSlimesLevel6_5;
	public readonly AchievementSave constraintKillBigMamarinaLevelB_2;

	private readonly AchievementTable m_table;

	public AchievementProfile(AchievementTable _table)
	{
		m_table = _table;

		achievements = new AchievementSave[_table.achievements.Length];
		for (int i = 0; i < achievements.Length; ++i)
		{
			achievements[i] = new AchievementSave(_table.achievements[i]);
		}

		// These must come after the array is filled, since get reads from it.
		collect1MemoryBar		= get(_table.collect1MemoryBar);
		collect1Key				= get(_table.collect1Key);
		wakeAnyBigMama			= get(_table.wakeAnyBigMama);
		collect8Keys			= get(_table.collect8Keys);
		unlockAllFaceblocks		= get(_table.unlockAllFaceblocks);
		unlockAllMayaPictures	= get(_table.unlockAllMayaPictures);
		collect120MemoryBlocks	= get(_table.collect120MemoryBlocks);
		collect40MemoryBars		= get(_table.collect40MemoryBars);
		completion100Percent	= get(_table.completion100Percent);
		// Index 0 is robot 1, up to index 7 for robot 8.
		repairRobots = new[] {
			get(_table.repairRobot1),
			get(_table.repairRobot2),
			get(_table.repairRobot3),
			get(_table.repairRobot4),
			get(_table.repairRobot5),
			get(_table.repairRobot6),
			get(_table.repairRobot7),
			get(_table.repairRobot8),
		};
		useRewind25Times		= get(_table.useRewind25Times);
		unlockAllMusicTracks	= get(_table.unlockAllMusicTracks);
		watchTheCredits			= get(_table.watchTheCredits);
		joinTheSteamGroup		= get(_table.joinTheSteamGroup);

		constraintDontKillLastSlimeLevel5_4	= get(_table.constraintDontKillLastSlimeLevel5_4);
		constraintDontUseRewindLevel6_4		= get(_table.constraintDontUseRewindLevel6_4);
		constraintDontKillSlimesLevel6_5	= get(_table.constraintDontKillSlimesLevel6_5);
		constraintKillBigMamarinaLevelB_2	= get(_table.constraintKillBigMamarinaLevelB_2);
	}

	/// <summary>
	/// Matches by the data's position in the table. Data missing from the table gives index -1 and
	/// an IndexOutOfRangeException; data listed twice maps to its first slot.
	/// </summary>
	private AchievementSave get(AchievementData _data)
	{
		return achievements[Array.IndexOf(m_table.achievements, _data)];
	}

	/// <summary>The ids of the completed achievements.</summary>
	public JsonArray save()
	{
		var json = new JsonArray();
		foreach (AchievementSave achievement in achievements)
		{
			// Only completed ids are written.
			if (achievement.completed) json.Add(achievement.id);
		}
		return json;
	}

	public void load(JsonArray _json)
	{
		foreach (JsonValue id in _json)
		{
			// An id with no match is skipped. completed is set directly, not through achieve(), so
			// the manager is not told, and entries that are already completed stay completed.
			AchievementSave achievement = Array.Find(achievements, a => a.id == id.Str);
			if (achievement != null) achievement.completed = true;
		}
	}
}
