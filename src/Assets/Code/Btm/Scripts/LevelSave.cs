using Boomlagoon.Json;

/// <summary>
/// What the player has done in one level of a chapter.
/// </summary>
public class LevelSave
{
	public readonly string name;

	/// <summary>The level exit has been reached.</summary>
	public bool finished;

	/// <summary>The memory blocks brought to the exit, by BtmBlockMemory.eMemoryType.</summary>
	public readonly bool[] memoryBlockUnlocks = new bool[MetaGame.memoryBlocksPerLevel];

	/// <summary>The three memory blocks brought to the exit at once.</summary>
	public bool memoryBar;

	/// <summary>The key of a bonus level brought to the exit.</summary>
	public bool bonusKey;

	public LevelSave(string _name)
	{
		name = _name;
	}

	public int memoryBlockCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < memoryBlockUnlocks.Length; ++i)
			{
				if (memoryBlockUnlocks[i]) ++count;
			}
			return count;
		}
	}

	public JsonObject save()
	{
		var memoryBlocks = new JsonArray();
		foreach (bool unlocked in memoryBlockUnlocks)
		{
			memoryBlocks.Add(unlocked);
		}

		var json = new JsonObject();
		json.Add("name", name);
		json.Add("finished", finished);
		json.Add("memoryBlocks", memoryBlocks);
		json.Add("memoryBar", memoryBar);
		json.Add("bonusKey", bonusKey);
		return json;
	}

	public void load(JsonObject _json)
	{
		finished = _json.GetBoolean("finished");
		JsonArray memoryBlocks = _json.GetArray("memoryBlocks");
		for (int i = 0; i < memoryBlockUnlocks.Length && i < memoryBlocks.Length; ++i)
		{
			memoryBlockUnlocks[i] = (bool)memoryBlocks[i];
		}
		memoryBar = _json.GetBoolean("memoryBar");
		bonusKey = _json.GetBoolean("bonusKey");
	}
}
