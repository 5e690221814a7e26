/*
 * Casts rays along the camera's forward axis to find an aim point, a fixed far point and whether
 * the view is blocked close up. It publishes the results in static fields, which FPSCamera reads
 * through aimed. The casts run in Update for third person and in LateUpdate otherwise, then
 * AimWeaponsUpdate is broadcast through the character's root hierarchy so receivers see this
 * frame's positions.
 */
using UnityEngine;

//Attach this script as a parent to the camera and make multiple empty game objects then place them as children of the camera.

[System.Serializable] // This allows the class to be saved when the scene is saved
[AddComponentMenu("Shooter Engine/Camera/Camera Aim Targets")]
public class CameraAimTargets : MonoBehaviour
{
	public Transform aimTarget;
	public Transform fixedTarget;
	public float range=50.0f;
	public float maxAimAngle=30.0f;
	public Transform angleFrom; //It Should be the character, which to calculate the angle between the player and the target.
	public float minDistance=1.0f;
	public Transform distanceFrom;
	public LayerMask aimRaycastMask=-1;
	public LayerMask fixedRaycastMask=-1;
	/// <summary>
	/// These statics hold one shared result, so with several instances the last one to run each
	/// frame wins.
	/// </summary>
	public static bool tooClose;
	public static bool aimed;
	public static Vector3 aimTargetPos = Vector3.zero;
	public static Vector3 fixedTargetPos = Vector3.zero;
	private Transform t; //Current transform on this gameObject.
	private Transform tr; //Root transform on character.

	public virtual void Start (){
		t = transform; //Set current transform.
		tr = t.root; //Set root component.
	}

	public virtual void  Update (){
		if (GameStatus.gameType == GameType.ThirdPerson) AimTargets(); //If game type is thirdPerson, do aiming in Update().
	}

	public virtual void  LateUpdate (){
		if (GameStatus.gameType != GameType.ThirdPerson) AimTargets(); //If game type isn't thirdPerson, do aiming in LateUpdate().
	}

	public virtual void  AimTargets (){
		Vector3 fwd = t.TransformDirection(Vector3.forward); //Get forward vector.
		Vector3 fwdAngle = angleFrom.TransformDirection(Vector3.forward); //Get direction forward for calculating angles.
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(t.position,fwd,out hit,range,aimRaycastMask)){ //Find aiming point.
			aimTargetPos = hit.point; //Set aim position.
		}else{
			// With no hit, the aim point lies range units ahead, e.g. 50 units for the default
			// range.
			aimTargetPos = t.position + fwd*range; //Set position.
		}
		fixedTargetPos = t.position + fwd*range; //Set fixed position.
		//Raycasting in aiming area.
		if (Physics.Raycast(distanceFrom.position,fwd,minDistance,fixedRaycastMask)){
			tooClose = true; //There's an obstacles and aim needs to refresh.
			aimed = false; //Not aimed.
		}else{
			tooClose = false; //There's no obstacles and aim is not refreshing.
			// For example, an angle of 20 degrees counts as aimed under the default maxAimAngle of
			// 30.
			aimed = (Vector3.Angle(fwdAngle,fixedTargetPos - angleFrom.position) < maxAimAngle); //Check angle where player is looking before shooting.
		}
		if (aimTarget != null) aimTarget.position = aimTargetPos; //Set aim object position.
		if (fixedTarget != null) fixedTarget.position = fixedTargetPos; //Set fixed object position.
		tr.BroadcastMessage ("AimWeaponsUpdate" , SendMessageOptions.DontRequireReceiver); //Launch aiming context.
	}
}
