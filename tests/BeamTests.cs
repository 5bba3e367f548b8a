using UnityEngine;
using Xunit;

/// <summary>
/// Lasers and mirrors, fans, magnets and pipes: small levels from tests/data, loaded and played.
/// </summary>
public class BeamTests
{
	// the robot walks east into the entrance whose mouth faces west: the pipes take it to the other entrance, which lets it
	// out east; with a pipe of the way turned away, the entrance leads nowhere and the robot can't go in
	[Theory]
	[InlineData("{}", 7)]
	[InlineData("{\"PipeW\": false, \"PipeN\": true}", 3)]
	public void RobotWalkingIntoAPipeEntranceComesOutOfTheOtherEnd(string _middlePipe, int _co)
	{
		// The middle pipe at row 2, column 5: "{}" leaves its text as it is, the other case turns
		// it north-south so its west end is shut.
		Levels.Play("pipe_robot", "\"li\": 2, \"co\": 5, \"actor\": {}", "\"li\": 2, \"co\": 5, \"actor\": " + _middlePipe);
		Levels.Walk(KeyCode.RightArrow, 3);
		// A two-frame tap after the walk steps the robot into the entrance.
		Host.SetKey(KeyCode.RightArrow, true);
		GameRun.Frames(2);
		Host.SetKey(KeyCode.RightArrow, false);
		// The pipe trip takes many frames, hence 300; the message gives where the robot stopped.
		Assert.True(GameRun.Until(() => Levels.Robot.GlobalCoID == _co && Levels.Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting, 300), "robot at " + Levels.Robot.GlobalLiID + "," + Levels.Robot.GlobalCoID + " " + Levels.Robot.MovesHandlerState);
		Assert.Equal(1, Levels.Robot.GlobalLiID);
		Assert.True(Levels.Robot.Visible);
		// The robot stands only once the block manager has finished moving it through the pipes.
		Assert.False(BtmMain.Instance.Level.BlockManager.PipeMoveHandlingOccuring);
	}

	// a pipe in the screen's border void shows only what stands in the screen: its left part, image and quad, is cut
	// off
	[Fact]
	public void PipeInTheBorderVoidIsCutOff()
	{
		// The void border widens from 0 to 1, and a north-south pipe is put at row 3, column 0,
		// ahead of block 33.
		Levels.Play("pipe_robot", "\"voidw\": 0", "\"voidw\": 1", "{\"id\": 33, \"li\": 1, \"co\": 4,",
			"{\"id\": 32, \"li\": 3, \"co\": 0, \"actor\": {\"PipeN\": true, \"PipeS\": true, \"PipeW\": false, \"PipeE\": false}}, {\"id\": 33, \"li\": 1, \"co\": 4,");
		tk2dBaseSprite sprite = Levels.Block<BtmBlockPipe>(3, 0).AnimSprite;
		// -0.5 + 0.23 = -0.27: the quad loses the 0.23 of its width left of the screen, and its
		// texture the same 0.23 (vertex 0 is the bottom-left corner).
		Assert.Equal(-0.27f, sprite.GetVertex(0).x, 3);
		Assert.Equal(0.23f, sprite.GetUV(0).x, 3);
		// The right edge, vertex 1, keeps the uncut half width.
		Assert.Equal(0.5f, sprite.GetVertex(1).x, 3);
	}

	// the laser shoots east into a mirror under the receiver: LeftTop turns the beam north, RightTop doesn't take it
	[Theory]
	[InlineData("LeftTop", true)]
	[InlineData("RightTop", false)]
	public void LaserReflectedByAMirrorActivatesTheReceiverThatOpensTheDoor(string _mirror, bool _lit)
	{
		// The mirror's name gives the enum value written into the level's Direction.
		int direction = (int)System.Enum.Parse<BtmBlockLaserMirror.eMirrorDirection>(_mirror);
		Levels.Play("laser_mirror_receiver", "\"co\": 5, \"actor\": {\"Direction\": 0}", "\"co\": 5, \"actor\": {\"Direction\": " + direction + "}");
		BtmBlockReceiver receiver = Levels.Block<BtmBlockReceiver>(4, 5);
		BtmBlockDoorBase door = Levels.Block<BtmBlockDoorBase>(1, 8);
		// Until gives false once 120 frames pass, which is what the RightTop case expects.
		Assert.Equal(_lit, GameRun.Until(() => receiver.IsSwitchActive() && door.Activated, 120));
	}

	// the robot walking east can't cross the laser beam that shines down before it (it can when the laser is off)
	[Theory]
	[InlineData("None", 4)]
	[InlineData("Red", 8)]
	public void LaserBeamStopsTheRobot(string _laserSwitchID, int _co)
	{
		Levels.Play("laser_robot", "\"SwitchID\": \"None\"", "\"SwitchID\": \"" + _laserSwitchID + "\"");
		// The laser gets 30 frames to shine before the robot starts walking.
		GameRun.Frames(30);
		Host.SetKey(KeyCode.RightArrow, true);
		GameRun.Frames(180);
		Host.SetKey(KeyCode.RightArrow, false);
		GameRun.Frames(30);
		// With no switch the laser is on and stops the robot at 4; waiting for the red switch it
		// stays off and the robot reaches the wall at 8.
		Assert.Equal(_co, Levels.Robot.GlobalCoID);
	}

