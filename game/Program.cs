// The program's start: builds the scene in code (what the Unity scene and prefabs would hold),
// runs frames and reads typed commands from standard input, one a line, standing in for the
// screen and the finger. Nothing here knows the game's rules: all of that is in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = Path.Combine(Path.GetTempPath(), "game-data");
		bool dev = false;
		int seed = Environment.TickCount;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--dev": dev = true; break;
				case "--seed": seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
				case "--data": dataPath = args[++i]; break;
				default:
					Console.Error.WriteLine("usage: Game [--dev] [--seed N] [--data DIR]");
					return 2;
			}
		}
		Boot(dataPath, dev, seed);
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			if (!Command(line, Console.Out))
			{
				break;
			}
		}
		return 0;
	}

	/// <summary>
	/// Starts a fresh engine on the data folder and builds the scene, as the program does on launch.
	/// </summary>
	public static void Boot(string dataPath, bool dev, int seed)
	{
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = Path.GetFullPath(dataPath);
		EngineLoop.Clear();
		Debug.isDebugBuild = dev;
		UnityEngine.Random.InitState(seed);
		Scene.Build();
		EngineLoop.Step();
	}

	/// <summary>
	/// Runs one typed command; false when the program should end.
	/// </summary>
	public static bool Command(string line, TextWriter output)
	{
		string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string verb = words[0];
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (verb)
		{
			case "quit":
				return false;
			case "wait":
				Wait(float.Parse(rest, CultureInfo.InvariantCulture));
				break;
			case "tap":
			case "tap2":
			case "toggle":
				Report(output, rest, Find(rest, go => verb == "tap" ? EZInput.Tap(go) : verb == "tap2" ? EZInput.DoubleTap(go) : EZInput.Toggle(go)));
				break;
			case "slide":
			{
				int space = rest.LastIndexOf(' ');
				string path = rest.Substring(0, space);
				float value = float.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture);
				Report(output, path, Find(path, go => EZInput.Slide(go, value)));
				break;
			}
			case "type":
			{
				int space = rest.IndexOf(' ');
				string path = space < 0 ? rest : rest.Substring(0, space);
				string text = space < 0 ? "" : rest.Substring(space + 1);
				if (path == "gui")
				{
					EngineLoop.TypeGUI(text);
				}
				else
				{
					Report(output, path, Find(path, go => EZInput.Type(go, text)));
				}
				break;
			}
			case "key":
				KeyCode key;
				if (Enum.TryParse(rest, true, out key))
				{
					EngineLoop.KeyDown(key);
				}
				else
				{
					output.WriteLine("unknown key: " + rest);
				}
				break;
			case "click":
				EngineLoop.ClickGUI(rest);
				break;
			case "show":
				Show(rest, output);
				break;
			default:
				output.WriteLine("unknown command: " + verb);
				break;
		}
		if (verb != "show" && verb != "wait")
		{
			Wait(2f / 60f);
		}
		return !Application.quitRequested;
	}

	/// <summary>
	/// Runs frames for the given seconds of game time, stopping early when the program quits.
	/// </summary>
	public static void Wait(float seconds)
	{
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds * 60f));
		for (int i = 0; i < frames && !Application.quitRequested; i++)
		{
			EngineLoop.Step();
		}
	}

	static string Find(string path, Func<GameObject, string> act)
	{
		GameObject go = EngineLoop.FindPath(path);
		if (go == null)
		{
			return "not found";
		}
		return act(go);
	}

	static void Report(TextWriter output, string path, string refusal)
	{
		if (refusal != null)
		{
			output.WriteLine("ignored: " + path + " (" + refusal + ")");
		}
	}

	/// <summary>
	/// Prints the active, on-screen objects under the path (or everything), one a line, with what
	/// the controls on each show, then what the immediate-mode GUI drew last.
	/// </summary>
	public static void Show(string path, TextWriter output)
	{
		List<GameObject> starts = new List<GameObject>();
		if (path.Length > 0)
		{
			GameObject go = EngineLoop.FindPath(path);
			if (go == null)
			{
				output.WriteLine("not found: " + path);
				return;
			}
			starts.Add(go);
		}
		else
		{
			starts.AddRange(EngineLoop.roots);
		}
		foreach (GameObject go in starts)
		{
			ShowTree(go, output);
		}
		foreach (string gui in EngineLoop.lastGUI)
		{
			output.WriteLine("gui: " + gui);
		}
	}

	static void ShowTree(GameObject go, TextWriter output)
	{
		if (!go.activeInHierarchy)
		{
			return;
		}
		if (EngineLoop.IsOnScreen(go))
		{
			string described = EZInput.Describe(go);
			output.WriteLine(described.Length > 0 ? EngineLoop.PathOf(go) + "  " + described : EngineLoop.PathOf(go));
		}
		foreach (Transform child in go.transform)
		{
			ShowTree(child.gameObject, output);
		}
	}
}
