using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level, collecting and rejecting blocks, finishing a level, through the game as the
/// start runs it: levels loaded by the game's own calls (the Play screen, the Community screen's call), keys fed to
/// the robot, the game's state read back.
/// </summary>
public class PlayTests
{
	// the keys of the input profile (GamepadProfile): X collects (Z), B rejects (X)
	const KeyCode Collect = KeyCode.Z;
	const KeyCode Reject = KeyCode.X;

	/// <summary>
	/// Both read Instance on each use, so they follow a level or robot the game reloads (see the
	/// replay after an exit).
	/// </summary>
	static BtmMain Main { get { return BtmMain.Instance; } }
	static Psychobot Robot { get { return BtmMain.Instance.MainPlayer; } }

	static string DataFile(string _name)
	{
		return Path.Combine(TestLevels.Data, _name + ".txt");
	}

	/// <summary>Puts a test level in the community levels folder and plays it as the Community screen's Play does.</summary>
	static void PlayCommunityLevel(string _name, Func<string, string> _edit = null)
	{
		string text = File.ReadAllText(DataFile(_name));
		Directory.CreateDirectory(BtmLevelFactory.CommunityLevelsPath);
		File.WriteAllText(BtmLevelFactory.GetLevelPath(_name, BtmLevel.LevelType.Community), _edit != null ? _edit(text) : text);
		GameRun.ToMainMenu();
		Main.LoadLevel(_name, BtmLevel.LevelMode.Play, BtmLevel.LevelType.Community);
		// First the robot is appearing, then it is waiting: waiting alone could be met by an
		// earlier state.
		Assert.True(GameRun.Until(RobotAppearing), "the robot appears at its spawn");
		Assert.True(GameRun.Until(RobotWaiting), "the robot came out of its portal");
	}

	/// <summary>The first level of chapter 1, from the Play screen of a new profile (the intro cinematic plays first).</summary>
	static void PlayFirstChapterLevel()
	{
		GameRun.ToMainMenu();
		Click(640, 400);	// the title
		GameRun.Frames(60);
		Click(640, 460);	// Play
		GameRun.Frames(60);
		Click(360, 560);	// chapter 1, level 1
		Assert.True(GameRun.Until(RobotAppearing, 1500), "chapter 1 level 1 played");
		Assert.True(GameRun.Until(RobotWaiting), "the robot came out of its portal");
		Assert.Equal("chapter1_1", Main.Level.Name);
	}

	static bool RobotAppearing()
	{
		return Main.Level != null && Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_PortalAppearing;
	}

	static bool RobotWaiting()
	{
		// Active level, robot idle and input not paused: the robot is ready for the next key.
		return Main.Level != null && Main.Level.State == BtmLevel.LevelState.Active
			&& Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting && !Manager.input.paused;
	}

	/// <summary>Presses a key and waits until the robot is done with it.</summary>
	static void Press(KeyCode _key)
	{
		GameRun.Key(_key);
		Assert.True(GameRun.Until(RobotWaiting, 300), "the robot waits again after " + _key);
	}

	/// <summary>Holds a key until the condition holds.</summary>
	static bool Hold(KeyCode _key, Func<bool> _condition, int _maxFrames = 600)
	{
		Host.SetKey(_key, true);
		bool result = GameRun.Until(_condition, _maxFrames);
		// The key is let go even when the wait times out; the caller checks the result.
		Host.SetKey(_key, false);
		return result;
	}

	static void Click(float _x, float _y)
	{
		Host.mousePosition = new Vector3(_x, _y, 0f);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	static string Cell(ActorBase _actor)
	{
		return _actor.GlobalLiID + "," + _actor.GlobalCoID;
	}

	static bool Under(Transform _child, Transform _parent)
	{
		// The child counts as under itself.
		for (Transform t = _child; t != null; t = t.parent)
		{
			if (t == _parent) return true;
		}
		return false;
	}

	static BtmBlockBase Block(int _li, int _co)
	{
		return Main.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, _li, _co) as BtmBlockBase;
	}

	static DockBar Dock
	{
		get
		{
			// This reads a private static field by name; renaming it makes GetField return null
			// and this line throw.
			FieldInfo hud = typeof(Psychobot).GetField("m_alimentaryStackHUD", BindingFlags.Static | BindingFlags.NonPublic);
			return ((BtmHudAlimentaryStack)hud.GetValue(null)).Dock;
		}
	}

