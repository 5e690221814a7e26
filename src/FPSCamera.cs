/*
 * Drives a first-person camera. Update clamps the pitch taken from FPSAnimation, applies zoom,
 * sets the shared downSight flag and animates head bob. ThirdLateUpdate moves the downSight object
 * onto the weapon sight, adjusts the field of view and shows or hides optics. Start caches the
 * root's controller, motor, Player and FPSAnimation, records the rest pose and field of view, and
 * switches GameStatus to first person.
 */
using UnityEngine;

//THIS SCRIPT SHOULD ONLY BE USED ON FIRST PERSON PLAYER
//Attach this script as a parent to the camera
[System.Serializable] // This allows the class to be saved when the scene is saved
[AddComponentMenu("Shooter Engine/Camera/FPS Camera")]
public class FPSCamera : MonoBehaviour
{
	public bool useKeyboard = true;
	public float xSpeed = 4.0f;
	public float ySpeed = 1.6f;
	public Joystick cameraJoystick;
	public float touchXSpeed = 4.0f;
	public float touchYSpeed = 1.6f;
	public float yMinLimit = -60.0f;
	public float yMaxLimit = 60.0f;
	public bool invertY = true;
	/// <summary>
	/// Ratio of the current field of view to the base one, or exactly 1 while the two differ by 0.1
	/// or less.
	/// </summary>
	public static float fovMultiplier=1.0f;
	
	public float zoomFOV = 40.0f;
	public float smoothSpeed = 6.0f;
	public static bool downSight;
	public Transform downSightObject;
	public float downSightSpeed = 0.06f;
	public float downSightStiffness = 0.02f;
	public bool headBobEnabled = true;
	public Transform headBobObject;
	public Vector2 headBobDistance = new Vector2(0.1f,0.05f);
	[HideInInspector]
	public float headBobSpeed = 5.0f;
	
	private Camera c; //Camera component.
	private Transform t; //Current transform on this gameObject.
	private Transform tr; //Root transform on character.
	private CharacterController controller; //Character controller component.
	private CharacterMotor cm; //Character motor component.
	private Player player; //Player component.
	private FPSAnimation fpsAnim; //FPS animation component.
	private MonoBehaviour pauseEffect; //Variable for storing component.
	private float y; //Mouse y rotation.
	/// <summary>
	/// Base field of view captured at Start, which zoom is measured against and eased back to.
	/// </summary>
	private float currentFOV; //Current camera FOV.
	/// <summary>
	/// Rest pose for head bob and for releasing the sight. Its y follows FPSAnimation while the
	/// head bob object is the player object.
	/// </summary>
	private Vector3 initialLocalPos; //Initial local position.
	private Vector3 curDownSightObjPos; //Downsight object position.
	/// <summary>
	/// The parent's position in camera space, recorded once and used to cancel parent movement
	/// while aligned in a scope.
	/// </summary>
	private Vector3 camToParentDiff; //Local position differences from camera to parent.
	private Vector3 headBobVelocity = Vector3.zero; //Vector 3 zero.
	private Vector3 downSightVelocity = Vector3.zero; //Vector 3 zero.

	public virtual void Start (){
		c = GetComponent (typeof(Camera)) as Camera; //Get camera component.
		t = transform; //Initialize and store current transform.
		tr = t.root; //Get component.
		if (headBobObject == null) headBobObject = t; //If there isn't headBobObject variable, then it will affect the camera only.
		controller = tr.GetComponent(typeof(CharacterController)) as CharacterController; //Get CharacterController component.
		cm = tr.GetComponent(typeof(CharacterMotor)) as CharacterMotor; //Get CharacterMotor component.
		player = tr.GetComponentInChildren(typeof(Player)) as Player; //Get player component.
		fpsAnim = tr.GetComponentInChildren(typeof(FPSAnimation)) as FPSAnimation; //Get component.
		currentFOV = c.fieldOfView; //Get current FOV.
		initialLocalPos = t.localPosition; //Get camera initial local position.
		curDownSightObjPos = downSightObject.localPosition; //Get downsight object current local position.
		camToParentDiff = t.InverseTransformPoint (t.parent.position); //Keep track of difference between camera and it's parent.
		if (GameStatus.gameType != GameType.FirstPerson){ //Launch first person if gameType isn't firstPerson.
			// Sensitivities are written only when switching from another game type.
			GameStatus.mouseSensitivityX = useKeyboard ? xSpeed : touchXSpeed; //Set mouse X rotation speed.
			GameStatus.mouseSensitivityY = useKeyboard ? ySpeed : touchYSpeed; //Set mouse Y rotation speed.
			GameStatus.gameType = GameType.FirstPerson; //Set game type.
		}
	}

