using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MaterialTests
{
	static ActorBase At(int _li, int _co)
	{
		return BtmMain.Instance.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, _li, _co);
	}

	static string MaterialAt(int _li, int _co)
	{
		ActorBase actor = At(_li, _co);
		return actor == null ? "empty" : actor.Material.ToString();
	}

	// a laser burns the wood before it; the burnt wood sets fire to the wood beside it and turns the sand over it
	// into glass; the second wood lights the TNT, whose blow breaks the glass and the ice around it, not the iron
	[Fact]
	public void FireSpreadsFromWoodToWoodSandAndTNT()
	{
		TestLevels.Play("mat_fire");
		Assert.True(GameRun.Until(() => MaterialAt(1, 9) == "Sand", 60), "the sand falls from row 4");
		Assert.True(GameRun.Until(() => At(1, 3) == null, 150), "the wood in the beam burns out");
		Assert.Equal("Glass", MaterialAt(2, 3));
		Assert.Equal("Wood", MaterialAt(1, 4));
		Assert.True(GameRun.Until(() => At(1, 4) == null, 150), "the wood beside it burns out");
		Assert.Equal("TNT", MaterialAt(1, 5));
		Assert.True(GameRun.Until(() => At(1, 5) == null, 180), "the TNT blows up");
		Assert.Equal("empty", MaterialAt(1, 6));
		Assert.Equal("empty", MaterialAt(2, 4));
		Assert.Equal("Iron", MaterialAt(1, 7));
		Assert.Equal("Glass", MaterialAt(2, 3));	// out of the blow
	}

	// what a laser beam does to the material it reaches (one laser a row)
	[Theory]
	[InlineData(1, 3, "Glass", "Glass")]	// sand melts into glass
	[InlineData(2, 3, "Cloud", "Cloud")]	// ice into cloud
	[InlineData(3, 5, "TNT", "empty")]	// TNT ignites: it blows after two seconds
	[InlineData(5, 3, "Wood", "empty")]	// wood burns for a second and a half
	public void LaserBeamReactsWithTheMaterial(int _li, int _co, string _soon, string _later)
	{
		TestLevels.Play("mat_laser");
		GameRun.Frames(30);
		Assert.Equal(_soon, MaterialAt(_li, _co));
		GameRun.Frames(150);
		Assert.Equal(_later, MaterialAt(_li, _co));
	}
}

/// <summary>Test levels of tests/data, played as community levels.</summary>
public static class TestLevels
{
	public static string DataFolder
	{
		get
		{
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "tests", "data")))
				dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "tests", "data");
		}
	}

	/// <summary>Starts the game and plays the level tests/data/_name.txt from the community folder.</summary>
	public static void Play(string _name)
	{
		GameRun.ToMainMenu();
		File.Copy(Path.Combine(DataFolder, _name + ".txt"), Path.Combine(BtmLevelFactory.CheckCommunityFolderCreated(), _name + ".txt"), true);
		BtmMain.Instance.LoadLevel(_name, BtmLevel.LevelMode.Play, BtmLevel.LevelType.Community);
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level != null && BtmMain.Instance.LevelRootTR.gameObject.activeInHierarchy), "level played");
	}
}
