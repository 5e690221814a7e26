// The start program: the host's part. It registers the game's scenes, loads the one named on the command line
// (default StartMenu; a second word "touch" makes a touch build) and runs frames, reading one command per line from
// standard input ("sounds" lists and clears what was played since).
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Driver.EchoLog = true;
		Driver.PrefsPath = "game.prefs";
		Scenes.Register();
		Rigs.TouchBuild = args.Length > 1 && args[1] == "touch";
		Driver.LoadScene(args.Length > 0 ? args[0] : "StartMenu");
		string line;
		while ((line = Console.ReadLine()) != null && !Driver.QuitRequested)
		{
			string[] w = line.Trim().Split(' ');
			string rest = line.Trim().Length > w[0].Length ? line.Trim().Substring(w[0].Length).Trim() : "";
			try
			{
				switch (w[0])
				{
					case "frames": Driver.Step(int.Parse(w[1])); break;
					case "hold": Driver.Hold(rest.Substring(0, rest.LastIndexOf(' ')), int.Parse(w[w.Length - 1])); break;
					case "axis": Driver.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), float.Parse(w[w.Length - 1], System.Globalization.CultureInfo.InvariantCulture)); break;
					case "click": Driver.Click(rest); Driver.Step(1); break;
					case "touch": Driver.TouchDown(int.Parse(w[1]), float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(w[3], System.Globalization.CultureInfo.InvariantCulture)); break;
					case "lift": Driver.TouchUp(int.Parse(w[1])); break;
					case "screen": Console.WriteLine(Driver.ScreenDump()); break;
					case "look": Console.Write(Driver.Look(rest)); break;
					case "menu": Console.WriteLine(Driver.Menu(rest) + " called: " + rest); break;
					case "sounds": Console.WriteLine("played: " + string.Join(", ", Driver.Played)); Driver.Played.Clear(); break;
					case "quit": return;
					case "": break;
					default: Console.WriteLine("unknown command: " + w[0]); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
			{
				Console.WriteLine("bad command: " + line);
			}
		}
	}
}
