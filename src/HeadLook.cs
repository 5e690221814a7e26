/*
 * Turns the head of a third-person character with the view. LateUpdate measures how far the
 * third person camera looks left or right and up or down from the character's facing, scales that
 * by rotationMultiplier (TPSAnimation sets it to 0 while shooting, busy or in first-person view),
 * limits it to maxAngle and eases the head there. Update puts the head back to its rest pose.
 */
using UnityEngine;

[System.Serializable]
public class HeadLook : MonoBehaviour
{
	public Transform head;
	public float rotationMultiplier = 0.5f;
	public float maxAngle = 60.0f;
	public float smoothSpeed = 5.0f;
	
	private Transform t;
	private Quaternion headRest;
	private float yaw;
	private float pitch;
	private bool turned;
	
	public virtual void Start()
	{
		t = transform;
		if (head != null) headRest = head.localRotation;
	}
	
	public virtual void Update()
	{
		if (turned) head.localRotation = headRest;
		turned = false;
	}
	
	public virtual void LateUpdate()
	{
		if (head == null || Time.deltaTime == 0)
			return;
		Vector3 view = TPSCamera.rotation * Vector3.forward;
		float fwd = Vector3.Dot(view, t.forward);
		float side = Vector3.Dot(view, t.right);
		float height = Vector3.Dot(view, t.up);
		float goalYaw = Mathf.Clamp(Degrees(side, fwd) * rotationMultiplier, -maxAngle, maxAngle);
		float goalPitch = Mathf.Clamp(Degrees(height, Mathf.Sqrt(fwd * fwd + side * side)) * rotationMultiplier, -maxAngle, maxAngle);
		yaw = Mathf.Lerp(yaw, goalYaw, Time.deltaTime * smoothSpeed);
		pitch = Mathf.Lerp(pitch, goalPitch, Time.deltaTime * smoothSpeed);
		//Up or down around the character's side axis, then left or right around its up axis.
		head.rotation = Quaternion.AngleAxis(yaw, t.up) * Quaternion.AngleAxis(-pitch, t.right) * head.rotation;
		turned = true;
	}
	
	static float Degrees(float y, float x)
	{
		return Mathf.Atan2(y, x) * Mathf.Rad2Deg;
	}
}
