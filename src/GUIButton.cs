/*
 * Draws a button centered at fractions x and y of the screen and sends message to target when it
 * is clicked. The button is labelled with text when text is not empty, and with texture otherwise.
 * With showWhenPaused set it appears only while timeScale is 0, and otherwise only while running.
 * Skin and color come from the GameStatus found in Awake.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUI Button")]
public class GUIButton : MonoBehaviour {
	public float x = 0.5f;
	public float y = 0.5f;
	
	public float buttonWidth = 64;
	public float buttonHeight = 64;
	
	public string text;
	public Texture texture;
	public string guiStyle = "button";

	public bool showWhenPaused;

	public GameObject target;
	public string message = "InGameMenu";

	private GameStatus gameStatus;

	void Awake() {
		gameStatus = (GameStatus)GameObject.FindObjectOfType(typeof(GameStatus));
	}

	void OnGUI () {
		if((Time.timeScale != 0 && showWhenPaused) || (Time.timeScale == 0 && !showWhenPaused))
			return;

		GUI.skin = gameStatus.mainMenu.guiSkin;
		GUI.color = gameStatus.mainMenu.guiColor;
		
		if(text != "") {
			// With x clamped to 0.5, a 64-wide button on an 800-pixel screen starts at 368.
			if(GUI.Button(new Rect(Mathf.Clamp01(x) * Screen.width - buttonWidth * 0.5f, Mathf.Clamp01(y) * Screen.height - buttonHeight * 0.5f, buttonWidth, buttonHeight), new GUIContent(text), guiStyle)) {
				if(target != null && message != "")
					target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if(texture != null) {
			if(GUI.Button(new Rect(Mathf.Clamp01(x) * Screen.width - buttonWidth * 0.5f, Mathf.Clamp01(y) * Screen.height - buttonHeight * 0.5f, buttonWidth, buttonHeight), new GUIContent(texture), guiStyle)) {
				if(target != null && message != "")
					target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
