using System.Linq;
using UnityEngine;
using Xunit;

// Holds the trigger as a holder does (Fire each Update) and records the messages a gun sends up to it.
public class WeaponGunProbe : MonoBehaviour
{
	public bool hold;
	public int empty, fires;
	public float reload;
	void Update() { if (hold) BroadcastMessage("Fire"); }
	void GunIsEmpty() { empty++; }
	void Reloading(float time) { reload = time; }
	void Fire() { fires++; }
}

// W1 player gun, W2 fire modes/reload, W3 AI gun, W11 shells.
public class WeaponGunTests : SceneTest
{
	static int Count(string name) { return Object.FindObjectsOfType(typeof(Transform)).Count(o => o.name.StartsWith(name)); }
	static int Played(string clip) { return Driver.Played.Count(p => p.Contains(clip)); }

	// A holder (a solid box the bullets start in, with the main camera) carrying the rifle (5 bullets, 1 spare clip),
	// aimed along +z; more builds the rest of the scene.
	static UniversalGun Shooter(BurstMode mode, out WeaponGunProbe probe, System.Action more = null)
	{
		UniversalGun gun = null;
		WeaponGunProbe p = null;
		Driver.BuildScene(() =>
		{
			GameObject root = Rigs.Box("Shooter", new Vector3(0f, 1f, 0f), new Vector3(0.5f, 0.5f, 0.5f), false);
			p = root.AddComponent<WeaponGunProbe>();
			GameObject cam = new GameObject("Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.transform.parent = root.transform;
			gun = Rigs.Gun(root.transform, "Rifle", mode, 0.1f, 5, 1, 0.5f, 20f);
			gun.baseInaccuracy = 0f;
			if (more != null) more();
		});
		probe = p;
		Driver.Step(1);
		return gun;
	}

	static void Hold(UniversalGun gun, int frames)
	{
		WeaponGunProbe probe = gun.transform.root.GetComponent<WeaponGunProbe>();
		probe.hold = true;
		Driver.Step(frames);
		probe.hold = false;
	}

	// A pane tagged tag (its damage taken by its parent, its rigidbody pushed) before a concrete wall.
	[Theory]
	[InlineData("Concrete", false)]
	[InlineData("Wood", false)]
	[InlineData("Enemy", false)]
	[InlineData("Glass", true)]
	[InlineData("Water", true)]
	public void BulletHitIsResolvedByTag(string tag, bool passesThrough)
	{
		Driver.Seed(1);
		DamageReceiver receiver = null;
		Rigidbody body = null;
		UniversalGun gun = Shooter(BurstMode.Single, out _, () =>
		{
			GameObject pane = Rigs.Box("Pane", new Vector3(0f, 1f, 5f), new Vector3(2f, 2f, 0.1f), false);
			pane.tag = tag;
			pane.transform.parent = new GameObject("Target").transform;
			receiver = pane.transform.parent.gameObject.AddComponent<DamageReceiver>();
			body = pane.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.mass = 100f;
			Rigs.Box("Wall", new Vector3(0f, 1f, 8f), new Vector3(4f, 4f, 0.5f), false).tag = "Concrete";
		});
		Hold(gun, 1);
		Driver.Step(40);
		Assert.Equal(tag == "Concrete" || passesThrough ? 1 : 0, Played("hit Concrete"));
		Assert.Equal(1, Played("hit " + (tag == "Enemy" ? "Flesh" : tag)));
		Assert.Equal(passesThrough ? 2 : 1, Count("Spark"));
		Assert.Equal(80f, receiver.hitPoints);
		Assert.True(body.velocity.z > 0f);
	}

	// A slanted metal plate deflects the bullet (no wall hit behind, bullet still flying); one met head-on stops it.
	[Theory]
	[InlineData(60f, true)]
	[InlineData(0f, false)]
	public void MetalRicochets(float slant, bool deflects)
	{
		Driver.Seed(3);
		UniversalGun gun = Shooter(BurstMode.Single, out _, () =>
		{
			GameObject plate = Rigs.Box("Plate", new Vector3(0f, 1f, 5f), new Vector3(3f, 2f, 0.1f), false);
			plate.tag = "Metal";
			plate.transform.rotation = Quaternion.Euler(0f, slant, 0f);
			Rigs.Box("Wall", new Vector3(0f, 1f, 8f), new Vector3(20f, 4f, 0.5f), false).tag = "Concrete";
		});
		Hold(gun, 1);
		Driver.Step(15);
		Assert.Equal(1, Played("hit Metal"));
		Assert.Equal(deflects ? 1 : 0, Count("Rifle bullet"));
		Driver.Step(30);
		Assert.Equal(0, Played("hit Concrete"));
	}

	// BurstMode cycles Single -> Burst -> Auto; holding fire gives 1, 3 or all shots, Single and Burst then send GunIsEmpty.
	[Theory]
	[InlineData(1, 1, true)]
	[InlineData(2, 3, true)]
	[InlineData(3, 5, false)]
	public void FireModeLimitsTheShotsOfOneHold(int presses, int shots, bool empty)
	{
		WeaponGunProbe probe;
		UniversalGun gun = Shooter(BurstMode.Auto, out probe);
		for (int i = 0; i < presses; i++) { Driver.Press("BurstMode"); Driver.Step(1); }
		Assert.Equal(new[] { BurstMode.Single, BurstMode.Burst, BurstMode.Auto }[presses - 1], gun.burstMode);
		Hold(gun, 30);
		Assert.Equal(shots, Played("Rifle shot"));
		Assert.Equal(empty, probe.empty > 0);
	}

	// An empty clip reloads itself after reloadTime, using a clip; with no clips left the gun sends GunIsEmpty.
	[Fact]
	public void EmptyClipReloadsAndClipsAreCounted()
	{
		WeaponGunProbe probe;
		UniversalGun gun = Shooter(BurstMode.Auto, out probe);
		gun.SendMessage("Reload");
		Assert.Equal(0f, probe.reload);
		Hold(gun, 50);
		Assert.Equal(0.5f, probe.reload);
		Assert.Equal(0, probe.empty);
		Driver.Step(30);
		Assert.Equal(0, gun.clips);
		Assert.Equal(5, gun.bulletsLeft);
		Assert.Equal(5, Played("Rifle shot"));
		Hold(gun, 60);
		Assert.Equal(0, gun.bulletsLeft);
		Assert.Equal(10, Played("Rifle shot"));
		Assert.True(probe.empty > 0);
		Assert.Equal(1, Played("Rifle reload"));
		// With a shot delay longer than the fire rate, a shot begun on the last bullet does not fire again:
		// the clip stops at 0 and reloads.
		gun = Shooter(BurstMode.Auto, out probe);
		gun.shotDelay = 0.25f;
		Driver.Played.Clear();
		Hold(gun, 50);
		Driver.Step(30);
		Assert.Equal(5, Played("Rifle shot"));
		Assert.Equal(5, gun.bulletsLeft);
		Assert.Equal(0, gun.clips);
	}

	// Each shot throws a shell that clinks when it lands hard and is gone after its life; none without a shot.
	[Fact]
	public void ShotsThrowShellsThatClinkAndGo()
	{
		UniversalGun gun = Shooter(BurstMode.Single, out _, () =>
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f), false));
		Driver.Step(20);
		Assert.Equal(0, Count("Shell(Clone)"));
		Hold(gun, 1);
		Assert.Equal(1, Count("Shell(Clone)"));
		Driver.Step(50);
		Assert.Equal(1, Played("shell clink"));
		Assert.True(GameObject.Find("Shell(Clone)").transform.position.x > 0.05f);
		Driver.Step(200);
		Assert.Equal(0, Count("Shell(Clone)"));
	}
}
