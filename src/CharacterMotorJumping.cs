/*
 * Holds jump settings (base and extra height, perpAmount, steepPerpAmount) and the runtime jump
 * state.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterMotorJumping
{
	public bool enabled = true;
	public float baseHeight = 1.0f;
	public float extraHeight = 4.1f;
	public float perpAmount;
	public float steepPerpAmount;
	[NonSerialized]
	public bool jumping;
	[NonSerialized]
	public bool holdingJumpButton;
	[NonSerialized]
	public float lastStartTime;
	[NonSerialized]
	public float lastButtonDownTime = -100;
	[NonSerialized]
	public Vector3 jumpDir = Vector3.up;
}
