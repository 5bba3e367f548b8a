using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The visual helpers computed each frame, and the developer test scripts, each in its test scene, driven by its keys
public class VisualTests
{
	// the robot's shadow on the ground under it: at rest (its body bone at the origin) it has the size and the
	// opacity that the distance curves give for its height, once faded in
	[Fact]
	public void RobotShadowFadesInUnderIt()
	{
		TestLevelPlay.Play("mat_recycle");
		DecalShadow shadow = BtmMain.Instance.MainPlayer.VisualBase.GetComponentInChildren<DecalShadow>();
		Assert.NotNull(shadow.owner);
		// Scale and opacity 1 are the curves' values for the robot's height at rest.
		Assert.Equal(1f, shadow.leftPart.scale.x, 3);
		Assert.Equal(1f, shadow.leftPart.color.a, 3);
		shadow.visible = false;
		// Hiding and showing again restarts the fade from near zero.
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
				// Checked on every one of the 600 frames, so a particle that leaves the screen on
				// any frame fails the test.
				Assert.True(p.x >= screen.GetMinBounds().x && p.x <= screen.GetMaxBounds().x && p.y >= screen.GetMinBounds().y && p.y <= screen.GetMaxBounds().y, p + " outside the screen");
			}
		}
	}

	// depth sorting: the depth falls from the sorter's max toward its min (at the screen's far corner) both up the
	// screen and to the right, so no ground block of a row is behind the one on its left
	[Fact]
	public void GroundBlocksOfARowComeForwardToTheRight()
	{
		TestLevelPlay.Play("floor");
		// Starting from the max depth, each column's z must not exceed the previous one's and must
		// stay at or above the min.
		float previous = DepthSorter.GetMaxZ();
		for (int co = 0; co < 11; ++co)
		{
			float z = Levels.Block<ActorBase>(0, co).VisualBase.localPosition.z;
			Assert.True(z <= previous && z >= DepthSorter.GetMinZ(), "column " + co + " at depth " + z);
			previous = z;
		}
		// The row as a whole comes forward; it is not all at the max.
		Assert.True(previous < DepthSorter.GetMaxZ());
	}

	// a trail made with a material of its own (on the robot) keeps it once its sprite's graphics are loaded
	[Fact]
	public void TrailKeepsItsOwnMaterial()
	{
		TestLevelPlay.Play("floor");
		Material material = new Material(Shader.Find("Unlit/Transparent Colored"));
		new WindTrail(BtmMain.Instance.MainPlayer, 1f, Color.white, material);
		// Found by the name WindTrail among the robot's children.
		Transform trail = BtmMain.Instance.MainPlayer.transform.Find("WindTrail");
		Assert.Same(material, trail.GetComponent<MeshRenderer>().sharedMaterial);
	}

	// each developer test script's scene, opened by the start (--test-scene) and played with its keys (the README's
	// table): it shows what the script sets out to do, and no behaviour fails or logs an error meanwhile
	[Theory]
	[InlineData("TestFixedArraySizeSerialization", "wait 2")]
	[InlineData("TestFixedArraySizeSerialization_Creator", "wait 1\nclick 1\nwait 1")]
	[InlineData("TestInstancing", "wait 1")]
	[InlineData("TestCrouchCharCtrl", "wait 1\ndown RightArrow\ndown RightControl\nwait 2")]
	[InlineData("TestLinks", "wait 1\nclick 1\nclick 0")]
	[InlineData("TestSpriteOrientate", "wait 1\nmouse 900 500\ndown LeftControl\nclick\nup LeftControl")]
	[InlineData("TestTk2dSpriteChangeCollection", "wait 1\nkey UpArrow")]
	[InlineData("TestUnityTexture2D", "wait 1\nkey UpArrow")]
	[InlineData("TransparencySortMode", "wait 1")]
	[InlineData("tk2dSpriteTweakTest", "wait 1\nkey DownArrow")]
	[InlineData("TestTouches", "wait 1\nmouse 100 200\nmousedown 1\nwait 1")]
	[InlineData("iTweenIntegrationTest", "wait 1\nkey UpArrow\nwait 10")]
	[InlineData("TestPanning", "wait 1")]
	[InlineData("VertexModifier", "wait 30")]
	public void DeveloperTestScriptRunsInItsScene(string _scene, string _keys)
	{
		GameRun.Fresh();
		// Both streams go into one log, so the frame markers and the scene's output keep their
		// order.
		TextWriter oldOut = Console.Out, oldError = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Console.SetError(log);
		try
		{
			Program.testScene = _scene;
			Program.Play(new StringReader(_keys), int.MaxValue, GameRun.SaveFolder);
			Shows(_scene, Camera.main.transform.parent.Find(_scene), log.ToString());
		}
		finally
		{
			// Reset in finally, so a failing scene doesn't start later tests inside a test scene.
			Program.testScene = null;
			Console.SetOut(oldOut);
			Console.SetError(oldError);
		}
		// Checked once the streams are restored, so the assert's message is the whole log.
		Assert.True(!log.ToString().Contains("Exception"), log.ToString());
		Assert.DoesNotContain("Error:", log.ToString());
	}

	// a second vertex modifier, with an amplitude of its own, beside the test scene's one set to none: that one stays still
	[Fact]
	public void VertexModifiersKeepTheirOwnAmplitude()
	{
		GameRun.Fresh();
		Program.testScene = "VertexModifier";
		try
		{
			Program.Play(new StringReader("wait 1"), int.MaxValue, GameRun.SaveFolder);
		}
		finally
		{
			Program.testScene = null;
		}
		Transform still = Camera.main.transform.parent.Find("VertexModifier");
		// The scene's modifier is set to none; the new one, under another parent, gets 0.5.
		still.GetComponent<VertexModifier>().Amplitude = 0f;
		GameObject other = new GameObject("Other");
		other.transform.parent = new GameObject("OtherParent").transform;
		other.AddComponent<tk2dSprite>();
		other.AddComponent<VertexModifier>().Amplitude = 0.5f;
		// One frame, so both sprites have vertices before the first reading.
		GameRun.Frames(1);
		Vector3 v0 = still.GetComponent<tk2dSprite>().GetVertex(0), other0 = other.GetComponent<tk2dSprite>().GetVertex(0);
		GameRun.Frames(30);
		Assert.Equal(v0, still.GetComponent<tk2dSprite>().GetVertex(0));
		Assert.NotEqual(other0, other.GetComponent<tk2dSprite>().GetVertex(0));
	}

	// the objects of the running scene named _name (from the stand-in engine's list: Unity would find them in its scene)
	static GameObject[] Named(string _name)
	{
		// Reads Host's private static list by reflection; if the field is renamed, GetField
		// returns null and the GetValue call throws.
		var all = (System.Collections.Generic.List<GameObject>)typeof(Host).GetField("s_objects", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		return all.FindAll(_go => _go.name == _name).ToArray();
	}

	// what the README's table says that the scene _go (the test script's object) shows after its keys
	static void Shows(string _scene, Transform _go, string _log)
	{
		// frames[0] is the log before the first marker, so frames[n] is the log of the nth
		// command.
		string[] frames = _log.Split("[frame ");	// the log of each command of the keys
		switch (_scene)
		{
			case "TestFixedArraySizeSerialization":
				// Split gives one more piece than there are matches of "Ok\n".
				Assert.Equal(2, _log.Split("Ok\n").Length - 1);
				break;
			case "TestFixedArraySizeSerialization_Creator":
				// the template and its clone from the start log, then one more clone from the right button's frame on
				Assert.Equal(2, frames[2].Split("Ok\n").Length - 1);
				Assert.Equal(3, frames[3].Split("Ok\n").Length - 1);
				break;
			case "TestInstancing":
				Assert.Single(Named("TestPrefab(Clone)"));
				break;
			case "TestCrouchCharCtrl":
			{
				CharacterController controller = _go.GetComponent<CharacterController>();
				Assert.Equal(1f, controller.height);
				Assert.Equal(-0.5f, controller.center.y);
				Assert.True(_go.position.x > 0f);
				break;
			}
			case "TestLinks":
			{
				TestLinks links = _go.GetComponent<TestLinks>();
				// the right button logs the ids, the left one destroys the first link
				Assert.Contains("Link1ID ", frames[2]);
				Assert.Contains("Link2ID " + links.m_links2.GetInstanceID(), frames[2]);
				Assert.Contains("Destroy", frames[3]);
				Assert.True(links.m_links1 == null);
				Assert.True(links.m_links2 != null);
				break;
			}
			case "TestSpriteOrientate":
			{
				// the sprite stretches from its origin to the mouse's point: its far end there, one wide
				Vector3 target = Camera.allCameras[0].ScreenToWorldPoint(new Vector3(900f, 500f, 0f));
				Vector3[] vertices = _go.Find("SpriteTest").GetComponent<MeshFilter>().sharedMesh.vertices;
				// The midpoint of vertices 2 and 3, the sprite's far edge.
				Vector3 end = (vertices[2] + vertices[3]) * 0.5f;
				Assert.Equal(target.x, end.x, 3);
				Assert.Equal(target.y, end.y, 3);
				Assert.Equal(1f, (vertices[2] - vertices[3]).magnitude, 3);
				break;
			}
			case "TestTk2dSpriteChangeCollection":
				Assert.Equal(1, _go.Find("Visual").GetComponent<tk2dSprite>().spriteId);
				// A key sent after the script's own keys, which takes the sprite back.
				GameRun.Key(KeyCode.DownArrow);
				Assert.Equal(0, _go.Find("Visual").GetComponent<tk2dSprite>().spriteId);
				break;
			case "TestUnityTexture2D":
				Assert.Contains("w: 64, h: 32", _log);
				break;
			case "TransparencySortMode":
				_go.GetComponent<TransparencySortMode>().SortMode = UnityEngine.TransparencySortMode.Orthographic;
				Assert.Equal(UnityEngine.TransparencySortMode.Orthographic, _go.GetComponent<Camera>().transparencySortMode);
				break;
			case "tk2dSpriteTweakTest":
				Assert.Equal(1, _go.GetComponent<tk2dSprite>().spriteId);
				GameRun.Key(KeyCode.UpArrow);
				Assert.Equal(0, _go.GetComponent<tk2dSprite>().spriteId);
				break;
			case "TestTouches":
			{
				// the right button's clone, green, at the mouse (2 further); the left button's, red, hidden
				GameObject[] clones = Named("DebugCube(Clone)");
				GameObject shown = Array.Find(clones, _c => _c.activeSelf);
				Assert.Equal(2, clones.Length);
				Assert.Equal(Color.green, shown.renderer.material.color);
				// Two further along z than the mouse's world point.
				Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(100f, 200f, 0f)) + new Vector3(0f, 0f, 2f), shown.transform.position);
				break;
			}
			case "iTweenIntegrationTest":
				// a ping-pong scale from five times as wide, a looped move from (5, 5, 5)
				Assert.True(_go.localScale.x > 1.5f);
				Assert.True(_go.position.x > 0f && _go.position.x < 5f);
				break;
			case "TestPanning":
			{
				AudioSource source = _go.GetComponent<AudioSource>();
				_go.GetComponent<TestPanning>().OnSelectedBegin();
				Assert.True(source.enabled && source.isPlaying);
				_go.GetComponent<TestPanning>().OnSelectedEnd();
				Assert.False(source.enabled || source.isPlaying);
				break;
			}
			case "VertexModifier":
			{
				// the left vertices wave along x; the others stay
				tk2dSprite sprite = _go.GetComponent<tk2dSprite>();
				Vector3 v0 = sprite.GetVertex(0), v1 = sprite.GetVertex(1), v2 = sprite.GetVertex(2);
				// One frame between the two readings.
				Host.Frame();
				Assert.NotEqual(v0.x, sprite.GetVertex(0).x);
				Assert.NotEqual(v2.x, sprite.GetVertex(2).x);
				Assert.Equal(v1, sprite.GetVertex(1));
				Assert.Equal(v0.y, sprite.GetVertex(0).y);
				break;
			}
		}
	}
}
