/*
 * Serializable enum of eighteen pickup kinds; Ammo0 through Ammo10 hold 0–10.
 */
using System;
[Serializable]
public enum PickupType
{
	Ammo0,
	Ammo1,
	Ammo2,
	Ammo3,
	Ammo4,
	Ammo5,
	Ammo6,
	Ammo7,
	Ammo8,
	Ammo9,
	Ammo10,
	Health,
	Life,
	Item,
	FirstKey,
	SecondKey,
	ThirdKey,
	Score
}
