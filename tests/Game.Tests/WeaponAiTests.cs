using System.Linq;
using UnityEngine;
using Xunit;

// W3 AI gun and its bullet, W7 sentry firing/reload/empty pause, W6 homing missile, W8 laser sight, W9 laser trap.
public class WeaponAiTests : SceneTest
{
	static int Played(string clip) { return Driver.Played.Count(p => p.Contains(clip)); }
	static int Count(string name) { return Object.FindObjectsOfType(typeof(Transform)).Count(o => o.name.StartsWith(name)); }

	// The player's level around a test: GameStatus, floor, player at the origin, checkpoint, level state.
	public static Player Arena(System.Action more)
	{
		Player player = null;
		Driver.BuildScene(() =>
		{
			Rigs.Game();
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f), false).tag = "Concrete";
			player = Rigs.FpsPlayer(Vector3.zero).GetComponent<Player>();
			Rigs.RespawnPoint(Vector3.zero);
			Rigs.Level("Test", false, false, null, null);
			more();
		});
		Driver.Step(1);
		return player;
	}

	// An AI bullet passes a glass pane (one hole, one sound) and damages what is behind it.
	[Fact]
	public void AiBulletPassesGlassOnce()
	{
		BulletMachineGun gun = null;
		DamageReceiver crate = null;
		Arena(() =>
		{
			Transform holder = Rigs.Box("Gunner", new Vector3(10f, 1f, 0f), new Vector3(0.5f, 0.5f, 0.5f), false).transform;
			gun = WeaponRigs.MachineGun(holder, WeaponRigs.AiBullet("AI bullet", 25f), 3, 0, 1f);
			Rigs.Box("Window", new Vector3(10f, 1f, 5f), new Vector3(2f, 2f, 0.1f), false).tag = "Glass";
			crate = Rigs.Box("Crate", new Vector3(10f, 1f, 10f), new Vector3(1f, 1f, 1f), false).AddComponent<DamageReceiver>();
		});
		gun.SendMessage("Fire");
		Driver.Step(20);
		Assert.Equal(1, Played("machine gun shot"));
		Assert.Equal(1, Played("hit Glass"));
		Assert.Equal(1, Count("Bullet hole"));
		Assert.Equal(75f, crate.hitPoints);
		Assert.Equal(0, Count("AI bullet"));
	}

	// The sentry turns to the player in range and fires, pauses while reloading, and stops for good when its gun
	// is empty; a player out of range is left alone.
	[Fact]
	public void SentryFiresReloadsAndStopsWhenEmpty()
	{
		SentryGun sentry = null;
		WeaponGunProbe probe = null;
		Player player = Arena(() =>
		{
			sentry = WeaponRigs.Sentry(new Vector3(0f, 0f, 12f), WeaponRigs.AiBullet("AI bullet", 5f), 8f, 3, 1);
			probe = sentry.GetComponentInChildren<BulletMachineGun>().gameObject.AddComponent<WeaponGunProbe>();
		});
		Driver.Step(50);
		Assert.Equal(0, probe.fires);
		player.transform.position = new Vector3(0f, 0f, 6f);
		Driver.Step(100);
		Assert.Equal(1, Played("sentry detection"));
		Assert.Equal(3, Played("machine gun shot"));
		Assert.Equal(2f, probe.reload);
		Assert.True(player.playerHealth.hitPoints < 100f);
		int fires = probe.fires;
		Driver.Step(50);
		Assert.Equal(fires, probe.fires);
		Driver.Step(150);
		Assert.Equal(6, Played("machine gun shot"));
		Assert.Equal(1, probe.empty);
		fires = probe.fires;
		Driver.Step(100);
		Assert.Equal(fires, probe.fires);
	}

	// A homing missile steers to the best-placed Enemy (one closer than 5 m is passed over) and explodes on it.
	[Fact]
	public void HomingMissileSteersToEnemyAndExplodes()
	{
		UniversalGun launcher = null;
		DamageReceiver target = null, near = null;
		Arena(() =>
		{
			Transform holder = Rigs.Box("Launcher holder", new Vector3(10f, 1f, -10f), new Vector3(0.5f, 0.5f, 0.5f), false).transform;
			launcher = WeaponRigs.Launcher(holder, "Enemy");
			near = Enemy(new Vector3(7f, 1f, -7f));
			target = Enemy(new Vector3(16f, 1f, 4f));
			AiRigs.Pool(1, launcher.bullet[0].gameObject);
		});
		launcher.SendMessage("Fire");
		Driver.Step(100);
		Assert.Equal(1, Played("missile launch"));
		Assert.Equal(0, Count("Homing missile"));
		Assert.True(target.hitPoints < 100f);
		Assert.Equal(100f, near.hitPoints);
		// Taken from the pool again while no enemy is tagged, the missile keeps no target from its last flight.
		near.tag = target.tag = "Untagged";
		Rigidbody again = Spawner.Spawn(launcher.bullet[0].gameObject, new Vector3(0f, 1f, -20f), Quaternion.identity).rigidbody;
		again.velocity = new Vector3(0f, 0f, 20f);
		Driver.Step(20);
		Assert.Equal(0f, again.position.x, 2);
	}

	static DamageReceiver Enemy(Vector3 position)
	{
		GameObject go = Rigs.Box("Target", position, new Vector3(1f, 2f, 1f), false);
		go.tag = "Enemy";
		return go.AddComponent<DamageReceiver>();
	}

	// The LaserSight button toggles the player's laser; its line runs from the gun to the wall it points at.
	// A laser on a gun no player holds ignores the button.
	[Fact]
	public void LaserSightTogglesAndEndsAtTheHitPoint()
	{
		LaserSight sight = null, loose = null;
		Player player = Arena(() =>
		{
			Rigs.Box("Wall", new Vector3(0f, 1.5f, 10f), new Vector3(20f, 3f, 1f), false);
			loose = WeaponRigs.LaserSightOn(new GameObject("Loose gun").transform);
		});
		sight = player.weapons[1].weapon.GetComponentInChildren<LaserSight>();
		LineRenderer line = sight.GetComponent<LineRenderer>();
		Driver.Step(2);
		Vector3[] points = (Vector3[])typeof(LineRenderer).GetField("positions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(line);
		Assert.Equal(9.5f, points[1].z, 1);
		Assert.Equal(sight.transform.position.z, points[0].z, 3);
		Driver.Press("LaserSight");
		Driver.Step(1);
		Assert.False(line.enabled);
		Assert.True(loose.GetComponent<LineRenderer>().enabled);
	}

	// The laser trap bobs and damages what its beam hits at most every 0.5 s; a trigger in the beam is passed.
	[Fact]
	public void LaserTrapBobsAndHitsEveryHalfSecond()
	{
		LaserTrap trap = null;
		DamageReceiver crate = null;
		Arena(() =>
		{
			trap = WeaponRigs.LaserTrapAt(new Vector3(10f, 0.2f, 10f), Quaternion.Euler(0f, -90f, 0f), 6f, 10f);
			Rigs.Box("Trigger in beam", new Vector3(8f, 1f, 10f), new Vector3(0.5f, 3f, 0.5f), true);
			crate = Rigs.Box("Crate", new Vector3(6f, 1f, 10f), new Vector3(1f, 2f, 1f), false).AddComponent<DamageReceiver>();
		});
		float low = trap.transform.position.y;
		Driver.Step(59);
		Assert.NotEqual(low, trap.transform.position.y);
		Assert.Equal(70f, crate.hitPoints);
		Assert.Equal(1, Played("laser hum"));
	}

	// Spikes strike the player standing in them about every strikeInterval, only when the player's layer is among
	// the damage layers.
	[Theory]
	[InlineData(1, 3)]
	[InlineData(1 << 8, 0)]
	public void SpikesStrikeAtTheirIntervalOnDamageLayers(int layers, int strikes)
	{
		Driver.Seed(2);
		Player player = Arena(() => WeaponRigs.Spikes(new Vector3(0f, 0.25f, 0f), new Vector3(2f, 0.5f, 2f), 10f, layers));
		player.playerHealth.regenerateHealth = false;
		Driver.Step(100);
		Assert.Equal(strikes, Played("spikes"));
		Assert.Equal(100f - 10f * strikes, player.playerHealth.hitPoints);
	}

	// The first-person fists, slot 0 (` selects them): while Fire1 is held they strike what they touch on the damage
	// layers, with a sound and the target's pain, and push a loose body; without Fire1 nothing is struck.
	[Theory]
	[InlineData("soldier")]
	[InlineData("crate")]
	public void FistsStrikeWhileFire1IsHeld(string what)
	{
		GameObject thing = null;
		Vector3 at = new Vector3(0f, 0f, 1.2f);
		Player player = Arena(() => thing = what == "soldier" ? WeaponRigs.Dummy("Soldier", at) : FpsRigs.Crate(at).gameObject);
		Driver.Hold("`", 1);
		Driver.Step(60);
		Assert.Equal(0, player.currentWeapon);
		Assert.Equal(0, Played("strike"));
		Driver.Hold("Fire1", 40);
		Driver.Step(60);
		Assert.True(Played("strike") > 0);
		if (what == "soldier")
			Assert.True(Played("dummy pain little") > 0);
		else
			Assert.True(thing.transform.position.z > 2f);
	}
}
