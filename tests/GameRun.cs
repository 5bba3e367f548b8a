using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game in this process as the start (run/) does: a fresh stand-in engine, the game's static fields as a
/// new process has them, an empty save folder; then feeds input and runs frames.
/// </summary>
public static class GameRun
{
	/// <summary>
	/// The process id in the folder name keeps test processes running side by side from sharing or
	/// deleting each other's saves.
	/// </summary>
	public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "tetrobot-tests-" + Environment.ProcessId);

	// the game's static fields as this process first had them
	static List<KeyValuePair<FieldInfo, object>> s_statics;

	public static void Start(bool _keepSave = false)
	{
		// Fresh runs before Build, so the scene is built on restored statics and an empty save
		// folder.
		Fresh(_keepSave);
		MainScene.Build(SaveFolder);
	}

	/// <summary>A fresh engine and game state, before the main scene is built.</summary>
	public static void Fresh(bool _keepSave = false)
	{
		Host.Reset();
		RestoreStatics();
		// Restoring a static collection field puts back the same object, still holding what
		// earlier runs added, so these are cleared in place.
		Empty(typeof(LoadableScene), "loadedScenes");
		Empty(typeof(Manager), "menuStack");
		Empty(typeof(Steamworks), "m_clients");
		Empty(typeof(BtmMenuButton), "m_AnimatedSpriteModels");
		// With _keepSave a test starts again on the saves an earlier Start wrote.
		if (!_keepSave && Directory.Exists(SaveFolder))
		{
			Directory.Delete(SaveFolder, true);
		}
	}

	static void RestoreStatics()
	{
		// The first call takes the snapshot, so it must run before the game changes any static
		// field; later calls only restore from it.
		if (s_statics == null)
		{
			s_statics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type type in typeof(BtmMain).Assembly.GetTypes())
			{
				// Static fields of open generic types have no value to read.
				if (type.ContainsGenericParameters)
				{
					continue;
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Constants can't be set, so they and readonly fields are left out of the
					// snapshot.
					if (!field.IsLiteral && !field.IsInitOnly)
					{
						s_statics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
					}
				}
			}
		}
		// (an engine object that Host.Reset destroyed stays: it counts as null, and the finalizers that still reach
		// through it, as the input listeners' do, find it)
		foreach (KeyValuePair<FieldInfo, object> pair in s_statics)
		{
			if (!(pair.Key.GetValue(null) is UnityEngine.Object))
			{
				pair.Key.SetValue(null, pair.Value);
			}
		}
	}

	static void Empty(Type _type, string _field)
	{
		// Throws if the type has no such non-public static field.
		object list = _type.GetField(_field, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		list.GetType().GetMethod("Clear").Invoke(list, null);
	}

	public static void Frames(int _count)
	{
		for (int i = 0; i < _count; ++i)
		{
			Host.Frame();
		}
	}

	/// <summary>Runs frames until the condition holds (true) or _maxFrames have run (false).</summary>
	public static bool Until(Func<bool> _condition, int _maxFrames = 600)
	{
		for (int i = 0; i < _maxFrames; ++i)
		{
			if (_condition())
			{
				return true;
			}
			Host.Frame();
		}
		// One last check after the final frame, so a condition met by frame _maxFrames still
		// counts.
		return _condition();
	}

	/// <summary>Presses a key for one frame.</summary>
	public static void Key(KeyCode _key)
	{
		Host.SetKey(_key, true);
		Host.Frame();
		// The release frame lets the game see the key go up, so a following Key call is a new
		// press.
		Host.SetKey(_key, false);
		Host.Frame();
	}

	/// <summary>Starts the game, skips the splash and waits for the main menu.</summary>
	public static void ToMainMenu()
	{
		Start();
		Frames(2);
		Key(KeyCode.Escape);
		Assert.True(Until(() => Manager.mainMenu && Manager.mainMenu.gameObject.activeInHierarchy), "main menu shown");
	}
}
