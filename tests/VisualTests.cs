using System;
using System.IO;
using UnityEngine;
using Xunit;

// J21 (visual helpers computed each frame, where a job rests on them) and J22 (developer test scripts, each on its
// own object, driven by its keys)
public class VisualTests
{
	// counts the copies of a template as they wake
	public class Counted : MonoBehaviour
	{
		public static System.Collections.Generic.List<GameObject> s_copies = new System.Collections.Generic.List<GameObject>();
		public static int s_count { get { return s_copies.Count; } set { s_copies.Clear(); } }
		void Awake() { s_copies.Add(gameObject); }
	}

	static void Press(KeyCode _key)
	{
		Host.SetKey(_key, true);
		Host.Frame();
		Host.SetKey(_key, false);
		Host.Frame();
	}

	static void Click(int _button)
	{
		Host.SetMouseButton(_button, true);
		Host.Frame();
		Host.SetMouseButton(_button, false);
		Host.Frame();
	}

	static GameObject Obj(string _name, params Type[] _components)
	{
		GameObject go = new GameObject(_name);
		foreach (Type type in _components)
			go.AddComponent(type);
		return go;
	}

	// the robot's shadow on the ground under it: at rest (its body bone at the origin) it has the size and the
	// opacity that the distance curves give for its height, once faded in
	[Fact]
	public void RobotShadowFadesInUnderIt()
	{
		TestLevelPlay.Play("mat_recycle");
		DecalShadow shadow = BtmMain.Instance.MainPlayer.VisualBase.GetComponentInChildren<DecalShadow>();
		Assert.NotNull(shadow.owner);
		Assert.Equal(1f, shadow.leftPart.scale.x, 3);
		Assert.Equal(1f, shadow.leftPart.color.a, 3);
		shadow.visible = false;
		shadow.visible = true;
		Host.Frame();
		Assert.True(shadow.leftPart.color.a < 0.1f, "faded out when shown again");
		GameRun.Frames(30);
		Assert.Equal(1f, shadow.leftPart.color.a, 3);
	}

	// the ambient particles of a level's screen: its background's emitter has built its mesh, whose particles move each
	// frame and stay inside the screen
	[Fact]
	public void BackgroundParticlesMoveInsideTheScreen()
	{
		TestLevelPlay.Play("stuck_pocket");
		BtmLevelScreen screen = BtmMain.Instance.Level.CurrentScreen;
		Transform background = screen.GetBackgroundSpawner().ScreenBackground.transform;
		Mesh mesh = background.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(40, mesh.vertices.Length);
		for (int frame = 0; frame < 600; ++frame)
		{
			Vector3[] before = (Vector3[])mesh.vertices.Clone();
			Host.Frame();
			Assert.NotEqual(before, mesh.vertices);
			foreach (Vector3 vertex in mesh.vertices)
			{
				Vector3 p = background.TransformPoint(vertex);
				Assert.True(p.x >= screen.GetMinBounds().x && p.x <= screen.GetMaxBounds().x && p.y >= screen.GetMinBounds().y && p.y <= screen.GetMaxBounds().y, p + " outside the screen");
			}
		}
	}

	// each developer test script on its own object in the started game: its keys do what it sets out to do, and
	// no behaviour fails or logs an error meanwhile
	[Theory]
	[InlineData("TestCrouchCharCtrl")]
	[InlineData("TestLinks")]
	[InlineData("TestSpriteOrientate")]
	[InlineData("TestTk2dSpriteChangeCollection")]
	[InlineData("TransparencySortMode")]
	[InlineData("tk2dSpriteTweakTest")]
	[InlineData("TestTouches")]
	[InlineData("iTweenIntegrationTest")]
	[InlineData("TestPanning")]
	[InlineData("VertexModifier")]
	[InlineData("TestFixedArraySizeSerialization")]
	[InlineData("TestFixedArraySizeSerialization_Creator")]
	[InlineData("TestInstancing")]
	[InlineData("TestUnityTexture2D")]
	public void DeveloperTestScriptRunsOnItsObject(string _script)
	{
		GameRun.ToMainMenu();
		TextWriter oldOut = Console.Out, oldError = Console.Error;
		StringWriter log = s_log = new StringWriter();
		Console.SetOut(log);
		Console.SetError(log);
		try
		{
			Run(_script);
		}
		finally
		{
			Console.SetOut(oldOut);
			Console.SetError(oldError);
		}
		Assert.True(!log.ToString().Contains("Exception"), log.ToString());
		Assert.DoesNotContain("Error:", log.ToString());
	}

	static StringWriter s_log;

