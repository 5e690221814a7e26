/*
 * Jump and fall settings for an animal, with fall-time thresholds for injury or death and runtime
 * jump state that NonSerialized keeps out of saved data.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalJumping
{
	public AnimationClip[] jumpAnim;
	public float jumpTimeStart;
	public AudioClip jumpingSound;
	public float fallTimeThreshold = 0.4f;
	public bool fallingDamage = true;
	public float injuredTimeThreshold = 1;
	public float deadTimeThreshold = 1.4f;
	[NonSerialized]
	public bool doJumping;
	[NonSerialized]
	public float fallingTimer;
	[NonSerialized]
	public bool jumpSound;
	[NonSerialized]
	public bool jump;
	[NonSerialized]
	public bool injured;
	[NonSerialized]
	public bool dead;
	[NonSerialized]
	public AnimationClip jumpingAnimation;
}