	// ---- play a level ----

	[Fact]
	public void ALevelOfTheChapterSpawnsTheRobotAtItsSpawnAndTheArrowKeysMoveIt()
	{
		PlayFirstChapterLevel();
		Assert.True(Robot.Visible);
		Assert.Equal("1,2", Cell(Robot));	// the PlayerSpawn of chapter1_1

		Press(KeyCode.RightArrow);
		Assert.Equal("1,3", Cell(Robot));
		Press(KeyCode.LeftArrow);
		Press(KeyCode.LeftArrow);
		Assert.Equal("1,1", Cell(Robot));
		Press(KeyCode.DownArrow);			// the ground
		Assert.Equal("1,1", Cell(Robot));
		// Right, left and left count 3; the down press against the ground moves nothing and adds
		// no move.
		Assert.Equal(3, Main.Level.MoveCount);
	}

	[Fact]
	public void ALevelOfTheCommunityFolderIsPlayedFromTheCommunityScreen()
	{
		TestLevels.Put("play_small", "mine");
		GameRun.ToMainMenu();
		Click(640, 400);	// the title
		GameRun.Frames(60);
		Click(640, 300);	// Community
		GameRun.Frames(60);
		Host.PressGuiButton("Play");
		Assert.True(GameRun.Until(RobotAppearing), "the level is played");
		Assert.Equal("mine", Main.Level.Name);
		Assert.Equal(BtmLevel.LevelType.Community, Main.Level.Type);
		Assert.Null(Manager.mainMenu);
		Assert.True(GameRun.Until(RobotWaiting));
		Assert.Equal("1,1", Cell(Robot));
	}

	[Fact]
	public void WalkingIntoTheNextScreenChangesTheScreenAndTheCameraFollows()
	{
		PlayCommunityLevel("play_screens");
		Camera camera = Main.MainCamera.m_MainCamera;
		Assert.Equal(new BtmCellID(0, 0), Main.Level.CurrentScreen.ID);
		float x0 = camera.transform.position.x;

		Assert.True(Hold(KeyCode.RightArrow, () => Robot.GlobalCoID == 12), "the robot walks into the second screen");
		Assert.True(GameRun.Until(RobotWaiting));
		Assert.Equal(new BtmCellID(1, 0), Main.Level.CurrentScreen.ID);
		// One screen of 11 cells at one unit a cell moves the camera 11 units right.
		Assert.True(GameRun.Until(() => Mathf.Abs(camera.transform.position.x - x0 - 11f) < 0.01f), "the camera moved one screen right");
	}

	[Fact]
	public void EverySpawnOfALevelGetsARobotAndTheFirstOneIsPlayed()
	{
		// a second spawn at 1,3
		PlayCommunityLevel("play_small", _text => _text.Replace("{\"id\": 39, \"li\": 1, \"co\": 1, \"actor\": {}},",
			"{\"id\": 39, \"li\": 1, \"co\": 1, \"actor\": {}}, {\"id\": 39, \"li\": 1, \"co\": 3, \"actor\": {}},"));
		Psychobot second = Main.PlayerManager.GetPlayer(1);
		Assert.NotSame(Robot, second);
		Assert.True(second.Visible);
		Assert.Equal("1,3", Cell(second));
		Assert.Equal("1,1", Cell(Robot));

		Press(KeyCode.RightArrow);
		// The second robot in the way stops this press.
		Press(KeyCode.RightArrow);			// the second robot is in the way
		Assert.Equal("1,2", Cell(Robot));
		Assert.Equal("1,3", Cell(second));
	}

	// ---- collect and reject blocks ----

