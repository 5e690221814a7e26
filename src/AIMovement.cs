/*
 * An AI character's movement settings: walking and running speed, the speed below which it turns in
 * place instead of moving, and how much it slows down in water deeper than depthToReduceSpeed.
 */
using System;
using UnityEngine;

[Serializable]
public class AIMovement
{
	public float walkSpeed = 1.5f;
	public float runSpeed = 4.5f;
	public float minMovementSpeed = 0.3f;
	public float depthToReduceSpeed = 0.6f;
	public float waterMultiplier = 0.6f;
}
