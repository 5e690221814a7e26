/*
 * Serializable toggles for snapping the left hand to the weapon.
 */
using UnityEngine;

[System.Serializable]
public class AILeftHand
{
    public bool alwaysSnapHandToWeapon;
    public bool includingJump = true;
    public bool includingIdle = true;
}
