/*
 * Serializable enum of spawn conditions; names and values mirror RespawnIf exactly.
 */
using System;
[Serializable]
public enum SpawnIf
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
