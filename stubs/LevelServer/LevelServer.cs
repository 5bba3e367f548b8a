// Stand-in for the level server of the community levels (the game's web server, not on this machine): serves a folder
// of level files over HTTP on 127.0.0.1, as WwwRequest and TestWWW ask for them: /phptacrequest/listFiles.php answers
// the folder's file names in order, separated by '|', /TAC/Levels/NAME.xml the file NAME.xml; anything else is a 404.
//
//   dotnet run --project stubs/LevelServer -- FOLDER [--port N]      (port 8080 by default)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class LevelServer : IDisposable
{
	const string c_listFiles = "/phptacrequest/listFiles.php";
	const string c_levels = "/TAC/Levels/";

	readonly HttpListener m_listener = new HttpListener();
	readonly string m_folder;

	// the address to give the start (--level-server)
	public readonly string url;

	public static int Main(string[] _args)
	{
		int port = 8080;
		for (int i = 1; i < _args.Length - 1; i += 2)
		{
			if (_args[i] == "--port") port = int.Parse(_args[i + 1]);
		}
		if (_args.Length == 0 || !Directory.Exists(_args[0]))
		{
			Console.Error.WriteLine("usage: LevelServer FOLDER [--port N]");
			return 2;
		}
		LevelServer server = new LevelServer(_args[0], port);
		Console.WriteLine("level server: " + Path.GetFullPath(_args[0]) + " at " + server.url);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	public LevelServer(string _folder, int _port)
	{
		m_folder = _folder;
		url = "http://127.0.0.1:" + _port + "/";
		m_listener.Prefixes.Add(url);
		m_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose()
	{
		m_listener.Close();
	}

	void Serve()
	{
		try
		{
			while (true)
			{
				HttpListenerContext context = m_listener.GetContext();
				byte[] body = Answer(Uri.UnescapeDataString(context.Request.Url.AbsolutePath));
				context.Response.StatusCode = body != null ? 200 : 404;
				body = body ?? Encoding.UTF8.GetBytes("not found");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}
		catch (Exception)
		{
			// the listener closed
		}
	}

	// the folder's list, or one of its levels; null for what it doesn't hold
	byte[] Answer(string _path)
	{
		if (_path == c_listFiles)
		{
			return Encoding.UTF8.GetBytes(string.Join("|", Directory.GetFiles(m_folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal)));
		}
		string name = _path.StartsWith(c_levels) ? _path.Substring(c_levels.Length) : "";
		string file = Path.Combine(m_folder, name);
		return name.EndsWith(".xml") && name == Path.GetFileName(name) && File.Exists(file) ? File.ReadAllBytes(file) : null;
	}
}
