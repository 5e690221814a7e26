// Crosshairs, off-screen aim, the sentry turret's turning and sight, and the underwater camera (P17, P18, W7,
// T13), each in a scene built as the start program builds one. The main camera stands at the origin facing +z.
using UnityEngine;
using Xunit;
using static EffectsTests;

/// <summary>
/// Each test builds its scene inside Driver.BuildScene, advances frames with Driver.Step and then
/// checks positions, rotations or the clip names in Driver.Played; Obj and MainCamera come from
/// EffectsTests through the static using.
/// </summary>
public class CrosshairTests : SceneTest
{
	[Fact]
	public void CrosshairRayCastOnHitOrRange()
	{
		GUITexture crosshair = null; GameObject wall = null; CrosshairRayCast unset = null;
		Driver.BuildScene(() => {
			crosshair = PropRigs.GunCrosshair(MainCamera().transform, -1).crosshair;
			unset = Obj("Gun without crosshair").AddComponent<CrosshairRayCast>();
			wall = Rigs.Box("Wall", new Vector3(0, 0, 10), new Vector3(10, 10, 1), false);
		});
		Driver.Step(1);
		// 9.5 is the wall's near face, its centre z 10 minus half its depth of 1, so the crosshair
		// is expected at screen centre (0.5, 0.5) with the hit distance as its z.
		Assert.Equal(new Vector3(0.5f, 0.5f, 9.5f), crosshair.transform.position);
		// A CrosshairRayCast given no crosshair is expected to switch itself off rather than run.
		Assert.False(unset.enabled);
		wall.active = false;
		Driver.Step(1);
		// With the wall inactive nothing is hit, and the crosshair falls back to depth 50.
		Assert.Equal(new Vector3(0.5f, 0.5f, 50), crosshair.transform.position);
	}

	[Fact]
	public void CrosshairFixedRayCastAtRangeUnlessClose()
	{
		GUITexture crosshair = null; GameObject near = null; CrosshairFixedRayCast unset = null;
		Driver.BuildScene(() => {
			var cam = MainCamera();
			crosshair = PropRigs.FixedCrosshair(cam.transform, cam.transform, -1).crosshair;
			unset = cam.gameObject.AddComponent<CrosshairFixedRayCast>();
			unset.crosshair = crosshair;
			Rigs.Box("Far wall", new Vector3(0, 0, 10), new Vector3(10, 10, 1), false);
			// The crate's near face is at 0.9 minus half of 0.2, which is 0.8; it starts inactive
			// so the first frame sees only the far wall.
			near = Rigs.Box("Near crate", new Vector3(0, 0, 0.9f), new Vector3(1, 1, 0.2f), false);
			near.active = false;
		});
		Driver.Step(1);
		// The far wall at 9.5 is hit, yet the depth stays at 50: this crosshair only moves in for
		// something close.
		Assert.Equal(new Vector3(0.5f, 0.5f, 50), crosshair.transform.position);
		Assert.False(unset.enabled);
		near.active = true;
		Driver.Step(1);
		Assert.Equal(0.8f, crosshair.transform.position.z, 4);
	}

	[Fact]
	public void CrosshairMissileTargetPicksEnemyAhead()
	{
		GUITexture crosshair = null;
		Driver.BuildScene(() => crosshair = PropRigs.MissileCrosshair(MainCamera().transform).crosshair);
		Driver.Step(1);
		// (-1000, -1000, -1000) is the position expected while no enemy is picked.
		Assert.Equal(new Vector3(-1000, -1000, -1000), crosshair.transform.position);
		GameObject tank = Obj("Tank ahead", new Vector3(0, 0, 20)), aside = Obj("Soldier aside", new Vector3(10, 0, 5));
		tank.tag = aside.tag = "Enemy";
		// This enemy, 0.5 ahead, must not be picked; the tank 20 straight ahead is expected to win
		// over the soldier 10 to the side.
		Obj("Soldier too close", new Vector3(0, 0, 0.5f)).tag = "Enemy";
		Driver.Step(1);
		Assert.Equal(new Vector3(0.5f, 0.5f, 20), crosshair.transform.position);
		// Behind the camera no enemy scores, and the crosshair is hidden again.
		tank.transform.position = new Vector3(0, 0, -20);
		// Untagging the side soldier leaves only the tank behind the camera and the enemy that is
		// too close.
		aside.tag = "Untagged";
		Driver.Step(1);
		Assert.Equal(new Vector3(-1000, -1000, -1000), crosshair.transform.position);
	}

