using Boomlagoon.Json;

/// <summary>
/// The save file: the current profile (BtmGameProfile.current) and the achievements, written as JSON in the game's save folder.
/// </summary>
public static class BtmGameSave
{
	public const string fileName = "profile.json";

	private static BtmLevelChapters m_chapters;

	public static AchievementProfile achievements { get; private set; }

	/// <summary>
	/// Reads the save file, or starts a new profile when there is none or it can't be read.
	/// </summary>
	public static void load(BtmLevelChapters _chapters, AchievementTable _achievements)
	{
		m_chapters = _chapters;
		BtmGameProfile.current = new BtmGameProfile(_chapters);
		achievements = new AchievementProfile(_achievements);

		string text = GameSaveUtility.readFile(fileName);
		JsonObject json = text.isNullOrEmpty() ? null : JsonObject.Parse(text);
		if (json != null)
		{
			BtmGameProfile.current.load(json.GetObject("profile"));
			achievements.load(json.GetArray("achievements"));
		}

		BtmGameProfile.current.checkUnlock(false);
	}

	public static void save()
	{
		var json = new JsonObject();
		json.Add("profile", BtmGameProfile.current.save());
		json.Add("achievements", achievements.save());
		GameSaveUtility.writeFile(fileName, json.ToString());
	}

	/// <summary>
	/// Starts the current profile again from nothing (the achievements stay).
	/// </summary>
	public static void clearCurrentProfile()
	{
		BtmGameProfile.current = new BtmGameProfile(m_chapters);
		BtmGameProfile.current.checkUnlock(false);
		save();
	}
}
