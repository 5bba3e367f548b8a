using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The ingame menu: pause, resume, retry, main menu; the corner buttons of a level.</summary>
public class IngameMenuTests
{
	// the gamepad profile's collect key
	const KeyCode c_collect = KeyCode.Z;

	static BtmMain Main { get { return BtmMain.Instance; } }
	static IngameButtonManager Buttons { get { return Manager.ingameButtons; } }

	static bool Paused()
	{
		// A pause sets all three, so all must hold.
		return Main.paused && Manager.ingameMenu && Manager.input.paused;
	}

	static bool Playing()
	{
		// A resume counts only once the ingame menu scene has unloaded too.
		return !Main.paused && !Manager.ingameMenu && !Manager.input.paused && !Main.ingameMenuScene.loaded;
	}

	static void Pause()
	{
		GameRun.Key(KeyCode.Escape);
		Shown();
	}

	// paused, and the menu shown once its appear animation is over (it takes no resume before)
	static void Shown()
	{
		Assert.True(GameRun.Until(Paused), "paused");
		GameRun.Frames(60);
	}

	/// <summary>The robot moves one way until it stops (a keyframe for the undo).</summary>
	static void MoveRobot(KeyCode _key = KeyCode.RightArrow)
	{
		// The key is held for a single frame; the wait then ends when the moves handler is back to
		// waiting, so the next input isn't sent mid-move.
		Host.SetKey(_key, true);
		Host.Frame();
		Host.SetKey(_key, false);
		Assert.True(GameRun.Until(() => Main.MainPlayer.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting), "robot moved");
	}

	static string Cell(ActorBase _actor)
	{
		// Cells compare as text, as in "3,5".
		return _actor.GlobalLiID + "," + _actor.GlobalCoID;
	}

	// Escape, the gamepad's Start or the corner pause button pauses on the gallery's default tab; Escape, Resume or a click beside the panels resumes
	[Theory]
	[InlineData("Escape", "Escape")]
	[InlineData("PauseButton", "Resume")]
	[InlineData("Escape", "Beside")]
	[InlineData("Start", "Start")]
	public void PauseAndResume(string _pause, string _resume)
	{
		Menus.ToLevel();
		Assert.True(Playing());
		if (_pause == "Escape") GameRun.Key(KeyCode.Escape);
		else if (_pause == "Start") GameRun.Key(MenuTests.c_start);
		else Menus.Click(Buttons.buttonPause.button);
		Shown();
		Assert.True(Manager.ingameMenu.screen.tabOptions.controller.focused);
		Assert.EndsWith("First steps", Manager.ingameMenu.levelTitle.text);	// the level's friendly name in the chapter table
		Assert.False(Buttons.buttonPause.visible);

		switch (_resume)
		{
			case "Escape": GameRun.Key(KeyCode.Escape); break;
			case "Start": GameRun.Key(MenuTests.c_start); break;
			case "Resume": Menus.Click(Manager.ingameMenu.buttonResume); break;
			case "Beside": Menus.Click(Manager.ingameMenu.buttonResumeFullscreen2); break;
		}
		Assert.True(GameRun.Until(Playing), "playing again");
		// the pause button is for the mouse: the gamepad's Start leaves it hidden
		Assert.Equal(_resume != "Start", GameRun.Until(() => Buttons.buttonPause.visible, 60));
	}

	[Fact]
	public void RetryRestartsTheLevel()
	{
		BtmLevel level = Menus.ToLevel();
		string start = Cell(Main.MainPlayer);
		MoveRobot();
		Assert.NotEqual(start, Cell(Main.MainPlayer));
		Pause();
		Menus.Click(Manager.ingameMenu.buttonRetry);
		Assert.True(GameRun.Until(Playing), "playing again");
		// A retry builds a new level object of the same name rather than resetting the old one.
		Assert.NotSame(level, Main.Level);
		Assert.Equal(level.Name, Main.Level.Name);
		// The player can be null just after the retry, so that is checked before its cell.
		Assert.True(GameRun.Until(() => Main.MainPlayer != null && Cell(Main.MainPlayer) == start), "robot at its start");
	}

