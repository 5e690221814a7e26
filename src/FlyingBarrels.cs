/*
 * Waits fromStartDelay seconds, then launches the attached Rigidbody along its local z axis at
 * velocity.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class FlyingBarrels : MonoBehaviour {
	public float fromStartDelay = 16.5f;
	public float velocity = 15;
	
	public IEnumerator Start() {
		yield return new WaitForSeconds (fromStartDelay);
		GetComponent<Rigidbody>().velocity = transform.TransformDirection(0, 0, velocity);
	}
}
