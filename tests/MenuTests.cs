using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the menus as a player does: the mouse over a button's rectangle (seen by the menu camera) and a click, or keys.
/// </summary>
public static class Menus
{
	/// <summary>The screen point at the centre of the button's rectangle.</summary>
	public static Vector3 ScreenPoint(ScreenButton _button)
	{
		// The rectangle is in the button's local space. It goes to world space, then to the screen
		// through the menu camera, not the game camera.
		Vector3 centre = _button.transform.TransformPoint(new Vector3(_button.rect.x + _button.rect.width / 2, _button.rect.y + _button.rect.height / 2, 0f));
		return Manager.menu.camera.WorldToScreenPoint(centre);
	}

	/// <summary>The mouse moves onto the button, presses and releases.</summary>
	public static void Click(SimpleScreenButton _button)
	{
		Click(ScreenPoint(_button.button));
	}

	public static void Click(Vector3 _screenPoint)
	{
		// Move, press and release each get a frame of their own, so the button sees the pointer
		// over it before the press.
		Host.mousePosition = _screenPoint;
		Host.Frame();
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	/// <summary>A save file whose profile has (or has not) seen the intro, and holds the chapters given (JSON).</summary>
	public static void WriteProfile(bool _introViewed, string _chapters = "")
	{
		Directory.CreateDirectory(GameRun.SaveFolder);
		// _chapters goes in raw between the brackets: comma-separated chapter objects, or nothing
		// for an empty array.
		File.WriteAllText(Path.Combine(GameRun.SaveFolder, BtmGameSave.fileName),
			"{\"profile\": {\"introViewed\": " + (_introViewed ? "true" : "false") + ", \"lastChapter\": \"\", \"lastLevel\": \"\", "
			+ "\"chapters\": [" + _chapters + "], \"faceblocks\": {}, \"musicTracks\": []}, \"achievements\": []}");
	}

	public static bool Focused(MenuScreen _screen)
	{
		// Waits with GameRun.Until's default frame limit; false if the screen never takes focus.
		return GameRun.Until(() => _screen.focusState == MenuScreenState.Focused);
	}

	/// <summary>Past the splash and the title, on the main screen (the profile as it is saved).</summary>
	public static MainMenu ToMainScreen(bool _keepSave = false)
	{
		GameRun.Start(_keepSave);
		// A couple of frames of the splash, then Escape skips it.
		GameRun.Frames(2);
		GameRun.Key(KeyCode.Escape);
		// Unity's bool conversion of mainMenu is false until the menu object exists, and false
		// again once it is destroyed.
		Assert.True(GameRun.Until(() => Manager.mainMenu && Manager.mainMenu.screenTitle.focused), "title shown");
		MainMenu menu = Manager.mainMenu;
		Click(menu.screenTitle.buttonStart);
		Assert.True(Focused(menu.screenMain), "main screen shown");
		return menu;
	}

	/// <summary>The play screen's level button of the chapter table's chapter _iChapter.</summary>
	public static SimpleScreenButton LevelButton(int _iChapter, int _iButton)
	{
		// The child index counts only shown chapters, so it can be lower than the table index.
		Transform item = Manager.mainMenu.screenPlay.levelList.chapterRoot.GetChild(VisibleIndex(_iChapter));
		return item.GetComponent<MenuChapter>().buttons[_iButton];
	}

	// the place of a chapter in the play screen's list: hidden chapters are left out
	static int VisibleIndex(int _iChapter)
	{
		int index = 0;
		// Example: if the table's chapter 0 is hidden, table chapter 2 is child 1. The chapter
		// asked for must not itself be hidden.
		for (int i = 0; i < _iChapter; ++i)
			if (BtmGameProfile.current.getChapter(MetaGame.table.Chapters[i].id).state != ChapterState.Hidden) ++index;
		return index;
	}

	public static int ChapterIndex(string _id)
	{
		// Array.FindIndex gives -1 for an id not in the table.
		return System.Array.FindIndex(MetaGame.table.Chapters, c => c.id == _id);
	}

	/// <summary>From the main screen to the play screen, then a click on the level's button.</summary>
	public static void PlayLevel(string _chapterId, int _iLevel)
	{
		MainMenu menu = Manager.mainMenu;
		Click(((MenuScreenMain)menu.screenMain).buttonPlay);
		Assert.True(Focused(menu.screenPlay), "play screen shown");
		Click(LevelButton(ChapterIndex(_chapterId), _iLevel));
	}

	/// <summary>A profile that has seen the intro plays the first level of chapter 1 from the play screen.</summary>
	public static BtmLevel ToLevel()
	{
		GameRun.Fresh();
		WriteProfile(true);
		ToMainScreen(true);
		PlayLevel("chapter1", 0);
		// The level must be loaded, its start sequence over and the pause button shown before the
		// test acts on it.
		Assert.True(GameRun.Until(() => !Manager.mainMenu && BtmMain.Instance.Level != null && !BtmMain.Instance.levelStartSequencePlaying
			&& Manager.ingameButtons.buttonPause.gameObject.activeInHierarchy), "level started");
		return BtmMain.Instance.Level;
	}
}

public class MenuTests
{
	// the splash, then the title of the main menu; Escape skips the splash; a new profile when there is no save
	[Theory]
	[InlineData(KeyCode.None)]
	[InlineData(KeyCode.Escape)]
	public void StartShowsTheSplashThenTheTitle(KeyCode _skip)
	{
		GameRun.Start();
		GameRun.Frames(2);
		if (_skip != KeyCode.None) GameRun.Key(_skip);
		GameRun.Frames(60);
		// Without Escape, the main menu is not yet active 62 frames in; with it, the splash is
		// gone.
		Assert.Equal(_skip != KeyCode.None, Manager.mainMenu && Manager.mainMenu.gameObject.activeInHierarchy);
		Assert.True(GameRun.Until(() => Manager.mainMenu && Manager.mainMenu.screenTitle.focused, 300), "title shown");
		Assert.False(BtmGameProfile.current.introViewed);
		Assert.Equal(ChapterState.Unlocked, BtmGameProfile.current.getChapter("chapter1").state);
	}

