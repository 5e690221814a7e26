/*
 * Grows a screen-centered crosshair toward maxSize while the player fires a non-empty gun, presses
 * Crouch, is airborne or moves faster than 0.6, and shrinks it toward minSize otherwise. Start
 * looks up the scene's Player and its CharacterController once, so both must exist by then.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(GUITexture))]
[AddComponentMenu("Shooter Engine/GUI/Crosshair Animator")]
public class CrosshairAnimator : MonoBehaviour {
	public float minSize = 32;
	public float maxSize = 64;
	public float smoothTime = 0.15f;

	private float crosshairSize;
	private float animSpeed; 
	private GUITexture gui;
	private Player player;
	private CharacterController controller;

	void Start () {
		gui = guiTexture;
		player = (Player)GameObject.FindObjectOfType(typeof(Player));
		controller = player.GetComponent<CharacterController>();
		
		// set crosshair direction & initial size
		transform.position = new Vector3(0.5f, 0.5f, 0);
		// With zero scale, pixelInset alone sets the drawn size.
		transform.localScale = Vector3.zero;
		gui.pixelInset = new Rect(-minSize * 0.5f, -minSize * 0.5f, minSize, minSize);
	}

	void Update() {
		// SmoothDamp starts from the current inset width and keeps its velocity in animSpeed
		// between frames.
		if((Input.GetButton("Fire1") && (player.fpsAnim != null ? player.fpsAnim.gunIsEmpty == false : player.tpsAnim.gunIsEmpty == false)) || Input.GetButtonDown("Crouch") || (controller.isGrounded == false || controller.velocity.magnitude > 0.6f))
			crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, maxSize, ref animSpeed, smoothTime);
		else
			crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, minSize, ref animSpeed, smoothTime);
		
		gui.pixelInset = new Rect(-crosshairSize * 0.5f, -crosshairSize * 0.5f, crosshairSize, crosshairSize);
	}
}
