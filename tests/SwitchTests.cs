using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Switches, electricity, doors and timers: small levels from tests/data, loaded as community levels and played.
/// </summary>
public class SwitchTests
{
	// the robot steps next to the proximity switch (its west side): the door with the switch's ID opens; when the robot
	// steps away it closes again, unless the switch is one shot or toggles on each arrival
	[Theory]
	[InlineData("", false)]
	[InlineData(", \"OneShot\": true", true)]
	[InlineData(", \"ToggleActivation\": true, \"ToggleActivationSenseW\": true", true)]
	public void RobotNextToAProximitySwitchOpensTheDoorWithItsID(string _switchParams, bool _staysOpen)
	{
		// Every "W": true} in the file gets the switch's parameters added; Play fails if the text
		// isn't there.
		Levels.Play("switch_proximity_door", "\"W\": true}", "\"W\": true" + _switchParams + "}");
		BtmBlockDoorBase door = Levels.Block<BtmBlockDoorBase>(1, 8);
		Assert.False(door.Activated);
		Levels.Walk(KeyCode.RightArrow, 3);
		Assert.True(Levels.Block<BtmBlockProximitySwitch>(1, 4).IsSwitchActive());
		Assert.True(GameRun.Until(() => door.Activated, 120));
		// Door items grow north: row 3, two rows above the door at row 1.
		Assert.True(GameRun.Until(() => Levels.Block<BtmBlockDoorItem>(3, 8) != null, 120), "the door grows north");
		Levels.Walk(KeyCode.LeftArrow, 2);
		GameRun.Frames(120);
		Assert.Equal(_staysOpen, door.Activated);
		// The cell just above the door holds a door item only while the door stays open.
		Assert.Equal(_staysOpen, Levels.Block<ActorBase>(2, 8) != null);
	}

	// a door growing north breaks the glass block in its way and goes on; an iron block stops it
	[Theory]
	[InlineData(0, 6)]
	[InlineData(1, 2)]
	public void DoorBreaksGlassButStopsAtIron(int _blockID, int _lastItemLi)
	{
		// With block id 0 the items reach row 6; with 1 they stop at row 2, just below the block
		// at row 3.
		Levels.Play("door_block", "{\"id\": 0, \"li\": 3", "{\"id\": " + _blockID + ", \"li\": 3");
		GameRun.Frames(240);
		Assert.IsType<BtmBlockDoorItem>(Levels.Block<ActorBase>(_lastItemLi, 8));
		// No door item past the last one, so the door stopped growing there.
		Assert.False(Levels.Block<ActorBase>(_lastItemLi + 1, 8) is BtmBlockDoorItem);
	}

	// a door with SwitchCount 2 opens once both switches with its ID are on: the robot stands by the sides of both,
	// or by one only when the other is worked from its east side
	[Theory]
	[InlineData("\"S\": true", true)]
	[InlineData("\"E\": true", false)]
	public void DoorOpensWhenItsSwitchCountIsOn(string _secondSwitchSide, bool _opens)
	{
		Levels.Play("two_switches_door", "\"S\": true", _secondSwitchSide);
		BtmBlockDoorBase door = Levels.Block<BtmBlockDoorBase>(1, 8);
		Levels.Walk(KeyCode.RightArrow, 3);
		Assert.True(Levels.Block<BtmBlockSwitch>(1, 4).IsSwitchActive());
		// Until gives false after 120 frames, which is the expected result when the door stays
		// shut.
		Assert.Equal(_opens, GameRun.Until(() => door.Activated, 120));
	}

	// a door on tick channel 1 (a tick a second) is open on the ticks it has set: it changes every second or every two
	[Theory]
	[InlineData("\"Tick3\": true", 60)]
	[InlineData("\"Tick2\": true", 120)]
	public void DoorOnATickChannelOpensOnItsTicks(string _secondTick, int _period)
	{
		Levels.Play("tick_door", "\"Tick3\": true", _secondTick);
		BtmBlockDoorBase door = Levels.Block<BtmBlockDoorBase>(1, 8);
		System.Collections.Generic.List<int> changes = new System.Collections.Generic.List<int>();
		bool open = door.Activated;
		// 500 frames hold about 8 changes with a period of 60 and about 4 with 120, above the 3
		// asserted.
		for (int frame = 0; frame < 500; ++frame)
		{
			GameRun.Frames(1);
			if (door.Activated != open)
			{
				open = door.Activated;
				changes.Add(frame);
			}
		}
		Assert.True(changes.Count >= 3, "door changes " + changes.Count);
		for (int i = 1; i < changes.Count; ++i)
		{
			// One frame of slack either way for where a tick falls in the loop.
			Assert.InRange(changes[i] - changes[i - 1], _period - 1, _period + 1);
		}
	}

