/*
 * An animal's movement settings: walking and running speed, the speed below which it turns in place
 * instead of moving, and how much it slows down in water deeper than depthToReduceSpeed.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalMovement
{
	public float walkSpeed = 1.5f;
	public float runSpeed = 6;
	public float minMovementSpeed = 0.5f;
	public float depthToReduceSpeed = 0.4f;
	public float waterMultiplier = 0.5f;
}
