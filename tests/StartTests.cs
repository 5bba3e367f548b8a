using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartLoadsAndActivatesTheMainMenu()
	{
		GameRun.Fresh();
		Program.Play(new StringReader("wait 2\nkey Escape\nwait 120\n"), int.MaxValue, GameRun.SaveFolder);
		Assert.NotNull(BtmMain.Instance);
		Assert.True(Manager.mainMenu && Manager.mainMenu.gameObject.activeInHierarchy);
		Assert.Null(BtmMain.Instance.Level);
	}

	// the script's commands as a user types them: a comment after a gui label, the wheel's axis name of three
	// words, a name typed into the editor's save menu
	[Fact]
	public void InputScriptNamesALevelInTheEditorsSaveMenu()
	{
		GameRun.Fresh();
		TestLevels.Put(null, null);
		// Mouse and click pairs lead from the main menu to the editor; the script ends after the
		// Save button.
		Program.Play(new StringReader("wait 2\nkey Escape\nwait 120\nmouse 640 400\nclick\nwait 60\nmouse 640 300\nclick\nwait 60\n"
			+ "gui New level   # the editor\nwait 60\naxis Mouse ScrollWheel 0.1\nwait 1\naxis Mouse ScrollWheel 0\n"
			+ "mouse 331 257\nclick\nwait 5\nmouse 1037 36\nclick\nwait 5\ntype my level\ngui Save\nwait 10\n"), int.MaxValue, GameRun.SaveFolder);
		// the wheel: from the TNT the editor starts with to the next block, put on the cell 5, 5
		Assert.Equal((int)BtmBlockPalette.PaletteSlot.Fence, BtmMain.Instance.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, 5, 5).ID);
		Assert.True(File.Exists(TestLevels.PathOf("my level")));
	}

	// a name that is no test scene ends the start as an unknown option does: one line naming the scenes, exit code 2
	[Fact]
	public void UnknownTestSceneEndsTheStartNamingTheScenes()
	{
		TextWriter oldError = Console.Error;
		StringWriter error = new StringWriter();
		// The error stream is restored in finally, so a failing assert doesn't leave the capture
		// in place for later tests.
		Console.SetError(error);
		try
		{
			Assert.Equal(2, Program.Main(new[] { "--test-scene", "testlinks" }));
		}
		finally
		{
			Console.SetError(oldError);
		}
		Assert.Contains("TestLinks, TestSpriteOrientate", error.ToString());
		// The unknown name is not kept as the test scene.
		Assert.Null(Program.testScene);
	}
}
