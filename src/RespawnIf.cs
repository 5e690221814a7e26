/*
 * Serializable enum of eight respawn conditions; AllCases is zero.
 */
using System;
[Serializable]
public enum RespawnIf
{
	AllCases,
	PlayerHasFirstKey,
	PlayerUsedFirstKey,
	PlayerHasSecondKey,
	PlayerUsedSecondKey,
	PlayerHasThirdKey,
	PlayerUsedThirdKey,
	ItemFound
}