	[Fact]
	public void TheRobotDrawsABlockIntoTheDockAndShootsItBackOut()
	{
		PlayCommunityLevel("play_small");
		Press(KeyCode.RightArrow);
		BtmBlockBase glass = Block(1, 5);

		Press(Collect);
		Assert.Null(Block(1, 5));
		Assert.Equal(1, Robot.Inventory.InventoryActorsNum);
		Assert.Same(glass, Robot.Inventory.SelectedActor());
		Assert.Equal(1, Dock.NumSlotInUse);
		// The collected block is moved into the HUD's hierarchy.
		Assert.True(Under(glass.transform, Dock.transform.parent), "the block shows in the HUD inventory bar");
		InventoryBar bar = Dock.transform.parent.GetComponent<InventoryBar>();
		Assert.True(GameRun.Until(() => bar.Visible), "the inventory bar shows");

		Press(Reject);
		Assert.Equal(0, Robot.Inventory.InventoryActorsNum);
		Assert.Equal(0, Dock.NumSlotInUse);
		// slid until the wall, over the exit portal
		Assert.True(GameRun.Until(() => glass.Standing && Block(1, 9) == glass), "the block stops against the wall");
		// The bar hides only after the last block has left the inventory.
		Assert.True(GameRun.Until(() => !bar.gameObject.activeSelf), "the empty inventory bar hides");
	}

	[Fact]
	public void ABlockDraggedFromTheDockOverTheLevelIsShotThatWay()
	{
		PlayCommunityLevel("play_small");
		BtmBlockBase glass = Block(1, 5);
		Press(Collect);
		Assert.Equal(1, Dock.NumSlotInUse);

		// the first of the 3 slots of the dock, at the bottom of the screen (a slot: a tenth of its height)
		Host.mousePosition = new Vector3(640f - 72f, 36f, 0f);
		Host.SetMouseButton(0, true);
		GameRun.Frames(5);
		// Column 4 at y 154 is over the level, right of the robot, so the block is shot right.
		Host.mousePosition = new Vector3(CellX(4), 154f, 0f);
		GameRun.Frames(5);		// dragged over the level, right of the robot
		Host.SetMouseButton(0, false);
		Assert.True(GameRun.Until(() => glass.Level != null && glass.Standing && Block(1, 9) == glass), "the block is shot to the right");
		Assert.Equal(0, Robot.Inventory.InventoryActorsNum);
		Assert.Equal("1,1", Cell(Robot));
	}

	[Fact]
	public void AFullInventoryCollectsNothingAndAnEmptyOneRejectsNothing()
	{
		PlayCommunityLevel("play_stick");	// an inventory of one slot
		Press(Reject);
		// Rejecting with an empty inventory puts nothing in front of the robot.
		Assert.Null(Block(1, 2));

		Press(Collect);
		Assert.Equal(1, Robot.Inventory.InventoryActorsNum);
		Press(KeyCode.UpArrow);				// an iron block above: the robot turns up
		Assert.Equal("1,1", Cell(Robot));
		// With its single slot full, the robot draws nothing in, and the iron stays at 2,1.
		Press(Collect);
		Assert.Equal(1, Robot.Inventory.InventoryActorsNum);
		Assert.NotNull(Block(2, 1));
	}

	[Theory]
	[InlineData(2, true)]	// wood against wood
	[InlineData(1, false)]	// wood against iron
	public void AShotBlockSticksToABlockOfItsMaterial(int _targetId, bool _sticks)
	{
		// This swaps the id of the block at 1,9: 2 for wood, 1 for iron.
		PlayCommunityLevel("play_stick", _text => _text.Replace("{\"id\": 2, \"li\": 1, \"co\": 9", "{\"id\": " + _targetId + ", \"li\": 1, \"co\": 9"));
		Press(Collect);
		Press(Reject);
		Assert.True(GameRun.Until(() => Block(1, 8) != null && Block(1, 8).Standing), "the block shot against the target");
		BtmBlockBase shot = Block(1, 8);
		BtmBlockBase target = Block(1, 9);
		Assert.NotNull(shot);
		// The null check keeps two ungrouped blocks, whose null groups would match, from counting
		// as stuck.
		Assert.Equal(_sticks, shot.Group != null && shot.Group == target.Group);
	}

	[Fact]
	public void AClickDrawsTheBlockClickedInLineAndOtherwiseWalksTheRobotToTheCell()
	{
		PlayCommunityLevel("play_small");
		BtmBlockBase glass = Block(1, 5);
		Click(CellX(5), 154);
		// Clicking the glass in line draws it in without moving the robot.
		Assert.True(GameRun.Until(() => RobotWaiting() && Robot.Inventory.InventoryActorsNum == 1), "the glass clicked is drawn in");
		Assert.Same(glass, Robot.Inventory.SelectedActor());
		Assert.Equal("1,1", Cell(Robot));

		Click(CellX(4), 154);
		Assert.True(GameRun.Until(() => Robot.GlobalCoID == 4 && RobotWaiting()), "the robot walks to the cell clicked");
	}

