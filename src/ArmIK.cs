/*
 * Puts a hand on a target after the animation has posed the arm, e.g. the left hand on the
 * weapon's leftArmPos (set by FPSAnimation, TPSAnimation and AIWeapons). LateUpdate solves each
 * arm as two bones: the elbow stays in the plane the arm already bends in, the upper arm and the
 * forearm turn so the hand reaches aimWeapon, and the hand takes aimWeapon's rotation. The result
 * is blended in by adjustment (0 = animation only, 1 = hand on target), eased over a short time.
 * Update puts the joints back to their rest pose, so the solve never adds up.
 */
using UnityEngine;

[System.Serializable]
public class IKArm
{
	public Transform upperArm;
	public Transform forearm;
	public Transform hand;
	public Transform aimWeapon;
	public float adjustment = 1.0f;
	
	internal float weight;
	internal Quaternion[] restRotations;
}

[System.Serializable]
public class ArmIK : MonoBehaviour
{
	public IKArm[] arms = new IKArm[1];
	public float blendTime = 0.15f;
	
	private bool posed;
	
	public virtual void Start()
	{
		foreach (IKArm arm in arms)
			if (Valid(arm))
				arm.restRotations = new Quaternion[] { arm.upperArm.localRotation, arm.forearm.localRotation, arm.hand.localRotation };
	}
	
	public virtual void Update()
	{
		if (!posed) return;
		foreach (IKArm arm in arms)
			if (Valid(arm) && arm.restRotations != null)
			{
				arm.upperArm.localRotation = arm.restRotations[0];
				arm.forearm.localRotation = arm.restRotations[1];
				arm.hand.localRotation = arm.restRotations[2];
			}
		posed = false;
	}
	
	public virtual void LateUpdate()
	{
		foreach (IKArm arm in arms)
		{
			if (!Valid(arm))
				continue;
			float goal = (arm.aimWeapon != null) ? Mathf.Clamp01(arm.adjustment) : 0;
			arm.weight = (blendTime > 0) ? Mathf.MoveTowards(arm.weight, goal, Time.deltaTime / blendTime) : goal;
			if (arm.weight > 0 && arm.aimWeapon != null)
			{
				Solve(arm, arm.weight);
				posed = true;
			}
		}
	}
	
	void Solve(IKArm arm, float w)
	{
		Vector3 shoulder = arm.upperArm.position;
		Vector3 elbow = arm.forearm.position;
		Vector3 wrist = arm.hand.position;
		Vector3 goal = arm.aimWeapon.position;
		float upperLength = (elbow - shoulder).magnitude;
		float lowerLength = (wrist - elbow).magnitude;
		if (upperLength < 0.0001f || lowerLength < 0.0001f)
			return;
		
		//Reach: as far as the arm allows, but never fully straight or folded.
		Vector3 toGoal = goal - shoulder;
		float reach = Mathf.Clamp(toGoal.magnitude, Mathf.Abs(upperLength - lowerLength) + 0.001f, upperLength + lowerLength - 0.001f);
		Vector3 axis = (toGoal.magnitude > 0.0001f) ? toGoal.normalized : (wrist - shoulder).normalized;
		
		//The elbow keeps the side it bends to now: the part of the upper arm across the reach axis.
		Vector3 across = (elbow - shoulder) - axis * Vector3.Dot(elbow - shoulder, axis);
		if (across.sqrMagnitude < 0.000001f)
			across = arm.upperArm.up - axis * Vector3.Dot(arm.upperArm.up, axis);
		across = across.normalized;
		
		//Law of cosines: how far along the axis the elbow lies, and how far off it.
		float along = (upperLength * upperLength - lowerLength * lowerLength + reach * reach) / (2 * reach);
		float off = Mathf.Sqrt(Mathf.Clamp(upperLength * upperLength - along * along, 0, upperLength * upperLength));
		Vector3 newElbow = shoulder + axis * along + across * off;
		Vector3 newWrist = shoulder + axis * reach;
		
		Quaternion handRot = arm.hand.rotation;
		Quaternion upperRot = Quaternion.FromToRotation(elbow - shoulder, newElbow - shoulder) * arm.upperArm.rotation;
		arm.upperArm.rotation = Quaternion.Slerp(arm.upperArm.rotation, upperRot, w);
		Vector3 lower = arm.hand.position - arm.forearm.position;
		Vector3 lowerGoal = Vector3.Lerp(wrist, newWrist, w) - arm.forearm.position;
		arm.forearm.rotation = Quaternion.FromToRotation(lower, lowerGoal) * arm.forearm.rotation;
		arm.hand.rotation = Quaternion.Slerp(handRot, arm.aimWeapon.rotation, w);
	}
	
	static bool Valid(IKArm arm)
	{
		return arm != null && arm.upperArm != null && arm.forearm != null && arm.hand != null;
	}
}
