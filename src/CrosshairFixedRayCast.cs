/*
 * Places a crosshair at the viewport position of the point where a forward ray from this object
 * hits, but only when that hit lies within fixedRangeMinDistance of distanceFrom. Otherwise the
 * crosshair sits fixedRange units along the ray.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Crosshair Fixed Raycast")]
public class CrosshairFixedRayCast : MonoBehaviour {
	public GUITexture crosshair;
	public float fixedRange = 50.0f;
	public float fixedRangeMinDistance = 1.0f;
	public Transform distanceFrom;
	public LayerMask raycastMask = -1;

	private Transform t;
	private Transform ct;

	void Start () {
		// If either reference is missing, the component disables itself, so Update never runs.
		if(crosshair == null || distanceFrom == null) {
			enabled = false;
			return;
		}

		t = transform;
		ct = crosshair.transform;
	}

	void Update() {
		var direction = t.TransformDirection(Vector3.forward);
		var hit = new RaycastHit();

		if(Physics.Raycast(t.position, direction, out hit, fixedRange, raycastMask.value)) {
			if(Vector3.Distance(distanceFrom.position, hit.point) < fixedRangeMinDistance)
				ct.position = Camera.main.WorldToViewportPoint(hit.point);
			else
				ct.position = Camera.main.WorldToViewportPoint(t.position + direction * fixedRange);
		}
		else
			ct.position = Camera.main.WorldToViewportPoint(t.position + direction * fixedRange);
	}
}
