/*
 * Shows the frame rate, scaled by Time.timeScale, averaged over each updateInterval while show is
 * on. The 0 key toggles it, and the text is cleared while hidden.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/FPS Counter")]
[RequireComponent(typeof(GUIText))]
public class FramesPerSecond : MonoBehaviour {
	public float updateInterval = 0.5f;
	public bool show;

	private GUIText gui;
	private float accum;
	private int frames;
	private float timeleft;

	void Start () {
		gui = GetComponent<GUIText>();
		timeleft = updateInterval;
	}

	void Update() {
		if(Input.GetKeyDown("0"))
			show = !show;
			
		if(show) {
			timeleft -= Time.deltaTime;
			// Each frame adds its own rate, so the shown value is a mean of per-frame rates.
			accum += Time.timeScale / Time.deltaTime;
			++frames;

			// Update interval
			if(timeleft <= 0) {
				gui.text = "" + (accum / frames).ToString("f2");
				timeleft = updateInterval;
				accum = 0;
				frames = 0;
			}
		}
		else
			gui.text = "";
	}
}
