/*
 * Serializable first-person movement settings: keyboard or joystick input for moving, jumping and
 * firing, and speed multipliers for crouching, walking and water.
 */
using UnityEngine;

[System.Serializable]
public class FPSMovement 
{
	public bool useKeyboard = true;
	public Joystick movementJoystick;
	public Joystick jumpJoystick;
	public Joystick fireJoystick;

	
	public float crouchMultiplier = 0.8f;
	public float walkMultiplier = 0.5f;
	public bool defaultIsWalk = false;
	/// <summary>
	/// NonSerialized keeps currWalkMultiplier out of saved data and the Inspector, so it starts at
	/// zero until something sets it.
	/// </summary>
	[System.NonSerialized]
	public float currWalkMultiplier;
	
	public float waterMultiplier = 0.6f;
	public float depthToReduceSpeed = 0.6f;
}
