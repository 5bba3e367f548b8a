using System.IO;
using Boomlagoon.Json;
using UnityEngine;
using Xunit;

public class EditorTests
{
	static BtmLevel Level { get { return BtmMain.Instance.Level; } }

	// the screen point of a cell's centre
	static Vector3 Cell(int _li, int _co)
	{
		// A cell is one world unit; + 0.5 aims at its centre.
		return BtmMain.Instance.MainCamera.m_MainCamera.WorldToScreenPoint(new Vector3(_co + 0.5f, _li + 0.5f, 0f));
	}

	static ActorBase At(BtmLayer.eBtmLayerType _layer, int _li, int _co)
	{
		return Level.GetActorAt(_layer, _li, _co);
	}

	// turns the mouse wheel (forward, or back: _wheel < 0) until the editor's inventory selects the block _slot
	static void SelectBlock(BtmBlockPalette.PaletteSlot _slot, float _wheel = 0.1f)
	{
		Assert.True(GameRun.Until(() =>
		{
			// The wheel turns every frame until the wanted block is selected, then stops in that
			// same frame.
			Host.SetAxis("Mouse ScrollWheel", Level.editor.EditingInventory.SelectedActor().ID == (int)_slot ? 0f : _wheel);
			return Level.editor.EditingInventory.SelectedActor().ID == (int)_slot;
		}, 200), "selected " + _slot);
		// The axis is zeroed with one more frame, so the wheel moves nothing on.
		Host.SetAxis("Mouse ScrollWheel", 0f);
		Host.Frame();
	}

	// a new community level from the community screen: blocks placed and removed by layer, saved from the
	// editor's save menu (its L button and IMGUI Save button), played (F5) and edited again
	[Fact]
	public void NewLevelIsBuiltSavedAndPlayed()
	{
		TestLevels.Put(null, null);
		TestLevels.OpenFromCommunityScreen("New level");
		Assert.True(Level.IsInEditMode());
		int block = Level.editor.EditingInventory.SelectedActor().ID;
		Assert.Equal(BtmLayer.eBtmLayerType.BLT_Physics, Level.editor.EditingLayer);

		TestLevels.Click(Cell(5, 5));
		TestLevels.Click(Cell(5, 6));
		// Button 1 is the right button.
		TestLevels.Click(Cell(5, 6), 1);		// right click removes
		Assert.Equal(block, At(BtmLayer.eBtmLayerType.BLT_Physics, 5, 5).ID);
		Assert.Null(At(BtmLayer.eBtmLayerType.BLT_Physics, 5, 6));

		SelectBlock(BtmBlockPalette.PaletteSlot.PlayerSpawn);
		Assert.Equal(BtmLayer.eBtmLayerType.BLT_Player, Level.editor.EditingLayer);
		TestLevels.Click(Cell(6, 5));
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.PlayerSpawn, At(BtmLayer.eBtmLayerType.BLT_Player, 6, 5).ID);
		// The spawn goes to the player layer only; the physics cell stays empty.
		Assert.Null(At(BtmLayer.eBtmLayerType.BLT_Physics, 6, 5));

		BtmMenuSaveLoad menu = BtmMain.Instance.MenuManager.GetMenuOfType<BtmMenuSaveLoad>();
		// 1037 / 1280 = 81%, 36 / 720 = 5%.
		TestLevels.Click(new Vector3(1037, 36, 0));	// the editor's L button (81% of the width, 5% of the height)
		Assert.True(menu.Visible);
		Host.PressGuiButton("Save");
		GameRun.Frames(5);
		Assert.False(menu.Visible);
		string saved = JsonObject.Parse(File.ReadAllText(TestLevels.PathOf("unnamed"))).ToString();
		// Layer 0 holds the placed block, layer 1 the spawn (saved as id 39).
		Assert.Contains("{\"id\":0,\"items\":[{\"id\":" + block + ",\"li\":5,\"co\":5,\"actor\":{}}]}", saved);
		Assert.Contains("{\"id\":1,\"items\":[{\"id\":39,\"li\":6,\"co\":5,\"actor\":{}}]}", saved);
		Assert.Equal(block, At(BtmLayer.eBtmLayerType.BLT_Physics, 5, 5).ID);	// the reloaded level, edited on
		Assert.True(Level.IsInEditMode());
		TestLevels.Click(Cell(5, 7));
		Assert.Equal(block, At(BtmLayer.eBtmLayerType.BLT_Physics, 5, 7).ID);

