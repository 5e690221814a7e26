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
}
