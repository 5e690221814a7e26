/*
 * Serializable enum of twelve trigger kinds, numbered zero through eleven.
 */
using System;
[Serializable]
public enum TriggerType
{
	ActionKey,
	OnCollide,
	FromStart,
	OnDamage,
	OnDetonate,
	/// <summary>
	/// Explicit values continue from 4, yet differ from SpawnIf's same-named members.
	/// </summary>
	ItemFound = 5,
	PlayerHasFirstKey = 6,
	PlayerUsedFirstKey = 7,
	PlayerHasSecondKey = 8,
	PlayerUsedSecondKey = 9,
	PlayerHasThirdKey = 10,
	PlayerUsedThirdKey = 11
}
