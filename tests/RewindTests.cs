using UnityEngine;
using Xunit;

public class RewindTests
{
	static Psychobot Robot { get { return BtmMain.Instance.MainPlayer; } }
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
		Press(KeyCode.U);
		Assert.Equal(new[] { 1, 2 }, RobotCell);

		Press(KeyCode.RightArrow);	// the game goes on from there
		Assert.Equal(new[] { 1, 3 }, RobotCell);
	}

	// the undo button (top right) puts back a block the robot drew in: in the level at its cell, out of the inventory
	[Fact]
	public void UndoButtonPutsBackACollectedBlock()
	{
		Play();
		Press((KeyCode)122);	// Z: collect
		GameRun.Frames(60);
		Assert.Null(BtmMain.Instance.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, 1, 8));
		Assert.Equal(1, Robot.Inventory.InventoryActorsNum);

		TestLevels.Click(new Vector3(1150, 670, 0));
		GameRun.Frames(40);
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.Glass, BtmMain.Instance.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, 1, 8).ID);
		Assert.Equal(0, Robot.Inventory.InventoryActorsNum);
		Assert.Equal(new[] { 1, 2 }, RobotCell);
	}
}