		// test play: F5 saves the level and plays it from the first empty cell; F5 again edits it
		File.Delete(TestLevels.PathOf("unnamed"));
		GameRun.Key(KeyCode.F5);
		GameRun.Frames(10);
		Assert.Equal(BtmLevel.LevelMode.Test, Level.Mode);
		Assert.False(Level.IsInEditMode());
		Assert.True(File.Exists(TestLevels.PathOf("unnamed")));
		Assert.True(Level.Player.Visible);
		Assert.Equal(new[] { 3, 3 }, new[] { Level.Player.GlobalLiID, Level.Player.GlobalCoID });
		GameRun.Key(KeyCode.F5);
		GameRun.Frames(10);
		Assert.True(Level.IsInEditMode());
		Assert.False(Level.Player.Visible);
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.PlayerSpawn, At(BtmLayer.eBtmLayerType.BLT_Player, 6, 5).ID);
	}

	// the editor's L button opens the save menu; from there the load menu lists the community levels and opens one
	[Fact]
	public void LoadMenuOpensACommunityLevel()
	{
		TestLevels.Put("two-screens", "t-level");
		TestLevels.OpenFromCommunityScreen("New level");
		BtmMenuSaveLoad menu = BtmMain.Instance.MenuManager.GetMenuOfType<BtmMenuSaveLoad>();
		TestLevels.Click(new Vector3(1037, 36, 0));	// L
		Host.PressGuiButton("Switch to load menu");
		GameRun.Frames(1);
		Host.PressGuiButton("Community");
		GameRun.Frames(1);
		Host.PressGuiButton("t-level");
		GameRun.Frames(10);
		Assert.False(menu.Visible);
		Assert.Equal("t-level", Level.Name);
		Assert.Equal(BtmLevel.LevelType.Community, Level.Type);
		Assert.True(Level.IsInEditMode());
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.Wood, At(BtmLayer.eBtmLayerType.BLT_Physics, 1, 14).ID);
	}

	// in tweak mode (the Twk button) a click on a block opens the tweak menu, whose toggles set the block's
	// properties; the level saves them
	[Fact]
	public void TweakMenuSetsABlocksPropertyThatIsSaved()
	{
		TestLevels.Put(null, null);
		TestLevels.OpenFromCommunityScreen("New level");
		SelectBlock(BtmBlockPalette.PaletteSlot.Glass, -0.1f);
		TestLevels.Click(Cell(5, 5));
		BtmMenuTweak tweak = BtmMain.Instance.MenuManager.GetMenuOfType<BtmMenuTweak>();
		// The button's click also tweaks the cell under it; this first Done closes that menu.
		TestLevels.Click(new Vector3(1126, 36, 0));	// Twk (88% of the width): the click tweaks what is under it too
		Host.PressGuiButton("Done");
		GameRun.Frames(1);
		TestLevels.Click(Cell(5, 5));
		Assert.True(tweak.Visible);
		Host.PressGuiButton("StickN");
		GameRun.Frames(1);
		Host.PressGuiButton("Done");
		GameRun.Frames(1);
		Assert.False(tweak.Visible);
		Assert.True(((BtmBlockBase)At(BtmLayer.eBtmLayerType.BLT_Physics, 5, 5)).StickN);

		TestLevels.Click(new Vector3(1037, 36, 0));	// L
		Host.PressGuiButton("Save");
		GameRun.Frames(5);
		Assert.Contains("\"li\":5,\"co\":5,\"actor\":{\"StickN\":true}", JsonObject.Parse(File.ReadAllText(TestLevels.PathOf("unnamed"))).ToString());
	}

	// F6 leaves the editor for a play of the level: the robot comes out of the level's spawn; the edit corner
	// button (top left) goes back to the editor
	[Fact]
	public void F6PlaysTheLevelFromItsSpawn()
	{
		TestLevels.Put("floor", "t-floor");
		TestLevels.OpenFromCommunityScreen("Edit");
		GameRun.Key(KeyCode.F6);
		GameRun.Frames(60);
		Assert.Equal(BtmLevel.LevelMode.Play, Level.Mode);
		Assert.False(Level.IsInEditMode());
		Assert.True(Level.Player.Visible);
		Assert.Equal(new[] { 1, 2 }, new[] { Level.Player.GlobalLiID, Level.Player.GlobalCoID });

		// The edit corner button, top left.
		TestLevels.Click(new Vector3(50, 670, 0));
		GameRun.Frames(10);
		Assert.True(Level.IsInEditMode());
		Assert.False(Level.Player.Visible);
	}

	// Shift+C copies the current screen, Shift+V pastes it in another one: the same blocks at the same places
	[Fact]
	public void CopiedScreenIsPastedInAnother()
	{
		TestLevels.Put("floor", "t-floor");
		TestLevels.OpenFromCommunityScreen("Edit");
		Host.SetKey(KeyCode.LeftShift, true);
		GameRun.Key(KeyCode.C);
		Host.SetKey(KeyCode.LeftShift, false);
		GameRun.Key(KeyCode.RightArrow);
		Host.SetKey(KeyCode.LeftShift, true);
		GameRun.Key(KeyCode.V);
		Host.SetKey(KeyCode.LeftShift, false);
		GameRun.Frames(2);
		Assert.Equal(1, Level.CurrentScreen.ID.x);
		Assert.False(Level.CurrentScreen.EditorEmpty);
		for (int co = 0; co < 11; ++co)
			Assert.Equal((int)BtmBlockPalette.PaletteSlot.Obsidian, At(BtmLayer.eBtmLayerType.BLT_Physics, 0, 11 + co).ID);
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.Glass, At(BtmLayer.eBtmLayerType.BLT_Physics, 1, 19).ID);
		Assert.Null(At(BtmLayer.eBtmLayerType.BLT_Player, 1, 13));	// the player spawn is not copied
	}

	// the Add/Del button (12% of the width) swaps the mouse buttons: the left one removes, the right one places
	[Fact]
	public void DeleteModeSwapsTheMouseButtons()
	{
		TestLevels.Put(null, null);
		TestLevels.OpenFromCommunityScreen("New level");
		int block = Level.editor.EditingInventory.SelectedActor().ID;
		// The Add/Del button: 154 / 1280 = 12%.
		TestLevels.Click(new Vector3(154, 36, 0));
		TestLevels.Click(Cell(5, 5), 1);
		Assert.Equal(block, At(BtmLayer.eBtmLayerType.BLT_Physics, 5, 5).ID);
		TestLevels.Click(Cell(5, 5));
		Assert.Null(At(BtmLayer.eBtmLayerType.BLT_Physics, 5, 5));
	}

	// a middle click picks a block of the level: the next ones placed are the same block with the same properties
	[Fact]
	public void MiddleClickPicksABlockWithItsProperties()
	{
		TestLevels.Put("two-screens", "t-level");
		TestLevels.OpenFromCommunityScreen("Edit");
		GameRun.Key(KeyCode.LeftArrow);		// on to the first screen (the level opens on the last one edited)
		GameRun.Frames(10);
		// Button 2 is the middle button.
		TestLevels.Click(Cell(1, 6), 2);	// the glass block that sticks east
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.Glass, Level.editor.EditingInventory.SelectedActor().ID);
		TestLevels.Click(Cell(3, 4));
		BtmBlockBase copy = (BtmBlockBase)At(BtmLayer.eBtmLayerType.BLT_Physics, 3, 4);
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.Glass, copy.ID);
		Assert.True(copy.StickE);
	}

	// a screen added left of the first one shifts the level one screen right: its blocks, and their saved cells
	[Fact]
	public void ScreenAddedLeftOfTheFirstShiftsTheLevel()
	{
		TestLevels.Put("floor", "t-floor");
		TestLevels.OpenFromCommunityScreen("Edit");
		GameRun.Key(KeyCode.LeftArrow);
		GameRun.Frames(10);
		// The left arrow on the first screen makes a new one, and the level shifts one screen
		// right.
		Assert.Equal(0, Level.CurrentScreen.ID.x);
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.Glass, At(BtmLayer.eBtmLayerType.BLT_Physics, 1, 19).ID);
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.PlayerSpawn, At(BtmLayer.eBtmLayerType.BLT_Player, 1, 13).ID);
		int block = Level.editor.EditingInventory.SelectedActor().ID;
		TestLevels.Click(Cell(2, 4));

		BtmLevelFactory.SaveLevel(Level);
		string saved = JsonObject.Parse(File.ReadAllText(TestLevels.PathOf("t-floor"))).ToString();
		Assert.Contains("{\"li\":0,\"co\":0,\"layers\":[{\"id\":0,\"items\":[{\"id\":" + block + ",\"li\":2,\"co\":4,", saved);
		// 11 columns on: the glass from column 8 is at 19, the spawn from 2 at 13.
		Assert.Contains("{\"id\":0,\"li\":1,\"co\":19,\"actor\":{}}", saved);
		Assert.Contains("{\"id\":39,\"li\":1,\"co\":13,\"actor\":{}}", saved);
	}

	// a layer selected (as the layer button does) selects a block of that layer; the physics layer again the
	// block edited there before
	[Fact]
	public void SelectedLayerSelectsABlockOfThatLayer()
	{
		TestLevels.Put(null, null);
		TestLevels.OpenFromCommunityScreen("New level");
		int block = Level.editor.BlockID;
		// The editor's controller is a private field, read by reflection.
		BtmEditorController controller = (BtmEditorController)typeof(BtmEditor).GetField("m_editorController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Level.editor);
		Assert.True(controller.SelectLayer(BtmLayer.eBtmLayerType.BLT_Player, null));
		Assert.Equal(BtmLayer.eBtmLayerType.BLT_Player, Level.editor.EditingLayer);
		Assert.True(BtmFactory.IsVisibleID(Level, BtmLayer.eBtmLayerType.BLT_Player, Level.editor.BlockID));
		Assert.True(controller.SelectLayer(BtmLayer.eBtmLayerType.BLT_Physics, null));
		Assert.Equal(BtmLayer.eBtmLayerType.BLT_Physics, Level.editor.EditingLayer);
		Assert.Equal(block, Level.editor.BlockID);
	}

	// the save menu's skin buttons set the level's ground skin, save the level and open it again: the void border
	// round its screens takes the skin
	[Fact]
	public void SkinButtonSavesTheLevelWithItsGroundSkin()
	{
		TestLevels.Put(null, null);
		TestLevels.OpenFromCommunityScreen("New level");
		TestLevels.Click(new Vector3(1037, 36, 0));	// L
		Host.PressGuiButton("Slime Skin");
		GameRun.Frames(5);
		Assert.Contains("\"groundSkin\":45,", JsonObject.Parse(File.ReadAllText(TestLevels.PathOf("unnamed"))).ToString());
		Assert.Equal(BtmBlockPalette.PaletteSlot.VoidSlime, Level.GroundSkin);
		// The border void is made from the slime void's model.
		Assert.Same(BtmFactory.GetActorModel((int)BtmBlockPalette.PaletteSlot.VoidSlime), At(BtmLayer.eBtmLayerType.BLT_Physics, 2, 5).Prefab);
	}
}

