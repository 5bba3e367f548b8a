using System;
using Boomlagoon.Json;

/// <summary>
/// What the player has done in one chapter of the chapter table: its state and its levels.
/// </summary>
public class ChapterSave
{
	public readonly BtmLevelChapter gameChapter;

	/// <summary>One per level of the chapter, in the chapter's order (none for a cinematic or a letter).</summary>
	public readonly LevelSave[] levels;

	public ChapterState state = ChapterState.Hidden;

	/// <summary>The level of a Big Mama chapter has been finished.</summary>
	public bool bigMamaBeaten;

	public ChapterSave(BtmLevelChapter _gameChapter)
	{
		gameChapter = _gameChapter;

		int levelCount = gameChapter.isGame ? gameChapter.Levels.Length : 0;
		levels = new LevelSave[levelCount];
		for (int i = 0; i < levelCount; ++i)
		{
			levels[i] = new LevelSave(gameChapter.GetLevelName(i));
		}
	}

	public string id { get { return gameChapter.id; } }

	/// <summary>A Big Mama chapter is a game chapter of one level: its boss.</summary>
	public bool isBigMamaChapter { get { return gameChapter.isGame && levels.Length == 1; } }

	/// <summary>A robot chapter: a game chapter whose robot gets repaired.</summary>
	public bool isRobotChapter { get { return gameChapter.isGame && !isBigMamaChapter; } }

	public int memoryBlockCount
	{
		get
		{
			int count = 0;
			foreach (LevelSave level in levels)
			{
				count += level.memoryBlockCount;
			}
			return count;
		}
	}

	/// <summary>The robot is repaired with every memory block of the chapter's normal levels.</summary>
	public bool robotRepaired
	{
		get { return isRobotChapter && memoryBlockCount >= MetaGame.normalLevelsPerChapter * MetaGame.memoryBlocksPerLevel; }
	}

	public LevelSave getLevel(string _name)
	{
		return Array.Find(levels, l => l.name == _name);
	}

	public JsonObject save()
	{
		var jsonLevels = new JsonArray();
		foreach (LevelSave level in levels)
		{
			jsonLevels.Add(level.save());
		}

		var json = new JsonObject();
		json.Add("id", id);
		json.Add("state", state.ToString());
		json.Add("bigMamaBeaten", bigMamaBeaten);
		json.Add("levels", jsonLevels);
		return json;
	}

	public void load(JsonObject _json)
	{
		state = (ChapterState)Enum.Parse(typeof(ChapterState), _json.GetString("state"));
		bigMamaBeaten = _json.GetBoolean("bigMamaBeaten");
		foreach (JsonValue jsonLevel in _json.GetArray("levels"))
		{
			LevelSave level = getLevel(jsonLevel.Obj.GetString("name"));
			if (level != null) level.load(jsonLevel.Obj);
		}
	}
}
