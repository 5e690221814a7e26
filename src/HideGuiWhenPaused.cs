/*
 * DidPause hides this object's GUITexture, GUIText and camera, whichever exist, while paused and
 * shows them again afterwards.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Hide GUI When Paused")]
public class HideGuiWhenPaused : MonoBehaviour {
	public void DidPause(bool pause) {
		// toggle gui when pause
		if(guiTexture)
			guiTexture.enabled = !pause;
		if(guiText)
			guiText.enabled = !pause;
		if(camera)
			camera.enabled = !pause;
	}
}
