using System;
using System.Collections.Generic;
using Boomlagoon.Json;
using UnityEngine;

/// <summary>
/// The player's progress: the chapters and their levels, the faceblocks and music tracks collected, and the counters and
/// completion made from them. The current profile is loaded and saved by BtmGameSave.
/// </summary>
public class BtmGameProfile
{
	public static BtmGameProfile current;

	private readonly BtmLevelChapters m_table;
	private readonly ChapterSave[] m_chapters;

	/// <summary>The intro cinematic has been seen (it plays before the first level).</summary>
	public bool introViewed;

	public readonly Dictionary<BtmBlockPalette.PaletteSlot, FaceblockState> faceblocks = new Dictionary<BtmBlockPalette.PaletteSlot, FaceblockState>();

	/// <summary>The names of the gallery's music tracks heard in a level.</summary>
	private readonly List<string> m_musicTracks = new List<string>();

	// the level played last
	private string m_lastChapterId;
	private string m_lastLevelName;

	public BtmGameProfile(BtmLevelChapters _table)
	{
		m_table = _table;

		m_chapters = new ChapterSave[m_table.Chapters.Length];
		for (int i = 0; i < m_chapters.Length; ++i)
		{
			m_chapters[i] = new ChapterSave(m_table.Chapters[i]);
		}

		foreach (BtmBlockPalette.PaletteSlot slot in Enum.GetValues(typeof(BtmBlockPalette.PaletteSlot)))
		{
			if (slot != BtmBlockPalette.PaletteSlot.invalid) faceblocks[slot] = FaceblockState.Locked;
		}
	}

	#region chapters and levels
	public ChapterSave getChapter(string _id)
	{
		return Array.Find(m_chapters, c => c.id == _id);
	}

	public LevelSave getLevel(string _chapterId, string _levelName)
	{
		ChapterSave chapter = getChapter(_chapterId);
		return chapter != null ? chapter.getLevel(_levelName) : null;
	}

	public LevelInfo getLevelInfo(BtmLevelChapter _chapter, BtmLevel _level)
	{
		int chapterIndex = Array.IndexOf(m_table.Chapters, _chapter);
		ChapterSave chapterSave = m_chapters[chapterIndex];
		int levelIndex = _chapter.findLevelIndex(_level.Name);
		if (levelIndex < 0) return null; // a level out of the chapter (the chapter is let go once it is loaded)

		return new LevelInfo {
			chapterIndex	= chapterIndex,
			chapterSave		= chapterSave,
			levelIndex		= levelIndex,
			levelSave		= chapterSave.levels[levelIndex],
		};
	}

	/// <summary>
	/// The index of a chapter among the robot chapters (the game chapters that are not Big Mama's), -1 for another chapter.
	/// </summary>
	public int getRobotChapterIndex(int _chapterIndex)
	{
		if (!m_chapters[_chapterIndex].isRobotChapter) return -1;

		int robotIndex = 0;
		for (int i = 0; i < _chapterIndex; ++i)
		{
			if (m_chapters[i].isRobotChapter) ++robotIndex;
		}
		return robotIndex;
	}
	#endregion

	#region progress
	public void onLevelStarted(string _chapterId, string _levelName)
	{
		m_lastChapterId = _chapterId;
		m_lastLevelName = _levelName;
	}