	// a battery charges the links joined to it by facing connectors, one after the other
	[Theory]
	[InlineData("", "", true, true)]
	[InlineData("\"co\": 6, \"actor\": {\"ConnectorW\": true}", "\"co\": 6, \"actor\": {\"ConnectorW\": false}", true, false)]
	[InlineData("{\"ConnectorE\": true}", "{\"ConnectorE\": true, \"StartCharged\": false}", false, false)]
	public void BatteryChargesTheLinksJoinedToIt(string _from, string _to, bool _first, bool _second)
	{
		// With no edits the file plays as it is; otherwise _from and _to are a single replacement
		// pair.
		Levels.Play("electric_chain", _from == "" ? new string[0] : new[] { _from, _to });
		// Ten frames for the charge to spread along the chain.
		GameRun.Frames(10);
		Assert.Equal(_first, Levels.Block<BtmBlockElectric>(1, 5).IsCharged());
		Assert.Equal(_second, Levels.Block<BtmBlockElectric>(1, 6).IsCharged());
	}

	// two batteries share a network of links, each by facing connectors; the robot draws in the first (at 1,5, of glass):
	// the link above it, joined to that battery alone (the second battery's connector facing it meets none), is
	// uncharged, the links joined to the second battery stay charged
	[Fact]
	public void LinkJoinedToACollectedBatteryAloneIsUncharged()
	{
		Levels.Play("electric_net");
		GameRun.Frames(10);
		Assert.True(Levels.Block<BtmBlockElectric>(2, 5).IsCharged());
		// Z collects the battery in front of the robot.
		GameRun.Key(KeyCode.Z);
		Assert.True(GameRun.Until(() => Levels.Robot.Inventory.InventoryActorsNum == 1, 120), "battery collected");
		GameRun.Frames(10);
		Assert.False(Levels.Block<BtmBlockElectric>(2, 5).IsCharged());
		Assert.True(Levels.Block<BtmBlockElectric>(1, 6).IsCharged());
		Assert.True(Levels.Block<BtmBlockElectric>(3, 6).IsCharged());
	}

	// the fan blows a cloud into the ghost switch's cell, against the wall behind it: resting there, it turns the
	// switch on (a fan that doesn't blow leaves the switch off)
	[Theory]
	[InlineData("None", true)]
	[InlineData("Blu", false)]
	public void BlockRestingInAGhostSwitchOpensTheDoor(string _fanSwitchID, bool _opens)
	{
		Levels.Play("ghost_switch", "\"SwitchID\": \"None\"", "\"SwitchID\": \"" + _fanSwitchID + "\"");
		BtmBlockDoorBase door = Levels.Block<BtmBlockDoorBase>(1, 8);
		Assert.False(door.Activated);
		Assert.Equal(_opens, GameRun.Until(() => door.Activated, 300));
	}

	// a click on the manual switch turns it on (the door opens), another turns it off
	[Fact]
	public void ClickOnAManualSwitchTogglesTheDoor()
	{
		Levels.Play("manual_switch_door");
		BtmBlockDoorBase door = Levels.Block<BtmBlockDoorBase>(1, 8);
		Levels.Mouse(1, 4);
		GameRun.Frames(2);
		Levels.Click();
		Assert.True(GameRun.Until(() => door.Activated, 120), "door opened");
		Levels.Click();
		Assert.True(GameRun.Until(() => !door.Activated, 120), "door closed");
	}

	// the robot steps while the door still blinks to open (a key frame), then U undoes the step: the door blinks on
	// and opens
	[Fact]
	public void DoorBlinkingToOpenOpensAfterAnUndo()
	{
		Levels.Play("manual_switch_door");
		BtmBlockDoorBase door = Levels.Block<BtmBlockDoorBase>(1, 8);
		GameRun.Key(KeyCode.RightArrow);
		GameRun.Frames(60);	// the undo button shows
		Levels.Mouse(1, 4);
		GameRun.Frames(2);
		Levels.Click();
		GameRun.Key(KeyCode.RightArrow);
		GameRun.Frames(10);
		GameRun.Key(KeyCode.U);
		Assert.True(GameRun.Until(() => Levels.Robot.GlobalCoID == 2, 30), "the step undone");
		Assert.False(door.Activated);
		Assert.True(GameRun.Until(() => door.Activated, 120), "door opened");
	}

	// a door triggered by a shock of the robot opens when the laser hits the robot (not when it shoots the other way)
	[Theory]
	[InlineData(2, true)]
	[InlineData(3, false)]
	public void RobotShockedByTheLaserOpensTheShockDoor(int _laserDirection, bool _opens)
	{
		Levels.Play("shock_door", "\"Direction\": 2", "\"Direction\": " + _laserDirection);
		BtmBlockDoorBase door = Levels.Block<BtmBlockDoorBase>(1, 8);
		Assert.Equal(_opens, GameRun.Until(() => door.Activated, 120));
	}
}

