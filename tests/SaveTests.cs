using System;
using System.IO;
using Boomlagoon.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Progress and settings saved and read back (profile file, chapters unlocked, memory blocks, gamepad mapping);
/// achievements.
/// </summary>
public class SaveTests
{
	/// <summary>
	/// The collect key for every level played in these tests.
	/// </summary>
	const KeyCode Collect = KeyCode.Z;

	/// <summary>Starts a chapter 1 level from the main menu as the play screen does.</summary>
	internal static void PlayChapterLevel(int _level)
	{
		GameRun.ToMainMenu();
		BtmMain.Instance.PlayLevel(1, _level);
		BtmMain.Instance.unloadMainMenu();
		// The level loads over later frames, so the wait lasts until it exists and is active.
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level != null && BtmMain.Instance.Level.State == BtmLevel.LevelState.Active));
	}

	/// <summary>Chapter 1's first level played to its exit: right, collect the glass in the way, right to the exit.</summary>
	static void FinishFirstLevel(int _rewindUseCount = 0)
	{
		PlayChapterLevel(0);
		Psychobot bot = BtmMain.Instance.MainPlayer;
		// The key is held, not pressed, so the robot keeps walking until the glass stops it at
		// column 5 and it waits.
		Host.SetKey(KeyCode.RightArrow, true);
		Assert.True(GameRun.Until(() => bot.GlobalCoID == 5 && bot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting), "at the glass");
		Host.SetKey(KeyCode.RightArrow, false);
		GameRun.Key(Collect);
		Assert.True(GameRun.Until(() => bot.Inventory.InventoryActorsNum == 1), "glass collected");
		// Set after the collect and before the exit, so the level end reads exactly the count the
		// case chose.
		BtmMain.Instance.Level.rewindUseCount = _rewindUseCount;
		Host.SetKey(KeyCode.RightArrow, true);
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level.State == BtmLevel.LevelState.Finished), "level finished");
		Host.SetKey(KeyCode.RightArrow, false);
	}

	/// <summary>The game started again to its main menu on the save folder of the last run (as the next launch finds it).</summary>
	internal static void Restart()
	{
		// true keeps the save folder that the previous run wrote.
		GameRun.Start(true);
		GameRun.Frames(2);
		GameRun.Key(KeyCode.Escape);
		Assert.True(GameRun.Until(() => Manager.mainMenu && Manager.mainMenu.gameObject.activeInHierarchy), "main menu shown");
	}

	[Fact]
	public void FinishedLevelIsSavedAndFoundAtTheNextStart()
	{
		FinishFirstLevel();
		Assert.True(File.Exists(Path.Combine(GameRun.SaveFolder, BtmGameSave.fileName)));

		Restart();
		Assert.True(BtmGameProfile.current.getLevel("chapter1", "chapter1_1").finished);
		Assert.False(BtmGameProfile.current.getLevel("chapter1", "chapter1_2").finished);
	}

	[Fact]
	public void CorruptProfileStartsANewOne()
	{
		GameRun.Fresh();
		Directory.CreateDirectory(GameRun.SaveFolder);
		// A JSON object cut short: reading it fails, and a new profile with chapter 1 unlocked
		// takes its place.
		File.WriteAllText(Path.Combine(GameRun.SaveFolder, BtmGameSave.fileName), "{\"profile\": ");

		Restart();
		Assert.Equal(ChapterState.Unlocked, BtmGameProfile.current.getChapter("chapter1").state);
	}

	[Fact]
	public void ProfileWrittenByBtmGameSaveReadsBackTheSameProgress()
	{
		GameRun.Start();
		GameRun.Frames(2);
		BtmGameProfile profile = BtmGameProfile.current;
		profile.introViewed = true;
		profile.onLevelStarted("chapter1", "chapter1_2");
		LevelSave level = profile.getLevel("chapter1", "chapter1_2");
		level.finished = true;
		level.memoryBlockUnlocks[0] = level.memoryBlockUnlocks[2] = true;
		profile.getLevel("chapter1", "chapter1_3").memoryBar = true;
		profile.getLevel("chapter1", "chapter1_3").bonusKey = true;
		profile.faceblocks[BtmBlockPalette.PaletteSlot.Memory1] = FaceblockState.Viewed;
		profile.unlockTrack(Resources.Load<AudioNodes>("audio/Music2"));
		BtmGameSave.achievements.watchTheCredits.achieve();
		// The profile's text is taken before the save, so after the restart the two can be
		// compared text for text.
		string written = profile.save().ToString();
		BtmGameSave.save();

		Restart();
		Assert.Equal(written, BtmGameProfile.current.save().ToString());
		// Two memory blocks, the first and third of chapter1_2.
		Assert.Equal(2, BtmGameProfile.current.memoryBlockCount);
		Assert.True(BtmGameSave.achievements.watchTheCredits.completed);
		Assert.False(BtmGameSave.achievements.collect1Key.completed);
	}

	// chapter B appears with 3 memory blocks and unlocks with a bonus key; chapter A (a robot chapter: 5 levels and a
	// bonus level) is repaired with all 15 memory blocks of its normal levels
	[Theory]
	[InlineData(2, false, ChapterState.Unlocked, ChapterState.Hidden)]
	[InlineData(3, false, ChapterState.Unlocked, ChapterState.Locked)]
	[InlineData(3, true, ChapterState.Unlocked, ChapterState.Unlocked)]
	[InlineData(0, true, ChapterState.Unlocked, ChapterState.Hidden)]
	[InlineData(15, true, ChapterState.Repaired, ChapterState.Unlocked)]
	public void ChaptersAppearUnlockAndGetRepairedWithTheProgress(int _memoryBlocks, bool _bonusKey, ChapterState _stateA, ChapterState _stateB)
	{
		GameRun.Start();
		GameRun.Frames(2);
		BtmLevelChapter template = MetaGame.table.findChapter("chapter1");
		TextAsset[] levels = new TextAsset[6];
		// Six levels cycled from chapter 1's, so each chapter has five normal levels and a bonus
		// level whatever chapter 1's length.
		for (int i = 0; i < levels.Length; ++i) levels[i] = template.Levels[i % template.Levels.Length];
		// A copy, so the loaded chapter table stays as the other tests find it.
		BtmLevelChapters table = (BtmLevelChapters)UnityEngine.Object.Instantiate(MetaGame.table);
		table.Chapters = new[] {
			new BtmLevelChapter { type = ChapterType.Game, id = "A", Levels = levels },
			new BtmLevelChapter { type = ChapterType.Game, id = "B", Levels = levels,
				appearCondition = ChapterUnlockCondition.MemoryBlockCount, appearItemCount = 3,
				unlockCondition = ChapterUnlockCondition.BonusKeyCount, unlockItemCount = 1 },
		};
		var profile = new BtmGameProfile(table);
		ChapterSave a = profile.getChapter("A");
		// Blocks fill three per level in order: block 7 is level 2, slot 1; 15 blocks fill levels
		// 0 to 4.
		for (int i = 0; i < _memoryBlocks; ++i) a.levels[i / 3].memoryBlockUnlocks[i % 3] = true;
		a.levels[MetaGame.bonusLevelIndex].bonusKey = _bonusKey;

		profile.checkUnlock(true);

		Assert.Equal(_stateA, a.state);
		Assert.Equal(_stateB, profile.getChapter("B").state);
	}

	[Fact]
	public void GamepadMappingIsSavedAndUsedAtTheNextStart()
	{
		GameRun.Start();
		GameRun.Frames(2);
		var mappings = new GamepadMappings();
		mappings.A.input = KeyCode.JoystickButton0;
		mappings.leftThumbRight.input = KeyCode.RightArrow;
		// A maps to JoystickButton0, which is read back below as the interact input.
		Manager.input.gamepadProfile.apply(mappings);
		Manager.input.gamepadProfile.save();

		Restart();
		BtmInputProfile profile = Manager.input.gamepadProfile;
		Assert.Equal(KeyCode.JoystickButton0, profile.interact.input);
		Host.SetKey(KeyCode.JoystickButton0, true);
		GameRun.Frames(2);
		// Pressing the mapped button after the restart gives the classic scheme and an input down,
		// so the mapping is in use, not only stored.
		Assert.Equal(ControlScheme.Classic, Manager.input.controlScheme);
		Assert.True(Manager.input.InputDown);
		Host.SetKey(KeyCode.JoystickButton0, false);

		// back to the defaults: the settings keep no mapping
		profile.resetToDefaults();
		profile.save();
		Restart();
		// Return is the default interact input once the mapping is reset.
		Assert.Equal(KeyCode.Return, Manager.input.gamepadProfile.interact.input);
	}

	// a level finished with the rewind used 25 times or more gets the achievement, kept by the save at quit
	[Theory]
	[InlineData(24, false)]
	[InlineData(25, true)]
	public void RewindAchievementAtTheLevelEndIsSaved(int _rewindUseCount, bool _achieved)
	{
		FinishFirstLevel(_rewindUseCount);
		Assert.Equal(_achieved, BtmGameSave.achievements.useRewind25Times.completed);
		Assert.False(BtmGameSave.achievements.collect1MemoryBar.completed);
		// The achievement reaches the file through the save at quit; the restart then reads it
		// back.
		Application.Quit();

		Restart();
		Assert.Equal(_achieved, BtmGameSave.achievements.useRewind25Times.completed);
		JsonArray saved = JsonObject.Parse(File.ReadAllText(GameSaveUtility.getFilePath(BtmGameSave.fileName))).GetArray("achievements");
		// The rewind achievement is the only one this run can get, so the file lists one or none.
		Assert.Equal(_achieved ? 1 : 0, saved.Length);
	}

	[Fact]
	public void WatchingTheCreditsGetsItsAchievement()
	{
		GameRun.ToMainMenu();
		Manager.mainMenu.screenPlay.playCinematic(MetaGame.table.creditsCinematic.cinematicScene);
		// 120 frames into the cinematic, then Escape held for a single frame to leave it.
		GameRun.Frames(120);
		Host.SetKey(KeyCode.Escape, true);
		GameRun.Frames(1);
		Host.SetKey(KeyCode.Escape, false);
		Assert.True(GameRun.Until(() => BtmGameSave.achievements.watchTheCredits.completed));
		Assert.False(BtmGameSave.achievements.useRewind25Times.completed);
	}

	// the test's level (tests/data, reached from the Resources folder): three memory blocks between the robot and the exit
	const string MemoryLevel = "levels/../../../tests/data/t-meta-memory";

	/// <summary>
	/// Starts the game to its main menu with chapter 1 made of _levelCount levels, the test's level at _levelIndex
	/// (the other places keep chapter 1's levels); returns the test level's name.
	/// </summary>
	static string StartWithMemoryLevel(bool _keepSave, int _levelCount, int _levelIndex)
	{
		GameRun.Start(_keepSave);
		TextAsset memoryLevel = Resources.Load<TextAsset>(MemoryLevel);
		// Named by the part after "levels/", the name the save records and the test compares with.
		memoryLevel.name = MemoryLevel.Substring("levels/".Length);
		BtmLevelChapters table = Resources.Load<BtmLevelChapters>("tables/Chapters");
		BtmLevelChapter chapter = table.Chapters[1];
		TextAsset[] levels = new TextAsset[_levelCount];
		// Places other than _levelIndex cycle through the chapter's own levels.
		for (int i = 0; i < _levelCount; ++i) levels[i] = i == _levelIndex ? memoryLevel : chapter.Levels[i % chapter.Levels.Length];
		chapter.Levels = levels;
		table.LevelKeyTracklist = table.DefaultTracklist; // the shipped chapter has no bonus level
		GameRun.Frames(2);
		GameRun.Key(KeyCode.Escape);
		Assert.True(GameRun.Until(() => Manager.mainMenu && Manager.mainMenu.gameObject.activeInHierarchy), "main menu shown");
		return memoryLevel.name;
	}

	// the three memory blocks brought to the exit: a normal level keeps them (and the memory bar), a bonus level (the
	// sixth) only a key, a chapter of one level is a Big Mama's, beaten
	[Theory]
	[InlineData(3, 2, true, false)]
	[InlineData(6, 5, false, false)]
	[InlineData(1, 0, false, true)]
	public void MemoryBlocksBroughtToTheExitAreKeptByANormalLevel(int _levelCount, int _levelIndex, bool _kept, bool _bigMama)
	{
		string levelName = StartWithMemoryLevel(false, _levelCount, _levelIndex);
		BtmMain.Instance.PlayLevel(1, _levelIndex);
		BtmMain.Instance.unloadMainMenu();
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level != null && BtmMain.Instance.Level.State == BtmLevel.LevelState.Active));

		Psychobot bot = BtmMain.Instance.MainPlayer;
		for (int i = 0; i < BtmAlimentaryStack.MemoryBlockCount; ++i)
		{
			Host.SetKey(KeyCode.RightArrow, true);
			// One column per block: the robot stops at column 3 + i before it collects block i.
			Assert.True(GameRun.Until(() => bot.GlobalCoID == 3 + i && bot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting));
			Host.SetKey(KeyCode.RightArrow, false);
			GameRun.Key(Collect);
			Assert.True(GameRun.Until(() => bot.Inventory.GetMemoryBlock(i) != null), "memory block " + i);
		}
		LevelInfo finished = null;
		Action<LevelInfo, BtmAlimentaryStack, BtmLevel> onFinished = (info, inventory, lvl) => finished = info;
		// Subscribed only around this level end and removed after, so no other finish writes into
		// the local.
		BtmMain.onLevelFinished += onFinished;
		Host.SetKey(KeyCode.RightArrow, true);
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level.State == BtmLevel.LevelState.Finished), "level finished");
		Host.SetKey(KeyCode.RightArrow, false);
		BtmMain.onLevelFinished -= onFinished;
		// the first Maya picture comes with the third memory block (the chapter table's mayaUnlocks)
		Assert.Equal(_kept ? new[] { 0 } : new int[0], finished.mayaPicturesUnlocked);
		Assert.Equal(-1, finished.robotPictureUnlocked);
		Application.Quit();

		// The same layout after the restart, so the level at _levelIndex is found under the same
		// name.
		StartWithMemoryLevel(true, _levelCount, _levelIndex);
		ChapterSave chapter = BtmGameProfile.current.getChapter("chapter1");
		LevelSave level = chapter.levels[_levelIndex];
		Assert.Equal(levelName, level.name);
		Assert.True(level.finished);
		Assert.Equal(new[] { _kept, _kept, _kept }, level.memoryBlockUnlocks);
		Assert.Equal(_kept, level.memoryBar);
		Assert.False(level.bonusKey);
		Assert.Equal(_bigMama, chapter.bigMamaBeaten);
		Assert.True(BtmGameSave.achievements.collect1MemoryBar.completed);
		Assert.Equal(_bigMama, BtmGameSave.achievements.wakeAnyBigMama.completed);
	}
}
