// The scenes that the game loads by name (Application.LoadLevelAdditiveAsync), as C# code: the main menu, the ingame
// menu, the level end screen and the chapter table's cinematics: the objects and fields that their scripts look up.
// The scenes that the game activates (main menu, cinematics) have a LoadableSceneRoot; the others show at once. The
// menus are seen by the menu camera of the game scene (MainScene), which maps the 1280x720 screen 1:1 around its
// centre: a button at screen point (x, y) sits at world point (x - 640, y - 360).
using UnityEngine;
using static MainScene;

public static class Scenes
{
	public const string MainMenuScene = "MainMenu";
	public const string IngameMenuScene = "IngameMenu";
	public const string LevelEndScene = "LevelEnd";

	// the length of the menus' transitions, in seconds
	const float c_transition = 0.5f;

	public static void Register()
	{
		Host.RegisterScene(MainMenuScene, BuildMainMenu);
		Host.RegisterScene(IngameMenuScene, BuildIngameMenu);
		Host.RegisterScene(LevelEndScene, BuildLevelEnd);
		foreach (BtmLevelChapter chapter in Resources.Load<BtmGameplayTable>("tables/GameplayTable").m_defaultChapters.Chapters)
		{
			if (chapter.isCinematic)
			{
				string name = chapter.cinematicScene.name;
				Host.RegisterScene(name, () => BuildCinematic(name));
			}
		}
	}

	// ---- main menu: title, main, play, gallery and community screens ----

	static void BuildMainMenu()
	{
		Transform root = Root(MainMenuScene);
		Transform robotPages = Obj("RobotPages", root).transform;	// awake before the gallery hides them
		MainMenu menu = Add<MainMenu>(Obj("MainMenu", root));
		Transform tr = menu.transform;

		MenuScreenTitle title = Screen<MenuScreenTitle>(tr, "ScreenTitle");
		title.buttonStart = Button<ScreenButton>(title.transform, "buttonStart", 640, 400, 600, 200);
		Anims(title, 1f);
		menu.screenTitle = title;

		MenuScreenMain main = Screen<MenuScreenMain>(tr, "ScreenMain");
		main.buttonTitleUp = Button<AnimatedScreenButton>(main.transform, "buttonTitleUp", 640, 690, 400, 40);
		Anims(main.buttonTitleUp, c_transition);
		main.buttonTitle = Button<ScreenButton>(main.transform, "buttonTitle", 640, 620, 400, 80);
		main.buttonPlay = Button<ScreenButton>(main.transform, "buttonPlay", 640, 460, 300, 60);
		main.buttonGallery = Button<ScreenButton>(main.transform, "buttonGallery", 640, 380, 300, 60);
		main.buttonCommunity = Button<ScreenButton>(main.transform, "buttonCommunity", 640, 300, 300, 60);
		main.buttonOptions = Button<ScreenButton>(main.transform, "buttonOptions", 640, 220, 300, 60);
		main.buttonQuit = Button<ScreenButton>(main.transform, "buttonQuit", 640, 140, 300, 60);
		menu.screenMain = main;

		MenuScreenPlay play = Screen<MenuScreenPlay>(tr, "ScreenPlay");
		play.buttonBack = Button<ScreenButton>(play.transform, "buttonBack", 80, 660, 120, 60);
		play.levelList = Add<MenuLevelList>(Obj("LevelList", play.transform));
		play.levelList.screen = play;
		play.levelList.chapterRoot = Obj("chapters", play.levelList.transform).transform;
		play.levelList.chapterRoot.position = new Vector3(200 - 640, 360 - 360, 0);
		play.letterRoot = Obj("letter", play.transform);
		play.letterContent = Add<UILabel>(play.letterRoot);
		Anims(play.levelList, c_transition);
		Anims(play, c_transition);
		menu.screenPlay = play;

		menu.screenGallery = Gallery(tr, true, robotPages);

		MenuScreenCommunity community = Screen<MenuScreenCommunity>(tr, "ScreenCommunity");
		community.buttonBack = Button<ScreenButton>(community.transform, "buttonBack", 80, 660, 120, 60);
		community.showGUI = true;
		menu.screenCommunity = community;

		menu.defaultBackgroundMusic = Resources.Load<AudioNodes>("audio/Music");
		Anims(menu, c_transition);
		root.gameObject.SetActive(true);
	}