	[Fact]
	public void MainMenuButtonGoesBackToThePlayScreen()
	{
		Menus.ToLevel();
		Pause();
		Menus.Click(Manager.ingameMenu.buttonMainMenu);
		Assert.True(GameRun.Until(() => Manager.mainMenu && Manager.mainMenu.screenPlay.focused), "play screen shown");
		Assert.Null(Main.Level);
		Assert.False(Main.paused);
		Assert.False(Main.ingameMenuScene.loaded);
		Assert.False(Buttons.buttonPause.gameObject.activeInHierarchy);

		// and the play screen plays again
		Menus.Click(Menus.LevelButton(Menus.ChapterIndex("chapter1"), 1));
		Assert.True(GameRun.Until(() => !Manager.mainMenu && Main.Level != null && Main.Level.Name == "chapter1_2"), "next level played");
	}

	// the undo corner button (or U) shows once the robot has moved, and takes back to the last keyframe
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void UndoButtonUndoes(bool _key)
	{
		Menus.ToLevel();
		Assert.False(Buttons.buttonUndo.visible);
		MoveRobot();
		// Waits for the inner button to be usable, not only shown, before clicking it.
		Assert.True(GameRun.Until(() => Buttons.buttonUndo.button.button.enabled), "undo button usable");
		if (_key) GameRun.Key(KeyCode.U);
		else Menus.Click(Buttons.buttonUndo.button);
		// The undo runs over frames; it is done once no keyframe is left and the undo to the last
		// keyframe has ended.
		Assert.True(GameRun.Until(() => !BtmRewind.instance.hasKeyframe && !BtmRewind.instance.isUndoingUntilLastKeyframe), "undone");
		Assert.True(GameRun.Until(() => !Buttons.buttonUndo.visible));
	}

	// the corner buttons keep to the screen's sides, where their ScreenAnchor puts them from their 1024 x 768 layout
	// places: moved off, each is back on the next frame
	[Fact]
	public void CornerButtonsKeepToTheScreenSides()
	{
		Menus.ToLevel();
		Assert.True(GameRun.Until(() => Buttons.buttonEdit.gameObject.activeInHierarchy), "corner buttons shown");
		// The pause button sits on the right and the edit button on the left, mirrored about x 0:
		// 590 and -590.
		Assert.Equal(590f, Buttons.buttonPause.transform.position.x, 3);
		Assert.Equal(-590f, Buttons.buttonEdit.transform.position.x, 3);
		foreach (IngameButton button in new[] { Buttons.buttonPause, Buttons.buttonUndo, Buttons.buttonReturnToPsychobot, Buttons.buttonEdit })
		{
			Vector3 place = button.transform.position;
			// Moved to the origin, it must be back at its x, to 3 decimals, after one frame.
			button.transform.position = Vector3.zero;
			Host.Frame();
			Assert.Equal(place.x, button.transform.position.x, 3);
		}
	}

	// the robot walks into a pocket that a sand block closes behind it, its one slot full: the undo button's grab hint
	// shows while it is stuck, and hides once an undo frees it
	[Fact]
	public void UndoHintShowsWhileTheRobotIsStuck()
	{
		TestLevels.Put("stuck_pocket", "stuck_pocket");
		TestLevels.OpenFromCommunityScreen("Play");
		// true takes inactive children as well, since the hint starts hidden; [0] throws if the
		// button has none.
		GrabHint hint = Buttons.buttonUndo.GetComponentsInChildren<GrabHint>(true)[0];
		MoveRobot();	// faces the glass block on its right
		GameRun.Key(c_collect);
		// Both the collect and its move must end before the next move is sent.
		Assert.True(GameRun.Until(() => Main.MainPlayer.Inventory.IsFull() && Main.MainPlayer.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting), "glass collected");
		MoveRobot(KeyCode.LeftArrow);
		Assert.True(GameRun.Until(() => hint.gameObject.activeInHierarchy && hint.Visible), "hint shown");
		Assert.True(Main.PlayerManager.AnyPlayerStuck);
		GameRun.Key(KeyCode.U);
		// Hidden here means its object is deactivated, not only faded.
		Assert.True(GameRun.Until(() => !hint.gameObject.activeSelf), "hint hidden");
		Assert.False(Main.PlayerManager.AnyPlayerStuck);
	}

