using System;
using UnityEngine;

[Serializable]
public class MainMenu
{
	public GUISkin guiSkin;
	public Color guiColor = Color.white;
	public Color fadeColor = Color.black;
	public Texture2D fadeTexture;
	public float fadeTime = 1;
	public float menuWidth = 300;
	public float menuHeight = 300;

	// Game Title - It appears in main menu only.
	public string gameTitle = "Unity Shooter Engine 2.1";
	public string titlesGuiStyle = "mainMenuTitle";
	// Text GUI style for the Tutorial, Credits, Level Select...
	public string textGuiStyle = "menuText";
	// Background GUI style for the Tutorial, Credits, Level Select...
	public string backGuiStyle = "background";




	// Optionally you can use a 2D progress bar prefab instead of default GUI one.
	public GameObject progressBarPrefab;
	// Pause effect is a post-processing effect applied when the game is paused.
	public string pauseFilterEffect = "PauseMenuEffect";
	// Replace the tutorial GUI background texture, if you don't want to set the "background" GUI style.
	public Texture2D alternateBackground;


	// This is the Credits Menu Option.
	public string [] credits = { "Unity Shooter Engine 2.1", string.Empty,
				  "Controls:",
				  "WASD, Arrows - move; LMB - Fire/Aim;",
				  "RMB - View down iron sight/optical scope;",
				  "MMB - Zoom; Space - Jump; E - Action;",
				  "1 - 3 - Select weapons/Switch primary/secondary;",
				  "F - Switch primary/secondary; T - Burst Mode;",
				  "R - Reloading; V - Stop aiming; X - Sit/Stand;",
				  "Num+ - Num- - Time control; 0 - Show FPS" };

	// Credits icons correspond to each entry in credits array.
	public Texture[] creditIcons;

	// Assigned progressBar prefab from above will be instantiated here.
	[NonSerialized]
	public GameObject progressBar;
	[NonSerialized]
	public GUITexture progressBarGUI;
	[NonSerialized]
	public Rect originalPixelRect;
}
