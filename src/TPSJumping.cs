/*
 * Serializable jump and fall settings with falling-damage thresholds, plus runtime jump state.
 */
using UnityEngine;

[System.Serializable]
public class TPSJumping 
{
	public AnimationClip jumpingAnimation;
	public float jumpTimeStart;

	public AudioClip jumpingSound;
	
	public float jumpLandCrouchAmount = 1.4f;
	public float fallTimeThreshold = 0.2f;
	public bool fallingDamage = true;
	public float injuredTimeThreshold = 0.9f;
	public float deadTimeThreshold = 1.2f;
	
	/// <summary>
	/// Unity does not serialize the fields from here on, so they are runtime state that restarts
	/// from their initializers.
	/// </summary>
	[System.NonSerialized]
	public bool doJumping = false;
	
	[System.NonSerialized]
	public bool jump = false;
	[System.NonSerialized]
	public bool superJump = false;
	[System.NonSerialized]
	public bool canJump = true;
	[System.NonSerialized]
	public bool doJump = false;
	[System.NonSerialized]
	public float currJumpHeight;
	[System.NonSerialized]
	public float fallingTimer;
	[System.NonSerialized]
	public bool jumpSound = false;
	[System.NonSerialized]
	public bool injured = false;
	[System.NonSerialized]
	public bool dead = false;
}
