/*
 * Moves its object's CharacterController each frame from inputMoveDirection, with the speeds and
 * accelerations of movement and gravity up to maxFallSpeed. A press of inputJump on the ground jumps
 * to jumping.baseHeight; slopes steeper than the controller's slopeLimit make it slide; while
 * ladderClimbing it follows only the vertical part of the input. The object turns toward
 * desiredFacingDirection at maxRotationSpeed degrees per second; with none given, toward where it moves.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(CharacterController))]
public class CharacterMotor : MonoBehaviour
{
	public CharacterMotorMovement movement = new CharacterMotorMovement();
	public CharacterMotorJumping jumping = new CharacterMotorJumping();
	public CharacterMotorSliding sliding = new CharacterMotorSliding();

	[NonSerialized]
	public Vector3 inputMoveDirection = Vector3.zero;
	[NonSerialized]
	public bool inputJump;
	[NonSerialized]
	public Vector3 desiredFacingDirection = Vector3.zero;
	[NonSerialized]
	public bool grounded = true;
	[NonSerialized]
	public bool ladderClimbing;

	private Transform tr;
	private CharacterController controller;
	private Vector3 groundNormal = Vector3.up;
	private Vector3 hitNormal;
	private bool jumpPressed;

	public virtual void Awake()
	{
		tr = transform;
		controller = GetComponent<CharacterController>();
	}

	public virtual void Update()
	{
		float dt = Time.deltaTime;
		if (dt <= 0f)
			return;
		NoteJumpButton();
		TurnToFacingDirection(dt);
		if (ladderClimbing)
			Climb(dt);
		else
			Walk(dt);
		jumpPressed = false;
	}

	// A press made after this frame's Update (by a coroutine or a later script) is kept for the next one.
	public virtual void LateUpdate()
	{
		NoteJumpButton();
	}

	public virtual bool IsSliding()
	{
		return grounded && !ladderClimbing && sliding.enabled && TooSteep();
	}

	public virtual void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if (hit.normal.y > 0.01f && hit.normal.y > hitNormal.y)
		{
			hitNormal = hit.normal;
			movement.hitPoint = hit.point;
		}
	}

	public virtual void IsDead()
	{
		movement.velocity = Vector3.zero;
		jumping.jumping = false;
		jumpPressed = false;
	}

	void NoteJumpButton()
	{
		if (inputJump && !jumping.holdingJumpButton)
		{
			jumping.lastButtonDownTime = Time.time;
			jumpPressed = true;
		}
		jumping.holdingJumpButton = inputJump;
	}

	void TurnToFacingDirection(float dt)
	{
		Vector3 facing = new Vector3(desiredFacingDirection.x, 0f, desiredFacingDirection.z);
		if (facing.sqrMagnitude < 1e-8f)
			facing = new Vector3(inputMoveDirection.x, 0f, inputMoveDirection.z);
		Vector3 forward = tr.forward;
		forward.y = 0f;
		if (facing.sqrMagnitude < 1e-8f || forward.sqrMagnitude < 1e-8f)
			return;
		float angle = Mathf.Repeat(Yaw(facing) - Yaw(forward) + 180f, 360f) - 180f;
		if (Mathf.Abs(angle) < 0.001f)
			return;
		float step = movement.maxRotationSpeed * dt;
		tr.rotation = Quaternion.AngleAxis(Mathf.Clamp(angle, -step, step), Vector3.up) * tr.rotation;
	}

	static float Yaw(Vector3 v)
	{
		return Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;
	}

	void Walk(float dt)
	{
		bool steep = IsSliding();
		Vector3 velocity = movement.velocity;
		Vector3 desired = steep ? SlidingVelocity() : DesiredVelocity();
		float acceleration = grounded ? movement.maxGroundAcceleration : movement.maxAirAcceleration;
		Vector3 horizontal = Vector3.MoveTowards(new Vector3(velocity.x, 0f, velocity.z), desired, acceleration * dt);

		float verticalSpeed = grounded ? 0f : velocity.y;
		if (jumpPressed && grounded && jumping.enabled)
		{
			// The height is read now, so a later change of baseHeight does not alter this jump.
			jumping.jumping = true;
			jumping.lastStartTime = Time.time;
			jumping.jumpDir = Vector3.Lerp(Vector3.up, groundNormal, steep ? jumping.steepPerpAmount : jumping.perpAmount).normalized;
			Vector3 jumpVelocity = jumping.jumpDir * Mathf.Sqrt(2f * Mathf.Max(jumping.baseHeight, 0f) * movement.gravity);
			horizontal += new Vector3(jumpVelocity.x, 0f, jumpVelocity.z);
			verticalSpeed = jumpVelocity.y;
			grounded = false;
		}

		// Moving with the mean of the old and new vertical speed makes a jump peak at its height.
		float newVerticalSpeed = grounded ? 0f : Mathf.Max(verticalSpeed - movement.gravity * dt, -movement.maxFallSpeed);
		Vector3 move = horizontal * dt + Vector3.up * ((verticalSpeed + newVerticalSpeed) * 0.5f * dt);
		Vector3 start = tr.position;

		// On the ground the move also reaches down, to keep to slopes and steps down.
		float stick = 0f;
		if (grounded)
		{
			// A steep slope pushes the controller out sideways only, so there the reach follows the
			// slope closely; elsewhere it reaches a step down or a slope up to the slope limit.
			float limit = controller.slopeLimit * Mathf.Deg2Rad;
			if (steep)
				stick = horizontal.magnitude * dt * Mathf.Sqrt(1f - groundNormal.y * groundNormal.y) / Mathf.Max(groundNormal.y, 0.01f) + 0.01f;
			else
				stick = Mathf.Max(controller.stepOffset, horizontal.magnitude * dt * Mathf.Sin(limit) / Mathf.Max(Mathf.Cos(limit), 0.01f));
			move.y -= stick;
		}

		CollisionFlags flags = MoveController(move);
		bool below = (flags & CollisionFlags.Below) != 0;
		if (stick > 0f && !below)
			tr.position += Vector3.up * stick;
		grounded = below && newVerticalSpeed <= 0f;
		if (grounded)
			jumping.jumping = false;

		if ((flags & CollisionFlags.Sides) != 0)
		{
			Vector3 moved = (tr.position - start) / dt;
			horizontal = new Vector3(moved.x, 0f, moved.z);
		}
		if (grounded || ((flags & CollisionFlags.Above) != 0 && newVerticalSpeed > 0f))
			newVerticalSpeed = 0f;
		movement.velocity = horizontal + Vector3.up * newVerticalSpeed;
	}

	void Climb(float dt)
	{
		jumping.jumping = false;
		grounded = true;
		float speed = Mathf.MoveTowards(movement.velocity.y, inputMoveDirection.y * movement.maxForwardSpeed, movement.maxGroundAcceleration * dt);
		Vector3 start = tr.position;
		MoveController(Vector3.up * speed * dt);
		if (speed != 0f && Mathf.Abs(tr.position.y - start.y) < Mathf.Abs(speed * dt) * 0.5f)
			speed = 0f;
		movement.velocity = Vector3.up * speed;
	}

	CollisionFlags MoveController(Vector3 move)
	{
		hitNormal = Vector3.zero;
		CollisionFlags flags = controller.Move(move);
		movement.collisionFlags = flags;
		if ((flags & CollisionFlags.Below) != 0 && hitNormal.y > 0f)
			groundNormal = hitNormal;
		return flags;
	}

	Vector3 DesiredVelocity()
	{
		Vector3 local = tr.InverseTransformDirection(inputMoveDirection);
		local.y = 0f;
		float amount = local.magnitude;
		if (amount < 1e-6f)
			return Vector3.zero;
		local /= amount;
		// The speed limit lies on an ellipse whose half axes are the sideways and the forward or
		// backward limits.
		float zLimit = local.z > 0f ? movement.maxForwardSpeed : movement.maxBackwardsSpeed;
		float a = local.x / Mathf.Max(movement.maxSidewaysSpeed, 1e-4f);
		float b = local.z / Mathf.Max(zLimit, 1e-4f);
		Vector3 desired = tr.TransformDirection(local) * (Mathf.Min(amount, 1f) / Mathf.Sqrt(a * a + b * b));
		desired.y = 0f;
		if (grounded && movement.clampSpeedOnSlopes)
		{
			Vector3 along = desired - groundNormal * Vector3.Dot(desired, groundNormal);
			if (along.sqrMagnitude > 1e-8f)
				desired *= Mathf.Max(movement.slopeSpeedMultiplier.Evaluate(90f - Vector3.Angle(along, Vector3.up)), 0f);
		}
		return desired;
	}

	Vector3 SlidingVelocity()
	{
		Vector3 downhill = new Vector3(groundNormal.x, 0f, groundNormal.z).normalized;
		Vector3 side = Vector3.Cross(Vector3.up, downhill);
		Vector3 input = new Vector3(inputMoveDirection.x, 0f, inputMoveDirection.z);
		if (input.magnitude > 1f)
			input = input.normalized;
		// slidingSpeed is the speed along the slope.
		float speed = sliding.slidingSpeed * groundNormal.y;
		return downhill * speed * (1f + Vector3.Dot(input, downhill) * sliding.speedControl)
			+ side * speed * Vector3.Dot(input, side) * sliding.sidewaysControl;
	}

	bool TooSteep()
	{
		return groundNormal.y < Mathf.Cos(controller.slopeLimit * Mathf.Deg2Rad);
	}
}
