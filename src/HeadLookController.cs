/*
 * Bends chains of joints (spine, neck, head) toward targetTransform after the animation has posed
 * them. Each BendingSegment turns its chain from firstTransform to lastTransform so the last joint
 * faces the target: the angles left and right and up and down are measured against the pose the
 * character had at Start, lose a dead zone of thresholdAngleDifference, are scaled by
 * bendingMultiplier (but leave at most maxAngleDifference unturned), are limited to
 * maxBendingAngle, eased by responsiveness and weighted by effect. The turn is spread evenly over
 * the chain. NonAffectedJoints keep their world rotation by their effect. Update puts the joints
 * back to their rest pose, so the bend never adds up when nothing else poses them.
 */
using UnityEngine;

[System.Serializable]
public class HeadLookController : MonoBehaviour
{
	public BendingSegment[] segments;
	public NonAffectedJoints[] nonAffectedJoints;
	public Transform targetTransform;
	
	private Transform t;
	private Transform[][] chains; //Joints of each segment, firstTransform first.
	private Quaternion[] nonAffectedRest;
	private Quaternion[] nonAffectedWorld;
	private bool posed;
	
	public virtual void Start()
	{
		t = transform;
		if (segments == null) segments = new BendingSegment[0];
		if (nonAffectedJoints == null) nonAffectedJoints = new NonAffectedJoints[0];
		chains = new Transform[segments.Length][];
		for (int i = 0; i < segments.Length; i++)
		{
			BendingSegment s = segments[i];
			chains[i] = new Transform[0];
			if (s == null || s.firstTransform == null || s.lastTransform == null)
				continue;
			//Walk up from the last joint to the first one.
			int count = 1;
			Transform j = s.lastTransform;
			while (j != s.firstTransform && j.parent != null)
			{
				j = j.parent;
				count++;
			}
			if (j != s.firstTransform)
				count = 1; //firstTransform isn't above lastTransform: bend the last joint only.
			chains[i] = new Transform[count];
			s.origRotations = new Quaternion[count];
			j = s.lastTransform;
			for (int k = count - 1; k >= 0; k--)
			{
				chains[i][k] = j;
				s.origRotations[k] = j.localRotation;
				j = j.parent;
			}
			s.chainLength = count;
			//Reference directions: the character's forward and up, kept in the space of the chain's parent.
			Quaternion toParent = Quaternion.Inverse(ParentRotation(chains[i][0]));
			s.referenceLookDir = toParent * t.forward;
			s.referenceUpDir = toParent * t.up;
			s.angleH = 0;
			s.angleV = 0;
		}
		nonAffectedRest = new Quaternion[nonAffectedJoints.Length];
		nonAffectedWorld = new Quaternion[nonAffectedJoints.Length];
		for (int i = 0; i < nonAffectedJoints.Length; i++)
			if (nonAffectedJoints[i] != null && nonAffectedJoints[i].joint != null)
				nonAffectedRest[i] = nonAffectedJoints[i].joint.localRotation;
	}
	
	public virtual void Update()
	{
		if (!posed) return;
		//Rest pose again before the animation (if any) poses the joints for this frame.
		for (int i = 0; i < segments.Length; i++)
			for (int k = 0; k < chains[i].Length; k++)
				chains[i][k].localRotation = segments[i].origRotations[k];
		for (int i = 0; i < nonAffectedJoints.Length; i++)
			if (nonAffectedJoints[i] != null && nonAffectedJoints[i].joint != null)
				nonAffectedJoints[i].joint.localRotation = nonAffectedRest[i];
		posed = false;
	}
	
	public virtual void LateUpdate()
	{
		if (Time.deltaTime == 0 || chains == null)
			return;
		for (int i = 0; i < nonAffectedJoints.Length; i++)
			if (nonAffectedJoints[i] != null && nonAffectedJoints[i].joint != null)
				nonAffectedWorld[i] = nonAffectedJoints[i].joint.rotation;
		
		for (int i = 0; i < segments.Length; i++)
		{
			BendingSegment s = segments[i];
			Transform[] chain = chains[i];
			if (chain.Length == 0)
				continue;
			Quaternion parentRot = ParentRotation(chain[0]);
			Vector3 look = parentRot * s.referenceLookDir;
			Vector3 up = parentRot * s.referenceUpDir;
			Vector3 right = Quaternion.AngleAxis(90, up) * look;
			
			float goalH = 0;
			float goalV = 0;
			if (targetTransform != null)
			{
				Vector3 dir = targetTransform.position - s.lastTransform.position;
				float fwd = Vector3.Dot(dir, look);
				float side = Vector3.Dot(dir, right);
				float height = Vector3.Dot(dir, up);
				goalH = Bend(s, Degrees(side, fwd));
				goalV = Bend(s, Degrees(height, Mathf.Sqrt(fwd * fwd + side * side)));
			}
			s.angleH = Mathf.Lerp(s.angleH, goalH, Time.deltaTime * s.responsiveness);
			s.angleV = Mathf.Lerp(s.angleV, goalV, Time.deltaTime * s.responsiveness);
			
			float weight = Mathf.Clamp01(s.effect);
			if (weight == 0)
				continue;
			//Turn up or down around the side axis, then left or right around the up axis.
			Quaternion bend = Quaternion.AngleAxis(s.angleH * weight, up) * Quaternion.AngleAxis(-s.angleV * weight, right);
			Quaternion step = Quaternion.Slerp(Quaternion.identity, bend, 1.0f / chain.Length);
			for (int k = 0; k < chain.Length; k++)
				chain[k].rotation = step * chain[k].rotation;
			posed = true;
		}
		
		for (int i = 0; i < nonAffectedJoints.Length; i++)
			if (nonAffectedJoints[i] != null && nonAffectedJoints[i].joint != null)
			{
				Transform j = nonAffectedJoints[i].joint;
				j.rotation = Quaternion.Slerp(j.rotation, nonAffectedWorld[i], Mathf.Clamp01(nonAffectedJoints[i].effect));
				posed = true;
			}
	}
	
	//The angle a segment turns for a target at this angle from straight ahead.
	float Bend(BendingSegment s, float angle)
	{
		angle = Mathf.MoveTowards(angle, 0, s.thresholdAngleDifference);
		float bent = angle * s.bendingMultiplier;
		if (Mathf.Abs(angle - bent) > s.maxAngleDifference)
			bent = angle - Mathf.Sign(angle) * s.maxAngleDifference;
		return Mathf.Clamp(bent, -s.maxBendingAngle, s.maxBendingAngle);
	}
	
	static float Degrees(float y, float x)
	{
		return Mathf.Atan2(y, x) * Mathf.Rad2Deg;
	}
	
	static Quaternion ParentRotation(Transform j)
	{
		return (j.parent != null) ? j.parent.rotation : Quaternion.identity;
	}
}
