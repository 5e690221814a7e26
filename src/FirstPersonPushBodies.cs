/*
 * Pushes loose rigidbodies sideways when the character controller walks into them. Start caches
 * the controller and the optional CharacterMotor, and each collision sets the body's velocity from
 * the horizontal move direction, scaled by the current speed up to a cap.
 */
using UnityEngine;
using System;

[Serializable]
[RequireComponent (typeof(CharacterController))]
[AddComponentMenu("Shooter Engine/Player/First Person Push Bodies")]

public class FirstPersonPushBodies : MonoBehaviour
{
	public float pushPower = 1.0f;
	public LayerMask pushLayers = -1;
	private CharacterController controller;
	private CharacterMotor cm;
	
	public virtual void Start() 
	{
		controller = GetComponent<CharacterController>();
		cm = GetComponent(typeof (CharacterMotor)) as CharacterMotor;
	}

	public virtual void OnControllerColliderHit (ControllerColliderHit hit) 
	{
		Rigidbody body = hit.collider.attachedRigidbody;
		
		if (body == null || body.isKinematic) return;
		// Layer 8 becomes mask 256 and is tested against pushLayers. The default of -1 has every
		// bit set, so every layer passes.
		int bodyLayerMask = 1 << body.gameObject.layer;
        if ((bodyLayerMask & pushLayers.value) == 0)  
        	return;
		
		// don't move the rigidbody if the character is on top of it
        if (hit.moveDirection.y < -0.3f) return;
		// Calculate push direction from move direction,
		// we only push objects to the sides never up and down
		Vector3 pushDir = new Vector3 (hit.moveDirection.x, 0.0f, hit.moveDirection.z);
		
		// If you know how fast your character is trying to move,
		// then you can also multiply the push velocity by that.
		if(cm != null)
		{
			// With pushPower 1, a speed of 5 and maxForwardSpeed 4, the body gets velocity pushDir
			// times 4. The motor's maximum speed replaces the fixed cap of 3.
			body.velocity = pushDir * pushPower * Mathf.Min(controller.velocity.magnitude,cm.movement.maxForwardSpeed);
		}
		else
			// Apply the push
			body.velocity = pushDir * pushPower * Mathf.Min(controller.velocity.magnitude,3.0f);
	}
}
