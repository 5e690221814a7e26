/*
 * Moves a crosshair each frame to the viewport position where a forward ray from this object first
 * hits the masked layers. When nothing is hit, it uses the point range units ahead.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Crosshair Raycast")]
public class CrosshairRayCast : MonoBehaviour {
	public GUITexture crosshair;
	public float range = 50.0f;
	public LayerMask raycastMask = -1;

	private Transform t;
	private Transform ct;

	void Start () {
		if(crosshair == null) {
			enabled = false;
			return;
		}

		t = transform;
		ct = crosshair.transform;
	}

	void Update() {
		var direction = t.TransformDirection(Vector3.forward);
        var hit = new RaycastHit();
		
        if(Physics.Raycast(t.position, direction, out hit, range, raycastMask.value))
			ct.position = Camera.main.WorldToViewportPoint(hit.point);
		else
			ct.position = Camera.main.WorldToViewportPoint(t.position + direction * range);
   	}
}
