/*
 * Holds a character's sliding speed and its sideways and speed control.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterMotorSliding
{
	public bool enabled = true;
	public float slidingSpeed = 15;
	public float sidewaysControl = 1.0f;
	public float speedControl = 0.4f;
}