	// the gallery's tabs and its page buttons
	static MenuScreenGallery Gallery(Transform _parent, bool _back, Transform _robotPages)
	{
		MenuScreenGallery gallery = Screen<MenuScreenGallery>(_parent, "ScreenGallery");
		Transform tr = gallery.transform;
		if (_back) gallery.buttonBack = Button<ScreenButton>(tr, "buttonBack", 80, 660, 120, 60);
		gallery.buttonPrevPage = Button<ScreenButton>(tr, "buttonPrevPage", 80, 360, 80, 80);
		gallery.buttonNextPage = Button<ScreenButton>(tr, "buttonNextPage", 1200, 360, 80, 80);
		gallery.pageNumber1 = Add<UILabel>(Obj("pageNumber1", tr));
		gallery.pageNumber2 = Add<UILabel>(Obj("pageNumber2", tr));
		gallery.iconNew = Sprite(tr, "iconNew");
		string[] names = { "Block", "Maya", "Robot", "Music", "Achievement", "Options", "Help" };
		MenuScreenGallery.TabData[] tabs = { gallery.tabBlock, gallery.tabMaya, gallery.tabRobot, gallery.tabMusic, gallery.tabAchievement, gallery.tabOptions, gallery.tabHelp };
		ScreenButton[] buttons = new ScreenButton[names.Length];
		for (int i = 0; i < names.Length; ++i)
		{
			buttons[i] = Button<ScreenButton>(tr, "button" + names[i], 240 + 130 * i, 620, 120, 50);
			GameObject tab = Obj("tab" + names[i], tr);
			tabs[i].select = Anim<AnimationGroup>(tab.transform, "select", c_transition);
			tabs[i].mouseOver = Anim<AnimationGroup>(tab.transform, "mouseOver", c_transition);
		}
		BtmGameplayTable table = Resources.Load<BtmGameplayTable>("tables/GameplayTable");

		// the faceblocks: a page per block type of the palette shown in the gallery
		MenuTabFaceblock faceblocks = Add<MenuTabFaceblock>(tabs[0].select.transform.parent.gameObject);
		var pages = new System.Collections.Generic.List<GameObject>();
		for (int slot = 0; slot < table.m_defaultBlockPalette.GetItemCount(); ++slot)
		{
			BtmBlockPaletteItem item = table.m_defaultBlockPalette.GetItem(slot);
			if (item == null || !item.showInFaceblock) continue;
			FaceblockPage page = Add<FaceblockPage>(Obj("page" + (BtmBlockPalette.PaletteSlot)slot, faceblocks.transform));
			page.blockType = (BtmBlockPalette.PaletteSlot)slot;
			page.iconPivots = new[] { Obj("icon", page.transform).transform };
			pages.Add(page.gameObject);
		}
		faceblocks.pages = pages.ToArray();
		tabs[0].controller = faceblocks;

		// the pictures of Maya: a page per picture of the chapter table
		MenuTabMaya maya = Add<MenuTabMaya>(tabs[1].select.transform.parent.gameObject);
		maya.pages = new GameObject[table.m_defaultChapters.mayaUnlocks.Length];
		for (int p = 0; p < maya.pages.Length; ++p)
		{
			MenuPageGallery page = Add<MenuPageGallery>(Obj("page" + p, maya.transform));
			page.lockedObjects = new[] { Obj("locked", page.transform) };	// the picture's lock, or the picture
			page.unlockedObjects = new[] { Obj("picture", page.transform) };
			maya.pages[p] = page.gameObject;
		}
		tabs[1].controller = maya;

		// the robots: a page per robot chapter (a game chapter of more than one level)
		MenuTabRobot robots = Add<MenuTabRobot>(tabs[2].select.transform.parent.gameObject);
		pages.Clear();
		foreach (BtmLevelChapter chapter in table.m_defaultChapters.Chapters)
		{
			if (!chapter.isGame || chapter.Levels.Length == 1) continue;
			MenuPageRobot page = Add<MenuPageRobot>(Obj("page" + chapter.id, _robotPages));
			page.memoryBlockCountLabel = Add<UILabel>(page.gameObject);
			pages.Add(page.gameObject);
		}
		robots.pages = pages.ToArray();
		tabs[2].controller = robots;

		// music, achievements, options, help: a page each
		for (int i = 3; i < names.Length; ++i)
		{
			BaseMenuTab controller = Add<BaseMenuTab>(tabs[i].select.transform.parent.gameObject);
			controller.pages = new[] { Obj("page", controller.transform) };
			tabs[i].controller = controller;
		}
		gallery.buttonBlock = buttons[0];
		gallery.buttonMaya = buttons[1];
		gallery.buttonRobot = buttons[2];
		gallery.buttonMusic = buttons[3];
		gallery.buttonAchievement = buttons[4];
		gallery.buttonOptions = buttons[5];
		gallery.buttonHelp = buttons[6];
		return gallery;
	}

	// ---- ingame menu: the gallery, retry, main menu and resume ----