	[Fact]
	public void StartLoadsTheSavedProfile()
	{
		GameRun.Fresh();
		// The save goes in before Start, and Start(true) keeps it, so the profile is read from it.
		Menus.WriteProfile(true);
		GameRun.Start(true);
		GameRun.Frames(2);
		Assert.True(BtmGameProfile.current.introViewed);
	}

	// the main screen's buttons open their screen, whose back button returns; Return on the title opens the main screen
	[Theory]
	[InlineData("Play")]
	[InlineData("Gallery")]
	[InlineData("Community")]
	[InlineData("Title")]
	[InlineData("Options")]	// the gallery's options tab
	public void MainScreenButtonsOpenTheirScreen(string _button)
	{
		MainMenu menu = Menus.ToMainScreen();
		var main = (MenuScreenMain)menu.screenMain;
		switch (_button)
		{
			case "Play":
				Menus.Click(main.buttonPlay);
				Assert.True(Menus.Focused(menu.screenPlay));
				Menus.Click(menu.screenPlay.buttonBack);
				break;
			case "Gallery":
				Menus.Click(main.buttonGallery);
				Assert.True(Menus.Focused(menu.screenGallery));
				Menus.Click(menu.screenGallery.buttonBack);
				break;
			case "Community":
				Menus.Click(main.buttonCommunity);
				Assert.True(Menus.Focused(menu.screenCommunity));
				Menus.Click(((MenuScreenCommunity)menu.screenCommunity).buttonBack);
				break;
			case "Options":
				Menus.Click(main.buttonOptions);
				Assert.True(Menus.Focused(menu.screenGallery));
				Assert.True(menu.screenGallery.tabOptions.controller.focused);
				Menus.Click(menu.screenGallery.buttonBack);
				break;
			case "Title":
				Menus.Click(main.buttonTitle);
				Assert.True(Menus.Focused(menu.screenTitle));
				// Return on the title goes back to the main screen, which the check after the
				// switch expects.
				GameRun.Key(KeyCode.Return);
				break;
		}
		Assert.True(Menus.Focused(menu.screenMain));
	}

	[Fact]
	public void QuitButtonQuitsAndSavesTheProfile()
	{
		MainMenu menu = Menus.ToMainScreen();
		Menus.Click(((MenuScreenMain)menu.screenMain).buttonQuit);
		Assert.True(Host.quitRequested);
		Assert.True(File.Exists(GameSaveUtility.getFilePath(BtmGameSave.fileName)));
	}