public class EditorScreenTests
{
	static BtmLevel Level { get { return BtmMain.Instance.Level; } }

	// presses an arrow key (with Ctrl held: on to the next screen that exists in that direction); false if the frame hangs
	static bool Arrow(KeyCode _key, bool _ctrl)
	{
		// Run on a task with a 20 second limit, so a hanging frame fails the test instead of
		// blocking the run.
		System.Threading.Tasks.Task press = System.Threading.Tasks.Task.Run(() =>
		{
			Host.SetKey(KeyCode.LeftControl, _ctrl);
			GameRun.Key(_key);
			Host.SetKey(KeyCode.LeftControl, false);
		});
		return press.Wait(System.TimeSpan.FromSeconds(20));
	}

	static int[] ScreenID { get { return new[] { Level.CurrentScreen.ID.x, Level.CurrentScreen.ID.y }; } }

	// the editor's arrows move over the level's 100 x 100 screens, making the missing ones; with Ctrl they jump to
	// the next screen that exists on that line, or make the next one when there is none; the minimap follows
	[Fact]
	public void ArrowsMoveOverTheScreensUpToTheGridsEdge()
	{
		TestLevels.Put(null, null);
		TestLevels.OpenFromCommunityScreen("New level");
		// Error output is caught to show nothing is written there, and given back in finally even
		// when an assertion fails.
		System.IO.StringWriter errors = new System.IO.StringWriter();
		System.IO.TextWriter stderr = System.Console.Error;
		System.Console.SetError(errors);
		try
		{
			// RightControl shows the minimap.
			GameRun.Key(KeyCode.RightControl);		// the minimap, shown while moving
			Assert.True(BtmMain.Instance.MainCamera.m_editorMinimap.visible);
			Assert.True(Arrow(KeyCode.RightArrow, false));
			Assert.True(Arrow(KeyCode.RightArrow, false));
			Assert.Equal(new[] { 2, 0 }, ScreenID);
			Assert.True(Level.CurrentScreen.EditorEmpty);
			Assert.True(Arrow(KeyCode.LeftArrow, false));
			Assert.True(Arrow(KeyCode.LeftArrow, false));
			Assert.True(Arrow(KeyCode.RightArrow, true));	// on to the next screen of the line
			Assert.Equal(new[] { 1, 0 }, ScreenID);
			// With no screen above, Ctrl+Up makes the next one, (1,1).
			Assert.True(Arrow(KeyCode.UpArrow, true), "Ctrl+Up with no screen above ends");
			Assert.Equal(new[] { 1, 1 }, ScreenID);
			// 100 presses from column 1 would pass 99; the grid's last column holds.
			for (int i = 0; i < 100; ++i)
				Assert.True(Arrow(KeyCode.RightArrow, false));
			Assert.Equal(new[] { 99, 1 }, ScreenID);
		}
		finally
		{
			System.Console.SetError(stderr);
		}
		Assert.Equal("", errors.ToString());
	}

	// the minimap left shown when the level is left for the main menu: with no level it shows nothing and throws nothing
	[Fact]
	public void MinimapLeftShownWithNoLevelThrowsNothing()
	{
		TestLevels.Put("floor", "t-floor");
		TestLevels.OpenFromCommunityScreen("Edit");
		GameRun.Key(KeyCode.RightControl);
		GameRun.Key(KeyCode.F6);
		GameRun.Frames(60);
		System.IO.StringWriter errors = new System.IO.StringWriter();
		System.IO.TextWriter stderr = System.Console.Error;
		System.Console.SetError(errors);
		try
		{
			GameRun.Key(KeyCode.Escape);
			GameRun.Frames(30);
			// The ingame menu's Main menu button.
			TestLevels.Click(new Vector3(640, 80, 0));	// the ingame menu's Main menu
			Assert.True(GameRun.Until(() => Level == null), "level unloaded");
			GameRun.Frames(5);
		}
		finally
		{
			System.Console.SetError(stderr);
		}
		// Still shown, with no level left to draw.
		Assert.True(BtmMain.Instance.MainCamera.m_editorMinimap.visible);
		Assert.Equal("", errors.ToString());
	}
}
