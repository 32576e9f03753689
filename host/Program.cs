// The example that does Unity's part: builds each level's objects in code (Levels.cs), runs frames
// at 1/30 s and reads typed commands, one a line, from the console or a pipe.
using System;
using System.Globalization;
using System.Linq;
using iGUI;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int nLevel = args.Where(a => !a.StartsWith("--")).Select(int.Parse).FirstOrDefault();
		Levels.Start(nLevel, "save", args.Contains("--android"));
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string arg = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				if (words[0] == "quit") break;
				if (!Command(words[0], arg)) Console.WriteLine("commands: run N, key K, hold K, release K, tilt X, down NAME, up NAME, click NAME, load N, show, quit");
			}
			catch (Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message); }
		}
		return 0;
	}

	static bool Command(string cmd, string arg)
	{
		switch (cmd)
		{
			case "run": Levels.Run(int.Parse(arg)); return true;
			case "key": Levels.Key(Parse(arg)); return true;
			case "hold": Input.SetKey(Parse(arg), true); return true;
			case "release": Input.SetKey(Parse(arg), false); return true;
			case "tilt": Input.acceleration = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), 0, 0); return true;
			case "down": Touch(arg, "ClickDown"); return true;
			case "up": Touch(arg, "ClickUp"); return true;
			case "click": Touch(arg, "ClickDown", "Click", "ClickUp"); return true;
			case "load": Application.LoadLevel(int.Parse(arg)); Levels.Run(1); return true;
			case "show": Console.Write(Levels.Show()); return true;
		}
		return false;
	}

	static KeyCode Parse(string key) { return (KeyCode)Enum.Parse(typeof(KeyCode), key, true); }

	static void Touch(string name, params string[] phases)
	{
		iGUIElement e = iGUIRoot.Element(name);
		if (e == null) Console.WriteLine("no element " + name);
		else foreach (string phase in phases) e.Touch(phase);
	}
}