	// the antenna's high voltage beam reaches a receiver that reacts to it (not to one waiting for a laser)
	[Theory]
	[InlineData(7, true)]
	[InlineData(5, false)]
	public void AntennaBeamActivatesTheReceiverThatOpensTheDoor(int _reactionElement, bool _opens)
	{
		// 7 is the receiver's value as written in the level; any other one doesn't react to the
		// antenna.
		Levels.Play("antenna_receiver", "\"ReactionElement\": 7", "\"ReactionElement\": " + _reactionElement);
		BtmBlockDoorBase door = Levels.Block<BtmBlockDoorBase>(1, 8);
		Assert.Equal(_opens, GameRun.Until(() => door.Activated, 120));
	}

	// a fan blows east: the cloud flies off until the wall (a fan waiting for a switch doesn't blow)
	[Theory]
	[InlineData("None", 7)]
	[InlineData("Red", 5)]
	public void FanBlowsTheCloudToTheWall(string _switchID, int _cloudCo)
	{
		// As with the laser: "None" blows at once, "Red" waits for a switch and the cloud stays at
		// 5.
		Levels.Play("fan_cloud", "\"SwitchID\": \"None\"", "\"SwitchID\": \"" + _switchID + "\"");
		GameRun.Frames(180);
		Assert.Equal(eMaterial.Cloud, Levels.Block<BtmBlockBase>(1, _cloudCo).Material);
	}

	// a magnet facing west draws the iron block (and a pipe) to it; a glass block there stays
	[Theory]
	[InlineData(1, eMaterial.Iron, 7)]
	[InlineData(32, eMaterial.Pipe, 7)]
	[InlineData(0, eMaterial.Glass, 4)]
	public void MagnetDrawsIronToIt(int _blockID, eMaterial _material, int _co)
	{
		// The block at row 1, column 4 is swapped for the block of that id.
		Levels.Play("magnet_iron", "{\"id\": 1, \"li\": 1, \"co\": 4", "{\"id\": " + _blockID + ", \"li\": 1, \"co\": 4");
		GameRun.Frames(180);
		Assert.Equal(_material, Levels.Block<BtmBlockBase>(1, _co).Material);
		// Standing at its cell, not merely passing through it when the frames run out.
		Assert.False(Levels.Block<BtmBlockBase>(1, _co).IsMoving());	// it stands there
	}

	// a pipe running north-south between two voids is held there: the magnet doesn't draw it (it draws one with a
	// void above only)
	[Theory]
	[InlineData(3, 4, 1, 4, 4)]
	[InlineData(3, 4, 1, 3, 7)]
	public void PipeBetweenVoidsAboveAndBelowStays(int _li1, int _co1, int _li2, int _co2, int _co)
	{
		// The block 10 moves from row 1 to row 2, and the iron becomes a north-south pipe at (2,4)
		// between two voids. Rows grow upward, so (3,4) is above it; (1,4) is below it, (1,3)
		// isn't.
		Levels.Play("magnet_iron", "{\"id\": 10, \"li\": 1", "{\"id\": 10, \"li\": 2",
			"{\"id\": 1, \"li\": 1, \"co\": 4, \"actor\": {}}", "{\"id\": 32, \"li\": 2, \"co\": 4, \"actor\": {\"PipeN\": true, \"PipeS\": true, \"PipeW\": false, \"PipeE\": false}}, "
			+ "{\"id\": 42, \"li\": " + _li1 + ", \"co\": " + _co1 + ", \"actor\": {}}, {\"id\": 42, \"li\": " + _li2 + ", \"co\": " + _co2 + ", \"actor\": {}}");
		GameRun.Frames(180);
		Assert.Equal(eMaterial.Pipe, Levels.Block<BtmBlockBase>(2, _co).Material);
	}

	// a magnet facing up into nothing: the robot draws the iron block in and shoots it east, where it stops against
	// the magnet
	[Fact]
	public void IronShotPastAMagnetWhoseBeamReachesNothing()
	{
		// The magnet's Direction goes from 2 to 0.
		Levels.Play("magnet_iron", "\"Direction\": 2", "\"Direction\": 0");
		GameRun.Key(KeyCode.Z);
		Assert.True(GameRun.Until(() => Levels.Robot.Inventory.InventoryActorsNum == 1, 120), "iron collected");
		// The robot settles after collecting before X shoots the block.
		GameRun.Frames(30);
		GameRun.Key(KeyCode.X);
		GameRun.Frames(120);
		Assert.Equal(eMaterial.Iron, Levels.Block<BtmBlockBase>(1, 7).Material);
	}
}
