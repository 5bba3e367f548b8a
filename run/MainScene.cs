// The start's main scene (Unity's scene file, as C# code): the manager objects and the splash screen, which loads the
// game scene (BtmMain, its camera, rewind and reject arrows); the other scenes that the game loads by name are in Scenes.cs.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class MainScene
{
	/// <summary>
	/// The splash loads the game scene by this name, and BuildGame is registered under it, so the
	/// two always match.
	/// </summary>
	public const string GameScene = "Game";

	// the level server's address (the start's --level-server, e.g. the stand-in's http://127.0.0.1:8080/); null: the
	// code's own addresses stay
	public static string levelServer;

	/// <summary>
	/// Registers the scenes and builds the first one (after Setup).
	/// </summary>
	public static void Build(string _saveFolder)
	{
		// Setup runs first because the scenes below load from Resources and the managers use the
		// save folder.
		Setup(_saveFolder);
		Scenes.Register();
		// This only registers BuildGame; it runs when the scene of that name is loaded.
		Host.RegisterScene(GameScene, BuildGame);

		// A root with no parent is built inactive, so the managers added below wake only at the
		// SetActive at the end, once their fields are set.
		GameObject scene = Obj("Splash", null);
		Transform root = scene.transform;

		// managers, before what uses them: the settings before the input profiles read them
		Add<UserSettingsManager>(Obj("UserSettingsManager", root));
		Add<WwwRequest>(Obj("WwwRequest", root));
		Add<Steamworks>(Obj("Steamworks", root));
		// audio, particle, camera effect, feedback (and its banks), custom and quality managers
		((GameObject)Object.Instantiate(Resources.Load("managers/FeedbackAndSound"))).transform.parent = root;
		Add<AchievementManager>(Obj("AchievementManager", root));
		Add<BtmGamepadManager>(Obj("BtmGamepadManager", root));
		BtmInputManager input = Add<BtmInputManager>(Obj("BtmInputManager", root));
		input.defaultMouseProfile = Resources.Load<BtmInputProfile>("input/MouseProfile");
		input.defaultGamepadProfile = Resources.Load<BtmInputProfile>("input/GamepadProfile");

		// the splash: its animation, then the main menu; Escape skips it
		MenuSplashScreen splash = Add<MenuSplashScreen>(Obj("SplashScreen", root));
		// It must be the name BuildGame was registered under, or the splash loads nothing.
		splash.gameScene.name = GameScene;
		splash.layout = Add<MasterColor>(splash.gameObject);
		splash.animSplash = Anim<AnimationGroup>(splash.transform, "animSplash", 3f);
		splash.fader = Sprite(splash.transform, "fader");
		splash.BackgroundMusicTEMP = Resources.Load<AudioNodes>("audio/Music");

		scene.SetActive(true);
	}

	// the game scene: BtmMain and what it holds
	static void BuildGame()
	{
		GameObject scene = Obj("Game", null);
		Transform root = scene.transform;

		// BtmMain first: the others find it awake (BtmMain.Instance)
		BtmMain main = Add<BtmMain>(Obj("Main", root));
		Add<ShaderTweaker>(main.gameObject);

		// the menus' cursor: one menu manager for the scenes that the game loads (the screen 1:1 around its centre)
		GameObject menuCamera = Obj("MenuCamera", root);
		menuCamera.transform.position = new Vector3(0f, 0f, -10f);
		Camera camera2d = Add<Camera>(menuCamera);
		// An orthographic size is half the view's height in world units, so one unit is one pixel
		// here: at 720 pixels high the size is 360. The integer division drops half a pixel on an
		// odd height, e.g. 721 gives 360.
		camera2d.orthographicSize = Screen.height / 2;
		Add<MenuManager>(menuCamera).camera = camera2d;

		// the corner buttons of a level: pause, undo, back to the robot (these two with a grab hint), edit
		IngameButtonManager buttons = Add<IngameButtonManager>(Obj("IngameButtons", root));
		GrabHint hint = Resources.Load<GrabHint>("hud/GrabHint");
		// The points are in a 1280 x 720 layout, origin bottom left: (1230, 670) is 50 pixels in
		// from the right and top edges.
		buttons.buttonPause = IngameButton<IngameButtonPause>(buttons.transform, 1230, 670, TextAnchor.UpperRight, null);
		buttons.buttonUndo = IngameButton<IngameButtonUndo>(buttons.transform, 1150, 670, TextAnchor.UpperRight, hint);
		buttons.buttonReturnToPsychobot = IngameButton<IngameButtonReturnToPsychobot>(buttons.transform, 1070, 670, TextAnchor.UpperRight, hint);
		buttons.buttonEdit = IngameButton<IngameButtonEdit>(buttons.transform, 50, 670, TextAnchor.UpperLeft, null);

		// the faceblock pop-up: a block type met for the first time
		FaceblockPopup faceblockPopup = Popup<FaceblockPopup>(root, "FaceblockPopup");
		faceblockPopup.popupBlockPivot = Obj("pivot", faceblockPopup.transform).transform;

		BtmCamera camera = Add<BtmCamera>(Obj("Camera", root));
		camera.m_MainCamera = Add<Camera>(Obj("MainCamera", camera.transform));
		camera.m_MainCamera.gameObject.tag = "MainCamera";
		// The camera looks along +z from z -50, so it sees what lies at z 0.
		camera.m_MainCamera.transform.position = new Vector3(0f, 0f, -50f);
		camera.m_HudCamera = Add<Camera>(Obj("HudCamera", camera.transform));
		camera.m_HudCamera.orthographicSize = 11f;
		camera.m_Vignettage = Add<tk2dSprite>(Obj("Vignettage", camera.m_MainCamera.transform));
		camera.m_PrefabDockBar = Resources.Load<DockBar>("hud/DockBar");
		camera.m_editorMinimap = Add<BtmEditorMiniMap>(Obj("EditorMiniMap", camera.m_HudCamera.transform));
		camera.m_editorMinimap.BlendVertexColorShader = Shader.Find("BlendVertexColor");
		camera.m_FadeSprite = Obj("FadeSprite", camera.m_MainCamera.transform);
		Add<MeshRenderer>(camera.m_FadeSprite).sharedMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));

		// the in-game cursor: the pointer, or the classic cursor and the cell under it
		InGameCursor cursor = Add<InGameCursor>(Obj("InGameCursor", camera.m_HudCamera.transform));
		cursor.mouseCursor = Obj("MouseCursor", cursor.transform).transform;
		cursor.classicCursor = Obj("ClassicCursor", cursor.transform).transform;
		cursor.classicCell = Obj("ClassicCell", cursor.transform).transform;

		BtmRewind rewind = Add<BtmRewind>(Obj("Rewind", root));

		RejectArrows arrows = Add<RejectArrows>(Obj("RejectArrows", root));
		arrows.RejectN = Add<RejectArrow>(Obj("RejectN", arrows.transform));
		arrows.RejectS = Add<RejectArrow>(Obj("RejectS", arrows.transform));
		arrows.RejectE = Add<RejectArrow>(Obj("RejectE", arrows.transform));
		arrows.RejectW = Add<RejectArrow>(Obj("RejectW", arrows.transform));
		// One material is shared by the four arrows.
		Material arrowMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
		foreach (RejectArrow arrow in new[] { arrows.RejectN, arrows.RejectS, arrows.RejectE, arrows.RejectW })
			arrow.ArrowMaterial = arrowMaterial;

		main.m_gameplayTable = Resources.Load<BtmGameplayTable>("tables/GameplayTable");
		main.m_editorLayerPalette = Resources.Load<BtmLayerPalette>("palettes/LayerPalette");
		main.m_PrefabText = Resources.Load<TextMesh>("hud/Text");
		main.m_MainCamera = camera;
		main.m_Rewind = rewind;
		main.TempRejectArrows = arrows;
		main.levelTitle = Add<UILabel>(Obj("LevelTitle", camera.m_HudCamera.transform));
		main.levelTitleFormat = "{0}\n{1}";
		main.levelTitleAnim = Anim<AnimationGroup>(main.levelTitle.transform, "levelTitleAnim", 2f);
		main.mainMenuScene.name = Scenes.MainMenuScene;
		main.ingameMenuScene.name = Scenes.IngameMenuScene;
		main.levelEndScene.name = Scenes.LevelEndScene;

		scene.SetActive(true);
	}

	// ---- building blocks of the scenes ----

	// points Resources at the repo's res/Resources, the save folder at _saveFolder (or this machine's
	// ~/.local/share/Tetrobot) and WwwRequest's requests at the level server
	internal static void Setup(string _saveFolder)
	{
		Host.resourcesPath = FindResources();
		Host.persistentDataPath = _saveFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tetrobot");
		Directory.CreateDirectory(Host.persistentDataPath);
		// These are rewritten once, here; with no level server they keep their own addresses.
		WwwRequest.m_ListFileRequest = AtLevelServer(WwwRequest.m_ListFileRequest);
		WwwRequest.m_DownloadLevelRequest = AtLevelServer(WwwRequest.m_DownloadLevelRequest);
	}

	// the same path on the level server, if one is set
	internal static string AtLevelServer(string _url)
	{
		return levelServer == null ? _url : levelServer.TrimEnd('/') + new Uri(_url).AbsolutePath;
	}

	// the repo's res/Resources, above the executable or the current folder
	static string FindResources()
	{
		// The executable's folder is searched first, then the current folder. Each is climbed to
		// the root, and the first res/Resources found wins.
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string path = Path.Combine(dir.FullName, "res", "Resources");
				if (Directory.Exists(path)) return path;
			}
		throw new DirectoryNotFoundException("res/Resources not found above " + AppContext.BaseDirectory);
	}

	// a scene's root is built inactive, then activated: its objects wake once their fields are set, as a loaded scene's
	internal static GameObject Obj(string _name, Transform _parent)
	{
		GameObject go = new GameObject(_name);
		// Only a root is deactivated; its children stay active themselves and wake with it.
		if (_parent == null) go.SetActive(false);
		else go.transform.parent = _parent;
		return go;
	}

	internal static T Add<T>(GameObject _go) where T : Component
	{
		return _go.AddComponent<T>();
	}

	// an animation group of one node, whose clip lasts _length seconds
	internal static T Anim<T>(Transform _parent, string _name, float _length) where T : AnimationGroup
	{
		GameObject go = Obj(_name, _parent);
		Animation animation = Add<Animation>(go);
		animation.playAutomatically = false;
		animation.AddClip(new AnimationClip { name = _name, length = _length }, _name);
		AnimationNode node = Add<AnimationNode>(go);
		node.animation = animation;
		T group = Add<T>(go);
		group.nodes = new[] { node };
		return group;
	}

	// every animation field of _owner that is still empty gets one of _length seconds
	internal static void Anims(MonoBehaviour _owner, float _length)
	{
		foreach (FieldInfo f in _owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			// Fields already set, e.g. by Popup, are kept. The cast to Object makes the test use
			// Unity's equality, so a destroyed object counts as empty too.
			if (f.GetValue(_owner) as Object != null) continue;
			// Anim is generic, so it is made for the field's own type by reflection; it must stay
			// the only static non-public method named Anim, or GetMethod throws.
			if (typeof(AnimationGroup).IsAssignableFrom(f.FieldType))
				f.SetValue(_owner, typeof(MainScene).GetMethod("Anim", BindingFlags.Static | BindingFlags.NonPublic)
					.MakeGenericMethod(f.FieldType).Invoke(null, new object[] { _owner.transform, f.Name, _length }));
			else if (f.FieldType == typeof(AnimationNode))
				f.SetValue(_owner, Anim<AnimationGroup>(_owner.transform, f.Name, _length).nodes[0]);
		}
	}

	// a button whose rectangle is _w x _h pixels around the screen point (_x, _y)
	internal static T Button<T>(Transform _parent, string _name, float _x, float _y, float _w, float _h) where T : ScreenButton
	{
		GameObject go = Obj(_name, _parent);
		// The layout's centre (640, 360) becomes the world origin, e.g. (1230, 670) goes to (590,
		// 310).
		go.transform.position = new Vector3(_x - 640f, _y - 360f, 0f);
		T button = Add<T>(go);
		// The rectangle is centred on the object.
		button.rect = new Rect(-_w / 2, -_h / 2, _w, _h);
		return button;
	}

	// a corner button of a level, 60 pixels wide around the screen point (_x, _y), where its ScreenAnchor takes it from its
	// place in the 1024 x 768 layout, against the screen's side _anchor; _hint: its grab hint model, or null
	static T IngameButton<T>(Transform _parent, float _x, float _y, TextAnchor _anchor, GrabHint _hint) where T : IngameButton
	{
		// This is half the extra width the screen has over 1024 at a height of 768. At 1920 x 1080
		// it is (1365.3 - 1024) / 2 = 170.7; at 4:3 it is 0. Left buttons move right by it and
		// right buttons move left, so ScreenAnchor can push them back to the sides.
		float toSide = (768f * Screen.width / Screen.height - 1024f) * 0.5f;
		ScreenButton button = Button<ScreenButton>(_parent, typeof(T).Name, _anchor == TextAnchor.UpperLeft ? _x + toSide : _x - toSide, _y, 60f, 60f);
		Add<ScreenAnchor>(button.gameObject).anchor = _anchor;
		T ingameButton = Add<T>(button.gameObject);
		ingameButton.button = button;
		ingameButton.alphaController = Add<MasterColor>(button.gameObject);
		ingameButton.HintPrefabOrNil = _hint;
		return ingameButton;
	}

	// a notification pop-up in the screen's right corner: its full page and close buttons
	internal static T Popup<T>(Transform _parent, string _name) where T : NotificationPopup
	{
		GameObject go = Obj(_name, _parent);
		FaceblockPopupButtons buttons = Add<FaceblockPopupButtons>(Obj("buttons", go.transform));
		// The centres are points in the 1280 x 720 layout, so they sit near its right edge.
		buttons.buttonShowFullPage = Button<AnimatedScreenButton>(buttons.transform, "buttonShowFullPage", 1100, 300, 200, 120);
		buttons.buttonClosePopup = Button<AnimatedScreenButton>(buttons.transform, "buttonClosePopup", 1190, 370, 30, 30);
		Anims(buttons.buttonShowFullPage, 0.5f);
		Anims(buttons.buttonClosePopup, 0.5f);
		T popup = Add<T>(go);
		popup.popupButtons = buttons;
		Anims(popup, 0.5f);
		return popup;
	}

	// a flat menu sprite
	internal static MenuSprite Sprite(Transform _parent, string _name)
	{
		GameObject go = Obj(_name, _parent);
		MenuSprite sprite = Add<MenuSprite>(go);
		sprite.sprite = Add<PlaneXY>(Obj("plane", go.transform));
		(sprite.sprite.renderer ?? Add<MeshRenderer>(sprite.sprite.gameObject)).sharedMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
		return sprite;
	}
}
