// The whole flow played as README's Run section types it: StartMenu → New Game → Level01 (items, card, door, the two
// soldiers and the two dogs, exit, goal) → Score → any key → Level02 → goal → Score → any key → GameOver → any key →
// StartMenu. The same command lines go through Driver, one frame at a time, as the start program runs them.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlowPlaythroughTests : SceneTest
{
	// Same lines as README; the Action press right after New Game is the harmless mistake (no door within reach).
	const string Script = @"click New Game
hold Action 1
frames 80
axis Mouse X -1
frames 5
axis Mouse X 0
axis Vertical 1
frames 55
axis Vertical 0
axis Mouse X 1
frames 15
axis Mouse X 0
axis Vertical 1
frames 65
axis Vertical 0
axis Mouse X -1
frames 15
axis Mouse X 0
axis Vertical 1
frames 55
axis Vertical 0
axis Mouse X 1
frames 5
axis Mouse X 0
hold Action 1
frames 30
axis Vertical 1
frames 30
axis Vertical 0
axis Mouse Y -1
frames 3
axis Mouse Y 0
hold Fire1 1
frames 5
hold Fire1 640
axis Mouse X -0.25
frames 40
axis Mouse X 0.25
frames 80
axis Mouse X -0.25
frames 80
axis Mouse X 0.25
frames 80
axis Mouse X -0.25
frames 80
axis Mouse X 0.25
frames 80
axis Mouse X -0.25
frames 80
axis Mouse X 0.25
frames 40
axis Mouse X 0
axis Vertical 1
frames 10
axis Vertical 0
hold Fire1 1
frames 5
hold Fire1 700
frames 700
axis Vertical 1
frames 170
axis Vertical 0
frames 200
screen
hold space 1
frames 60
axis Vertical 1
frames 200
axis Vertical 0
frames 200
screen
hold space 1
frames 100
screen
hold space 1
frames 5
screen";

	[Fact]
	public void A_person_plays_from_the_start_menu_through_both_levels_and_game_over_back_to_the_start_menu()
	{
		Driver.LoadScene("StartMenu");
		List<string> levels = new List<string> { Application.loadedLevelName };
		List<string> screens = new List<string>();
		foreach (string line in Script.Split('\n'))
		{
			string[] w = line.Trim().Split(' ');
			string rest = line.Trim().Substring(w[0].Length).Trim();
			int frames = 0;
			switch (w[0])
			{
				case "click": Driver.Click(rest); frames = 1; break;
				case "hold": Driver.Hold(rest.Substring(0, rest.LastIndexOf(' ')), int.Parse(w[w.Length - 1])); break;
				case "axis": Driver.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), float.Parse(w[w.Length - 1], System.Globalization.CultureInfo.InvariantCulture)); break;
				case "frames": frames = int.Parse(w[1]); break;
				case "screen": screens.Add(Driver.ScreenDump()); break;
			}
			for (int i = 0; i < frames; i++)
			{
				Driver.Step(1);
				if (Application.loadedLevelName != levels[levels.Count - 1])
					levels.Add(Application.loadedLevelName);
			}
		}
		Assert.Equal(new[] { "StartMenu", "Level01", "Score", "Level02", "Score", "GameOver", "StartMenu" }, levels);
		Assert.Contains("Enemies Killed: 4 from 4", screens[0]);
		Assert.Contains("Items Found: 2 from 2", screens[0]);
		Assert.Contains("\"Game Over\"", screens[2]);
		Assert.Contains("button \"New Game\"", screens[3]);
	}
}
