/*
 * While this object's renderer is off screen, LateUpdate points the aim transform at the target
 * with random jitter. Becoming visible restores its starting local rotation.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AimOffscreen")]
public class AimOffscreen : MonoBehaviour
{
	public Transform aimObject;
	public float inaccuracy = 4;
	public Transform target;
	Quaternion originalRotation;
	bool invisible;

	public virtual void Start ()
	{
		originalRotation = aimObject.localRotation;
	}

	public virtual void LateUpdate ()
	{
		if (target == null) return;

		if (invisible)
		{
			aimObject.LookAt(target);
			// Each axis gets up to ±0.2×inaccuracy degrees, e.g. ±0.8 with the default 4.
			aimObject.Rotate(Random.Range(-0.2f, 0.2f) * inaccuracy, Random.Range(-0.2f, 0.2f) * inaccuracy, 0);
		}
	}

	public virtual void OnBecameInvisible ()
	{
		invisible = true;
	}

	public virtual void OnBecameVisible ()
	{
		invisible = false;
		aimObject.localRotation = originalRotation;
	}
}