	// the gamepad cursor: the arrows move it onto a button, the interact key (Return) clicks
	[Fact]
	public void GamepadCursorClicksAButton()
	{
		MainMenu menu = Menus.ToMainScreen();
		var main = (MenuScreenMain)menu.screenMain;
		Vector3 target = Menus.ScreenPoint(main.buttonGallery.button);
		// The cursor starts 240 pixels above the gallery button, so the down arrow has to bring it
		// down.
		Host.mousePosition = target + new Vector3(0f, 240f, 0f);	// two frames of the cursor's move above
		GameRun.Frames(2);
		// At most 4 down presses, each a press frame and a release frame; it stops once the cursor
		// is over the button.
		for (int i = 0; i < 4 && !main.buttonGallery.button.isMouseOver; ++i)
		{
			Host.SetKey(KeyCode.DownArrow, true);
			Host.Frame();
			Host.SetKey(KeyCode.DownArrow, false);
			Host.Frame();
		}
		// The arrow keys leave the control scheme as it is.
		Assert.Equal(ControlScheme.Classic, Manager.input.controlScheme);
		Assert.True(main.buttonGallery.button.isMouseOver, "cursor on the gallery button");
		GameRun.Key(KeyCode.Return);
		Assert.True(Menus.Focused(menu.screenGallery));
	}

	// the play screen: an unlocked chapter's level button plays the level and the main menu goes; a locked chapter's doesn't
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PlayScreenLevelButtonsPlayUnlockedChapters(bool _locked)
	{
		GameRun.Fresh();
		Menus.WriteProfile(true);
		GameRun.Start(true);
		if (_locked)
		{
			// chapter 1 wants a memory block (the game's chapter table, as loaded for this run)
			BtmLevelChapter chapter = System.Array.Find(Resources.Load<BtmGameplayTable>("tables/GameplayTable").m_defaultChapters.Chapters, c => c.id == "chapter1");
			// Resources.Load returns the table asset the game uses, so editing it right after
			// Start, before any frame runs, changes the unlock rule for this run.
			chapter.unlockCondition = ChapterUnlockCondition.MemoryBlockCount;
			chapter.unlockItemCount = 1;
		}
		GameRun.Frames(2);
		GameRun.Key(KeyCode.Escape);
		Assert.True(GameRun.Until(() => Manager.mainMenu && Manager.mainMenu.screenTitle.focused));
		Menus.Click(Manager.mainMenu.screenTitle.buttonStart);
		Assert.True(Menus.Focused(Manager.mainMenu.screenMain));
		Menus.PlayLevel("chapter1", 1);
		// 300 frames give a level time to load, if one is loaded.
		GameRun.Frames(300);
		// A condition of one memory block leaves a fresh profile's chapter 1 locked.
		Assert.Equal(_locked ? ChapterState.Locked : ChapterState.Unlocked, BtmGameProfile.current.getChapter("chapter1").state);
		if (_locked)
		{
			Assert.Null(BtmMain.Instance.Level);
			Assert.True(Manager.mainMenu.screenPlay.focused);
		}
		else
		{
			Assert.Equal("chapter1_2", BtmMain.Instance.Level.Name);
			// Unity's bool conversion: false once the main menu object is destroyed.
			Assert.False(Manager.mainMenu);
			Assert.False(BtmMain.Instance.mainMenuScene.loaded);
		}
	}

	// the gamepad's Start button
	public const KeyCode c_start = KeyCode.JoystickButton7;

	// the gamepad profile's shoulder buttons (Q and E, as the profile maps them)
	const KeyCode c_keyQ = KeyCode.Q, c_keyE = KeyCode.E;

	// the gallery: a tab button focuses its tab, the page buttons turn its pages round; the shoulder keys change tabs
	[Fact]
	public void GalleryTabsAndPages()
	{
		MainMenu menu = Menus.ToMainScreen();
		MenuScreenGallery gallery = menu.screenGallery;
		Menus.Click(((MenuScreenMain)menu.screenMain).buttonGallery);
		Assert.True(Menus.Focused(gallery));

		Menus.Click(gallery.buttonMaya);
		Assert.True(gallery.tabMaya.controller.focused);
		Assert.False(gallery.tabBlock.controller.focused);
		GameObject[] pages = gallery.tabMaya.controller.pages;
		Assert.True(GameRun.Until(() => pages[0].activeSelf), "first picture shown");

		Menus.Click(gallery.buttonNextPage);
		Assert.True(pages[1].activeSelf);
		Assert.False(pages[0].activeSelf);
		Menus.Click(gallery.buttonPrevPage);
		// Two presses from the second page: the first goes back to the first page, the second
		// wraps round to the last page.
		Menus.Click(gallery.buttonPrevPage);
		Assert.True(pages[pages.Length - 1].activeSelf, "back from the first page to the last");

		// One tab right of Maya is Robot; two tabs left of Robot is Block.
		GameRun.Key(c_keyE);
		Assert.True(gallery.tabRobot.controller.focused);
		GameRun.Key(c_keyQ);
		GameRun.Key(c_keyQ);
		Assert.True(gallery.tabBlock.controller.focused);
		GameObject glass = gallery.tabBlock.controller.pages[0];
		Assert.True(GameRun.Until(() => glass.activeSelf), "first faceblock shown");
		// The fresh profile has no faceblocks, so the first icon stays hidden.
		Assert.False(glass.GetComponent<FaceblockPage>().iconPivots[0].gameObject.activeSelf, "a locked faceblock is hidden");
	}

