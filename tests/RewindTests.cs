using UnityEngine;
using Xunit;

public class RewindTests
{
	static Psychobot Robot { get { return BtmMain.Instance.MainPlayer; } }
	/// <summary>
	/// Row first, then column, the same order as the expected arrays in the asserts.
	/// </summary>
	static int[] RobotCell { get { return new[] { Robot.GlobalLiID, Robot.GlobalCoID }; } }

	// the floor level played from the community screen: the robot at row 1, column 2, a glass block at column 8
	static void Play()
	{
		TestLevels.Put("floor", "t-floor");
		TestLevels.OpenFromCommunityScreen("Play");
		GameRun.Frames(60);
		Assert.Equal(new[] { 1, 2 }, RobotCell);
	}

	static void Press(KeyCode _key)
	{
		GameRun.Key(_key);
		// 40 frames let the move or the undo finish before the next key or assert.
		GameRun.Frames(40);
	}

	// each U brings the robot back to the cell it left, one move at a time, until no key frame is left (the undo
	// button hides)
	[Fact]
	public void UKeyUndoesTheMovesOneByOne()
	{
		Play();
		Assert.False(BtmRewind.instance.hasKeyframe);
		Press(KeyCode.RightArrow);
		Press(KeyCode.RightArrow);
		Assert.Equal(new[] { 1, 4 }, RobotCell);
		Assert.True(Manager.ingameButtons.buttonUndo.visible);

		Press(KeyCode.U);
		Assert.Equal(new[] { 1, 3 }, RobotCell);
		Press(KeyCode.U);
		Assert.Equal(new[] { 1, 2 }, RobotCell);
		Assert.False(BtmRewind.instance.hasKeyframe);
		Assert.False(Manager.ingameButtons.buttonUndo.visible);
		// With no key frame left, a further U leaves the robot on its cell.
		Press(KeyCode.U);
		Assert.Equal(new[] { 1, 2 }, RobotCell);

		Press(KeyCode.RightArrow);	// the game goes on from there
		Assert.Equal(new[] { 1, 3 }, RobotCell);
	}

	// the undo button (top right) takes back a shot (the block back in the inventory) then the collect (the block
	// back at its cell)
	[Fact]
	public void UndoButtonTakesBackAShotAndACollect()
	{
		Play();
		Press(KeyCode.Z);	// collect the glass block in front
		GameRun.Frames(60);
		Assert.Null(Glass(1, 8));
		Assert.Equal(1, Robot.Inventory.InventoryActorsNum);
		Press(KeyCode.X);	// shoot it back
		GameRun.Frames(60);
		Assert.Equal(0, Robot.Inventory.InventoryActorsNum);
		Assert.NotNull(Glass(1, 10));	// it flies to the end of the line

		// Each click on this screen point undoes one step, newest first: the shot, then the
		// collect.
		TestLevels.Click(new Vector3(1150, 670, 0));
		GameRun.Frames(40);
		Assert.Equal(1, Robot.Inventory.InventoryActorsNum);
		Assert.Null(Glass(1, 10));
		TestLevels.Click(new Vector3(1150, 670, 0));
		GameRun.Frames(40);
		Assert.Equal(0, Robot.Inventory.InventoryActorsNum);
		Assert.NotNull(Glass(1, 8));
		Assert.Equal(new[] { 1, 2 }, RobotCell);
	}

	static ActorBase Glass(int _li, int _co)
	{
		ActorBase actor = BtmMain.Instance.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, _li, _co);
		// Null also when a block of another kind sits on the cell, so the asserts see glass only.
		return actor != null && actor.ID == (int)BtmBlockPalette.PaletteSlot.Glass ? actor : null;
	}
}
