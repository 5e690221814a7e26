/*
 * Serializable flags for when the left hand snaps to the weapon.
 */
using UnityEngine;

[System.Serializable]
public class TPSLeftHand 
{
	public bool alwaysSnapHandToWeapon = false;
	public bool includingJump;
	public bool includingIdle;
}
