/*
 * Idle clips, sounds and a threshold are serialized; the non-serialized fields hold runtime state
 * and are not saved.
 */
using UnityEngine;

[System.Serializable]
public class FPSIdle
{
	
	public AnimationClip[] idleAnimations;
	public AudioClip[] idleSounds;
	public float idleTimeThreshold;
	[System.NonSerialized]
	public bool doWaiting;
	[System.NonSerialized]
	public float idleTimer;
	[System.NonSerialized]
	public string waitingAnimation;
	
	public FPSIdle()
	{
		idleTimeThreshold = 5;
	}
}
