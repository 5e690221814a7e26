/*
 * Serializable jump and fall settings, alongside non-serialized runtime flags and timers that are
 * not saved with the object.
 */
using UnityEngine;

[System.Serializable]
public class FPSJumping
{
	
	public AnimationClip jumpingAnimation;
	public AudioClip jumpingSound;
	public float jumpLandCrouchTime;
	public float fallTimeThreshold;
	public bool fallingDamage;
	public float injuredTimeThreshold;
	public float deadTimeThreshold;
	[System.NonSerialized]
	public bool doJumping;
	[System.NonSerialized]
	public bool jump;
	[System.NonSerialized]
	public bool superJump;
	[System.NonSerialized]
	public bool canJump;
	[System.NonSerialized]
	public bool doJump;
	[System.NonSerialized]
	public float currJumpHeight;
	[System.NonSerialized]
	public float fallingTimer;
	[System.NonSerialized]
	public bool jumpSound;
	[System.NonSerialized]
	public bool injured;
	[System.NonSerialized]
	public bool dead;
	
	public FPSJumping()
	{
		// Serialized values stored for an existing object replace these constructor defaults when
		// it is loaded.
		jumpLandCrouchTime = 0.5f;
		fallTimeThreshold = 0.2f;
		fallingDamage = true;
		injuredTimeThreshold = 1;
		deadTimeThreshold = 2;
		// Because canJump is non-serialized, it starts false on every construction instead of
		// keeping a saved value.
		canJump = false;
	}
}
