using UnityEngine;
using Xunit;

/// <summary>
/// The canon: it takes the robot or a block that stops in front of it and shoots it where the mouse or the keys aim.
/// </summary>
public class CanonTests
{
	[Fact]
	public void CanonTakesTheRobotAndShootsItWhereTheMouseDrags()
	{
		Levels.Play("canon_robot");
		BtmBlockCanon canon = Levels.Block<BtmBlockCanon>(1, 4);
		Levels.Walk(KeyCode.RightArrow, 3);
		// DBG_CanonState gives the canon's state by name: "Loaded", "Empty".
		Assert.True(GameRun.Until(() => canon.DBG_CanonState == "Loaded", 120), "canon loaded: " + canon.DBG_CanonState);
		Assert.False(Levels.Robot.Visible);
		// The robot has moved one more column, from 3 to 4, into the canon.
		Assert.Equal(4, Levels.Robot.GlobalCoID);	// drawn into the canon's mouth

		Levels.Mouse(1, 4);
		// The press starts on the canon; the drag to column 7 aims east, held 30 frames for the
		// turn; the release shoots.
		Host.SetMouseButton(0, true);
		GameRun.Frames(2);
		Levels.Mouse(1, 7);
		GameRun.Frames(30);	// the canon turns east
		Host.SetMouseButton(0, false);
		Assert.True(GameRun.Until(() => Levels.Robot.GlobalCoID == 8 && Levels.Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting, 300),
			"robot shot to the wall: " + Levels.Robot.GlobalLiID + "," + Levels.Robot.GlobalCoID + " " + Levels.Robot.MovesHandlerState + ", canon " + canon.DBG_CanonState);
		Assert.True(Levels.Robot.Visible);
		Assert.Equal("Empty", canon.DBG_CanonState);
	}

	// a one direction canon shoots where it faces on a tap on it; a four direction one waits for a drag
	[Theory]
	[InlineData(1, true)]
	[InlineData(0, false)]
	public void OneDirectionCanonShootsWhereItFacesOnATap(int _canonType, bool _shoots)
	{
		// StartDirection 2 is kept and the CanonType added; the robot shot lands at column 0, the
		// way it faces.
		Levels.Play("canon_robot", "\"StartDirection\": 2", "\"StartDirection\": 2, \"CanonType\": " + _canonType);
		BtmBlockCanon canon = Levels.Block<BtmBlockCanon>(1, 4);
		Levels.Walk(KeyCode.RightArrow, 3);
		Assert.True(GameRun.Until(() => canon.DBG_CanonState == "Loaded", 120), "canon loaded: " + canon.DBG_CanonState);
		Levels.Mouse(1, 4);
		// The cursor is given frames on the canon before the click.
		GameRun.Frames(2);
		Levels.Click();
		// False after 300 frames for the four direction canon, which keeps the robot.
		Assert.Equal(_shoots, GameRun.Until(() => Levels.Robot.GlobalCoID == 0 && Levels.Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting, 300));
		Assert.Equal(_shoots ? "Empty" : "Loaded", canon.DBG_CanonState);
	}

	// keyboard: the cursor on the canon, Return held, an arrow aims, Return released shoots
	[Fact]
	public void CanonShootsTheRobotWhereTheArrowAims()
	{
		Levels.Play("canon_robot");
		BtmBlockCanon canon = Levels.Block<BtmBlockCanon>(1, 4);
		Levels.Walk(KeyCode.RightArrow, 3);
		Assert.True(GameRun.Until(() => canon.DBG_CanonState == "Loaded", 120), "canon loaded: " + canon.DBG_CanonState);

		Levels.Cursor(1, 4);
		Host.SetKey(KeyCode.Return, true);
		GameRun.Frames(2);
		Host.SetKey(KeyCode.RightArrow, true);
		GameRun.Frames(30);	// the canon turns east
		// Return is let go while the arrow is still held, so the aim stays east when the shot is
		// taken.
		Host.SetKey(KeyCode.Return, false);
		GameRun.Frames(2);
		Host.SetKey(KeyCode.RightArrow, false);
		Assert.True(GameRun.Until(() => Levels.Robot.GlobalCoID == 8 && Levels.Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting, 300),
			"robot shot to the wall: " + Levels.Robot.GlobalLiID + "," + Levels.Robot.GlobalCoID + " " + Levels.Robot.MovesHandlerState + ", canon " + canon.DBG_CanonState);
	}

