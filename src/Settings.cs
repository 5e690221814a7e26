/*
 * Serializable settings classes for bending joints when aiming, joints kept out of bending, player
 * health and oxygen, on-screen displays and weapons. They hold only data and no logic. Fields
 * marked internal or NonSerialized are runtime values that are filled by code, not set in the
 * inspector.
 */
using UnityEngine;
using System;

[Serializable]
public class BendingSegment
{
	public Transform firstTransform;
	public Transform lastTransform;
	public float thresholdAngleDifference;
	public float bendingMultiplier = 0.6f;
	public float maxAngleDifference = 30.0f;
	public float maxBendingAngle = 80.0f;
	public float responsiveness = 5.0f;	
	public bool useForAiming;
	public float effect = 1.0f;
	
	/// <summary>
	/// Unity does not serialize internal fields, so these runtime values are neither shown in the
	/// inspector nor saved with the scene.
	/// </summary>
	internal float angleH;
	internal float angleV;
	internal Vector3 dirUp;
	internal Vector3 referenceLookDir;
	internal Vector3 referenceUpDir;
	internal int chainLength;
	internal Quaternion[] origRotations;
}

[Serializable]
public class NonAffectedJoints
{
	public Transform joint;
	public float effect;
}

[Serializable]
public class PlayerHealth
{
	public float maximumHitPoints = 100.0f;
	/// <summary>
	/// The defaults match maximumHitPoints, and likewise oxigenAmount matches maxOxigenAmount, so
	/// the player starts full.
	/// </summary>
	public float hitPoints = 100.0f;
	public bool regenerateHealth = true;
	public float regeneratingSpeed = 2.0f;	
	public bool underwaterDamage = true;
	public float maxOxigenAmount = 100.0f;
	public float oxigenAmount = 100.0f;
	public float oxigenSpeed = 5.0f;
	public int lives = 5;
	public Transform deadReplacement;
	public float deadOffsetY = 0.0f;
	public float deadTime = 3.0f;
	public bool deathHidesGUI = true;
	public bool deathSlowsTime = true;
	public AudioClip painLittle;
	public AudioClip painBig;
	public AudioClip gaspLittle;
	public AudioClip gaspBig;
	public AudioClip[] dieSound;
}

[Serializable]
public class PlayerGUI
{
	public GUIText enemiesGUI;
	public GUIText bossesGUI;
	public GUIText itemsGUI;
	public GUIText scoreGUI;
	public GUITexture healthGUI;
	public GUITexture oxigenGUI;
	public GUIText livesGUI;
	public GUIText burstModeGUI;
	public GUIText bulletsLeftGUI;
	public GUIText clipsGUI;
	public GUITexture weaponGUI;
	public GUITexture crosshairGUI;
	public GUITexture scopeGUI;
	public GUIText infoTextGUI;
	
	#pragma warning disable 0414
	[NonSerialized] public FadeGUITexture oxigenFadeGUI;
	#pragma warning restore 0414
	
	/// <summary>
	/// NonSerialized keeps these public fields out of the inspector and scene data, so they only
	/// hold values set at runtime.
	/// </summary>
	[NonSerialized] public float scopeAspect;
	[NonSerialized] public Vector3 scopePosition;
	[NonSerialized] public float healthGUIWidth;
	[NonSerialized] public float oxigenGUIWidth;
	
}

[Serializable]
public class Weapons
{
	public UniversalGun weapon;
	public bool hasWeapon = true;
	public int weaponMaxClips = 5;
	/// <summary>
	/// String is System.String, the same type as string, reachable through the using System
	/// directive.
	/// </summary>
	public String weaponName = "M16A2";
	public String ammoName = "M16A2 clips";
	public Texture weaponTexture;
	public Texture crosshairTexture;
	public Rigidbody droppableWeapon;
	public Transform dropPosition;
	public float dropSpeed = 3.0f;
}
