/*
 * Serializable set of animation clips, animation group names and weapon-change timing, one clip or
 * group for each standing or crouching idle, aim and fire state.
 */
using UnityEngine;

[System.Serializable]
public class TPSAnims 
{
	public AnimationClip reloadAnim;
	public AnimationClip crouchReloadAnim;
	
	public AnimationClip changeWeaponAnim;
	public AnimationClip crouchChangeWeapon;

	/// <summary>
	/// Holds a flag and a 0.3-second default for the weapon-change timing; code reading them is
	/// elsewhere.
	/// </summary>
	public bool setTimeForChange = false;
	public float timeForChangeWeapon = 0.3f;
	
	public string normalGroup;
	public string normalAimGroup;
	public string normalFireGroup;
	public string crouchGroup;
	public string crouchAimGroup;
	public string crouchFireGroup;
	
	public AnimationClip noLocomotionStand;
	public AnimationClip noLocomotionStandAim;
	public AnimationClip noLocomotionStandFire;
	public AnimationClip noLocomotionCrouch;
	public AnimationClip noLocomotionCrouchAim;
	public AnimationClip noLocomotionCrouchFire;
}
