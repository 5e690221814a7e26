/*
 * Declares serializable enums used as inspector settings for weapons, input controls, triggered
 * actions, level gates, intros, footprints and depth of field. Every member has an explicit
 * integer value. Unity stores enum fields by that integer, so renumbering a member changes what
 * saved scenes and prefabs select.
 */
using UnityEngine;

[System.Serializable]
public enum FireMode {
	Single = 0x0000,
	Burst = 0x0001,
	Auto = 0x0002,	
}

[System.Serializable]
public enum GameType {
	/// <summary>
	/// Undefined takes 0, the value a field of this type holds until it is set.
	/// </summary>
	Undefined = 0x0000,	
	FirstPerson = 0x0001,
	ThirdPerson = 0x0002,
}

[System.Serializable]
public enum JoystickType {
	Joystick = 0x0000,
	TouchPad = 0x0001,
	Button = 0x0002,
}

[System.Serializable]
public enum KeyType { 
	FirstKey=0x0000,
    SecondKey=0x0001,
    ThirdKey=0x0002,
}

[System.Serializable]
public enum ActionType {
	PlayAudio = 0x0000,
	StopAudio = 0x0001,
	AudioPlayStopTrigger = 0x0002,
	AudioPlayPauseTrigger = 0x0003,
	AudioChangeVolTrigger = 0x0004,
	PlayAnimation = 0x0005,
	StopAnimation = 0x0006,
	AnimationPlayStopTrigger = 0x0007,
	SetActive = 0x0008,
	SetInactive = 0x0009,
	ActiveInactiveTrigger = 0x000A,
	BroadcastMsgDetonate = 0x000B,
	DestroyObject = 0x000C,
	InfoText = 0x000D,
	GameOver = 0x000E,
	PlayIntroMovie = 0x000F,
	PlayIntroCamera = 0x0010,
	OpenLevelStatusGate = 0x0011,
	AnimatedCamera = 0x0012,
	LevelCompleted = 0x0013,
}

/// <summary>
/// Has the same members and values as FireMode. UniversalGun's burstMode field is of this type and
/// steps through it in the order Single, Burst, Auto.
/// </summary>
[System.Serializable]
public enum BurstMode {
	Single = 0x0000,
	Burst = 0x0001,
	Auto = 0x0002,
}

[System.Serializable]	
public enum GateType {
	GateOff = 0x0000,
	AllEnemiesKilled = 0x0001,
	AllItemsFound = 0x0002,
	AllDoorsOpened = 0x0003,
	AllObjectsDestroyed = 0x0004,
}

[System.Serializable]
public enum IntroType {
	NoIntro = 0x0000,
	IntroMovie = 0x0001,
	IntroCamera = 0x0002,	
}

[System.Serializable]
public enum BombType {
	ActivateBomb = 0x0000,
	DeactivateBomb = 0x0001,
}

[System.Serializable]
public enum FootType {
	Player = 0x0000,
	Mech = 0x0001,
	Spider = 0x0002,
}

[System.Serializable]
public enum FootprintsType {
	Blood = 0x0000,
	Water = 0x0001,
}

[System.Serializable]
public enum DofQualitySetting {
	/// <summary>
	/// Numbering starts at 1, so a field of this type left at its zero default holds no named
	/// member.
	/// </summary>
	OnlyBackground = 1,
	BackgroundAndForeground = 2
}

[System.Serializable]
public enum DofResolution {
	High = 2,
	Medium = 3,
	Low = 4
}
