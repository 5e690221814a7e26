/*
 * Each frame picks the tagged enemy that is best ahead and nearest, and pins the crosshair over it
 * in viewport coordinates. When no enemy qualifies, it moves the crosshair far off screen.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Crosshair Missle Target")]
public class CrosshairMissileTarget : MonoBehaviour {
	public GUITexture crosshair;
	public string enemyTag = "Enemy";
	public float maxEnemyDistance = 1000.0f;

	private Transform t;
	private Transform ct;

	private Transform target;

	private float maxProximity = -1;
	private float proximity = -1;
	private float distance = 1000.0f;
	private Vector3 difference;

	void Start () {
		if(crosshair == null) {
			enabled = false;
			return;
		}

		t = transform;
		ct = crosshair.transform;
	}

	void Update () {
		maxProximity = -1;
		target = null;

		GameObject[] gos = GameObject.FindGameObjectsWithTag(enemyTag);
		for(var i = 0; i < gos.Length; i++) {
			difference = gos[i].transform.position - t.position;
			distance = difference.magnitude;

			if(distance > 1) {
				// The score is the facing cosine minus the distance share, so an enemy straight
				// ahead at 500 with a maximum of 1000 scores 1 - 0.5 = 0.5; enemies within one
				// unit are skipped.
				proximity = Vector3.Dot(difference.normalized, t.forward) - (distance / maxEnemyDistance);

				if(proximity > maxProximity) {
					target = gos[i].transform;
					maxProximity = proximity;
				}
			}
		}

		if(target != null)
			ct.position = Camera.main.WorldToViewportPoint(target.position);
		else
			ct.position = new Vector3(-1000, -1000, -1000);
	}
}
