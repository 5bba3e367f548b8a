// The start: does Unity's part and no more. Builds the main scene, registers the scenes that the game loads by
// name, runs frames at 1/60 s, feeds Input from an input script (or stdin) and stops at Application.Quit.
//
//   dotnet run --project run -- [--input FILE] [--frames N] [--save DIR] [--level-server URL] [--test-scene NAME]
//
// --level-server: the level server's address (WwwRequest's, TestWWW's); --test-scene: the test scene of that test
// script (TestScenes.cs) in place of the main scene.
//
// Input script, one command a line ('#' starts a comment):
//   wait N            run N frames
//   key K             press key K (a KeyCode name: Z, Alpha1, RightArrow...) for one frame
//   down K / up K     hold / release key K
//   mouse X Y         move the mouse to the screen point X Y (pixels, origin bottom left)
//   click [B]         press mouse button B (default 0) for one frame
//   mousedown [B] / mouseup [B]   hold / release mouse button B (default 0)
//   gui LABEL         press the IMGUI button that shows LABEL
//   type TEXT         type TEXT into the next IMGUI text field drawn
//   axis NAME V       set the axis NAME (words before the last) to V
//   quit              Application.Quit
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	// the test script whose test scene Play builds (--test-scene), or null: the main scene
	public static string testScene;

	public static int Main(string[] _args)
	{
		TextReader input = Console.In;
		int maxFrames = int.MaxValue;
		string save = null;
		// Options come in pairs, so an option without a value stops the run with exit code 2.
		for (int i = 0; i < _args.Length; i += 2)
		{
			if (i + 1 == _args.Length)
			{
				Console.Error.WriteLine("no value after " + _args[i]);
				return 2;
			}
			switch (_args[i])
			{
				case "--input": input = new StreamReader(_args[i + 1]); break;
				// A value that is not a number throws here instead of returning 2.
				case "--frames": maxFrames = int.Parse(_args[i + 1]); break;
				case "--save": save = _args[i + 1]; break;
				case "--level-server": MainScene.levelServer = _args[i + 1]; break;
				case "--test-scene":
					// The name is checked before anything is built, so an unknown one fails at
					// once.
					if (!TestScenes.s_scenes.ContainsKey(_args[i + 1]))
					{
						Console.Error.WriteLine("unknown test scene '" + _args[i + 1] + "' (the scenes: " + string.Join(", ", TestScenes.s_scenes.Keys) + ")");
						return 2;
					}
					testScene = _args[i + 1];
					break;
				default: Console.Error.WriteLine("unknown option " + _args[i]); return 2;
			}
		}
		Play(input, maxFrames, save);
		return 0;
	}

	/// <summary>
	/// Builds the main scene (or the test scene) and plays the input script until it ends, the game quits or maxFrames have run.
	/// </summary>
	public static void Play(TextReader _input, int _maxFrames, string _saveFolder)
	{
		if (testScene != null)
		{
			TestScenes.Build(testScene, _saveFolder);
		}
		else
		{
			MainScene.Build(_saveFolder);
		}
		string line;
		// The loop stops when the game quits, at the frame limit, or at the end of the script.
		while (!Host.quitRequested && Time.frameCount < _maxFrames && (line = _input.ReadLine()) != null)
		{
			// Everything after the first '#' is dropped, so no argument can contain '#'.
			string code = line.Split('#')[0];
			string[] words = code.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			Console.WriteLine("[frame " + Time.frameCount + "] " + string.Join(" ", words));
			switch (words[0])
			{
				case "wait": Run(int.Parse(words[1]), _maxFrames); break;
				// The key is down for one frame. At the frame limit Run runs none, and the key is
				// pressed and released with no frame in between.
				case "key": Host.SetKey(Key(words[1]), true); Run(1, _maxFrames); Host.SetKey(Key(words[1]), false); break;
				case "down": Host.SetKey(Key(words[1]), true); break;
				case "up": Host.SetKey(Key(words[1]), false); break;
				case "mouse": Host.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f); break;
				case "click": Host.SetMouseButton(Button(words), true); Run(1, _maxFrames); Host.SetMouseButton(Button(words), false); break;
				case "mousedown": Host.SetMouseButton(Button(words), true); break;
				case "mouseup": Host.SetMouseButton(Button(words), false); break;
				// Rest keeps the label's inner spaces, which the word split would merge.
				case "gui": Host.PressGuiButton(Rest(code, words[0])); break;
				case "type": Host.TypeText(Rest(code, words[0])); break;
				// Every word between the first and the last makes up the name: "axis Mouse X 0.5"
				// sets "Mouse X" to 0.5.
				case "axis": Host.SetAxis(string.Join(" ", words, 1, words.Length - 2), float.Parse(words[words.Length - 1])); break;
				case "quit": Application.Quit(); break;
				default: Debug.LogWarning("input script: unknown command '" + words[0] + "'"); break;
			}
		}
	}

	static void Run(int _frames, int _maxFrames)
	{
		for (int i = 0; i < _frames && !Host.quitRequested && Time.frameCount < _maxFrames; ++i)
		{
			Host.Frame();
		}
	}

	static int Button(string[] _words)
	{
		return _words.Length > 1 ? int.Parse(_words[1]) : 0;
	}

	// the line's text after its command word
	static string Rest(string _code, string _command)
	{
		// The command is the line's first word, so IndexOf finds it there and not inside the rest.
		return _code.Substring(_code.IndexOf(_command) + _command.Length).Trim();
	}

	static KeyCode Key(string _name)
	{
		// The match ignores case, so "rightarrow" is read as RightArrow.
		return (KeyCode)Enum.Parse(typeof(KeyCode), _name, true);
	}
}
