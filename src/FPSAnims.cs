/*
 * Serializable bundle of animation clips for standing, walking and running in plain, aim and shoot
 * variants, plus reload and weapon-change clips.
 */
using UnityEngine;

[System.Serializable]
public class FPSAnims
{
	
	public AnimationClip standAnim;
	public AnimationClip standAimAnim;
	public AnimationClip standShootAnim;
	public AnimationClip walkAnim;
	public AnimationClip walkAimAnim;
	public AnimationClip walkShootAnim;
	public AnimationClip runAnim;
	public AnimationClip runAimAnim;
	public AnimationClip runShootAnim;
	public AnimationClip reloadAnim;
	
	public AnimationClip changeWeaponAnim;
	public bool setTimeForChange;
	public float timeForChangeWeapon;
	
	public FPSAnims()
	{
		// New instances start at 0.3; a value saved for the object replaces it on load.
		timeForChangeWeapon = 0.3f;
	}
}
