/*
 * Fade steps a GUITexture's alpha over fadeDuration, and because it subtracts Time.deltaTime it
 * expects one call per frame. True raises alpha toward 0.5 and false lowers it toward 0. The
 * shared timeLeft resets once the limit is reached.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Fade GUITexture")]
[RequireComponent(typeof(GUITexture))]
public class FadeGUITexture : MonoBehaviour {
	public float fadeDuration = 0.5f;
	private GUITexture gui;
	private float timeLeft;

	void Awake () {
		gui = GetComponent<GUITexture>();
		timeLeft = fadeDuration;
	}

	public void Fade(bool direction) {
		var t = 0.0f;

		if(direction) { // true is fade out
			if(gui.color.a < 0.5f) {
				timeLeft -= Time.deltaTime;
				t = (timeLeft / fadeDuration);
				// Halfway through, t is 0.5, so alpha is 0.25.
				var val = 0.5f - t * 0.5f;
				
				// fade out
				var c = gui.color;
				c.a = val;
				gui.color = c;
			}
			else
				timeLeft = fadeDuration;
		}
		else {
			if(gui.color.a > 0) {
				timeLeft -= Time.deltaTime;
				t = (timeLeft / fadeDuration);
				var val = t * 0.5f;

				// fade in
				var c = gui.color;
				c.a = val;
				gui.color = c;
			}
			else
				timeLeft = fadeDuration;
		}
	}
}