	// the grab hint shown with its forbidden sign, hidden, then shown without it: its circles again, no forbidden sign
	[Fact]
	public void GrabHintShownAgainWithoutTheForbiddenSign()
	{
		Menus.ToLevel();
		GrabHint hint = Buttons.buttonUndo.GetComponentsInChildren<GrabHint>(true)[0];
		// Show(true) adds the forbidden sign; Show() below leaves it off.
		hint.Show(true);
		Assert.True(hint.ForbiddenVisible);
		hint.Hide();
		hint.Show();
		Assert.False(hint.ForbiddenVisible);
		Assert.True(hint.Ring.gameObject.activeSelf && hint.RingScale.gameObject.activeSelf && hint.CircleFill.gameObject.activeSelf);
	}

	// a community level played from the Community screen: the edit corner button switches to the editor
	[Fact]
	public void EditButtonEditsACommunityLevel()
	{
		// The level file is put in place before the menus open, so the community screen lists it.
		string folder = BtmLevelFactory.CommunityLevelsPath;
		Directory.CreateDirectory(folder);
		File.Copy(MenuTests.GameLevelFile("chapter1_1"), Path.Combine(folder, "mine.txt"), true);
		MainMenu menu = Menus.ToMainScreen();
		Menus.Click(((MenuScreenMain)menu.screenMain).buttonCommunity);
		Assert.True(Menus.Focused(menu.screenCommunity));
		Host.PressGuiButton("Play");
		Assert.True(GameRun.Until(() => Buttons.buttonEdit.visible && Buttons.buttonEdit.button.button.enabled), "edit button shown");
		Menus.Click(Buttons.buttonEdit.button);
		Assert.True(Main.Level.IsInEditMode());
		Assert.True(GameRun.Until(() => !Buttons.buttonEdit.gameObject.activeInHierarchy), "corner buttons hidden in edit mode");
	}

	// a block type collected for the first time: its pop-up; its full page button opens the gallery on that block's page,
	// its close button or its time hides it
	[Theory]
	[InlineData("FullPage")]
	[InlineData("Close")]
	[InlineData("Wait")]
	public void FaceblockPopupOfANewBlock(string _action)
	{
		Menus.ToLevel();
		// The pop-up is looked up as a sibling of the main object, under its parent.
		FaceblockPopup popup = Main.transform.parent.Find("FaceblockPopup").GetComponent<FaceblockPopup>();
		// Still locked, so this collect is the block's first and the pop-up shows.
		Assert.Equal(FaceblockState.Locked, BtmGameProfile.current.faceblocks[BtmBlockPalette.PaletteSlot.Glass]);
		MoveRobot();
		GameRun.Key(c_collect);	// the glass block ahead
		Assert.True(GameRun.Until(() => popup.visible), "pop-up shown");
		Assert.Equal(FaceblockState.Unlocked, BtmGameProfile.current.faceblocks[BtmBlockPalette.PaletteSlot.Glass]);

		switch (_action)
		{
			case "FullPage": Menus.Click(popup.popupButtons.buttonShowFullPage); break;
			case "Close": Menus.Click(popup.popupButtons.buttonClosePopup); break;
			// The duration in seconds times 60 frames, plus one: a 3 s duration runs 181 frames.
			case "Wait": GameRun.Frames((int)(popup.popupDuration * 60) + 1); break;
		}
		Assert.False(popup.visible);
		// No pop-up is left counted, whichever way it closed.
		Assert.Equal(0, MenuManager.popupCount);
		if (_action == "FullPage")
		{
			// The full page opens the ingame menu, paused.
			Shown();
			Assert.Equal(FaceblockState.Viewed, BtmGameProfile.current.faceblocks[BtmBlockPalette.PaletteSlot.Glass]);
			BaseMenuTab faceblocks = Manager.ingameMenu.screen.tabBlock.controller;
			Assert.True(faceblocks.focused);
			// The one active page is the one shown; with none active, Find gives null and
			// GetComponent throws.
			FaceblockPage page = System.Array.Find(faceblocks.pages, p => p.activeSelf).GetComponent<FaceblockPage>();
			Assert.Equal(BtmBlockPalette.PaletteSlot.Glass, page.blockType);
			Assert.True(page.iconPivots[0].gameObject.activeSelf, "unlocked faceblock shown");
		}
		else
		{
			Assert.True(Playing());
		}
	}
}