	[Fact]
	public void AimOffscreenAimsWhileUnseen()
	{
		Camera cam = null; AimOffscreen aim = null; Transform gun = null;
		Driver.BuildScene(() => {
			cam = MainCamera();
			var enemy = Obj("Enemy", new Vector3(0, 0, 10));
			enemy.AddComponent<MeshRenderer>();
			gun = Obj("Gun", new Vector3(0, 1, 10)).transform;
			gun.parent = enemy.transform;
			aim = PropRigs.OffscreenAim(enemy.transform, gun);
		});
		Driver.Step(1);
		// Turned 180 degrees, the camera no longer sees the enemy; with no target yet the gun is
		// expected to keep its identity rotation.
		cam.transform.rotation = Quaternion.Euler(0, 180, 0);
		Driver.Step(2);
		Assert.Equal(Quaternion.identity, gun.localRotation);
		aim.target = Obj("Friend", new Vector3(10, 1, 10)).transform;
		Driver.Step(1);
		// The friend at (10, 1, 10) lies exactly +x of the gun at (0, 1, 10), so the gun should
		// point right to within 2 degrees.
		Assert.True(Vector3.Angle(gun.forward, Vector3.right) < 2f);
		cam.transform.rotation = Quaternion.identity;
		Driver.Step(1);
		// Once the enemy is in view again, the gun's local rotation is expected back at identity.
		Assert.Equal(Quaternion.identity, gun.localRotation);
	}

	// The turret turns toward a Player it sees within range, and plays its detection sound once; a wall or
	// the distance hides the player.
	[Theory]
	[InlineData(10f, false, true)]
	[InlineData(10f, true, false)]
	[InlineData(60f, false, false)]
	public void SentryGunTurnsToSeenPlayer(float distance, bool wall, bool seen)
	{
		Transform head = null;
		Driver.BuildScene(() => {
			var turret = Obj("Sentry");
			var source = turret.AddComponent<AudioSource>();
			source.playOnAwake = false;
			head = Obj("Head", new Vector3(0, 1, 0)).transform;
			head.parent = turret.transform;
			var sentry = turret.AddComponent<SentryGun>();
			sentry.rotationObject = head;
			sentry.lookFrom = head;
			sentry.detectionSound = new AudioClip("sentry alert", 0.5f);
			// The player stands along (0.6, 0, 1) from the head at (0, 1, 0): at (6, 1, 10) for
			// distance 10 and at (36, 1, 60) for 60.
			Rigs.Box("Player", new Vector3(0.6f * distance, 1, distance), new Vector3(1, 2, 1), false).tag = "Player";
			// At z 5 the sight line to the player at distance 10 passes x 3, inside this wall's
			// 20-wide span, so the wall blocks it.
			if (wall) Rigs.Box("Wall", new Vector3(0, 1, 5), new Vector3(20, 4, 0.5f), false);
		});
		Driver.Step(10);
		float angle = Vector3.Angle(head.forward, new Vector3(0.6f, 0, 1));
		if (seen) Assert.InRange(angle, 10f, 25f);
		else Assert.Equal(31f, angle, 0);
		Assert.Equal(seen ? "sentry alert" : "", string.Join(",", Driver.Played));
	}

	[Fact]
	public void UnderwaterEffectsSwitchAtWaterLine()
	{
		Camera cam = null; UnderwaterEffects water = null; GameObject birds = null;
		Color deep = new Color(0f, 0.2f, 0.4f, 1f);
		Driver.BuildScene(() => {
			// The camera starts at y 1 and later moves to y -1, crossing the water line in
			// between.
			cam = MainCamera(new Vector3(0, 1, 0));
			cam.gameObject.AddComponent<AudioSource>().playOnAwake = false;
			birds = Obj("Birds");
			water = Obj("Water").AddComponent<UnderwaterEffects>();
			water.waterSurface = Obj("Surface").AddComponent<MeshRenderer>();
			water.underwaterSurface = Obj("Surface from below").AddComponent<MeshRenderer>();
			water.uAudio = new AudioClip("underwater", 2f);
			water.aAudio = new AudioClip("wind", 2f);
			water.aAudioObject = birds;
			water.uColor = deep;
		});
		Driver.Step(1);
		Assert.False(water.belowWater);
		Assert.Equal("wind", cam.audio.clip.name);
		Assert.True(cam.audio.isPlaying && cam.audio.loop);
		Assert.True(birds.active && water.waterSurface.enabled && !water.underwaterSurface.enabled);
		cam.transform.position = new Vector3(0, -1, 0);
		Driver.Step(1);
		Assert.True(water.belowWater);
		Assert.Equal("underwater", cam.audio.clip.name);
		// Underwater the fog is expected at density 0.05 with uColor as its colour; on surfacing
		// the density goes back to 0.01.
		Assert.Equal(0.05f, RenderSettings.fogDensity);
		Assert.Equal(deep, RenderSettings.fogColor);
		Assert.True(!birds.active && !water.waterSurface.enabled && water.underwaterSurface.enabled);
		cam.transform.position = new Vector3(0, 1, 0);
		Driver.Step(1);
		Assert.Equal(0.01f, RenderSettings.fogDensity);
		// One clip is played for each switch: wind at the start, underwater on going down, wind
		// again on coming up.
		Assert.Equal(new[] { "wind", "underwater", "wind" }, Driver.Played);
		Assert.DoesNotContain(Driver.Log, line => line.Contains("Exception"));
	}
}
