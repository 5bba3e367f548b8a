// Stand-in for NGUI's Localization: looks keys up in the language file Resources/<language> ("key = value"
// lines); a key with no entry (or no file) comes back as itself.
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
	static Localization s_instance;
	readonly Dictionary<string, string> m_table = new Dictionary<string, string>();

	public static Localization instance { get { return s_instance ?? (s_instance = new Localization("English")); } }

	Localization(string _language)
	{
		TextAsset asset = Resources.Load(_language, typeof(TextAsset)) as TextAsset;
		if (asset == null)
			return;
		foreach (string line in asset.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq > 0)
				m_table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	public string Get(string _key)
	{
		string value;
		return m_table.TryGetValue(_key, out value) ? value : _key;
	}
}
