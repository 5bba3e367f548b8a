/*
 * Runs HTTP GET requests through Unity's WWW class as coroutines on a scene object and reports
 * each outcome to a callback the caller supplies. Static helpers build the list and level-download
 * URLs. Start sets Instance, so it stays null until that object has started.
 */
using UnityEngine;
using System.Collections;

public class WwwRequest : MonoBehaviour
{
	public static string m_ListFileRequest = "http://www.gamestudio.example/phptacrequest/listFiles.php";
	public static string m_DownloadLevelRequest = "http://gamestudio.example/TAC/Levels/";

	public static readonly char[] SplitCharLevelsAttribs = new char[] { '|' };
	public static readonly char[] SplitCharLevelsItems = new char[] { ';' };

	private static WwwRequest m_Instance = null;
	
	public static string ListFileRequest()
	{
		return(m_ListFileRequest);
	}

	public static string DownloadLevelRequest(string _levelName)
	{
		// Only spaces are escaped: "Level 2" becomes "Level%202.xml" appended to the base path,
		// and other characters pass through unchanged.
		string tempLevelName = _levelName.Replace(" ", "%20");
		return(m_DownloadLevelRequest + tempLevelName + ".xml");
	}

	public static WwwRequest Instance
	{
		get { return(m_Instance); }
	}

	private void Start()
	{
		m_Instance = this;
	}

	public delegate void OnWwwRequestDone(bool _bSuccess, string _result, System.Object _params);

	/// <summary>
	/// Returns at once, and the callback fires later. On success it gets true and the response
	/// text, on failure false and the error message, and in both cases _params is passed back as
	/// given.
	/// </summary>
	public void PushResquest(string _url, OnWwwRequestDone _callback, System.Object _params)
	{
		StartCoroutine(_makeWwwRequest (_url, _callback, _params));
	}

	protected IEnumerator _makeWwwRequest(string _url, OnWwwRequestDone _callback, System.Object _callbackParams)
	{
		WWW www = new WWW(_url);
		yield return www;

		if(www.error == null)
		{
			if(_callback != null)
				_callback(true, www.text, _callbackParams);
		}
		else
		{
			if(_callback != null)
				_callback(false, www.error, _callbackParams);
		}
		www.Dispose();
	}
}