	static void BuildIngameMenu()
	{
		// shown at once (no LoadableSceneRoot); IngameMenu is its root, which it destroys when unloaded
		Transform root = Root(IngameMenuScene, false);
		GameObject go = root.gameObject;
		IngameMenu menu = Add<IngameMenu>(go);
		Transform robotPages = Obj("RobotPages", root).transform;	// awake before the gallery hides them
		menu.screen = Gallery(root, false, robotPages);
		menu.screen.gameObject.SetActive(true);
		menu.buttonRetry = Button<ScreenButton>(go.transform, "buttonRetry", 440, 80, 160, 60);
		menu.buttonMainMenu = Button<ScreenButton>(go.transform, "buttonMainMenu", 640, 80, 160, 60);
		menu.buttonResume = Button<ScreenButton>(go.transform, "buttonResume", 840, 80, 160, 60);
		menu.buttonResumeFullscreen1 = Button<ScreenButton>(go.transform, "buttonResumeFullscreen1", 640, 20, 1280, 40);
		menu.buttonResumeFullscreen2 = Button<ScreenButton>(go.transform, "buttonResumeFullscreen2", 20, 360, 40, 720);
		menu.buttonResumeFullscreen3 = Button<ScreenButton>(go.transform, "buttonResumeFullscreen3", 1260, 360, 40, 720);
		menu.levelTitle = Add<UILabel>(Obj("levelTitle", go.transform));
		menu.levelTitleFormat = "{0} {1}";
		Anims(menu, c_transition);
		root.gameObject.SetActive(true);
	}

	// ---- level end: the results, then retry, main menu or next ----

	static void BuildLevelEnd()
	{
		// shown at once (no LoadableSceneRoot); ScreenLevelEnd destroys the root when unloaded
		Transform root = Root(LevelEndScene, false);
		ScreenLevelEnd screen = Add<ScreenLevelEnd>(Obj("ScreenLevelEnd", root));
		Transform tr = screen.transform;
		screen.buttonRetry = Button<ScreenButton>(tr, "buttonRetry", 440, 120, 160, 60);
		screen.buttonMainMenu = Button<ScreenButton>(tr, "buttonMainMenu", 640, 120, 160, 60);
		screen.buttonNext = Button<ScreenButton>(tr, "buttonNext", 840, 120, 160, 60);
		screen.levelTitle = Add<UILabel>(Obj("levelTitle", tr));
		screen.feedbackMemoryBlockLevels = new FeedbackOneshot[3];
		screen.feedbackBigMamaEyesLevels = new FeedbackOneshot[3];
		screen.BackgroundMusicsItem0 = screen.BackgroundMusicsItem1 = screen.BackgroundMusicsItem2 = screen.BackgroundMusicsItemAll = Resources.Load<AudioNodes>("audio/Music");
		screen.mayaPicturePopup = Popup<PicturePopup>(tr, "mayaPicturePopup");
		screen.mayaPicturePopup.galleryTab = GalleryTab.Maya;
		screen.robotPicturePopup = Popup<PicturePopup>(tr, "robotPicturePopup");
		screen.robotPicturePopup.galleryTab = GalleryTab.Robot;
		Anims(screen, c_transition);
		root.gameObject.SetActive(true);
	}

	// ---- a cinematic of the chapter table: one shot ----

	static void BuildCinematic(string _name)
	{
		Transform root = Root(_name);
		Cinematic cinematic = Add<Cinematic>(Obj(_name, root));
		cinematic.name = _name;
		cinematic.sceneRoot = root.GetComponent<LoadableSceneRoot>();
		cinematic.sceneRoot.registeredObjects = new UnityEngine.Object[] { cinematic };
		Cinematic.Shot shot = new Cinematic.Shot();
		shot.clips = Anim<AnimationGroup>(cinematic.transform, "shot", 5f);
		shot.fadeIn = new Cinematic.Shot.Fade();
		shot.fadeOut = new Cinematic.Shot.Fade();
		cinematic.shots = new[] { shot };
		cinematic.fader = Sprite(cinematic.transform, "fader");
		root.gameObject.SetActive(true);
	}

	// ---- building blocks ----

	// the scene's root, hidden by its LoadableSceneRoot until activated for the scenes that the game activates
	static Transform Root(string _scene, bool _activated = true)
	{
		GameObject root = Obj(_scene, null);
		if (_activated) Add<LoadableSceneRoot>(root).scene = new SceneReference { name = _scene };
		return root.transform;
	}

	// a screen of the main menu, shown by MainMenu
	static T Screen<T>(Transform _parent, string _name) where T : MenuScreen
	{
		GameObject go = Obj(_name, _parent);
		go.SetActive(false);
		return Add<T>(go);
	}
}
