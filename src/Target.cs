/*
 * Serializable enum of four target kinds; CameraAimTarget is zero.
 */
using System;
[Serializable]
public enum Target
{
	CameraAimTarget,
	CameraFixedTarget,
	CustomTarget,
	EnemyWeapon
}