	/// <summary>
	/// Keeps what the player brought to the exit of the level, updates the chapters' states and tells the level info
	/// which pictures it unlocked.
	/// </summary>
	public void onLevelFinished(LevelInfo _info, BtmAlimentaryStack _inventory, BtmLevel _level)
	{
		ChapterSave chapter = _info.chapterSave;
		LevelSave level = _info.levelSave;
		int memoryBlockCountBefore = memoryBlockCount;
		bool repairedBefore = chapter.state == ChapterState.Repaired;

		level.finished = true;

		if (chapter.isBigMamaChapter)
		{
			chapter.bigMamaBeaten = true;
		}
		else if (_info.isBonusLevel)
		{
			if (_inventory.HasBonusKey()) level.bonusKey = true;
		}
		else
		{
			for (int i = 0; i < level.memoryBlockUnlocks.Length; ++i)
			{
				if (_inventory.GetMemoryBlock(i) != null) level.memoryBlockUnlocks[i] = true;
			}
			if (_inventory.HasAllMemoryBlocks()) level.memoryBar = true;
		}

		checkUnlock(true);

		if (!repairedBefore && chapter.state == ChapterState.Repaired)
		{
			_info.robotPictureUnlocked = getRobotChapterIndex(_info.chapterIndex);
		}

		int[] mayaUnlocks = m_table.mayaUnlocks;
		for (int i = 0; i < mayaUnlocks.Length; ++i)
		{
			if (memoryBlockCountBefore < mayaUnlocks[i] && memoryBlockCount >= mayaUnlocks[i])
			{
				_info.mayaPicturesUnlocked.Add(i);
			}
		}
	}

	/// <summary>
	/// Moves the chapters forward along Hidden, Locked, Unlocked and Repaired as their conditions are met.
	/// </summary>
	/// <param name="_notify">Log the chapters that appear or unlock (not wanted when the change is expected, e.g. after the intro).</param>
	public void checkUnlock(bool _notify)
	{
		foreach (ChapterSave chapter in m_chapters)
		{
			BtmLevelChapter gameChapter = chapter.gameChapter;

			if (chapter.state == ChapterState.Hidden && isConditionMet(gameChapter.appearCondition, gameChapter.appearItemCount))
			{
				chapter.state = ChapterState.Locked;
				if (_notify) DebugExt.Log("chapter '{0}' appears", chapter.id);
			}

			if (chapter.state == ChapterState.Locked && isConditionMet(gameChapter.unlockCondition, gameChapter.unlockItemCount))
			{
				chapter.state = ChapterState.Unlocked;
				if (_notify) DebugExt.Log("chapter '{0}' unlocked", chapter.id);
			}

			if (chapter.state == ChapterState.Unlocked && chapter.robotRepaired)
			{
				chapter.state = ChapterState.Repaired;
				if (_notify) DebugExt.Log("chapter '{0}' robot repaired", chapter.id);
			}
		}
	}

	private bool isConditionMet(ChapterUnlockCondition _condition, int _itemCount)
	{
		switch (_condition)
		{
			case ChapterUnlockCondition.None:
				return true;
			case ChapterUnlockCondition.MemoryBlockCount:
				return memoryBlockCount >= _itemCount;
			case ChapterUnlockCondition.BonusKeyCount:
				return bonusKeyCount >= _itemCount;
			case ChapterUnlockCondition.Completion100Percent:
				return completion >= 1f;
			case ChapterUnlockCondition.IntroViewed:
				return introViewed;
			default:
				throw new ArgumentOutOfRangeException("_condition");
		}
	}

	/// <summary>Every chapter playable (development menu).</summary>
	public void unlockAll_cheat()
	{
		foreach (ChapterSave chapter in m_chapters)
		{
			if (chapter.state < ChapterState.Unlocked) chapter.state = ChapterState.Unlocked;
		}
	}

	/// <summary>A music track heard in a level becomes available in the gallery.</summary>
	public void unlockTrack(AudioNodesBase _track)
	{
		foreach (BtmLevelChapters.MusicTrack track in m_table.musicTracksForGallery)
		{
			if (track.track == _track && !m_musicTracks.Contains(track.name))
			{
				m_musicTracks.Add(track.name);
			}
		}
	}
	#endregion

	#region counters
	public int memoryBlockCount
	{
		get
		{
			int count = 0;
			foreach (ChapterSave chapter in m_chapters) count += chapter.memoryBlockCount;
			return count;
		}
	}

	public int memoryBarCount { get { return countLevels(l => l.memoryBar); } }

	public int bonusKeyCount { get { return countLevels(l => l.bonusKey); } }

	private int finishedLevelCount { get { return countLevels(l => l.finished); } }