/// <summary>Loads the test levels (tests/data) as community levels and plays them.</summary>
public static class Levels
{
	/// <summary>
	/// Starts the game, puts tests/data/NAME.txt alone in the community levels folder and plays it from the community
	/// screen of the main menu. _edits: pairs of text to replace in the level file and their replacement (a variant).
	/// </summary>
	public static BtmLevel Play(string _name, params string[] _edits)
	{
		GameRun.ToMainMenu();
		string folder = BtmLevelFactory.CheckCommunityFolderCreated();
		// Every .txt is removed first, so the community screen's Play button starts this level
		// alone.
		foreach (string file in Directory.GetFiles(folder, "*.txt"))
		{
			File.Delete(file);
		}
		string text = File.ReadAllText(Path.Combine(TestLevels.Data, _name + ".txt"));
		// Edits are taken two by two, and an odd last entry is ignored. Each search text must be
		// in the file, so a stale variant fails instead of playing the unedited level.
		for (int i = 0; i + 1 < _edits.Length; i += 2)
		{
			Assert.Contains(_edits[i], text);
			text = text.Replace(_edits[i], _edits[i + 1]);
		}
		File.WriteAllText(Path.Combine(folder, _name + ".txt"), text);

		Manager.mainMenu.goToScreen(MainMenuScreen.Main);	// past the title
		GameRun.Frames(60);
		Manager.mainMenu.goToScreen(MainMenuScreen.Community);	// the main screen's Community button
		GameRun.Frames(60);
		Host.PressGuiButton("Play");
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level != null && BtmMain.Instance.Level.Activated), "level plays");
		Assert.Equal(_name, BtmMain.Instance.Level.Name);
		File.Delete(Path.Combine(folder, _name + ".txt"));	// read: the folder is left as it was found, empty
		Assert.NotNull(Block<ActorBase>(0, 0));	// the test levels' floor: the level file was read
		// The robot's portal appears and then the robot leaves it, so the tests start with a robot
		// that waits for input.
		Assert.True(GameRun.Until(() => Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_PortalAppearing, 120), "robot's portal");
		Assert.True(GameRun.Until(() => Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting, 120), "robot out of its portal");
		return BtmMain.Instance.Level;
	}

	public static T Block<T>(int _li, int _co) where T : ActorBase
	{
		// The cast throws when the cell holds an actor of another type; an empty cell gives null.
		return (T)BtmMain.Instance.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, _li, _co);
	}

	public static Psychobot Robot
	{
		get { return BtmMain.Instance.MainPlayer; }
	}

	/// <summary>Puts the mouse on the cell's centre.</summary>
	public static void Mouse(int _li, int _co)
	{
		float x, y;
		BtmGridUtil.SnapToGrid(_li, _co, out x, out y);
		// The grid cell's centre, turned into a screen point through the main camera.
		Host.mousePosition = BtmMain.Instance.MainCamera.m_MainCamera.WorldToScreenPoint(new Vector3(x, y, 0f));
	}

	public static void Click()
	{
		Host.SetMouseButton(0, true);
		GameRun.Frames(2);
		Host.SetMouseButton(0, false);
		GameRun.Frames(2);
	}

	/// <summary>Moves the classic (keyboard) cursor cell by cell with the arrow keys onto the cell.</summary>
	public static void Cursor(int _li, int _co)
	{
		// At most 40 steps of one cell each, first along the row, then up or down.
		for (int i = 0; i < 40; ++i)
		{
			BtmCellID cell = BtmGridUtil.GetCellID(Manager.input.InputWorldPositionX, Manager.input.InputWorldPositionY);
			if (cell.y == _li && cell.x == _co)
			{
				return;
			}
			GameRun.Key(cell.x < _co ? KeyCode.RightArrow : cell.x > _co ? KeyCode.LeftArrow : cell.y < _li ? KeyCode.UpArrow : KeyCode.DownArrow);
			// 20 frames for the cursor to settle before its cell is read again.
			GameRun.Frames(20);
		}
		Assert.Fail("cursor on " + _li + "," + _co);
	}

	/// <summary>Holds the key until the robot stands on the column _co (or fails after 5 s).</summary>
	public static void Walk(KeyCode _key, int _co)
	{
		Host.SetKey(_key, true);
		// 300 frames: 5 s at 60 frames a second.
		bool arrived = GameRun.Until(() => Robot.GlobalCoID == _co, 300);
		Host.SetKey(_key, false);
		Assert.True(arrived, "robot at column " + _co + ", stands at " + Robot.GlobalCoID);
		// The robot may still be finishing its step after the key is released; the result of this
		// wait is not asserted.
		GameRun.Until(() => Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting, 60);
	}
}
