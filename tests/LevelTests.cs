using System.IO;
using System.Reflection;
using Boomlagoon.Json;
using UnityEngine;
using Xunit;

public class LevelTests
{
	// a level of two screens (the second to the right of the first), with and without a void border round its
	// screens: opened from the community screen, each block stands at the cell the file names, and the level saves
	// back to the same JSON
	[Theory]
	[InlineData("two-screens")]
	[InlineData("two-screens-void")]
	public void CommunityLevelLoadsAtItsCellsAndSavesBackTheSame(string _file)
	{
		string text = TestLevels.Put(_file, "t-level");
		TestLevels.OpenFromCommunityScreen("Edit");

		BtmLevel level = BtmMain.Instance.Level;
		Assert.Equal("t-level", level.Name);
		Assert.Equal(BtmLevel.LevelType.Community, level.Type);
		JsonObject json = JsonObject.Parse(text);
		int items = 0;
		foreach (JsonValue screen in json.GetArray("screens"))
		{
			// Every screen the file lists must exist at its li and co.
			Assert.NotNull(level.GetScreenAt((int)screen.Object.GetNumber("li"), (int)screen.Object.GetNumber("co")));
			foreach (JsonValue layer in screen.Object.GetArray("layers"))
				foreach (JsonValue item in layer.Object.GetArray("items"))
				{
					// A layer's id in the file is its layer type value.
					ActorBase actor = level.GetActorAt((BtmLayer.eBtmLayerType)(int)layer.Object.GetNumber("id"),
						(int)item.Object.GetNumber("li"), (int)item.Object.GetNumber("co"));
					Assert.True(actor != null, "an actor at " + item.Object);
					Assert.Equal((int)item.Object.GetNumber("id"), actor.ID);
					++items;
				}
		}
		// Each data file holds ten items across both screens.
		Assert.Equal(10, items);
		// The void border shifts every cell by voidh rows and voidw columns: with a border of 2
		// and 2, cell (1, 6) reads at (3, 8).
		Assert.True(((BtmBlockBase)level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, 1 + (int)json.GetNumber("voidh"), 6 + (int)json.GetNumber("voidw"))).StickE);

		BtmLevelFactory.SaveLevel(level);
		// Both sides are parsed and printed again, so only content and order count, not
		// whitespace.
		Assert.Equal(json.ToString(), JsonObject.Parse(File.ReadAllText(TestLevels.PathOf("t-level"))).ToString());
	}

	// the first save of a community level when the community folder is missing (removed while editing) makes it
	[Fact]
	public void CommunityLevelSavesWhenItsFolderIsMissing()
	{
		TestLevels.Put("two-screens", "t-level");
		TestLevels.OpenFromCommunityScreen("Edit");
		// A null file removes the community folder altogether.
		TestLevels.Put(null, null);
		BtmLevelFactory.SaveLevel(BtmMain.Instance.Level);
		Assert.True(File.Exists(TestLevels.PathOf("t-level")));
	}
}

/// <summary>The test levels under tests/data, put in the community levels folder, where the game reads them.</summary>
public static class TestLevels
{
	public static string Data
	{
		get
		{
			// Walks up from the test binaries until a tests/data folder shows, so any build output
			// depth works; throws if none does.
			for (DirectoryInfo dir = new DirectoryInfo(System.AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string path = Path.Combine(dir.FullName, "tests", "data");
				if (Directory.Exists(path)) return path;
			}
			throw new DirectoryNotFoundException("tests/data");
		}
	}

	public static string PathOf(string _name)
	{
		return Path.Combine(BtmLevelFactory.CommunityLevelsPath, _name + ".txt");
	}

	/// <summary>Empties the community levels folder (or removes it: _file null) and puts the test level _file there as _name.</summary>
	public static string Put(string _file, string _name)
	{
		if (Directory.Exists(BtmLevelFactory.CommunityLevelsPath))
			Directory.Delete(BtmLevelFactory.CommunityLevelsPath, true);
		if (_file == null) return null;
		string text = File.ReadAllText(Path.Combine(Data, _file + ".txt"));
		Directory.CreateDirectory(BtmLevelFactory.CommunityLevelsPath);
		File.WriteAllText(PathOf(_name), text);
		return text;
	}

	/// <summary>Starts the game and opens the one community level from the community screen (its Play or Edit button).</summary>
	public static void OpenFromCommunityScreen(string _button)
	{
		GameRun.ToMainMenu();
		Click(new Vector3(640, 400, 0));	// the title: on to the main screen
		GameRun.Frames(60);
		Click(new Vector3(640, 300, 0));	// Community
		GameRun.Frames(60);
		Host.PressGuiButton(_button);
		// Play activates the level, Edit opens it in edit mode: either ends the wait.
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level != null && (BtmMain.Instance.Level.Activated || BtmMain.Instance.Level.IsInEditMode())), "level activated");
		GameRun.Frames(30);
	}

	public static void Click(Vector3 _screenPoint, int _button = 0)
	{
		Host.mousePosition = _screenPoint;
		// The pointer moves a frame before the press, so the press lands where it is; press and
		// release take a frame each.
		Host.Frame();
		Host.SetMouseButton(_button, true);
		Host.Frame();
		Host.SetMouseButton(_button, false);
		Host.Frame();
	}
}
