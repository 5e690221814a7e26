/*
 * Serializable set of three left-hand snapping flags, all false by default.
 */
using UnityEngine;

[System.Serializable]
public class FPSLeftHand
{
	
	public bool alwaysSnapHandToWeapon;
	public bool includingJump;
	public bool includingIdle;
	
	public FPSLeftHand()
	{
	}
}
