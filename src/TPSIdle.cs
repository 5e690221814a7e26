/*
 * Serializable idle settings: clips, sounds, a 5-second threshold and upper-body option.
 */
using UnityEngine;

[System.Serializable]
public class TPSIdle 
{
	public AnimationClip[] idleAnimations;
	public AudioClip[] idleSounds;
	
	public float idleTimeThreshold = 5.0f;
	public bool idleOnlyUpperBody = true;
	
	/// <summary>
	/// Unity does not serialize these, so they return to their initializers on load.
	/// </summary>
	[System.NonSerialized]
	public bool doWaiting = false;
	[System.NonSerialized]
	public float idleTimer = 0;
	[System.NonSerialized]
	public string waitingAnimation;
}
