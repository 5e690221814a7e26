using System;
using UnityEngine;

[Serializable]
public class Levels
{
	public string level = "Level01";
	public bool levelDone;

	// Level full description.
	public string levelDescription = "Tiberius Station";

	// Icons that will be shown in the Level Select screen, for each level.
	public Texture levelThumbnail;

	// Progress Bar fade-in texture, set for each level separately.
	// Level 02 - Mountains fade-in texture for example.
	// The texture fades in while the next scene is loading, you can trick or fool the player with the textures.
	public Texture2D loadFadeTexture;
}
