/*
 * Serializable no-locomotion settings with foot transforms; footstepTimer is unsaved runtime
 * state.
 */
using UnityEngine;

[System.Serializable]
public class AINoLocomotion
{
    public bool hasNoLocomotion;
    public float speedMultiplier = 1f;
    public Transform leftFoot;
    public Transform rightFoot;
    public bool swapFoot;
    [System.NonSerialized] 
    public float footstepTimer;
}
