/*
 * Moves the trap up and down along a sine wave, from its start position to height above it, draws
 * a laser laserWidth long ahead and plays an optional looping sound. A forward ray of that length
 * spawns hitEffect and sends ApplyDamage to whatever it hits, at most once every half second.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(LineRenderer))]
[AddComponentMenu("Shooter Engine/Enemy/LaserTrap")]
public class LaserTrap : MonoBehaviour {
	public float height = 2.0f;
	public float speed = 3.0f;
	public float laserWidth = 10.0f;
	public float timingOffset = 0.0f;
	public AudioClip workingSound;

	public GameObject hitEffect;
	public float damage = 150;
	public LayerMask damageLayerMask;

	private Transform t;
	private Vector3 originalPosition;
	private RaycastHit hit;
	private float lastHitTime;
	
	void Start () {
		t = transform;
		originalPosition = t.position;

		GetComponent<LineRenderer>().SetPosition(1, Vector3.forward * laserWidth);

		// start sound
		if(workingSound) {
			audio.loop = true;
			audio.clip = workingSound;
			audio.Play();
		}
	}
	
	void Update() {
		// A speed of 3 gives one full cycle about every 2.1 seconds.
		float sin = (1 + Mathf.Sin(Time.time * speed + timingOffset)) * height * 0.5f;
		t.position = originalPosition + new Vector3(0, sin, 0);

		// do Raycast
		if(Time.time > lastHitTime) {
			if(Physics.Raycast(t.position, t.forward, out hit, laserWidth, damageLayerMask.value)) {
				// create hit effect
				Spawner.Spawn(hitEffect, hit.point, Quaternion.identity);

				// apply damage
				hit.collider.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);

				// save last hit time
				lastHitTime = Time.time + 0.5f;
			}
		}
	}
}
