/*
 * Holds a character's movement settings: per-direction speed limits, rotation speed, ground and
 * air acceleration, gravity and fall speed, plus runtime state.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterMotorMovement
{
	public Vector3 forwardVector = Vector3.forward;
	public float maxRotationSpeed = 540.0f;
	public float maxForwardSpeed = 10.0f;
	public float maxSidewaysSpeed = 10.0f;
	public float maxBackwardsSpeed = 10.0f;
	public bool clampSpeedOnSlopes = true;
	/// <summary>
	/// Maps slope angle in degrees to a speed factor: 1 on flat ground, falling to 0 at ±90.
	/// </summary>
	public AnimationCurve slopeSpeedMultiplier = new AnimationCurve(new Keyframe(-90, 0), new Keyframe(0, 1), new Keyframe(90, 0));
	public float maxGroundAcceleration = 30.0f;
	public float maxAirAcceleration = 20.0f;
	public float gravity = 10.0f;
	public float maxFallSpeed = 20.0f;
	[NonSerialized]
	public CollisionFlags collisionFlags;
	[NonSerialized]
	public Vector3 velocity;
	[NonSerialized]
	public Vector3 frameVelocity = Vector3.zero;
	[NonSerialized]
	public Vector3 hitPoint = Vector3.zero;
	/// <summary>
	/// Starts with an infinite x, which no real hit point has.
	/// </summary>
	[NonSerialized]
	public Vector3 lastHitPoint = new Vector3(Mathf.Infinity, 0, 0);
}
