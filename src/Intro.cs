/*
 * Serializable intro settings: type, whether it runs at level start, next level for intro-only
 * levels, GUI skin and colours, fade, movie sources, progress bar and camera.
 */
using UnityEngine;

[System.Serializable]
public class Intro
{
	public IntroType introType = IntroType.NoIntro;
	public bool introOnLevelStart = true;

	public bool isIntroLevel;
	public string introNextLevel = "StartMenu";

	public GUISkin introGuiSkin;
	public Color introGuiColor = Color.white;

	public Color introFadeColor = Color.black;
	public Texture2D introFadeTexture;
	public float introFadeTime = 1;

	public GameObject introProgressBarPrefab;
	/// <summary>
	/// NonSerialized fields hold objects and values set at runtime, so they are not saved with the
	/// scene.
	/// </summary>
	[System.NonSerialized] public Texture2D backdropTexture;
	public string iPhoneMoviePath = "Intro.mp4";
	public MovieTexture introMovie;
	[System.NonSerialized] public GameObject movieAudioObj;

	public GameObject introCamera;
	[System.NonSerialized] public GameObject progressBar;
	[System.NonSerialized] public GUITexture progressBarGUI;

	public float introTime;
	[System.NonSerialized] public Rect originalPixelRect;
}
