/*
 * Idle settings for an animal: clips, sounds, a time threshold, and runtime fields kept out of
 * serialization.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalIdle
{
	public AnimationClip[] idleAnim;
	public AudioClip[] idleSounds;
	public float idleTimeThreshold = 5;
	public bool idleOnlyUpperBody = true;
	[NonSerialized]
	public bool doWaiting;
	[NonSerialized]
	public float idleTimer;
	[NonSerialized]
	public string waitingAnimation;
}
