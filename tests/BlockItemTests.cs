using UnityEngine;
using Xunit;

// Memory blocks, triggers, manual break, inventory cleaner, screen backgrounds
public class BlockItemTests
{
	const KeyCode CollectKey = KeyCode.Z;

	static ActorBase At(int _li, int _co)
	{
		return BtmMain.Instance.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, _li, _co);
	}

	static BtmAlimentaryStack Inventory
	{
		get { return BtmMain.Instance.MainPlayer.Inventory; }
	}

	// the screen point of a cell of the 11 x 7 test levels (102.86 pixels a cell, column 5 row 3 at the centre)
	static void Click(int _li, int _co)
	{
		// 720 / 7 = 102.86 pixels a cell on a 1280 x 720 screen, rows growing upward: cell (1,9)
		// is at 640 + 4 × 102.86 = 1051.4, 360 - 2 × 102.86 = 154.3.
		Host.mousePosition = new Vector3(640f + (_co - 5) * 720f / 7f, 360f + (_li - 3) * 720f / 7f, 0f);
		// The press and the release fall in separate frames, so the game sees both.
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	// the robot draws in the glass, then the memory block behind it, which takes its own slot; walking right, it
	// steps on the trigger (DiscoverFence: the fence's faceblock is unlocked), then into the inventory cleaner's
	// beam, which empties its inventory but for the memory block; the cleaner beside consumed the glass in its beam
	[Fact]
	public void MemoryBlockTriggerAndInventoryCleanerOnTheRobotsWay()
	{
		TestLevelPlay.Play("blk_items");
		// The glass that stood in the cleaner's beam is gone.
		Assert.Null(At(1, 7));
		Assert.NotNull(At(1, 9));	// iron, out of the beams
		BtmBlockMemory memory = (BtmBlockMemory)At(1, 3);
		Assert.Equal(BtmBlockMemory.eMemoryType.T, memory.MemoryType);
		GameRun.Key(CollectKey);
		Assert.True(GameRun.Until(() => Inventory.InventoryActorsNum == 1, 60), "the glass in the inventory");
		// The glass takes an ordinary inventory place; memory slot 1 is still empty.
		Assert.Null(Inventory.GetMemoryBlock(1));
		GameRun.Frames(30);
		GameRun.Key(CollectKey);
		Assert.True(GameRun.Until(() => Inventory.GetMemoryBlock(1) == memory, 120), "the memory block in its slot");
		// The memory block is not counted among the inventory's actors.
		Assert.Equal(1, Inventory.InventoryActorsNum);
		Assert.Equal(FaceblockState.Locked, BtmGameProfile.current.faceblocks[BtmBlockPalette.PaletteSlot.Fence]);

		Host.SetKey(KeyCode.RightArrow, true);
		Psychobot robot = BtmMain.Instance.MainPlayer;
		Assert.True(GameRun.Until(() => BtmGameProfile.current.faceblocks[BtmBlockPalette.PaletteSlot.Fence] != FaceblockState.Locked, 120), "the trigger unlocks the fence");
		// The trigger is met at column 4, with the glass still carried.
		Assert.Equal(4, robot.GlobalCoID);
		Assert.Equal(1, Inventory.InventoryActorsNum);
		Assert.True(GameRun.Until(() => Inventory.InventoryActorsNum == 0, 120), "the beam empties the inventory");
		Host.SetKey(KeyCode.RightArrow, false);
		// The cleaner's beam empties the inventory but leaves the memory slot.
		Assert.Same(memory, Inventory.GetMemoryBlock(1));
	}

	// a click on the manual break block breaks it; a click on another block doesn't
	[Fact]
	public void ManualBreakBreaksOnClick()
	{
		TestLevelPlay.Play("blk_items");
		Click(1, 9);
		GameRun.Frames(10);
		// A click on the iron beside leaves it.
		Assert.NotNull(At(1, 9));
		BtmBlockManualBreak block = (BtmBlockManualBreak)At(2, 9);
		Click(2, 9);
		GameRun.Frames(10);
		Assert.Null(At(2, 9));
		Assert.False(block.isAlive);
	}

	// each screen of the level gets its background from its spawner in the level file, centred on it
	[Fact]
	public void EachScreenSpawnsItsBackground()
	{
		TestLevelPlay.Play("blk_screens");
		BtmLevel level = BtmMain.Instance.Level;
		for (int co = 0; co < 2; ++co)
		{
			BtmLevelScreen screen = level.GetScreenAt(0, co);
			ScreenBackgroundSpawner spawner = screen.AttachedBackground;
			Assert.Same(screen, spawner.AttachedScreen);
			Assert.Same(spawner, screen.GetBackgroundSpawner());
			float x, y;
			screen.GetCenterPos(out x, out y);
			Assert.NotNull(spawner.ScreenBackground);
			// z is zeroed on both sides, so only the centring in x and y is checked, whatever
			// depth the background has.
			Assert.Equal(new Vector3(x, y, 0f), spawner.ScreenBackground.transform.position with { z = 0f });
			Assert.Equal(Color.white, screen.AmbiantColor);
		}
	}
}