	private int bigMamaBeatenCount { get { return Array.FindAll(m_chapters, c => c.bigMamaBeaten).Length; } }

	private int countLevels(Predicate<LevelSave> _match)
	{
		int count = 0;
		foreach (ChapterSave chapter in m_chapters)
		{
			count += Array.FindAll(chapter.levels, _match).Length;
		}
		return count;
	}

	/// <summary>From 0 to 1: what every level exit, memory block, memory bar, bonus key and Big Mama is worth (MetaGame).</summary>
	public float completion
	{
		get
		{
			double sum = finishedLevelCount * (double)MetaGame.completionLevelExit
				+ memoryBlockCount * (double)MetaGame.completionMemoryBlock
				+ memoryBarCount * (double)MetaGame.completionMemoryBar
				+ bonusKeyCount * (double)MetaGame.completionBonusLevelKey
				+ bigMamaBeatenCount * (double)MetaGame.completionBigMama;
			return (float)sum;
		}
	}

	public int completionPercent { get { return (int)(completion * 100f); } }

	public bool allFaceblocksUnlocked
	{
		get
		{
			BtmBlockPalette palette = MetaGame.blockPalette;
			foreach (KeyValuePair<BtmBlockPalette.PaletteSlot, FaceblockState> faceblock in faceblocks)
			{
				BtmBlockPaletteItem item = palette[faceblock.Key];
				if (item != null && item.showInFaceblock && faceblock.Value == FaceblockState.Locked) return false;
			}
			return true;
		}
	}

	/// <summary>The Maya pictures unlock with the memory block counts of the chapter table's mayaUnlocks.</summary>
	public bool allMayaPicturesUnlocked
	{
		get { return Array.TrueForAll(m_table.mayaUnlocks, count => memoryBlockCount >= count); }
	}

	public bool allMusicTracksUnlocked
	{
		get { return Array.TrueForAll(m_table.musicTracksForGallery, t => m_musicTracks.Contains(t.name)); }
	}
	#endregion

	#region file
	public JsonObject save()
	{
		var chapters = new JsonArray();
		foreach (ChapterSave chapter in m_chapters)
		{
			chapters.Add(chapter.save());
		}

		var unlockedFaceblocks = new JsonObject();
		foreach (KeyValuePair<BtmBlockPalette.PaletteSlot, FaceblockState> faceblock in faceblocks)
		{
			if (faceblock.Value != FaceblockState.Locked) unlockedFaceblocks.Add(faceblock.Key.ToString(), faceblock.Value.ToString());
		}

		var musicTracks = new JsonArray();
		foreach (string track in m_musicTracks)
		{
			musicTracks.Add(track);
		}

		var json = new JsonObject();
		json.Add("introViewed", introViewed);
		json.Add("lastChapter", m_lastChapterId);
		json.Add("lastLevel", m_lastLevelName);
		json.Add("chapters", chapters);
		json.Add("faceblocks", unlockedFaceblocks);
		json.Add("musicTracks", musicTracks);
		return json;
	}

	public void load(JsonObject _json)
	{
		introViewed = _json.GetBoolean("introViewed");
		m_lastChapterId = _json.GetString("lastChapter");
		m_lastLevelName = _json.GetString("lastLevel");

		foreach (JsonValue jsonChapter in _json.GetArray("chapters"))
		{
			ChapterSave chapter = getChapter(jsonChapter.Obj.GetString("id"));
			if (chapter != null) chapter.load(jsonChapter.Obj);
		}

		foreach (KeyValuePair<string, JsonValue> faceblock in _json.GetObject("faceblocks"))
		{
			var slot = (BtmBlockPalette.PaletteSlot)Enum.Parse(typeof(BtmBlockPalette.PaletteSlot), faceblock.Key);
			faceblocks[slot] = (FaceblockState)Enum.Parse(typeof(FaceblockState), faceblock.Value.Str);
		}

		foreach (JsonValue track in _json.GetArray("musicTracks"))
		{
			m_musicTracks.Add(track.Str);
		}
	}
	#endregion
}
