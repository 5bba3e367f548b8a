using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class BtmUtil
{
	public static readonly Vector2 MinVector2 = new Vector2(float.MinValue, float.MinValue);
	public static readonly Vector2 MaxVector2 = new Vector2(float.MaxValue, float.MaxValue);

	// the game's folder on this machine (the community levels live in its CommunityLevels folder)
	public static string projectPath
	{
		get { return Directory.GetCurrentDirectory(); }
	}

	// the user's data folder of the game
	public static string AppdataPath
	{
		get { return Application.persistentDataPath; }
	}

	// "Assets/.../Resources/levels/x.txt" -> "levels/x", the path Resources.Load takes
	public static string getResourcePath(string _assetPath)
	{
		const string resources = "Resources/";
		string path = _assetPath.Substring(_assetPath.LastIndexOf(resources) + resources.Length);
		return path.removeExtension();
	}

	public static byte[] GetBytes(string _text)
	{
		return Encoding.UTF8.GetBytes(_text);
	}

	public static void ClearLog()
	{
		if (!Console.IsOutputRedirected)
			Console.Clear();
	}

	// do the boxes (min1, max1) and (min2, max2) overlap? the first one grown (or shrunk) around its center by the inflate factors
	public static bool OverlapFastAABB(float _minx1, float _miny1, float _maxx1, float _maxy1, float _minx2, float _miny2, float _maxx2, float _maxy2, float _inflateFactorx = 1f, float _inflateFactory = 1f)
	{
		float halfw = (_maxx1 - _minx1) * 0.5f * _inflateFactorx;
		float halfh = (_maxy1 - _miny1) * 0.5f * _inflateFactory;
		float cx = (_minx1 + _maxx1) * 0.5f;
		float cy = (_miny1 + _maxy1) * 0.5f;
		return cx - halfw < _maxx2 && cx + halfw > _minx2 && cy - halfh < _maxy2 && cy + halfh > _miny2;
	}
}
