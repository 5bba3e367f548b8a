/*
 * Fetches a '|'-separated listing from listFilesUrl on the up arrow key, keeps the entries ending
 * in ".xml", downloads the first one and writes it under BtmUtil.AppdataPath + "/levels/". Each
 * request runs as a coroutine in _makeWwwRequest. It waits for the WWW download, then passes a
 * success flag, the text or the error, and a caller-supplied object to an OnPhpRequestDone
 * callback. The listing callback chains the level download and hands the level name through that
 * object. The down arrow key only builds a Documents path from a fixed path string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestWWW : MonoBehaviour
{
	public delegate void OnPhpRequestDone(bool _bSuccess, string _result, object _params);

	/// <summary>
	/// Set only by _testDelegate; Update logs m_requestResult once and clears this flag.
	/// </summary>
	private bool m_bRequestReady = false;
	private string m_requestResult;

	private char[] m_splitCharArray = new char[1] { '|' };

	public string listFilesUrl = "http://www.levels-studio.example/phptacrequest/listFiles.php";
	public string levelsUrl = "http://levels-studio.example/TAC/Levels/";

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if (m_bRequestReady)
		{
			m_bRequestReady = false;
			Debug.Log("Request Result: " + m_requestResult);
		}

		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			StartCoroutine(_makeWwwRequest(listFilesUrl, _listingDoneDelegate, null));
		}
		else if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			string path = "/var/mobile/Applications/90F6817B-5F19-43D5-9324-9F6DB2C7A5B9/BTM.app/Data/";
			int posApp = path.LastIndexOf(".app");
			// The search runs backward from posApp over posApp - 1 characters, so it finds the
			// slash just before the ".app" folder name. The substring then keeps the parent
			// folder, and "/Documents/" is appended to it.
			int posSlash = path.LastIndexOf("/", posApp, posApp - 1);
			string documentPath = path.Substring(0, posSlash);
			documentPath += "/Documents/";
		}
	}

	private void _testDelegate(bool _bSuccess, string _result)
	{
		m_bRequestReady = _bSuccess;
		m_requestResult = _result;
	}

	private void _listingDoneDelegate(bool _bSuccess, string _result, object _params)
	{
		if (_bSuccess && _result != null)
		{
			// Split keeps empty entries: "a.xml|b.txt|" gives three strings, and only "a.xml"
			// passes the test below, becoming "a".
			string[] temp = _result.Split(m_splitCharArray);
			if (temp != null && temp.Length > 0)
			{
				List<string> levels = new List<string>(temp.Length);
				for (int i = 0; i < temp.Length; ++i)
				{
					string str = temp[i];
					if (str.EndsWith(".xml"))
					{
						levels.Add(System.IO.Path.GetFileNameWithoutExtension(str));
					}
				}

				if (levels.Count > 0)
				{
					string levelDisplayName = levels[0];
					// Spaces are escaped for the URL, so "My Level" requests "My%20Level.xml".
					// levels[0] keeps the unescaped name for the file on disk.
					levelDisplayName = levelDisplayName.Replace(" ", "%20");
					string url = levelsUrl + levelDisplayName + ".xml";

					Debug.Log("Trying to download the level: " + url);
					StartCoroutine(_makeWwwRequest(url, _onLevelDownloadedDelegate, levels[0]));
				}
			}
		}
		else
		{
			Debug.Log("Listing failed");
		}
	}

	protected void _onLevelDownloadedDelegate(bool _bSuccess, string _result, object _params)
	{
		if (_bSuccess)
		{
			// _params carries the unescaped level name passed by _listingDoneDelegate.
			string fileName = (string)_params + ".xml";
			Debug.Log("Writing level to disk in /levels/" + fileName);
			Debug.Log(_result);
			_writeFile(_result, "/levels/", fileName);
		}
		else
		{
			Debug.Log("Level download failed");
		}
	}

	protected void _writeFile(string _content, string _path, string _filename)
	{
		string fileFolderPath = BtmUtil.AppdataPath;
		// _path is joined by plain concatenation, so it must start and end with a separator, as
		// "/levels/" does.
		string fileFolder = fileFolderPath + _path;
		bool bExists = System.IO.Directory.Exists(fileFolder);
		if (!bExists)
		{
			System.IO.Directory.CreateDirectory(fileFolder);
		}

		string path = fileFolder + _filename;
		Debug.Log("Write file: " + path);
		try
		{
			System.IO.FileStream file = System.IO.File.Create(path);
			byte[] bytes = BtmUtil.GetBytes(_content);
			file.Write(bytes, 0, bytes.Length);
			file.Close();
		}
		catch (System.Exception e)
		{
			Debug.LogError("Write file failed: " + e.Message);
		}
	}

	protected IEnumerator _makeWwwRequest(string _url, OnPhpRequestDone _callback, object _callbackParams)
	{
		WWW www = new WWW(_url);
		// Yielding the WWW object resumes the coroutine once the download has finished.
		yield return www;

		if (www.error == null)
		{
			if (_callback != null)
				_callback(true, www.text, _callbackParams);
		}
		else
		{
			if (_callback != null)
				_callback(false, www.error, _callbackParams);
		}
	}
}
