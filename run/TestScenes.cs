// The developer test scenes (Unity's test scene files, as C# code): the start's --test-scene NAME builds, in place of
// the main scene, the scene of the test script NAME: a camera, the object with the script and the plain objects that
// its inspector fields name. Their keys are in the README.
using System;
using System.Collections.Generic;
using UnityEngine;
using static MainScene;

public static class TestScenes
{
	// what each test script's object (_go, under the scene's root) holds
	internal static readonly Dictionary<string, Action<GameObject>> s_scenes = new Dictionary<string, Action<GameObject>>
	{
		{ "TestFixedArraySizeSerialization", go => Fixed(go) },
		{ "TestFixedArraySizeSerialization_Creator", go => Add<TestFixedArraySizeSerialization_Creator>(go).Template = Fixed(Obj("Template", go.transform)) },
		{ "TestInstancing", go => Add<TestInstancing>(go).TestPrefab = Obj("TestPrefab", go.transform).transform },
		{ "TestCrouchCharCtrl", go => { Add<CharacterController>(go); Add<TestCrouchCharCtrl>(go); } },
		{ "TestLinks", go => { TestLinks links = Add<TestLinks>(go); links.m_links1 = Obj("Link1", go.transform); links.m_links2 = Obj("Link2", go.transform).transform; } },
		{ "TestSpriteOrientate", go => { GameMain(go.transform.parent); Add<TestSpriteOrientate>(go); } },
		{ "TestTk2dSpriteChangeCollection", go => { Add<BtmBlockBase>(go).VisualBase = Add<tk2dSprite>(Obj("Visual", go.transform)).transform; Add<TestTk2dSpriteChangeCollection>(go); } },
		{ "TestUnityTexture2D", go => Add<TestUnityTexture2D>(go).TestTexture = new Texture2D { width = 64, height = 32 } },
		{ "TransparencySortMode", go => { Add<Camera>(go); Add<TransparencySortMode>(go); } },
		{ "tk2dSpriteTweakTest", go => Add<tk2dSpriteTweakTest>(go) },
		{ "TestWWW", go => { TestWWW test = Add<TestWWW>(go); test.listFilesUrl = AtLevelServer(test.listFilesUrl); test.levelsUrl = AtLevelServer(test.levelsUrl); } },
		{ "TestTouches", go => Add<TestTouches>(go).DebugCube = Cube(go.transform) },
		{ "iTweenIntegrationTest", go => Add<iTweenIntegrationTest>(go) },
		{ "TestPanning", go => { Add<AudioSource>(go).clip = new AudioClip { length = 1f }; Add<TestPanning>(go); } },
		{ "VertexModifier", go => { Add<tk2dSprite>(go); Add<VertexModifier>(go); } },
	};

	public static void Build(string _name, string _saveFolder)
	{
		Setup(_saveFolder);
		GameObject scene = Obj(_name, null);
		GameObject camera = Obj("Camera", scene.transform);
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -10f);
		Add<Camera>(camera);
		s_scenes[_name](Obj(_name, scene.transform));
		scene.SetActive(true);
	}

	// connector N set in its fixed-size array
	static GameObject Fixed(GameObject _go)
	{
		Add<TestFixedArraySizeSerialization>(_go).ConnectorN = true;
		return _go;
	}

	// the game's main object, not started: its Awake makes it BtmMain.Instance, whose gameplay table the game's
	// sprites (BtmSprite) take their material from
	static void GameMain(Transform _parent)
	{
		BtmMain main = Add<BtmMain>(Obj("Main", _parent));
		main.enabled = false;
		main.m_gameplayTable = Resources.Load<BtmGameplayTable>("tables/GameplayTable");
	}

	// a cube with a material
	static GameObject Cube(Transform _parent)
	{
		GameObject cube = Obj("DebugCube", _parent);
		Add<MeshRenderer>(cube).sharedMaterial = new Material(Shader.Find("Diffuse"));
		return cube;
	}
}
