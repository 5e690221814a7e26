/*
 * Settings for an animal without locomotion: standing, walk and run clips, speed multiplier, foot
 * transforms and a runtime footstep timer.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalNoLocomotion
{
	public bool hasNoLocomotion;
	public AnimationClip standingAnim;
	public AnimationClip walkAnim;
	public AnimationClip runAnim;
	public float speedMultiplier = 1;
	public Transform leftFoot;
	public Transform rightFoot;
	public bool swapFoot;
	[NonSerialized]
	public float footstepTimer;
}
