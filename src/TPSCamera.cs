/*
 * Drives a third-person camera, the twin of FPSCamera. Update measures the zoom and sets the shared
 * downSight flag while Zoom is held. LateUpdate takes the yaw and the clamped pitch from
 * TPSAnimation, orbits the camera behind the character (or puts it at the head in first-person
 * view), pulls it in front of obstacles, eases distance and field of view for down sight, and
 * publishes its world rotation. Start caches the root's Player and TPSAnimation and switches
 * GameStatus to third person. SwitchView and HideHead change the view and the head's visibility.
 */
using UnityEngine;

//THIS SCRIPT SHOULD ONLY BE USED ON THIRD PERSON PLAYER (AND ITS DEAD REPLACEMENT)
//Attach this script to the camera in the character's children
[System.Serializable] // This allows the class to be saved when the scene is saved
public class TPSCamera : MonoBehaviour
{
	public bool useKeyboard = true;
	public float xSpeed = 4.0f;
	public float ySpeed = 1.6f;
	public Joystick cameraJoystick;
	public float touchXSpeed = 4.0f;
	public float touchYSpeed = 1.6f;
	public float yMinLimit = -40.0f;
	public float yMaxLimit = 60.0f;
	[HideInInspector]
	public float fovMultiplier = 1.0f; //Current field of view divided by the base one (1 when not zoomed).
	public bool startThirdPerson = true; //Third-person view (orbit) or first-person view (at firstPersonPoint).
	
	public Transform target; //Point to orbit. If empty, the root moved by targetOffset.
	public Vector3 targetOffset = new Vector3(0.0f, 1.6f, 0.0f);
	public float distance = 3.0f;
	public float shoulderOffset = 0.4f;
	public float downSightDistance = 1.2f;
	public Transform firstPersonPoint; //Eyes for first-person view.
	public LayerMask collisionLayers = -1;
	public float collisionOffset = 0.2f;
	public float zoomFOV = 40.0f;
	public float smoothSpeed = 6.0f;
	public Renderer[] headRenderers; //Hidden in first-person view.
	public static bool downSight;
	public static Quaternion rotation = Quaternion.identity; //World rotation of the active third person camera.
	
	private Camera c; //Camera component.
	private Transform t; //Current transform on this gameObject.
	private Transform tr; //Root transform on character.
	private Player player; //Player component.
	private TPSAnimation tpsAnim; //TPS animation component.
	private MonoBehaviour pauseEffect; //Variable for storing component.
	private float x; //Yaw.
	private float y; //Pitch.
	private float currentFOV; //Base camera FOV.
	private float currentDistance; //Eased orbit distance.

	public virtual void Start (){
		c = GetComponent (typeof(Camera)) as Camera; //Get camera component.
		t = transform; //Initialize and store current transform.
		tr = t.root; //Get root transform.
		player = tr.GetComponentInChildren(typeof(Player)) as Player; //Get player component.
		tpsAnim = tr.GetComponentInChildren(typeof(TPSAnimation)) as TPSAnimation; //Get component.
		if (c != null) currentFOV = c.fieldOfView; //Get current FOV.
		x = t.eulerAngles.y; //Without TPSAnimation (dead replacement) the camera keeps its own angles.
		y = Mathf.Repeat(t.eulerAngles.x + 180, 360) - 180;
		currentDistance = distance;
		HideHead(!startThirdPerson);
		if (tpsAnim != null && GameStatus.gameType != GameType.ThirdPerson){ //Launch third person if gameType isn't thirdPerson.
			// Sensitivities are written only when switching from another game type.
			GameStatus.mouseSensitivityX = useKeyboard ? xSpeed : touchXSpeed; //Set mouse X rotation speed.
			GameStatus.mouseSensitivityY = useKeyboard ? ySpeed : touchYSpeed; //Set mouse Y rotation speed.
			GameStatus.gameType = GameType.ThirdPerson; //Set game type.
		}
	}

	public virtual void Update (){
		if (c != null) fovMultiplier = (Mathf.Abs(currentFOV - c.fieldOfView) <= 0.1f) ? 1 : c.fieldOfView/currentFOV; //Detect zoom.
		if (tpsAnim == null || player == null) return;
		// Down sight needs Zoom held, a weapon other than index 0 and TPSAnimation not busy. When
		// tpsAnim.aim is set, CameraAimTargets.aimed must also be true.
		downSight = (Input.GetButton("Zoom") && player.currentWeapon != 0 && !TPSAnimation.busy && (!tpsAnim.aim || CameraAimTargets.aimed)); //Detect downsight.
	}

	public virtual void LateUpdate (){
		if (tpsAnim != null){
			x = tpsAnim.x; //Get x mouse rotation.
			y = Mathf.Clamp(tpsAnim.y, yMinLimit, yMaxLimit); //Clamp mouse rotation in Y axis.
			tpsAnim.y = y; //Keep the source clamped, so turning back answers at once.
		}
		Quaternion rot = Quaternion.Euler(y, x, 0);
		Vector3 pivot = (target != null) ? target.position : tr.TransformPoint(targetOffset);
		bool sight = downSight && tpsAnim != null;
		if (startThirdPerson){
			currentDistance = Mathf.Lerp(currentDistance, sight ? downSightDistance : distance, Time.deltaTime * smoothSpeed);
			Vector3 pos = pivot + rot * new Vector3(shoulderOffset, 0, -currentDistance);
			RaycastHit hit;
			if (Physics.Linecast(pivot, pos, out hit, collisionLayers.value) && hit.transform.root != tr){ //Keep the camera in front of obstacles.
				pos = hit.point + (pivot - pos).normalized * collisionOffset;
			}
			t.position = pos;
		}else{
			t.position = (firstPersonPoint != null) ? firstPersonPoint.position : pivot;
		}
		t.rotation = rot;
		rotation = rot;
		if (c != null){ //Zoom while sighting or holding Zoom.
			float goalFOV = (sight || (tpsAnim != null && Input.GetButton("Zoom"))) ? zoomFOV : currentFOV;
			c.fieldOfView = Mathf.Lerp (c.fieldOfView, goalFOV, Time.deltaTime * smoothSpeed);
		}
	}

	// Player.Die sends this to its dead replacement: true for third-person view, false for first-person view.
	public virtual void SwitchView (bool thirdPerson){
		startThirdPerson = thirdPerson;
		HideHead(!thirdPerson);
	}

	public virtual void HideHead (bool hide){
		if (headRenderers == null) return;
		foreach (Renderer r in headRenderers)
			if (r != null) r.enabled = !hide;
	}

	public virtual void  OnEnable (){
		// Runs on every enable and turns off the component that GameStatus.pauseEffect names, if
		// this object has one.
		pauseEffect = GetComponent(GameStatus.pauseEffect) as MonoBehaviour; //Disable blur script when pause is disabled.
		if (pauseEffect != null) pauseEffect.enabled = false;
	}
}
