using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// J20: community levels from the server. The server is a stand-in on this machine (127.0.0.1): it serves the level
/// list at /phptacrequest/listFiles.php and the levels under /TAC/Levels/; the code's server addresses point at it.
/// </summary>
public class CommunityTests : IDisposable
{
	const string Level = "{\"screenw\": 11, \"screenh\": 7, \"screens\": []}";

	readonly HttpListener m_server = new HttpListener();
	readonly string m_root;

	public CommunityTests()
	{
		int port = 20000 + Environment.ProcessId % 20000;
		m_root = "http://127.0.0.1:" + port + "/";
		m_server.Prefixes.Add(m_root);
		m_server.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose()
	{
		m_server.Close();
	}

	void Serve()
	{
		try
		{
			while (true)
			{
				HttpListenerContext context = m_server.GetContext();
				string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
				string body = path == "/phptacrequest/listFiles.php" ? "readme.txt|my level.xml|other.xml"
					: path == "/TAC/Levels/my level.xml" ? Level : null;
				context.Response.StatusCode = body != null ? 200 : 404;
				byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}
		catch (Exception)
		{
			// the listener closed
		}
	}

	// runs frames (and lets the request's thread answer) until the condition holds
	static bool Wait(Func<bool> _condition)
	{
		for (int i = 0; i < 300 && !_condition(); ++i)
		{
			Host.Frame();
			Thread.Sleep(10);
		}
		return _condition();
	}

	[Fact]
	public void TestWwwListsTheServerLevelsAndDownloadsTheFirstOne()
	{
		GameRun.ToMainMenu();
		TestWWW test = new GameObject("TestWWW").AddComponent<TestWWW>();
		test.listFilesUrl = m_root + "phptacrequest/listFiles.php";
		test.levelsUrl = m_root + "TAC/Levels/";
		GameRun.Frames(1);

		GameRun.Key(KeyCode.UpArrow);

		string file = Path.Combine(BtmUtil.AppdataPath, "levels", "my level.xml");
		Assert.True(Wait(() => File.Exists(file) && new FileInfo(file).Length > 0), "level written");
		Assert.Equal(Level, File.ReadAllText(file));
	}

	[Theory]
	[InlineData("my level", true, Level)]
	[InlineData("missing", false, null)]
	public void WwwRequestDownloadsALevelOrReportsTheError(string _level, bool _success, string _expected)
	{
		GameRun.ToMainMenu();
		WwwRequest.m_ListFileRequest = m_root + "phptacrequest/listFiles.php";
		WwwRequest.m_DownloadLevelRequest = m_root + "TAC/Levels/";
		new GameObject("WwwRequest").AddComponent<WwwRequest>();
		GameRun.Frames(1);

		string list = null;
		WwwRequest.Instance.PushResquest(WwwRequest.ListFileRequest(), (ok, result, p) => list = result, null);
		Assert.True(Wait(() => list != null));
		Assert.Contains("my level.xml", list.Split(WwwRequest.SplitCharLevelsAttribs));

		bool? success = null;
		string level = null;
		object param = null;
		WwwRequest.Instance.PushResquest(WwwRequest.DownloadLevelRequest(_level), (ok, result, p) => { success = ok; level = result; param = p; }, _level);
		Assert.True(Wait(() => success != null));
		Assert.Equal(_success, success);
		Assert.Equal(_level, param);
		if (_success) Assert.Equal(_expected, level);
		else Assert.Contains("404", level);
	}
}
