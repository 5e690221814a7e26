using System.Linq;
using UnityEngine;
using Xunit;

// W5 bomb, W14 death zone, W15 character/object damage, W16 blood pool and timed removal.
public class WeaponDamageTests : SceneTest
{
	static int Count(string name) { return Object.FindObjectsOfType(typeof(Transform)).Count(o => o.name.StartsWith(name)); }

	static GameObject Soldier(Vector3 position, bool boss, int score)
	{
		GameObject go = WeaponRigs.Dummy("Soldier", position);
		CharacterDamage damage = go.GetComponent<CharacterDamage>();
		damage.isBoss = boss;
		damage.score = score;
		damage.showScoreInfo = true;
		return go;
	}

	// The death zone kills the player, detonates a character or an object, hurries a timed object's removal to 3 s,
	// removes a plain body, and leaves a body that is only a child alone.
	[Theory]
	[InlineData("player")]
	[InlineData("character")]
	[InlineData("object")]
	[InlineData("timed")]
	[InlineData("plain")]
	[InlineData("child")]
	public void DeathZoneKillsOrRemoves(string what)
	{
		GameObject thing = null;
		Player player = WeaponAiTests.Arena(() =>
		{
			WeaponRigs.DeathZone(new Vector3(10f, 0.5f, 10f), new Vector3(4f, 1f, 4f));
			Vector3 at = new Vector3(10f, 0.6f, 10f);
			if (what == "character") thing = Soldier(at, false, 0);
			if (what == "object") thing = WeaponRigs.Barrel(at, 100f);
			if (what == "timed" || what == "plain" || what == "child")
			{
				thing = Rigs.Box("Crate", at, new Vector3(0.5f, 0.5f, 0.5f), false);
				thing.AddComponent<Rigidbody>();
				if (what == "timed") thing.AddComponent<TimedObjectDestructor>();
				if (what == "child") thing.transform.parent = new GameObject("Holder").transform;
			}
		});
		if (what == "player") player.transform.position = new Vector3(10f, 0f, 10f);
		Driver.Step(5);
		Assert.Equal(what == "player", player.isDead);
		Assert.Equal(what == "character" ? 1 : 0, GameStatus.enemiesKilled);
		Assert.Equal(what == "object" ? 1 : 0, Count("Barrel explosion"));
		Assert.Equal(what == "timed" || what == "child", thing != null);
		Driver.Step(160);
		Assert.Equal(what == "child", thing != null);
	}

	// A character: pain on a hit, then death counts the kill (and the boss), adds its score with "Score + N", leaves its
	// dead body (which bleeds a pool, counted as a projector until removed); hits on the dead are ignored.
	[Fact]
	public void CharacterDeathCountsKillBossAndScore()
	{
		GameObject soldier = null;
		Player player = WeaponAiTests.Arena(() => soldier = Soldier(new Vector3(0f, 0f, 5f), true, 30));
		CharacterDamage damage = soldier.GetComponent<CharacterDamage>();
		damage.ApplyDamage(10f);
		Assert.Equal(90f, damage.hitPoints);
		Assert.Contains("dummy pain little", Driver.Played);
		damage.ApplyDamage(95f);
		damage.ApplyDamage(95f);
		Driver.Step(1);
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.Equal(1, GameStatus.bossesKilled);
		Assert.Equal(30, GameStatus.levelScore);
		Assert.Equal("Score + 30", player.playerGUI.infoTextGUI.text);
		Assert.Contains("dummy die", Driver.Played);
		Assert.True(soldier == null);
		Assert.Equal(1, Count("Dead Soldier"));
		Driver.Step(80);
		Assert.Equal(1, GameStatus.projectors);
		Projector pool = (Projector)Object.FindObjectOfType(typeof(Projector));
		Assert.True(pool.orthographicSize > 0.2f);
		Driver.Step(250);
		Assert.Equal(0, GameStatus.projectors);
		Assert.True((Projector)Object.FindObjectOfType(typeof(Projector)) == null);
	}

