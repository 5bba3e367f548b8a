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
		// Materials are compared by their enum member names as text, and a cell with no actor
		// reads "empty", so renaming a material breaks these strings.
		return actor == null ? "empty" : actor.Material.ToString();
	}

	// a laser burns the wood before it; the burnt wood sets fire to the wood beside it and turns the sand over it
	// into glass; the second wood lights the TNT, whose blow breaks the glass and the ice around it, not the iron
	[Fact]
	public void FireSpreadsFromWoodToWoodSandAndTNT()
	{
		TestLevelPlay.Play("mat_fire");
		// Every later check counts on the sand having fallen from row 4 to row 1, so this wait
		// comes first.
		Assert.True(GameRun.Until(() => MaterialAt(1, 9) == "Sand", 60), "the sand falls from row 4");
		Assert.True(GameRun.Until(() => At(1, 3) == null, 150), "the wood in the beam burns out");
		// The sand over the burnt wood has turned to glass by the time that wood is gone.
		Assert.Equal("Glass", MaterialAt(2, 3));
		// The wood beside it is still there: the fire reaches it only after the first wood burns
		// out.
		Assert.Equal("Wood", MaterialAt(1, 4));
		Assert.True(GameRun.Until(() => At(1, 4) == null, 150), "the wood beside it burns out");
		Assert.Equal("TNT", MaterialAt(1, 5));
		Assert.True(GameRun.Until(() => At(1, 5) == null, 180), "the TNT blows up");
		// The blow clears the cell east of the TNT but leaves the iron two cells east.
		Assert.Equal("empty", MaterialAt(1, 6));
		Assert.Equal("empty", MaterialAt(2, 4));
		Assert.Equal("Iron", MaterialAt(1, 7));
		// The glass at 2,3 is still standing, though the blow cleared the cell at 2,4 next to it.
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
		TestLevelPlay.Play("mat_laser");
		// The first check comes 30 frames in; the second comes 150 frames later, 180 frames into
		// play.
		GameRun.Frames(30);
		Assert.Equal(_soon, MaterialAt(_li, _co));
		GameRun.Frames(150);
		Assert.Equal(_later, MaterialAt(_li, _co));
	}

	const KeyCode CollectKey = KeyCode.Z;
	const KeyCode RejectKey = KeyCode.X;

	// the robot draws in a slime block and shoots it at the recycler: on the recycler's west side it shakes, then
	// turns back into a walking slime that walks away west
	[Fact]
	public void SlimeBlockShotAtTheRecyclerWalksAgain()
	{
		TestLevelPlay.Play("mat_recycle");
		BtmBlockSlime block = At(1, 2) as BtmBlockSlime;
		// The slime is held before the shot, because the same Slime object comes back to life; it
		// is not a new one.
		Slime slime = block.AssociatedSlime;
		Assert.False(slime.isAlive);
		GameRun.Key(CollectKey);
		Assert.True(GameRun.Until(() => At(1, 2) == null, 60), "the robot draws the slime block in");
		GameRun.Frames(30);
		GameRun.Key(RejectKey);
		// Identity, not material: the very block that was drawn in must reach 1,5.
		Assert.True(GameRun.Until(() => At(1, 5) == block, 60), "the block stops beside the recycler");
		Assert.True(GameRun.Until(() => slime.isAlive, 120), "the block turns into the slime");
		// The block leaves its cell when the slime revives.
		Assert.Null(At(1, 5));
		Assert.Equal(Character.eMoveState.Walking, slime.MoveState);
		float x = slime.x;
		GameRun.Frames(30);
		Assert.True(slime.x < x, "the slime walks west, away from the recycler");
	}

	// the border of a screen is void of the level's ground skin: its outer cells merged into one actor whose mesh
	// holds a quad a cell, the inner ring one void a cell; a block shot at a void glitch breaks on it
	[Fact]
	public void VoidBorderAndVoidGlitch()
	{
		TestLevelPlay.Play("mat_void");	// 11 x 7 cells in a void border of 2
		BtmBlockVoid merged = At(0, 0) as BtmBlockVoid;
		Assert.Equal(eMaterial.VoidWater, merged.Material);
		// Outer cells of a 15 x 11 grid (11 x 7 plus a border of 2 on each side): rows 0 and 10,
		// columns 0 and 14, all one actor.
		Assert.Same(merged, At(10, 7));
		Assert.Same(merged, At(5, 14));
		// The inner ring, such as 1,1 or 5,13, has one actor a cell, of the same material.
		Assert.NotSame(merged, At(1, 1));
		Assert.Equal(eMaterial.VoidWater, At(1, 1).Material);
		Assert.Equal(eMaterial.VoidWater, At(5, 13).Material);
		// The outer ring has 2 * 15 + 2 * 9 = 48 cells, at 4 vertices a quad: 192. The front mesh
		// counts only while its game object is active.
		Assert.Equal(4 * (2 * 15 + 2 * 9), merged.meshFilter.sharedMesh.vertices.Length + (merged.meshFilterFront.gameObject.activeSelf ? merged.meshFilterFront.sharedMesh.vertices.Length : 0));
		Assert.False(At(1, 1).CanBeSaved());
		// Of the void cells here, only the glitch at 3,9 can be saved.
		Assert.True(At(3, 9).CanBeSaved());

		GameRun.Key(CollectKey);
		Assert.True(GameRun.Until(() => At(3, 4) == null, 60), "the robot draws the glass in");
		GameRun.Frames(30);
		GameRun.Key(RejectKey);
		Assert.True(GameRun.Until(() => MaterialAt(3, 8) == "Glass", 60), "the glass slides to the void glitch");
		GameRun.Frames(10);
		Assert.Equal("empty", MaterialAt(3, 8));
		// The glitch stays in place; the glass has broken on it and is gone from 3,8.
		Assert.Equal("VoidGlitch", MaterialAt(3, 9));
		Assert.Equal("Glass", MaterialAt(3, 11));	// beyond it
	}

	// a cloud doesn't hold a canon's shot: the robot shoots the cloud against the loaded canon (its glass drawn in
	// from its east side); a click on the canon shoots the glass east, through the cloud, which breaks
	[Fact]
	public void CanonShotBreaksTheCloudInFront()
	{
		TestLevelPlay.Play("mat_canon");
		Assert.Null(At(1, 4));	// the glass is in the canon
		GameRun.Key(KeyCode.LeftArrow);	// the robot turns west
		GameRun.Frames(20);
		GameRun.Key(CollectKey);
		Assert.True(GameRun.Until(() => At(1, 7) == null, 60), "the robot draws the cloud in");
		GameRun.Frames(30);
		GameRun.Key(RejectKey);
		Assert.True(GameRun.Until(() => MaterialAt(1, 4) == "Cloud", 90), "the cloud stops before the canon");
		// The cloud is held so its death can be checked after it has left the grid.
		ActorBase cloud = At(1, 4);
		GameRun.Frames(30);
		// Two cells of 720 / 7 ≈ 102.9 pixels left of and below (640, 360), at about (434.3,
		// 154.3): the canon's cell.
		Host.mousePosition = new Vector3(640f - 2 * 720f / 7f, 360f - 2 * 720f / 7f, 0f);
		Host.SetMouseButton(0, true);
		GameRun.Frames(1);
		Host.SetMouseButton(0, false);
		Assert.True(GameRun.Until(() => MaterialAt(1, 8) == "Glass", 90), "the glass shot east to the robot");
		Assert.False(cloud.isAlive);
		Assert.Equal("empty", MaterialAt(1, 4));
	}

	// a fire slime block in the level file: its element is set as the level loads (its fire loop starts then)
	[Fact]
	public void FireSlimeBlockLoadsWithItsLevel()
	{
		TestLevelPlay.Play("mat_slimefire");
		BtmBlockSlime slime = (BtmBlockSlime)At(1, 5);
		Assert.Equal(eElement.Fire, slime.SlimeElem);
		Assert.Equal(eMaterial.SlimeFire, slime.Material);
		Assert.Equal("Wood", MaterialAt(1, 6));
		Assert.Equal("Sand", MaterialAt(2, 5));
		// The robot has landed on row 1.
		Assert.Equal(1, BtmMain.Instance.MainPlayer.GlobalLiID);
	}

	// a burning wood and a lit TNT can't be drawn in: the robot's collect takes nothing (lasers from above light
	// them; the robot faces east, the wood first in its way, then the TNT, which blows half a second after the wood)
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LitBlocksCantBeCollected(bool _bTNT)
	{
		TestLevelPlay.Play("mat_ignited");
		if (_bTNT)
		{
			// In the TNT case, the wood ahead must be gone first so the collect reaches the TNT,
			// which is still lit and not yet blown.
			Assert.True(GameRun.Until(() => At(1, 3) == null, 100), "the wood burns out");
			Assert.Equal("TNT", MaterialAt(1, 6));
		}
		GameRun.Key(CollectKey);
		GameRun.Frames(60);
		Assert.Equal(0, BtmMain.Instance.MainPlayer.Inventory.InventoryActorsNum);
	}
}

/// <summary>Plays a test level of tests/data as a community level.</summary>
public static class TestLevelPlay
{
	/// <summary>Starts the game and plays the level tests/data/_name.txt, its robot landed.</summary>
	public static void Play(string _name)
	{
		GameRun.ToMainMenu();
		TestLevels.Put(_name, _name);
		BtmMain.Instance.LoadLevel(_name, BtmLevel.LevelMode.Play, BtmLevel.LevelType.Community);
		// The level must exist and its root be active before any frames are counted for the
		// landing.
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level != null && BtmMain.Instance.LevelRootTR.gameObject.activeInHierarchy), "level played");
		GameRun.Frames(40);	// the robot lands at its spawn
	}
}