	static void Run(string _script)
	{
		switch (_script)
		{
			case "TestCrouchCharCtrl":
			{
				GameObject go = Obj("char", typeof(CharacterController), typeof(TestCrouchCharCtrl));
				CharacterController controller = go.GetComponent<CharacterController>();
				GameRun.Frames(1);
				Host.SetKey(KeyCode.RightArrow, true);
				Host.Frame();
				Host.SetKey(KeyCode.RightArrow, false);
				Host.SetKey(KeyCode.RightControl, true);
				Host.Frame();
				Host.Frame();	// the crouch is made on the next fixed update
				Assert.Equal(1f, controller.height);
				Assert.Equal(-0.5f, controller.center.y);
				Assert.True(go.transform.position.x > 0f);
				Host.SetKey(KeyCode.RightControl, false);
				Host.Frame();
				Host.Frame();
				Assert.Equal(2f, controller.height);
				Assert.Equal(0f, controller.center.y);
				break;
			}
			case "TestLinks":
			{
				GameObject go = new GameObject("links");
				TestLinks links = go.AddComponent<TestLinks>();
				links.m_links1 = new GameObject("link1");
				links.m_links2 = new GameObject("link2").transform;
				Host.Frame();
				Click(1);
				Assert.True(links.m_links1 != null);
				Click(0);
				Assert.True(links.m_links1 == null, "the left button destroys the first link");
				Assert.True(links.m_links2 != null);
				break;
			}
			case "TestSpriteOrientate":
			{
				GameObject go = new GameObject("orientate");
				go.AddComponent<TestSpriteOrientate>();
				Host.Frame();
				BtmSprite sprite = go.transform.Find("SpriteTest").GetComponent<BtmSprite>();
				Host.mousePosition = new Vector3(900f, 500f, 0f);
				Host.SetKey(KeyCode.LeftControl, true);
				Host.SetMouseButton(0, true);
				Host.Frame();
				Host.SetKey(KeyCode.LeftControl, false);
				Host.SetMouseButton(0, false);
				// the sprite stretches from its origin to the mouse's point: its far end there, one wide
				Vector3 target = Camera.allCameras[0].ScreenToWorldPoint(Host.mousePosition);
				Vector3[] vertices = sprite.GetComponent<MeshFilter>().sharedMesh.vertices;
				Vector3 end = (vertices[2] + vertices[3]) * 0.5f;
				Assert.Equal(target.x, end.x, 3);
				Assert.Equal(target.y, end.y, 3);
				Assert.Equal(1f, (vertices[2] - vertices[3]).magnitude, 3);
				break;
			}
			case "TestTk2dSpriteChangeCollection":
			{
				GameObject go = Obj("block", typeof(BtmBlockBase));
				GameObject visual = Obj("visual", typeof(tk2dSprite));
				visual.transform.parent = go.transform;
				go.GetComponent<BtmBlockBase>().VisualBase = visual.transform;
				go.AddComponent<TestTk2dSpriteChangeCollection>();
				Host.Frame();
				Press(KeyCode.UpArrow);
				Assert.Equal(1, visual.GetComponent<tk2dSprite>().spriteId);
				Press(KeyCode.DownArrow);
				Assert.Equal(0, visual.GetComponent<tk2dSprite>().spriteId);
				break;
			}
			case "TransparencySortMode":
			{
				GameObject go = Obj("camera", typeof(Camera), typeof(TransparencySortMode));
				go.GetComponent<TransparencySortMode>().SortMode = UnityEngine.TransparencySortMode.Orthographic;
				Host.Frame();
				Assert.Equal(UnityEngine.TransparencySortMode.Orthographic, go.GetComponent<Camera>().transparencySortMode);
				break;
			}
			case "tk2dSpriteTweakTest":
			{
				GameObject go = Obj("sprite", typeof(tk2dSpriteTweakTest));
				Host.Frame();
				Press(KeyCode.DownArrow);
				Assert.Equal(1, go.GetComponent<tk2dSprite>().spriteId);
				Press(KeyCode.UpArrow);
				Assert.Equal(0, go.GetComponent<tk2dSprite>().spriteId);
				break;
			}
			case "TestTouches":
			{
				GameObject cube = Obj("cube", typeof(MeshRenderer), typeof(Counted));
				cube.renderer.material = new Material(Shader.Find("Diffuse"));
				Counted.s_count = 0;
				GameObject go = new GameObject("touches");
				go.AddComponent<TestTouches>().DebugCube = cube;
				Host.Frame();
				Assert.Equal(2, Counted.s_count);
				Host.mousePosition = new Vector3(100f, 200f, 0f);
				Host.SetMouseButton(1, true);
				Host.Frame();
				Vector3 pos = Camera.main.ScreenToWorldPoint(Host.mousePosition);
				GameObject shown = Counted.s_copies[1];
				Assert.True(shown.activeSelf && !Counted.s_copies[0].activeSelf);
				Assert.Equal(Color.green, shown.renderer.material.color);
				Assert.Equal(pos + new Vector3(0f, 0f, 2f), shown.transform.position);
				Host.SetMouseButton(1, false);
				Host.Frame();
				Assert.False(shown.activeSelf);
				break;
			}
			case "iTweenIntegrationTest":
			{
				GameObject go = new GameObject("tween");
				iTweenIntegrationTest test = go.AddComponent<iTweenIntegrationTest>();
				Host.Frame();
				test.Do = true;	// the live tweak's DoTween: from Scale back to one in Speed seconds
				Host.Frame();
				Host.Frame();
				Assert.True(go.transform.localScale.x > 1.2f && go.transform.localScale.x < 1.5f);
				GameRun.Frames(60);
				Assert.Equal(1f, go.transform.localScale.x, 3);
				Press(KeyCode.UpArrow);	// a ping-pong scale and a looping move from (5, 5, 5)
				GameRun.Frames(10);
				Assert.True(go.transform.position.x > 0f && go.transform.position.x < 5f);
				break;
			}
			case "TestPanning":
			{
				GameObject go = Obj("panning", typeof(TestPanning));
				AudioSource source = go.GetComponent<AudioSource>();
				source.clip = new AudioClip { length = 1f };
				Host.Frame();
				go.GetComponent<TestPanning>().OnSelectedBegin();
				Assert.True(source.enabled && source.isPlaying);
				go.GetComponent<TestPanning>().OnSelectedEnd();
				Assert.False(source.enabled || source.isPlaying);
				break;
			}
			case "VertexModifier":
			{
				GameObject parent = Obj("parent", typeof(tk2dSprite));
				GameObject go = Obj("wave", typeof(VertexModifier));
				go.transform.parent = parent.transform;
				tk2dSprite sprite = parent.GetComponent<tk2dSprite>();
				Vector3 v0 = sprite.GetVertex(0), v1 = sprite.GetVertex(1), v2 = sprite.GetVertex(2);
				GameRun.Frames(30);
				// the left vertices wave along x, at most the amplitude away; the others stay
				Assert.NotEqual(v0.x, sprite.GetVertex(0).x);
				Assert.NotEqual(v2.x, sprite.GetVertex(2).x);
				Assert.True(Mathf.Abs(sprite.GetVertex(0).x - v0.x) <= 0.1f + 1e-5f);
				Assert.Equal(v1, sprite.GetVertex(1));
				Assert.Equal(v0.y, sprite.GetVertex(0).y);
				break;
			}
			case "TestFixedArraySizeSerialization":
			{
				GameObject go = Obj("connectors", typeof(TestFixedArraySizeSerialization));
				StringWriter log = s_log;
				Host.Frame();
				Assert.DoesNotContain("Ok", log.ToString());
				go.GetComponent<TestFixedArraySizeSerialization>().ConnectorN = true;
				Host.Frame();
				Assert.Contains("Ok", log.ToString());
				break;
			}
			case "TestFixedArraySizeSerialization_Creator":
			{
				GameObject template = Obj("template", typeof(Counted));
				Counted.s_count = 0;
				new GameObject("creator").AddComponent<TestFixedArraySizeSerialization_Creator>().Template = template;
				Host.Frame();
				Assert.Equal(1, Counted.s_count);
				Host.SetMouseButton(1, true);
				GameRun.Frames(3);
				Host.SetMouseButton(1, false);
				Host.Frame();
				Assert.Equal(4, Counted.s_count);
				break;
			}
			case "TestInstancing":
			{
				GameObject prefab = Obj("prefab", typeof(Counted));
				Counted.s_count = 0;
				new GameObject("instancing").AddComponent<TestInstancing>().TestPrefab = prefab.transform;
				Host.Frame();
				Assert.Equal(1, Counted.s_count);
				break;
			}
			case "TestUnityTexture2D":
			{
				TestUnityTexture2D test = new GameObject("texture").AddComponent<TestUnityTexture2D>();
				test.TestTexture = new Texture2D { width = 64, height = 32 };
				StringWriter log = s_log;
				Host.Frame();
				Press(KeyCode.UpArrow);
				Assert.Contains("w: 64, h: 32", log.ToString());
				break;
			}
		}
	}
}
