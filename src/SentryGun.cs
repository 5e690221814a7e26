using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/SentryGun")]
public class SentryGun : MonoBehaviour {
	public float attackRange = 50.0f;
	public float shootAngleDistance = 10.0f;
	public float inaccuracy = 2.0f;

	public Transform target; // Transform component from a GameObject with the 
							// Player tag that is within attacking range
	public Vector3 targetOffset = Vector3.zero;

	public Transform rotationObject;
	public float rotationSpeed = 2.0f;
	
	public Transform lookFrom;
	public LayerMask lookFromLayerMask = -1;
	
	public AudioClip detectionSound;
	public bool oneTimeDetection;
	private bool wasDetected;
	
	private bool startDetonate;
	private bool busy;
	
	void Update() {
		if(FindClosest() != null)
			target = FindClosest().transform;
			
		// if no target or target is not active return
		if(target == null || !target.gameObject.active)
			return;

		// if can see the target - start aiming
		if(startDetonate == false && CanSeeTarget(target, attackRange)) {
			// play detection sound
			if(detectionSound != null && wasDetected == false) {
				audio.clip = detectionSound;
				audio.Play();
				wasDetected = true;
			}

			var targetCenter = target.position + targetOffset; // target center
			var forwardVec = rotationObject.TransformDirection(Vector3.forward); // where the gun is pointed at
			var targetRelativeVec = targetCenter - rotationObject.position; // the vector between the target and the rotate object point
			var targetLookRotation = Quaternion.LookRotation(targetRelativeVec, Vector3.up);
			
			// shoot if not busy
			if(Vector3.Angle(forwardVec, targetRelativeVec) < shootAngleDistance && busy == false) {
				rotationObject.Rotate(
					Random.Range(-0.2f, 0.2f) * inaccuracy,
					Random.Range(-0.2f, 0.2f) * inaccuracy,
					0.0f
				);

				BroadcastMessage("Fire");
			}
			
			// set look rotation
			rotationObject.rotation = Quaternion.Slerp(rotationObject.rotation, targetLookRotation, Time.deltaTime * rotationSpeed);	
		}
		else if(oneTimeDetection == false)
			wasDetected = false;
	}
	
	IEnumerator Reloading(float reloadTime) {
		busy = true;
		yield return new WaitForSeconds(reloadTime);
		busy = false;
	}
	
	void GunIsEmpty() {
		busy = true;
	}
	
	void DelayedDetonate() {
		startDetonate = true;
	}
	
	GameObject FindClosest() {
		var gos = new List<GameObject>();
		gos.AddRange( GameObject.FindGameObjectsWithTag("Friend") );
		gos.AddRange( GameObject.FindGameObjectsWithTag("Player") );

		GameObject closest = null;
		var distance = Mathf.Infinity;
		var position = transform.position;

		foreach(var go in gos) {
			var diff = (go.transform.position - position);
			var curDistance = diff.sqrMagnitude;

			if(curDistance < distance && CanSeeTarget(go.transform, attackRange)) {
				closest = go;
				distance = curDistance;
			}
		}

		return closest;
	}

	bool CanSeeTarget(Transform target, float distanceToTarget) {
		// if no target or target is not active return
		if(target == null || !target.gameObject.active)
			return false;

		// distance check
		var targetCenter = target.position + targetOffset; // target center
		if(Vector3.Distance(rotationObject.position, targetCenter) <= distanceToTarget) {
			// raycast
			var hit = new RaycastHit();
			
			// check if the line hit the target - for walls & obstacles
			return Physics.Linecast(lookFrom.position, targetCenter, out hit, lookFromLayerMask.value) && hit.transform == target;
		}
		return false;
	}
}
