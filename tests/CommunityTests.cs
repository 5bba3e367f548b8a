/*
 * Serves a folder of level files from a local LevelServer and points MainScene.levelServer at its
 * url, so the game's web requests go to it. The constructor writes the files and starts the
 * server; Dispose stops it, clears the settings and deletes the folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Community levels from the level server: the stand-in (stubs/LevelServer) over a folder of levels on this
/// machine; the start's level server setting points the code's requests at it.
/// </summary>
public class CommunityTests : IDisposable
{
	/// <summary>
	/// Written as "my level.xml" and compared exactly with what the game downloads.
	/// </summary>
	const string Level = "{\"screenw\": 11, \"screenh\": 7, \"screens\": []}";

	readonly string m_folder = Path.Combine(Path.GetTempPath(), "tetrobot-levels-" + Environment.ProcessId);
	readonly LevelServer m_server;

	public CommunityTests()
	{
		Directory.CreateDirectory(m_folder);
		File.WriteAllText(Path.Combine(m_folder, "readme.txt"), "");
		File.WriteAllText(Path.Combine(m_folder, "my level.xml"), Level);
		File.WriteAllText(Path.Combine(m_folder, "other.xml"), "");
		// The port comes from the process id so parallel runs differ, e.g. id 45123 gives 20000 +
		// 5123 = 25123; always in 20000..39999.
		m_server = new LevelServer(m_folder, 20000 + Environment.ProcessId % 20000);
		MainScene.levelServer = m_server.url;
	}

	public void Dispose()
	{
		m_server.Dispose();
		// Cleared so later tests in this process build scenes without this server or test scene.
		MainScene.levelServer = null;
		Program.testScene = null;
		Directory.Delete(m_folder, true);
	}

	[Fact]
	public void TestWwwSceneListsTheServerLevelsAndDownloadsTheFirstOne()
	{
		GameRun.Fresh();
		Program.testScene = "TestWWW";
		Program.Play(new StringReader("wait 1\nkey UpArrow\nwait 2"), int.MaxValue, GameRun.SaveFolder);

		Assert.Equal(Level, File.ReadAllText(Path.Combine(BtmUtil.AppdataPath, "levels", "my level.xml")));
	}

	[Theory]
	[InlineData("my level", true, Level)]
	[InlineData("missing", false, null)]
	public void WwwRequestDownloadsALevelOrReportsTheError(string _level, bool _success, string _expected)
	{
		GameRun.Start();
		GameRun.Frames(1);

		string list = null;
		// The callback sets the result; Until runs frames until it arrives or 600 frames pass.
		WwwRequest.Instance.PushResquest(WwwRequest.ListFileRequest(), (ok, result, p) => list = result, null);
		Assert.True(GameRun.Until(() => list != null));
		Assert.Contains("my level.xml", list.Split(WwwRequest.SplitCharLevelsAttribs));

		bool? success = null;
		string level = null;
		object param = null;
		WwwRequest.Instance.PushResquest(WwwRequest.DownloadLevelRequest(_level), (ok, result, p) => { success = ok; level = result; param = p; }, _level);
		Assert.True(GameRun.Until(() => success != null));
		Assert.Equal(_success, success);
		Assert.Equal(_level, param);
		if (_success) Assert.Equal(_expected, level);
		else Assert.Contains("404", level);
	}
}
