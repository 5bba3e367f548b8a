using UnityEngine;

// The game's ScriptableObject: its tables and settings assets refresh their derived data in OnEnable (when loaded).
public class BaseScriptableObject : ScriptableObject
{
	/// <summary>
	/// Empty, so an override that calls base.OnEnable() or skips it gets the same result.
	/// </summary>
	protected virtual void OnEnable()
	{
	}
}
