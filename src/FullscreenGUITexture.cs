/*
 * Sizes a GUITexture to cover or fit the screen while keeping the texture's aspect ratio, which
 * Start stores in tK from the texture size. When onlySpecificCamera is set, the texture shows only
 * while that camera is Camera.main.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Fullscreen GUITexture")]
[RequireComponent(typeof(GUITexture))]
public class FullscreenGUITexture : MonoBehaviour {
	public bool inscribed = true;
	public Camera onlySpecificCamera;

	private GUITexture gui;
	private float tK;

	void Start() {
		transform.position = new Vector3(0.5f, 0.5f, -1.0f);
		transform.localScale = new Vector3(0, 0, 1);

		gui = GetComponent<GUITexture>();
		if(gui.texture != null) {
			var inset = gui.pixelInset;
			inset.width = gui.texture.width;
			gui.pixelInset = inset;

			inset = gui.pixelInset;
			inset.height = gui.texture.height;
			gui.pixelInset = inset;
		}
		tK = gui.pixelInset.width / gui.pixelInset.height;
	}

	void Update() {
		if(onlySpecificCamera != null)
			gui.enabled = (onlySpecificCamera == Camera.main);
	}
	
	void OnGUI() {
		if(!gui.enabled)
			return;
	
		var cW = (float)Screen.width;
		var cH = (float)Screen.height;
		var cK = cW / cH;
		
		// Inscribed fits inside the screen: a 2.0 texture on a 1.78 screen takes the full width,
		// with height width/2.
		if((inscribed && cK <= tK) || (!inscribed && cK >= tK))
			gui.pixelInset = new Rect(-Screen.width * 0.5f, -Screen.width / tK * 0.5f, Screen.width, Screen.width / tK);
		else
			gui.pixelInset = new Rect(-Screen.height * tK * 0.5f, -Screen.height * 0.5f, Screen.height * tK, Screen.height);
	}
}
