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
}
