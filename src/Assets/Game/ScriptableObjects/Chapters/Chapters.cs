/*
 * Defines the conditions that make a chapter appear or unlock, and the serializable chapter record
 * holding its type, levels, names, prefabs and music. Only MemoryBlockCount and BonusKeyCount take
 * an item count; the private appearsWithItemCount and unlocksWithItemCount properties expose that
 * check by name to the DependsOn attributes on the count fields. The level helpers map between
 * positions in Levels, level file names and optional friendly names, falling back to the file name
 * when a friendly name is missing.
 */
using System;

using UnityEngine;


public enum ChapterUnlockCondition
{
	None,
	MemoryBlockCount,
	BonusKeyCount,
	Completion100Percent,
	IntroViewed
}

public static class ChapterUnlockConditionExtensions
{
	public static bool usesItemCount(this ChapterUnlockCondition _this)
	{
		switch (_this)
		{
			case ChapterUnlockCondition.MemoryBlockCount:
			case ChapterUnlockCondition.BonusKeyCount:
				return true;
			default:
				return false;
		}
	}
}


[Serializable]
public class BtmLevelChapter
{
	public ChapterType type;

	public string id;

	public string title;

	public ChapterUnlockCondition appearCondition;

	/// <summary>
	/// Meaningful only when appearCondition is a count kind; ToString ignores it for the other
	/// conditions.
	/// </summary>
	[DependsOn("appearsWithItemCount")] public int appearItemCount;

	public ChapterUnlockCondition unlockCondition;

	[DependsOn("unlocksWithItemCount")] public int unlockItemCount;

	[VisibleOnAttribute("isGame",false)] public TextAsset[] Levels;

	[VisibleOnAttribute("isGame",false)] public string[] FriendlyNames;

	[VisibleOnAttribute("isGame",false)] public MusicTracklist Tracklist;

	[VisibleOnAttribute("isGame",false)] public MenuChapter brokenRobotPrefab;

	[VisibleOnAttribute("isGame",false)] public MenuChapter solvedRobotPrefab;

	[VisibleOnNotAttribute("isGame")] public MenuChapter timelinePrefab;

	[VisibleOnAttribute("isCinematic",false)] public LoadableScene cinematicScene;

	[VisibleOnAttribute("isGame",false)] public string levelLabelFormat = "1-{0}";

	public bool isGame { get { return type == ChapterType.Game; } }

	/// <summary>
	/// A game chapter is keyed only with exactly MetaGame.levelsPerChapter levels; one more or
	/// fewer makes it keyless, which changes BtmLevelChapters.findChapterWithKeyIndex results.
	/// </summary>
	public bool isGameWithKey { get { return isGame && Levels.Length == MetaGame.levelsPerChapter; } }

	public bool isCinematic { get { return type == ChapterType.Cinematic; } }

	public bool isLetter { get { return type == ChapterType.Letter; } }

	bool appearsWithItemCount { get { return appearCondition.usesItemCount(); } }

	bool unlocksWithItemCount { get { return unlockCondition.usesItemCount(); } }

	public string GetLevelName(int _index)
	{
		// Returns null instead of throwing for an index outside Levels.
		if (_index < 0 || _index >= Levels.Length)
		{
			return null;
		}

		return Levels[_index].name;
	}

	public int findLevelIndex(string _name)
	{
		if (Levels == null)
		{
			return -1;
		}

		// Compares full names exactly, skipping null entries, and returns the first match, so a
		// duplicated level file resolves to its earlier position.
		for (int i = 0; i < Levels.Length; ++i)
		{
			if (Levels[i] != null && Levels[i].name == _name)
			{
				return i;
			}
		}

		return -1;
	}


	/// <summary>
	/// Get the friendly name of a level in a chapter.
	/// </summary>
	/// <param name="_levelName">The name of the level file.</param>
	/// <returns>The friendly name, or the _levelName if there's no friendly name for that level.</returns>
	public string GetFriendlyName(string _levelName)
	{
		int index = findLevelIndex(_levelName);
		if (index < 0)
		{
			return _levelName;
		}

		// FriendlyNames may be shorter than Levels; a missing, null or empty entry falls back to
		// the file name.
		if (FriendlyNames != null && FriendlyNames.Length > index && FriendlyNames[index] != null && FriendlyNames[index].Length > 0)
		{
			return FriendlyNames[index];
		}

		return _levelName;
	}


	/// <summary>
	/// Get the friendly name of a level in a chapter.
	/// </summary>
	/// <param name="_iLevel">The index of the level in the chapter.</param>
	/// <returns>The friendly name, or the level file name if there's no friendly name for that level.</returns>
	public string GetFriendlyName(int _iLevel)
	{
		// Works by position, so FriendlyNames[i] names Levels[i]; an index past FriendlyNames or
		// an empty entry yields the file name instead.
		if (FriendlyNames.Length > _iLevel && !FriendlyNames[_iLevel].isNullOrEmpty())
		{
			return FriendlyNames[_iLevel];
		}

		return Levels[_iLevel].name;
	}


	public override string ToString()
	{
		// Example: id c1, title Lab, no appear condition and unlock by 12 memory blocks gives "c1
		// : Lab (- | 12b)".
		return "{0} : {1} ({2} | {3})".format(id, title, toString(appearCondition, appearItemCount), toString(unlockCondition, unlockItemCount));
	}
	
	static string toString(ChapterUnlockCondition _condition, int _itemCount)
	{
		switch (_condition)
		{
			case ChapterUnlockCondition.None:
				return "-";
			case ChapterUnlockCondition.MemoryBlockCount:
				return _itemCount + "b";
			case ChapterUnlockCondition.BonusKeyCount:
				return _itemCount + "k";
			case ChapterUnlockCondition.Completion100Percent:
				return "100%";
			case ChapterUnlockCondition.IntroViewed:
				return "intro";
			default:
				// Reached only by values outside the declared members, such as an integer cast to
				// the enum.
				throw new ArgumentOutOfRangeException("_condition");
		}
	}

}
