/*
 * Tests how pickups at the player's feet change health, lives, items, keys, pistol clips and
 * score, and how a crate's loot becomes takeable only once it stops moving. Each test builds an
 * arena through WeaponAiTests.Arena, adjusts the player, advances the simulation with Driver.Step,
 * then checks GUI text, voice messages, played sounds and a packed state string.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Hears the voice messages a pickup sends to the player (PlayerSpeech's receivers).
public class WeaponVoiceProbe : MonoBehaviour
{
	/// <summary>
	/// Each received message appends its name and a space, so both the order and the count of
	/// messages show up.
	/// </summary>
	public string heard = "";
	void GetHealth() { heard += "health "; }
	void GetLife() { heard += "life "; }
	void GetItem() { heard += "item "; }
}

// W13 pickups, W12 loot drop.
public class WeaponPickupTests : SceneTest
{
	static string State(Player p)
	{
		// Packs hitPoints|lives|itemsFound|keys|clips of weapon slot 2, with "-" when that weapon
		// is not owned|levelScore; an untouched player reads "100|5|0||3|0".
		return p.playerHealth.hitPoints + "|" + p.playerHealth.lives + "|" + GameStatus.itemsFound + "|" + (p.hasFirstKey ? "b" : "") + (p.hasSecondKey ? "y" : "")
			+ (p.hasThirdKey ? "r" : "") + "|" + p.weapons[2].weapon.clips + (p.weapons[2].hasWeapon ? "" : "-") + "|" + GameStatus.levelScore;
	}

	// Each pickup at the player's feet; "full" sets the player up so the pickup is refused (it stays, no text).
	[Theory]
	[InlineData(PickupType.Health, 25, "hp40", "Health + 25", "health ", "65|5|0||3|0")]
	[InlineData(PickupType.Health, 25, "hp90", "Health + 10", "", "100|5|0||3|0")]
	[InlineData(PickupType.Health, 25, "hp100", null, "", "100|5|0||3|0")]
	[InlineData(PickupType.Life, 1, "", "Lives + 1", "", "100|6|0||3|0")]
	[InlineData(PickupType.Item, 1, "", "Item found", "item ", "100|5|1||3|0")]
	[InlineData(PickupType.FirstKey, 1, "", "You've got blue access card", "", "100|5|0|b|3|0")]
	[InlineData(PickupType.SecondKey, 1, "", "You've got yellow access card", "", "100|5|0|y|3|0")]
	[InlineData(PickupType.ThirdKey, 1, "", "You've got red access card", "", "100|5|0|r|3|0")]
	[InlineData(PickupType.ThirdKey, 1, "red", null, "", "100|5|0|r|3|0")]
	[InlineData(PickupType.Ammo2, 5, "", "3 pistol clips", "", "100|5|0||6|0")]
	[InlineData(PickupType.Ammo2, 5, "clips6", null, "", "100|5|0||6|0")]
	[InlineData(PickupType.Ammo2, 1, "nopistol", "Pistol and 1 pistol clips", "", "100|5|0||4|0")]
	[InlineData(PickupType.Score, 1, "", "Score + 50", "", "100|5|0||3|50")]
	public void PickupGivesClampedAmountOrIsRefused(PickupType type, int amount, string setup, string text, string voice, string state)
	{
		GameObject pickup = null;
		Player player = WeaponAiTests.Arena(() =>
		{
			Vector3 at = new Vector3(0f, 0.5f, 5f);
			// Ammo2 with amount 1 is only the "nopistol" row, which needs a weapon pickup instead
			// of a plain ammo pickup.
			if (type == PickupType.Ammo2 && amount == 1)
				pickup = ((Rigidbody)Object.Instantiate(Rigs.WeaponPickup("Pistol pickup", type), at, Quaternion.identity)).gameObject;
			else
				pickup = Rigs.PickupAt(type, at, amount);
			// Only the Score row gives points, so levelScore stays 0 in every other row.
			pickup.GetComponent<Pickup>().score = type == PickupType.Score ? 50 : 0;
		});
		WeaponVoiceProbe ear = player.gameObject.AddComponent<WeaponVoiceProbe>();
		// "hp40" sets hitPoints to 40 from the text after the prefix.
		if (setup.StartsWith("hp")) player.playerHealth.hitPoints = float.Parse(setup.Substring(2));
		if (setup == "red") player.hasThirdKey = true;
		if (setup == "clips6") player.weapons[2].weapon.clips = 6;
		if (setup == "nopistol") player.ActivateWeapon(2, false, false);
		// Regeneration is off so hitPoints change only through the pickup.
		player.playerHealth.regenerateHealth = false;
		player.transform.position = new Vector3(0f, 0f, 5f);
		Driver.Step(5);
		Assert.Equal(text ?? "", player.playerGUI.infoTextGUI.text);
		Assert.Equal(voice, ear.heard);
		Assert.Equal(state, State(player));
		// A refused pickup stays in the scene, while a taken one compares equal to null.
		Assert.Equal(text == null, pickup != null);
		// A taken pickup plays exactly one sound ending in "pickup"; a refused one plays none.
		Assert.Equal(text == null ? 0 : 1, Driver.Played.Count(p => p.EndsWith("pickup")));
	}

	// The crate's loot appears after its delay and bounces; its pickup waits until it lies still, then is taken.
	[Fact]
	public void LootDropWaitsForItsMoverBeforeItIsTaken()
	{
		// A fixed seed makes the loot's bounce repeat the same way on every run.
		Driver.Seed(4);
		Droppable crate = null;
		Player player = WeaponAiTests.Arena(() => crate = WeaponRigs.LootCrate(new Vector3(0f, 0f, 1.5f), PickupType.Ammo2, 2, 1f));
		player.weapons[2].weapon.clips = 0;
		// 45 steps are too few for the loot to appear, while 55 are enough.
		Driver.Step(45);
		Assert.Null(GameObject.Find("Ammo2 loot(Clone)"));
		Driver.Step(10);
		DroppableMover mover = GameObject.Find("Ammo2 loot(Clone)").GetComponent<DroppableMover>();
		Assert.True(mover.busy);
		Vector3 start = mover.transform.position;
		Driver.Step(5);
		Assert.NotEqual(start, mover.transform.position);
		// The player stands under the loot while it still moves, so it must not be taken yet.
		player.transform.position = mover.transform.position - Vector3.up * 0.5f;
		Driver.Step(2);
		Assert.True(mover.busy);
		Assert.Equal(0, player.weapons[2].weapon.clips);
		// Once the loot lies still it is taken: 2 clips are added and the object is gone.
		Driver.Step(100);
		Assert.Equal(2, player.weapons[2].weapon.clips);
		Assert.True(GameObject.Find("Ammo2 loot(Clone)") == null);
	}
}
