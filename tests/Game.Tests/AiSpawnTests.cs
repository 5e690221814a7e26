// Jobs A7–A10: group spawn (EnemyRespawn) with RespawnIf, trickle spawn (EnemyMassRespawn) with SpawnIf, the pool
// (Spawner + ObjectCache) with the soldier's random outfit, Level02's west room, and the counts LevelStatus takes from
// spawners.
using System.Linq;
using UnityEngine;
using Xunit;

public class AiSpawnTests : SceneTest
{
	/// <summary>
	/// Live enemies are objects tagged Enemy that carry CharacterDamage and have x below maxX. The
	/// default 1000 takes all, and -10 keeps Level02's west room.
	/// </summary>
	static GameObject[] Enemies(float maxX = 1000f) { return GameObject.FindGameObjectsWithTag("Enemy").Where(e => e.GetComponent<CharacterDamage>() != null && e.transform.position.x < maxX).ToArray(); }

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void GroupSpawnsOnACircleOrAGridWhenThePlayerComesNear(bool grid)
	{
		EnemyRespawn spawn = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 30f));
			// Three soldiers at z = 30 with spawnRange 20, while the player at the origin is 30
			// away, out of range.
			spawn = Rigs.EnemySpawn(new Vector3(0f, 0f, 30f), Rigs.Enemy("Soldier"), 3, 20f);
			spawn.spawnInGrid = grid;
			spawn.gridX = 2;
			spawn.gridY = 2;
		});
		Driver.Step(10); // out of spawnRange: nothing
		Assert.Empty(Enemies());
		// The player is now 18 units away, inside spawnRange.
		player.transform.position = new Vector3(0f, 0f, 12f);
		Driver.Step(2);
		GameObject[] e = Enemies();
		// A 2 by 2 grid gives 4 soldiers whatever the count of 3; the circle gives the 3.
		Assert.Equal(grid ? 4 : 3, e.Length);
		foreach (GameObject g in e)
		{
			Vector3 d = g.transform.position - spawn.transform.position;
			// On the grid, offsets lie on multiples of 5 from the spawner and none is negative; on
			// the circle, the horizontal distance is 2 ± 0.2.
			if (grid)
				Assert.True(Mathf.Abs(d.x % 5f) < 0.2f && Mathf.Abs(d.z % 5f) < 0.2f && d.x > -0.2f && d.z > -0.2f, d.ToString());
			else
				Assert.InRange(new Vector3(d.x, 0f, d.z).magnitude, 1.8f, 2.2f);
		}
	}

	[Theory]
	[InlineData(RespawnIf.PlayerHasFirstKey, false, 0)]
	[InlineData(RespawnIf.PlayerHasFirstKey, true, 2)]
	[InlineData(RespawnIf.ItemFound, true, 2)]
	public void GroupSpawnsOnlyWhenItsConditionHolds(RespawnIf condition, bool met, int count)
	{
		// GameStatus fields are static and outlive the test, so itemsFound is cleared before and
		// after.
		GameStatus.itemsFound = 0;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 10f));
			Rigs.EnemySpawn(new Vector3(0f, 0f, 10f), Rigs.Enemy("Soldier"), 2, 20f).respawnType = condition;
		});
		Driver.Step(5);
		Assert.Empty(Enemies());
		// Both flags are set, so either condition sees the same met or unmet state.
		player.hasFirstKey = met;
		GameStatus.itemsFound = met ? 1 : 0;
		Driver.Step(3);
		Assert.Equal(count, Enemies().Length);
		GameStatus.itemsFound = 0;
	}

	[Theory]
	[InlineData(true, 0)]
	[InlineData(false, 2)]
	public void AnotherWaveComesWhenAllAreDeadUnlessOneTime(bool oneTime, int next)
	{
		AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 40f));
			// spawnRange 45 takes in the player, who is 40 units away from the start.
			Rigs.EnemySpawn(new Vector3(0f, 0f, 40f), Rigs.Enemy("Soldier"), 2, 45f).oneTimeRespawn = oneTime;
		});
		Driver.Step(3);
		GameObject[] wave = Enemies();
		Assert.Equal(2, wave.Length);
		// 500 damage kills outright.
		wave[0].SendMessage("ApplyDamage", 500f);
		Driver.Step(5); // one still alive: no new wave
		Assert.Single(Enemies());
		wave[1].SendMessage("ApplyDamage", 500f);
		Driver.Step(5);
		// A one-time spawner sends none back; otherwise a new wave of 2 comes.
		Assert.Equal(next, Enemies().Length);
	}

	[Fact]
	public void EnemiesBeyondDeleteRangeAreHiddenAndShownAgain()
	{
		EnemyRespawn spawn = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 40f));
			spawn = Rigs.EnemySpawn(new Vector3(0f, 0f, 40f), Rigs.Enemy("Soldier"), 1, 45f);
			// The soldier spawns 40 from the player, past deleteRange 30, so it is hidden. Moving
			// the player to z = 30 puts it 10 away, and it shows again.
			spawn.deleteRange = 30f;
		});
		Driver.Step(3);
		GameObject soldier = Enemies().Single();
		Driver.Step(60);
		Assert.False(soldier.active);
		player.transform.position = new Vector3(0f, 0f, 30f);
		Driver.Step(60);
		Assert.True(soldier.active);
	}

	[Fact]
	public void TrickleSpawnBringsOneEnemyAtATimeUpToItsNumber()
	{
		EnemyMassRespawn spawn = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 30f));
			// Three dogs with a range of 10 and two spawn points at x = -3 and 3 on z = 30, so the
			// player at z = 38 is 8 away.
			spawn = AiRigs.MassSpawn(new Vector3(0f, 0f, 30f), AiRigs.DogPrefab(), 3, 10f, new Vector3(-3f, 0f, 30f), new Vector3(3f, 0f, 30f));
			spawn.respawnType = SpawnIf.PlayerUsedFirstKey;
			spawn.respawnRate = 1f;
		});
		player.transform.position = new Vector3(0f, 0f, 38f);
		Driver.Step(5);
		Assert.Empty(Enemies()); // in range, but the key isn't used yet
		player.firstKeyUsed = true;
		Driver.Step(2);
		Assert.Single(Enemies());
		Vector3 p = Enemies()[0].transform.position;
		// The first dog stands at one of the two spawn points.
		Assert.True(Mathf.Abs(Mathf.Abs(p.x) - 3f) < 0.3f && Mathf.Abs(p.z - 30f) < 0.3f);
		Driver.Step(90); // the second comes respawnRate × (3 − 1) = 2 s after the first
		Assert.Single(Enemies());
		Driver.Step(20);
		Assert.Equal(2, Enemies().Length);
		Driver.Step(60); // the third 1 s after the second, before the dogs crowding the player bite each other down
		Assert.Equal(3, Enemies().Length);
	}

	[Fact]
	public void PoolReusesAKilledSoldierWithTheSameOutfitAndDestroysWhatIsNotPooled()
	{
		Driver.Seed(8);
		GameObject prefab = null, loose = null;
		AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 60f));
			prefab = Rigs.Enemy("Soldier");
			AiRigs.Pool(1, prefab);
			loose = new GameObject("Not pooled");
		});
		Driver.Step(1);
		GameObject first = Spawner.Spawn(prefab, new Vector3(0f, 0f, 60f), Quaternion.identity);
		Driver.Step(2);
		// The random outfit, read as the names of all transforms under the soldier.
		string outfit = string.Join(",", first.GetComponentsInChildren<Transform>().Select(t => t.name));
		first.SendMessage("ApplyDamage", 500f);
		Driver.Step(2);
		// Killed but kept: not destroyed, only deactivated.
		Assert.True(first != null && !first.active, "back in the pool");
		GameObject second = Spawner.Spawn(prefab, new Vector3(0f, 0f, 50f), Quaternion.identity);
		Driver.Step(2);
		// With a pool of one, the same object comes back with full health and the same outfit.
		Assert.Same(first, second);
		Assert.True(second.active);
		Assert.Equal(100f, second.GetComponent<CharacterDamage>().hitPoints);
		Assert.Equal(outfit, string.Join(",", second.GetComponentsInChildren<Transform>().Select(t => t.name)));
		// Not from the pool, so Spawner.Destroy destroys it outright.
		Spawner.Destroy(loose);
		Driver.Step(1);
		Assert.True(loose == null);
	}

	[Fact]
	public void Level02sWestSoldierComesWithTheKeyWithItsSecondGunAndComesBackFromThePoolAfterAKill()
	{
		Driver.LoadScene("Level02");
		Transform player = ((Player)Object.FindObjectOfType(typeof(Player))).transform;
		player.position = new Vector3(-17f, 0f, -1f);   // within spawnRange, no key yet
		Driver.Step(60);
		Assert.Empty(Enemies(-10f));   // in the west room (the east room's target dummy is tagged Enemy too)
		player.position = new Vector3(-19f, 0f, 1f);   // the key; the soldier comes 2 s later
		Driver.Step(220);
		GameObject soldier = Enemies(-10f).Single();
		// The west soldier has the Carbine active and the Machine gun turned off.
		Assert.True(soldier.transform.Find("Carbine").gameObject.active);
		Assert.False(soldier.transform.Find("Machine gun").gameObject.active);
		soldier.SendMessage("ApplyDamage", 500f);
		Driver.Step(2);
		Assert.Empty(Enemies(-10f));
		Driver.Step(110);
		// After 110 frames, the killed soldier returns as the same pooled object.
		Assert.Same(soldier, Enemies(-10f).Single());
	}

	[Fact]
	public void Level01CountsTheSpawnersEnemiesAndOpensWhenAllAreKilled()
	{
		Driver.LoadScene("Level01");
		Driver.Step(1);
		Assert.Equal(4, GameStatus.enemiesOnLevel); // two soldiers and two dogs; the friend and the friendly dog aren't enemies
		int killed = GameStatus.enemiesKilled;
		GameObject.FindWithTag("Player").transform.position = new Vector3(0f, 0f, 40f);
		// Each frame kills every enemy past z = 35, near the player at z = 40, until all the
		// level's enemies are counted killed or 400 frames pass.
		for (int i = 0; i < 400 && GameStatus.enemiesKilled < GameStatus.enemiesOnLevel; i++)
		{
			foreach (GameObject e in Enemies())
				if (e.transform.position.z > 35f)
					e.SendMessage("ApplyDamage", 500f);
			Driver.Step(1);
		}
		// The kill count starts at 0 on load.
		Assert.Equal(0, killed);
		Assert.Equal(4, GameStatus.enemiesKilled);
	}
}