	// the fan blows a cloud into the canon's mouth: the canon takes it, and shoots it east to the wall (or into a pipe
	// that lets it out before the wall)
	[Theory]
	[InlineData("canon_cloud")]
	[InlineData("canon_cloud_pipe")]
	public void CanonTakesABlockBlownIntoItsMouthAndShootsIt(string _level)
	{
		Levels.Play(_level);
		BtmBlockCanon canon = Levels.Block<BtmBlockCanon>(1, 5);
		Assert.True(GameRun.Until(() => canon.DBG_CanonState == "Loaded", 300), "canon loaded: " + canon.DBG_CanonState);
		Assert.Equal("Cloud", canon.DBG_InsideActor);

		Levels.Mouse(1, 5);
		Host.SetMouseButton(0, true);
		GameRun.Frames(2);
		Levels.Mouse(1, 8);
		GameRun.Frames(30);
		Host.SetMouseButton(0, false);
		// The cell is empty until the cloud arrives, hence the null check before Standing.
		Assert.True(GameRun.Until(() => Levels.Block<BtmBlockBase>(1, 8) != null && Levels.Block<BtmBlockBase>(1, 8).Standing, 300), "cloud shot to the wall, canon " + canon.DBG_CanonState);
		Assert.Equal(eMaterial.Cloud, Levels.Block<BtmBlockBase>(1, 8).Material);
		Assert.Equal("Empty", canon.DBG_CanonState);
	}

	// the canon shoots the robot into a pipe entrance: the pipes take it out of the other end
	[Fact]
	public void CanonShootsTheRobotThroughAPipe()
	{
		Levels.Play("canon_pipe");
		BtmBlockCanon canon = Levels.Block<BtmBlockCanon>(1, 4);
		Levels.Walk(KeyCode.RightArrow, 3);
		Assert.True(GameRun.Until(() => canon.DBG_CanonState == "Loaded", 120), "canon loaded: " + canon.DBG_CanonState);
		Levels.Mouse(1, 4);
		Host.SetMouseButton(0, true);
		GameRun.Frames(2);
		Levels.Mouse(1, 7);
		GameRun.Frames(30);
		Host.SetMouseButton(0, false);
		Assert.True(GameRun.Until(() => Levels.Robot.GlobalCoID == 8 && Levels.Robot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting, 300),
			"robot out of the pipe: " + Levels.Robot.GlobalLiID + "," + Levels.Robot.GlobalCoID + " " + Levels.Robot.MovesHandlerState + ", canon " + canon.DBG_CanonState);
		Assert.Equal(1, Levels.Robot.GlobalLiID);
		Assert.True(Levels.Robot.Visible);
	}

	// the canon's reject arrows (their bases around it, their trails where it aims): hiding the bases alone keeps the
	// trails, hiding the trails alone keeps the bases
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RejectArrowsHideTheBasesOrTheTrailsAlone(bool _bases)
	{
		Levels.Play("canon_robot");
		RejectArrows arrows = BtmMain.Instance.TempRejectArrows;
		arrows.ShowBaseArrows(Levels.Block<BtmBlockCanon>(1, 4));
		// 0xF: a trail in each of the four directions.
		arrows.ShowTrails(0xF);
		arrows.Hide(_bases, !_bases);
		for (int dir = 0; dir < 4; ++dir)
		{
			Assert.Equal(!_bases, arrows.IsBaseArrowVisible(dir));
			Assert.Equal(_bases, arrows.IsTrailVisible(dir));
		}
	}
}
