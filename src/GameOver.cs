/*
 * Shows a "Game Over" label and, on the first key press or touch, resets the game and loads the
 * main menu level. Start must find a GameStatus, since Update and OnGUI both read it.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Game Over")]



public class GameOver : MonoBehaviour
{
	public float textScale = 1;

	private GameStatus gameStatus;
	private bool isLoading;

	public virtual void Start()
	{
		Screen.lockCursor = false;
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
	}

	public virtual void Update()
	{
		if (Input.anyKeyDown || Input.touchCount > 0)
			if (!isLoading)
			{
				gameStatus.ResetGame();
				Application.LoadLevel(gameStatus.mainMenuLevel);
				// Setting this flag stops a second reset and load on later input, and hides the
				// label while the level loads.
				isLoading = true;
			}
	}

	public virtual void OnGUI()
	{
		if (!isLoading)
		{
			GUI.skin = gameStatus.mainMenu.guiSkin;
			GUI.color = gameStatus.mainMenu.guiColor;

			GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one * textScale);

			GUI.Label(new Rect(0, Screen.height * 0.5f - Screen.height * 0.05f, Screen.width, Screen.height * 0.1f), 
			          "Game Over", gameStatus.mainMenu.titlesGuiStyle);
		}
	}
}
