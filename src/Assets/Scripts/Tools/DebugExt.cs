using UnityEngine;

// Debug logs with string.Format arguments ("'{0}' is not loaded ({1} scenes loaded)", name, count).
public static class DebugExt
{
	static string _formatted(string _format, object[] _args)
	{
		return (_args.Length > 0) ? string.Format(_format, _args) : _format;
	}

	public static void Log(string _format, params object[] _args)
	{
		Debug.Log(_formatted(_format, _args));
	}

	public static void LogWarning(string _format, params object[] _args)
	{
		Debug.LogWarning(_formatted(_format, _args));
	}

	public static void LogError(string _format, params object[] _args)
	{
		Debug.LogError(_formatted(_format, _args));
	}

	// the same log, stamped with the game time
	public static void LogTime(string _format, params object[] _args)
	{
		Debug.Log("[{0:0.000}] {1}".format(Time.time, _formatted(_format, _args)));
	}

	// logs the error when _condition does not hold
	public static void AssertError(bool _condition, string _format, params object[] _args)
	{
		if (!_condition)
			LogError(_format, _args);
	}
}