	// the screen point (pixels) of the centre of a column of an 11 x 7 screen (102.5 pixels a cell)
	static float CellX(int _co)
	{
		// Example: column 4 is at 538 pixels, column 5 at 640.5, about the middle of the screen.
		return 128f + _co * 102.5f;
	}

	// ---- a small level played from its spawn to its exit ----

	[Fact]
	public void ASmallLevelIsPlayedFromTheSpawnToTheExit()
	{
		PlayCommunityLevel("play_small");
		BtmLevel level = Main.Level;
		Assert.Equal("1,1", Cell(Robot));

		Press(KeyCode.RightArrow);
		Assert.Equal("1,2", Cell(Robot));

		BtmBlockBase glass = Block(1, 5);
		Press(Collect);
		Assert.Same(glass, Robot.Inventory.GetInventoryActor(0));

		Press(Reject);
		Assert.True(GameRun.Until(() => glass.Standing && Block(1, 9) == glass), "the block shot to the wall");

		// The key is held until the exit finishes the level, not for a set number of frames.
		Assert.True(Hold(KeyCode.RightArrow, () => level.State == BtmLevel.LevelState.Finished), "the exit finishes the level");
		Assert.Equal("1,8", Cell(Robot));
		// out of a chapter, a finished level is played again
		Assert.True(GameRun.Until(RobotAppearing));
		Assert.True(GameRun.Until(RobotWaiting));
		// A new level object, reloaded by the game; the Main and Robot properties follow it.
		Assert.NotSame(level, Main.Level);
		Assert.Equal("play_small", Main.Level.Name);
		Assert.Equal("1,1", Cell(Robot));
	}

	// ---- finish a level ----

	/// <summary>Plays chapter1_1 to its end screen; gives the save file as it is when the end screen shows.</summary>
	static string FinishFirstChapterLevel()
	{
		PlayFirstChapterLevel();
		Press(Collect);		// the glass between the robot and the exit
		Assert.True(Hold(KeyCode.RightArrow, () => Manager.levelEnd != null), "the level end screen shows");
		// The save is read as the end screen appears, before the results sequence, so progress is
		// already written by then.
		string save = GameSaveUtility.readFile(BtmGameSave.fileName);
		Assert.True(GameRun.Until(() => Main.levelEndSequencePlaying), "the results shown");
		// The sequence must be over and Next enabled before a button click counts.
		Assert.True(GameRun.Until(() => !Main.levelEndSequencePlaying && Manager.levelEnd.buttonNext.enabled, 1200), "the buttons on");
		return save;
	}

	[Fact]
	public void ReachingTheExitShowsTheLevelEndScreenAndSavesTheProgress()
	{
		string profile = FinishFirstChapterLevel();
		Assert.Equal(BtmLevel.LevelState.Finished, Main.Level.State);
		Assert.Equal("1-1\nFirst steps", Manager.levelEnd.levelTitle.text);
		// This matches the saved text exactly, with no spaces, so a change in the save's JSON
		// format breaks it.
		Assert.Contains("{\"name\":\"chapter1_1\",\"finished\":true", profile);
	}

	[Theory]
	[InlineData(840, "chapter1_2")]	// next
	[InlineData(440, "chapter1_1")]	// retry
	[InlineData(640, null)]			// main menu
	public void TheLevelEndButtonsPlayTheNextLevelRetryOrGoToTheMainMenu(float _buttonX, string _level)
	{
		FinishFirstChapterLevel();
		// The end screen's buttons sit at y 120; x picks the button.
		Click(_buttonX, 120);
		if (_level != null)
		{
			Assert.True(GameRun.Until(() => RobotWaiting() && Manager.levelEnd == null), "a level is played");
			Assert.Equal(_level, Main.Level.Name);
		}
		else
		{
			Assert.True(GameRun.Until(() => Manager.mainMenu && Manager.mainMenu.gameObject.activeInHierarchy), "the main menu shows");
			Assert.Null(Main.Level);
			Assert.Null(Manager.levelEnd);
		}
	}
}