	// the gallery's pictures and robots as the profile has them: the first picture of Maya unlocked by 3 memory blocks,
	// the robot page counting the chapter's memory blocks
	[Fact]
	public void GalleryPicturesAndRobotsFollowTheProfile()
	{
		GameRun.Fresh();
		// Three true entries in memoryBlocks give the 3 counted below and unlock the first
		// picture.
		Menus.WriteProfile(true, "{\"id\": \"chapter1\", \"state\": \"Unlocked\", \"bigMamaBeaten\": false, \"levels\": ["
			+ "{\"name\": \"chapter1_1\", \"finished\": true, \"memoryBlocks\": [true, true, true], \"memoryBar\": true, \"bonusKey\": false}]}");
		MainMenu menu = Menus.ToMainScreen(true);
		MenuScreenGallery gallery = menu.screenGallery;
		Menus.Click(((MenuScreenMain)menu.screenMain).buttonGallery);
		Assert.True(Menus.Focused(gallery));

		Menus.Click(gallery.buttonMaya);
		GameObject[] pictures = gallery.tabMaya.controller.pages;
		Assert.True(GameRun.Until(() => pictures[0].activeSelf), "first picture shown");
		Assert.True(pictures[0].GetComponent<MenuPageGallery>().unlockedObjects[0].activeSelf, "3 memory blocks: first picture unlocked");
		Menus.Click(gallery.buttonNextPage);
		Assert.True(pictures[1].GetComponent<MenuPageGallery>().lockedObjects[0].activeSelf, "second picture locked");

		Menus.Click(gallery.buttonRobot);
		GameObject robot = gallery.tabRobot.controller.pages[0];
		Assert.True(GameRun.Until(() => robot.activeSelf), "robot page shown");
		Assert.Equal("3 / 15", robot.GetComponent<MenuPageRobot>().memoryBlockCountLabel.text);
	}

	// the community screen: the levels of the CommunityLevels folder, each played or edited; a new level; the debug page's
	// list of the game's levels
	[Theory]
	[InlineData("Play", BtmLevel.LevelMode.Play)]
	[InlineData("Edit", BtmLevel.LevelMode.Edit)]
	[InlineData("New level", BtmLevel.LevelMode.Edit)]
	[InlineData("All Levels (DEBUG)", BtmLevel.LevelMode.Play)]
	public void CommunityScreenPlaysEditsAndCreatesLevels(string _button, BtmLevel.LevelMode _mode)
	{
		string folder = BtmLevelFactory.CommunityLevelsPath;
		Directory.CreateDirectory(folder);
		// Every .txt file is cleared so the list holds only mine.txt, which the Play and Edit
		// buttons then act on.
		foreach (string file in Directory.GetFiles(folder, "*.txt")) File.Delete(file);
		File.Copy(GameLevelFile("chapter1_1"), Path.Combine(folder, "mine.txt"));

		MainMenu menu = Menus.ToMainScreen();
		Menus.Click(((MenuScreenMain)menu.screenMain).buttonCommunity);
		Assert.True(Menus.Focused(menu.screenCommunity));
		Host.PressGuiButton(_button);
		GameRun.Frames(2);
		// The debug page lists the game's levels, so its Play starts chapter1_1 of the package,
		// not the community file.
		bool debugPage = _button.StartsWith("All Levels");
		if (debugPage)
		{
			Host.PressGuiButton("Play");
			GameRun.Frames(2);
		}

		BtmLevel level = BtmMain.Instance.Level;
		Assert.NotNull(level);
		Assert.Equal(debugPage ? "chapter1_1" : _button == "New level" ? "unnamed" : "mine", level.Name);
		Assert.Equal(debugPage ? BtmLevel.LevelType.GamePackage : BtmLevel.LevelType.Community, level.Type);
		Assert.Equal(_mode, level.Mode);
		Assert.False(BtmMain.Instance.mainMenuScene.loaded);
		Assert.False(Manager.mainMenu);
	}

	/// <summary>A level file of the game package (res/Resources/levels).</summary>
	public static string GameLevelFile(string _name)
	{
		// Two folders up from the test data, into the game's resources.
		return Path.Combine(TestLevels.Data, "..", "..", "res", "Resources", "levels", _name + ".txt");
	}
}