	// Level02's target dummy (respawn on, 3 lives) comes back at the current checkpoint, whole, after each of its first
	// two deaths (once the player is away from it), and is gone after the third; each death leaves a body.
	[Fact]
	public void RespawningCharacterComesBackUntilItsLivesAreSpent()
	{
		Driver.LoadScene("Level02");
		Transform player = ((Player)Object.FindObjectOfType(typeof(Player))).transform;
		player.position = new Vector3(17f, 0f, 0f); // the east room's checkpoint
		Driver.Step(2);
		player.position = new Vector3(20f, 0f, 0f);
		CharacterDamage dummy = GameObject.Find("Target dummy").GetComponent<CharacterDamage>();
		for (int i = 0; i < 2; i++)
		{
			dummy.ApplyDamage(100f);
			Driver.Step(160);
			Assert.Equal(new Vector3(17f, 0f, 0f), dummy.transform.position);
			Assert.Equal(100f, dummy.hitPoints);
		}
		dummy.ApplyDamage(100f);
		Driver.Step(2);
		Assert.True(dummy == null);
		Assert.Equal(3, Count("Dead Target dummy"));
	}

	// Under water (its top below waterLevel) a character loses health once maxUnderwaterTime is over; one whose head is
	// above the water does not.
	[Theory]
	[InlineData(1f, true)]
	[InlineData(2f, false)]
	public void CharacterUnderWaterDrowns(float height, bool drowns)
	{
		GameObject soldier = null;
		WeaponAiTests.Arena(() =>
		{
			UnderwaterEffects water = new GameObject("Water").AddComponent<UnderwaterEffects>();
			water.waterLevel = 3.5f;
			water.enabled = false;
			soldier = Soldier(new Vector3(5f, height, 5f), false, 0);
			soldier.GetComponent<CharacterDamage>().maxUnderwaterTime = 0.5f;
		});
		Driver.Step(60);
		Assert.Equal(drowns, soldier.GetComponent<CharacterDamage>().hitPoints < 100f);
	}

	// A live timed bomb counts down in the info text and explodes, hurting the player by distance; a ghost bomb is
	// armed with Action (not from too far) and then set off through its tripwire.
	[Fact]
	public void TimedBombCountsDownAndExplodes()
	{
		Bomb bomb = null;
		Player player = WeaponAiTests.Arena(() => bomb = WeaponRigs.BombAt(new Vector3(0f, 0.2f, 4f), BombType.DeactivateBomb, true, 1f));
		player.playerHealth.regenerateHealth = false;
		Driver.Step(5);
		Assert.Equal("Time to detonate: 0.90", player.playerGUI.infoTextGUI.text);
		Driver.Step(50);
		Assert.Equal("", player.playerGUI.infoTextGUI.text);
		Assert.Equal(0, Count("Bomb explosion"));
		Driver.Step(30);
		Assert.Equal(1, Count("Bomb explosion"));
		Assert.True(bomb == null);
		Assert.InRange(player.playerHealth.hitPoints, 1f, 99f);
	}

	[Fact]
	public void GhostBombIsArmedWithActionAndTripped()
	{
		Bomb bomb = null;
		Player player = WeaponAiTests.Arena(() => bomb = WeaponRigs.BombAt(new Vector3(0f, 0.2f, 6f), BombType.ActivateBomb, false, 15f));
		MeshRenderer mesh = bomb.GetComponentInChildren<MeshRenderer>();
		Driver.Press("Action");
		Driver.Step(5);
		Assert.False(mesh.enabled);
		Assert.Equal("", player.playerGUI.infoTextGUI.text);
		player.transform.position = new Vector3(0f, 0f, 3f);
		Driver.Step(2);
		Assert.True(mesh.enabled);
		Driver.Press("Action");
		Driver.Step(20);
		Assert.Equal("Activating bomb...", player.playerGUI.infoTextGUI.text);
		Driver.Step(60);
		Assert.Equal("Bomb activated", player.playerGUI.infoTextGUI.text);
		Driver.Step(100);
		Assert.True(bomb != null);
		Rigs.Box("Crate", new Vector3(0f, 0.3f, 9f), new Vector3(0.5f, 0.5f, 0.5f), false);
		Driver.Step(40);
		Assert.True(bomb == null);
		Assert.Equal(1, Count("Bomb explosion"));
	}
}