	public virtual void Update (){
		// For a base field of view of 60 zoomed to 40, the multiplier is 40 / 60 ≈ 0.67.
		fovMultiplier = (Mathf.Abs(currentFOV - c.fieldOfView) <= 0.1f) ? 1 : c.fieldOfView/currentFOV; //Detect mouse aim.
		// Zoom eases here only when not sighting down, because ThirdLateUpdate controls the field
		// of view during down sight.
		if (Input.GetButton("Zoom") && !downSight){
			c.fieldOfView = Mathf.Lerp (c.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
		}
		// Down sight needs Fire2 held, a weapon other than index 0 with a sight target, and
		// FPSAnimation not busy. When fpsAnim.aim is set, CameraAimTargets.aimed must also be
		// true.
		downSight = (Input.GetButton("Fire2") && player.currentWeapon != 0 && player.weapons[player.currentWeapon].weapon.sightTarget != null && !FPSAnimation.busy && (!fpsAnim.aim || (fpsAnim.aim && CameraAimTargets.aimed))); //Detect downsight.
		y = fpsAnim.y; //Get y mouse rotation.
		if (y < yMinLimit)
			y = yMinLimit;
		if (y > yMaxLimit)
			y = yMaxLimit;
		t.localRotation = Quaternion.AngleAxis(y, Vector3.right); //Clamp mouse rotation in Y axis.
		
		//Camera head bob.
		if (headBobEnabled){
			if (headBobObject == fpsAnim.playerObject) initialLocalPos.y = fpsAnim.playerObjectPos; //Change local position.
			if (controller.velocity.magnitude > 0.6f && fpsAnim.grounded){ //Calculate head bob in x y axises.
				// mov weights the bob by how hard the player moves: vertical input on a ladder,
				// otherwise x plus z input, capped at 1. A mov of 0.5 puts the object halfway
				// between rest and full bob.
				float mov = Mathf.Min(1,cm.ladderClimbing ? Mathf.Abs(fpsAnim.directionVector.y) : Mathf.Abs(fpsAnim.directionVector.x) + Mathf.Abs(fpsAnim.directionVector.z)); //Get directional coefficient.
				// The x sine is offset by a quarter turn and y runs at twice its frequency, so the
				// two axes trace a figure-eight.
				float toChange = initialLocalPos.x + headBobDistance.x * Mathf.Sin(Time.time * headBobSpeed + Mathf.PI * 0.5f); //Add head x head bob to initial local position.
				float finalSet = initialLocalPos.x*(1-mov) + toChange*mov; //Add directional coefficient to the sinus.
				headBobObject.localPosition = new Vector3(finalSet,headBobObject.localPosition.y,headBobObject.localPosition.z); //Set X axis head bob.
				toChange = initialLocalPos.y + headBobDistance.y * Mathf.Sin(Time.time * 2 * headBobSpeed); //Add head y head bob to initial local position.
				finalSet = initialLocalPos.y*(1-mov) + toChange*mov; //Add directional coefficient to the sinus.
				headBobObject.localPosition = new Vector3(headBobObject.localPosition.x,finalSet,headBobObject.localPosition.z); //Set Y axis head bob.
			}else{
				// When standing, airborne or slower than 0.6, the object eases back to its rest
				// pose over about 0.1 s.
				headBobObject.localPosition = Vector3.SmoothDamp (headBobObject.localPosition,initialLocalPos,ref headBobVelocity,0.1f);
			}
		}
	}
	
	public virtual void ThirdLateUpdate(){
		if (downSight){ //If weapon is in aim.
			Transform sightT = player.weapons[player.currentWeapon].weapon.sightTarget; //Get weapon instance sightTarget transform.
			//This lines getting local downsightObject position in "this" and in Weapons script object "this". Also we use total local position for smoothing.
			Vector3 currentSight = t.InverseTransformPoint (downSightObject.position);
			Vector3 weaponSightTarget = sightT.InverseTransformPoint (downSightObject.position);
			Vector3 totalLocalPos = downSightObject.localPosition - currentSight + weaponSightTarget;
			// Within 1 degree of zoomFOV counts as fully zoomed. A weapon with a scope texture
			// then jumps to its scopeFOV and broadcasts ShowOptics.
			if(Mathf.Abs(c.fieldOfView - zoomFOV) < 1.0f){ //Animate downsight.
				downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, totalLocalPos, ref downSightVelocity, downSightStiffness);
				if (player.weapons[player.currentWeapon].weapon.scopeTexture != null){ //Show optics overlay.
					c.fieldOfView = player.weapons[player.currentWeapon].weapon.scopeFOV;
					tr.BroadcastMessage ("ShowOptics");
				}
			}else{
				if (player.weapons[player.currentWeapon].weapon.inScope){ //Camera align in scope.
					downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, totalLocalPos, ref downSightVelocity, downSightStiffness); //Smoothing position of camera object.
					if (fpsAnim.shoot){ //Easing camera.
						//This lines use for getting "this" parent affecting to this camera position. Because we don't want see a camera shaking.
						Vector3 tp = t.parent.InverseTransformPoint (sightT.position);
						// While shooting in a scope, the camera is offset by the sight's
						// parent-space position plus camToParentDiff and copies the sight's
						// rotation, so it follows the sight rather than the parent.
						t.localPosition = t.localPosition - (tp + camToParentDiff);
						t.rotation = sightT.rotation;
					}else{
						t.localPosition = Vector3.Lerp(t.localPosition,initialLocalPos,Time.deltaTime*12.0f);
					}
				}else{ //The fov is zoomed, but it's not aligned.
					// This branch moves the field of view toward zoomFOV while sighting, because
					// Update skips its zoom then. Once within 1 degree, the branch above takes
					// over.
					downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, totalLocalPos, ref downSightVelocity, downSightSpeed);
					c.fieldOfView = Mathf.Lerp (c.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
				}
			}
		}else{ //Camera isn't aligned.
			downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, curDownSightObjPos, ref downSightVelocity, downSightSpeed); //Smoothing a downSight object from free position to weapon position.
			t.localPosition = initialLocalPos; //Set initial local position.
			if (player.currentWeapon != 0 && player.weapons[player.currentWeapon].weapon.inScope) tr.BroadcastMessage ("HideOptics" , SendMessageOptions.DontRequireReceiver); //Hide optics.
			// Holding Zoom keeps the zoomed view, because Update keeps pulling the field of view
			// toward zoomFOV.
			if (!Input.GetButton("Zoom")) c.fieldOfView = Mathf.Lerp (c.fieldOfView, currentFOV, Time.deltaTime * smoothSpeed); //Lerp fov.
		}
	}

	public virtual void  OnEnable (){
		// Runs on every enable and turns off the component that GameStatus.pauseEffect names, if
		// this object has one.
		pauseEffect = GetComponent(GameStatus.pauseEffect) as MonoBehaviour; //Disable blur script when pause is disabled.
		if (pauseEffect != null) pauseEffect.enabled = false;
	}
}
