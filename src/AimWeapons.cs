/*
 * Turns this transform toward a target point when aiming is on and the target counts as aimed, and
 * otherwise eases it back to its starting local rotation. EnemyWeapon targets are handled each
 * Update from customTarget. Every other target type waits for an outside call to AimWeaponsUpdate,
 * which reads the camera aim targets or customTarget and then calls Aim.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Aim Weapons")]
public class AimWeapons : MonoBehaviour
{
	public bool on = true;
	public bool smooth = true;
	public float aimSpeed = 15.0f;
	public Target targetType = Target.CustomTarget;
	public Transform customTarget;
	public float maxAimAngle = 30.0f;
	public Transform angleFrom;
	public float minAimDistance = 1.0f;
	public Transform distanceFrom;
	private Transform t;
	private Transform tr;
	private Vector3 target = Vector3.zero;
	private Quaternion originalRotation;
	private bool aimed;

	public virtual void Awake()
	{
		t = transform;
		tr = t.root;
		originalRotation = t.localRotation;
		if (angleFrom == null)
		{
			angleFrom = t;
		}
		if (distanceFrom == null)
		{
			distanceFrom = t;
		}
	}

	public virtual void Update()
	{
		if (targetType == Target.EnemyWeapon && customTarget != null)
		{
			target = customTarget.position;
			Vector3 targetDir = angleFrom.TransformDirection(Vector3.forward);
			Vector3 targetHitDir = target - angleFrom.position;
			// A target counts as aimed only within maxAimAngle of angleFrom's forward and farther
			// than minAimDistance from distanceFrom; both default to this transform.
			aimed = Vector3.Angle(targetDir, targetHitDir) < maxAimAngle && Vector3.Distance(distanceFrom.position , target) > minAimDistance;
			Aim();
		}
	}

	public virtual void AimWeaponsUpdate()
	{
		if (!enabled || targetType == Target.EnemyWeapon)
		{
			return;
		}
		if (targetType == Target.CameraAimTarget)
		{
			target = CameraAimTargets.aimTargetPos;
			aimed = CameraAimTargets.aimed;
		}
		else if (targetType == Target.CameraFixedTarget)
		{
			target = CameraAimTargets.fixedTargetPos;
			aimed = CameraAimTargets.aimed;
		}
		else if (targetType == Target.CustomTarget)
		{
			target = customTarget.position;
			Vector3 targetDir = angleFrom.TransformDirection(Vector3.forward);
			Vector3 targetHitDir = target - angleFrom.position;
			aimed = Vector3.Angle(targetDir, targetHitDir) < maxAimAngle && Vector3.Distance(distanceFrom.position , target) > minAimDistance;
		}
		Aim();
	}

	public virtual void Aim()
	{
		// Example: an aimSpeed of 15 at 0.02 s per frame turns 0.3 of the way toward the target
		// each frame, and 0.09 of the way when returning.
		Vector3 targetDir = target - t.position;
		Quaternion lookRotation = Quaternion.LookRotation(targetDir , Vector3.up);
		if (on && aimed)
		{
			if (smooth)
			{
				t.rotation = Quaternion.Slerp(t.rotation, lookRotation, Time.deltaTime * aimSpeed);
			}
			else
			{
				t.rotation = lookRotation;
			}
		}
		else
		{
			if (smooth)
			{
				t.localRotation = Quaternion.Slerp(t.localRotation, originalRotation, Time.deltaTime * aimSpeed * 0.3f);
			}
			else
			{
				t.localRotation = originalRotation;
			}
		}
		// In first person with the fixed camera target, ThirdLateUpdate is sent through the whole
		// root hierarchy after each aim, and no receiver is required.
		if (GameStatus.gameType == GameType.FirstPerson && targetType == Target.CameraFixedTarget)
		{
			tr.BroadcastMessage("ThirdLateUpdate" , SendMessageOptions.DontRequireReceiver);
		}
	}
}
