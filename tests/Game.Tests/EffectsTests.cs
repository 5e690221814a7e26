// Props, sounds, HUD text and fades, time, fog, outfits, explosions and flying barrels (W17, F15, F14, F13,
// DidPause, A10, W10, W11), each in a scene built as the start program builds one (the props by PropRigs, as Level02 has them).
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a small scene or loads Level02, steps frames and checks values, the screen
/// dump, the log or Driver.Played; Obj and MainCamera are shared with CrosshairTests.
/// </summary>
public class EffectsTests : SceneTest
{
	/// <summary>
	/// Creates an empty named object, placed at the origin unless a position is given.
	/// </summary>
	internal static GameObject Obj(string name, Vector3 position = default(Vector3))
	{
		var go = new GameObject(name);
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// The MainCamera tag is what makes this camera the one Camera.main returns.
	/// </summary>
	internal static Camera MainCamera(Vector3 position = default(Vector3))
	{
		var go = Obj("Main Camera", position);
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}

	static Player Level02()
	{
		// Two steps give the loaded scene's objects their start before the Player is looked up.
		Driver.LoadScene("Level02");
		Driver.Step(2);
		return (Player)Object.FindObjectOfType(typeof(Player));
	}

	[Fact]
	public void FadeLightDimsThenSwitchesOff()
	{
		Light lamp = null; FadeLight bare = null;
		Driver.BuildScene(() => {
			lamp = PropRigs.Flash(null, 2f);
			bare = Obj("No light").AddComponent<FadeLight>();
		});
		Driver.Step(15);
		// After 15 steps the intensity is expected partway down from the starting 2.
		Assert.InRange(lamp.intensity, 1.1f, 1.35f);
		// A FadeLight on an object without a Light is expected to destroy itself; Unity's
		// overloaded == reports a destroyed component as null.
		Assert.True(bare == null);
		Driver.Step(25);
		Assert.False(lamp.enabled);
		lamp.GetComponent<FadeLight>().enabled = false;
		// Disabling the FadeLight is expected to put the intensity back to 2 at once.
		Assert.Equal(2f, lamp.intensity);
	}

	[Fact]
	public void FlickeringLightScalesColourAndSound()
	{
		FlickeringLight flicker = null, silent = null;
		Driver.BuildScene(() => {
			flicker = PropRigs.Lamp("Lamp", Vector3.zero, true);
			silent = PropRigs.Lamp("Lamp without sounds", Vector3.zero, false);
			foreach (var light in new[] { flicker, silent })
			{
				// Base 0.5 and amplitude 0.25 give the red range 0.25 to 0.75 checked below;
				// probabilities of 1 make flicker and sound happen on every step.
				light.@base = 0.5f; light.amplitude = 0.25f;
				light.flickeringProbability = light.soundProbability = 1f;
			}
		});
		Driver.Step(1);
		Assert.InRange(flicker.light.color.r, 0.25f, 0.75f);
		// Only the lamp given sounds plays its buzz clip.
		Assert.Equal(new[] { "buzz" }, Driver.Played);
		flicker.soundProbability = silent.soundProbability = 0f;
		Driver.Step(1);
		// With sound probability 0 the sounding lamp is muted, while the silent lamp keeps volume
		// 1.
		Assert.Equal(0f, flicker.audio.volume);
		Assert.Equal(1f, silent.audio.volume);
		flicker.flickeringProbability = 0f;
		Driver.Step(1);
		// With flicker probability 0 the red channel returns to a steady 1.
		Assert.Equal(1f, flicker.light.color.r);
	}

	[Fact]
	public void ObjectRotatorSpinsOnlyWhileSeen()
	{
		ObjectRotator rotator = null;
		Driver.BuildScene(() => {
			MainCamera();
			rotator = PropRigs.SpinningPickup(PickupType.Health, new Vector3(0, 0, 10), 10);
		});
		Driver.Step(10);
		// 9 degrees after 10 steps is 0.9 per step.
		Assert.Equal(9f, rotator.transform.eulerAngles.y, 2);
		rotator.transform.position = new Vector3(0, 0, -10);
		Driver.Step(5);
		Assert.False(rotator.enabled);
		// 9.9 means it turned one more step behind the camera before stopping, and the 10.8 below
		// means one of the next two steps turned it again.
		Assert.Equal(9.9f, rotator.transform.eulerAngles.y, 2);
		rotator.transform.position = new Vector3(0, 0, 10);
		Driver.Step(2);
		Assert.Equal(10.8f, rotator.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void PropEffectsLookAtOnlyWhileSeen()
	{
		Camera cam = null; Transform prop = null;
		Driver.BuildScene(() => {
			cam = MainCamera();
			prop = PropRigs.Billboard("Exit sign", new Vector3(3, 0, 10)).transform;
		});
		Driver.Step(1);
		// Facing the camera at the origin means pointing along minus the prop's position.
		Assert.True(Vector3.Angle(prop.forward, -prop.position) < 0.1f);
		prop.position = new Vector3(0, 0, -10);
		Driver.Step(1);
		Quaternion hidden = prop.rotation;
		cam.transform.position = new Vector3(5, 0, 0);
		Driver.Step(2);
		Assert.False(prop.GetComponent<PropEffectsLookAt>().enabled);
		// Moving the camera while the prop is out of view must leave the prop's rotation
		// unchanged.
		Assert.Equal(0f, Quaternion.Angle(hidden, prop.rotation), 3);
	}

	// Impacts faster than 2 m/s sound, on a SmallThing with the weak clip; a soft landing is silent.
	[Theory]
	[InlineData("Untagged", 1.5f, "hit")]
	[InlineData("SmallThing", 1.5f, "weak hit")]
	[InlineData("Untagged", 0.1f, null)]
	public void OnCollisionSoundByTagAndImpact(string floorTag, float dropHeight, string expected)
	{
		Driver.BuildScene(() => {
			Rigs.Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20), false).tag = floorTag;
			// A 1.5 m free fall reaches about 5.4 m/s (√(2·9.81·1.5)), above the 2 m/s threshold;
			// 0.1 m gives about 1.4 m/s, below it.
			PropRigs.SoundCrate(new Vector3(0, 0.5f + dropHeight, 0));
		});
		Driver.Step(40);
		Assert.Equal(expected ?? "", string.Join(",", Driver.Played));
	}

	[Fact]
	public void OnCollisionSoundSlidesAndPauses()
	{
		OnCollisionSound crate = null;
		Driver.BuildScene(() => {
			Rigs.Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), false);
			crate = PropRigs.SoundCrate(new Vector3(0, 0.5f, 0));
			crate.audio.volume = 0.8f;
		});
		Driver.Step(5);
		Assert.False(crate.audio.isPlaying);
		crate.rigidbody.velocity = new Vector3(3, 0, 0);
		Driver.Step(3);
		Assert.True(crate.audio.isPlaying && crate.audio.loop);
		Assert.Equal("slide", crate.audio.clip.name);
		// 0.4 is half the volume of 0.8 set at build time.
		Assert.Equal(0.4f, crate.audio.volume, 4);
		crate.rigidbody.velocity = Vector3.zero;
		Driver.Step(2);
		Assert.False(crate.audio.isPlaying);
		// A crate that starts at rest on the floor plays no hit, only the slide.
		Assert.Equal(new[] { "slide" }, Driver.Played);
	}

	// The body's own speed decides; it touches no solid, so its slide sound never starts.
	[Theory]
	[InlineData("Untagged", 5f, "hit")]
	[InlineData("SmallThing", 5f, "weak hit")]
	[InlineData("SmallThing", 1f, null)]
	public void OnTriggerSoundByOwnSpeed(string triggerTag, float speed, string expected)
	{
		Driver.BuildScene(() => {
			// The bush is the trigger box, 2 ahead on the path of the barrel, which flies along +z
			// without gravity.
			Rigs.Box("Bush", new Vector3(0, 0, 2), new Vector3(2, 2, 1), true).tag = triggerTag;
			var barrel = PropRigs.TriggerSoundCrate("Barrel", Vector3.zero).rigidbody;
			barrel.useGravity = false;
			barrel.velocity = new Vector3(0, 0, speed);
		});
		Driver.Step(50);
		Assert.Equal(expected ?? "", string.Join(",", Driver.Played));
	}

	[Fact]
	public void AmbienceRandomSoundPlaysAfterDelay()
	{
		AudioSource source = null;
		// A fixed seed makes the random delays repeat from run to run.
		Driver.Seed(3);
		Driver.BuildScene(() => source = PropRigs.Ambience(Vector3.zero, 0.5f, new AudioClip("crickets", 1f), null).audio);
		Driver.Step(20);
		Assert.Empty(Driver.Played);
		Driver.Step(150);
		Assert.False(source.loop);
		Assert.True(Driver.Played.Count >= 2);
		Assert.All(Driver.Played, name => Assert.Equal("crickets", name));
		// Disabled and enabled again, it plays one loop, not a second beside the first.
		AmbienceRandomSound ambience = source.GetComponent<AmbienceRandomSound>();
		ambience.clips = new[] { new AudioClip("crickets", 1f) };
		ambience.fromStartDelay = 0f;
		ambience.enabled = false;
		ambience.enabled = true;
		Driver.Played.Clear();
		Driver.Step(149);
		// With no start delay and one clip, three plays are expected in 149 steps, as there would
		// be more if a second loop ran alongside the first.
		Assert.Equal(3, Driver.Played.Count);
	}

	[Fact]
	public void ForcedAudioSourceRestartOnShrink()
	{
		GameObject corpse = null;
		Driver.BuildScene(() => corpse = PropRigs.RestartingSource("Corpse", Vector3.zero).gameObject);
		var first = corpse.audio;
		first.maxDistance = 100f;
		Driver.Step(2);
		Assert.Same(first, corpse.audio);
		first.maxDistance = 10f;
		Driver.Step(2);
		var now = corpse.audio;
		Assert.NotSame(first, now);
		// The replacement source gets volume 0.7, min distance 2 and max distance 40, not the 10
		// set on the old one.
		Assert.Equal(new[] { 0.7f, 2f, 40f }, new[] { now.volume, now.minDistance, now.maxDistance });
		// Exactly one replacement is logged, because the first two steps at max distance 100 kept
		// the source.
		Assert.Single(Driver.Log, line => line.Contains("Audio replaced on Corpse 1 times"));
	}

	[Fact]
	public void SlowMoKeysEaseTimeAndPitch()
	{
		SlowMo slowMo = null; AudioSource music = null;
		Driver.BuildScene(() => {
			slowMo = Obj("GameStatus").AddComponent<SlowMo>();
			music = Obj("Music").AddComponent<AudioSource>();
		});
		// Four presses bring the multiplier to 0.125; the time scale eases toward it, so after 60
		// more steps it is still between 0.125 and 0.6, with the music's pitch following it.
		for (int i = 0; i < 4; i++) { Driver.Press("[-]"); Driver.Step(1); }
		Assert.Equal(0.125f, slowMo.timeMultiplier);
		Driver.Step(60);
		Assert.InRange(Time.timeScale, 0.125f, 0.6f);
		Assert.Equal(Time.timeScale, music.pitch);
		for (int i = 0; i < 4; i++) { Driver.Press("[+]"); Driver.Step(1); }
		Assert.Equal(1f, slowMo.timeMultiplier);
		Driver.Step(300);
		// After the [+] presses and 300 steps, time and pitch are back at exactly 1.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, music.pitch);
	}

	[Fact]
	public void FramesPerSecondToggledCounter()
	{
		GUIText text = null;
		Driver.BuildScene(() => {
			text = PropRigs.FpsCounter().guiText;
			text.text = "stale";
		});
		Driver.Step(30);
		// The counter starts hidden, so the stale text is cleared.
		Assert.Equal("", text.text);
		Driver.Press("0");
		Driver.Step(30);
		// Pressing 0 shows the counter, which reads 50.00 in the dump.
		Assert.Contains("guitext \"50.00\"", Driver.ScreenDump());
		Driver.Press("0");
		Driver.Step(1);
		Assert.Equal("", text.text);
	}

	[Fact]
	public void OnStartFogKeepsFogThroughDelay()
	{
		Driver.BuildScene(() => PropRigs.Fog(0.02f, 0.5f, 1f));
		// For the first 20 steps the density is expected to hold at 0.02, then reach 0.12 after 53
		// and be back at 0.02 after 113.
		Driver.Step(20);
		Assert.True(RenderSettings.fog);
		Assert.Equal(0.02f, RenderSettings.fogDensity);
		Driver.Step(33);
		Assert.Equal(0.12f, RenderSettings.fogDensity, 3);
		Driver.Step(60);
		Assert.Equal(0.02f, RenderSettings.fogDensity, 3);
	}

	[Fact]
	public void TimedFadeTextShowsAndFadesInfo()
	{
		var player = Level02();
		var info = player.playerGUI.infoTextGUI.GetComponent<TimedFadeText>();
		info.liveTime = 0.2f; info.fadeTime = 0.2f;
		var bare = Obj("Bare text");
		bare.AddComponent<GUIText>().material = null;
		// A TimedFadeText on a GUIText with no material is expected to switch itself off and log
		// the reason.
		Assert.False(bare.AddComponent<TimedFadeText>().enabled);
		Assert.Contains(Driver.Log, line => line.Contains("requires a material"));
		player.SendMessage("InfoText", "Door locked");
		Driver.Step(5);
		Assert.Contains("guitext \"Door locked\"", Driver.ScreenDump());
		Driver.Step(10);
		// Midway through the fade the alpha lies between 0.05 and 0.95.
		Assert.InRange(info.guiText.material.color.a, 0.05f, 0.95f);
		Driver.Step(15);
		Assert.Equal("", info.guiText.text);
		// When the fade ends the text is cleared and the alpha reset to 1, ready for the next
		// message.
		Assert.Equal(1f, info.guiText.material.color.a);
	}

	[Fact]
	public void FadeGUITextureShowsOxygenBar()
	{
		var player = Level02();
		var bar = player.playerGUI.oxigenGUI;
		Assert.Equal(0f, bar.color.a);
		player.playerHealth.oxigenAmount = 0f;
		Driver.Step(30);
		// With no oxygen left the bar, at alpha 0 until then, shows at about half alpha after 30
		// steps and has faded out again by 150.
		Assert.InRange(bar.color.a, 0.49f, 0.53f);
		Driver.Step(120);
		Assert.True(bar.color.a <= 0.001f);
	}

	[Fact]
	public void FullscreenGUITextureFitsScreen()
	{
		Driver.BuildScene(() => {
			MainCamera();
			PropRigs.Overlay("Inscribed", 64, 32, true, null);
			PropRigs.Overlay("Covering", 64, 32, false, null);
			PropRigs.Overlay("Other camera", 64, 32, false, Obj("Cutscene camera").AddComponent<Camera>());
		});
		Driver.Step(3);
		string screen = Driver.ScreenDump();
		// The screen is 1024x768: the 2:1 overlay fitted inside it is 1024x512, centred at y
		// (768-512)/2 = 128.
		Assert.Contains("guitexture <Inscribed> (0,128,1024,512)", screen);
		// Covering the screen, the overlay is 768 tall and so 1536 wide, shifted left by
		// (1536-1024)/2 = 256.
		Assert.Contains("guitexture <Covering> (-256,0,1536,768)", screen);
		// An overlay bound to another camera is not drawn for the main camera.
		Assert.DoesNotContain("Other camera", screen);
	}

	[Fact]
	public void EnableWhenPausedFollowsPause()
	{
		GameObject menu = null;
		Driver.BuildScene(() => menu = PropRigs.ResumeButton(Rigs.Game()).gameObject);
		// Time is stopped before DidPause is sent, as it would be in a pause.
		Time.timeScale = 0f;
		menu.SendMessage("DidPause", true);
		Driver.Step(1);
		Assert.Contains("\"Resume\"", Driver.ScreenDump());
		menu.SendMessage("DidPause", false);
		Driver.Step(1);
		Assert.False(menu.GetComponent<GUIButton>().enabled);
		Assert.DoesNotContain("Resume", Driver.ScreenDump());
	}

	[Fact]
	public void HideGuiWhenPausedHidesHud()
	{
		var player = Level02();
		var overlay = Obj("Overlay camera").AddComponent<Camera>();
		overlay.gameObject.AddComponent<HideGuiWhenPaused>();
		// An object with no Camera must take HideGuiWhenPaused without throwing, which the log
		// check at the end confirms.
		Obj("No GUI").AddComponent<HideGuiWhenPaused>();
		player.HideGUI(true);
		Driver.Step(1);
		Assert.DoesNotContain("guitext", Driver.ScreenDump());
		Assert.DoesNotContain("guitexture", Driver.ScreenDump());
		Assert.False(overlay.enabled);
		player.HideGUI(false);
		Driver.Step(1);
		Assert.Contains("guitexture <Health bar>", Driver.ScreenDump());
		Assert.True(overlay.enabled);
		Assert.DoesNotContain(Driver.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void RandomCharacterOnePartPerSlot()
	{
		RandomCharacter outfit = null; GameObject[] faces = null, tops = null;
		Driver.Seed(5);
		Driver.BuildScene(() => {
			var soldier = Obj("Soldier");
			faces = new GameObject[3]; tops = new GameObject[2];
			for (int i = 0; i < 3; i++) (faces[i] = Obj("Face " + i)).transform.parent = soldier.transform;
			for (int i = 0; i < 2; i++) (tops[i] = Obj("Top " + i)).transform.parent = soldier.transform;
			Obj("Helmet").transform.parent = faces[1].transform;
			outfit = soldier.AddComponent<RandomCharacter>();
			outfit.faces = faces;
			outfit.tops = tops;
		});
		Driver.Step(1);
		Assert.Single(faces, f => f.active);
		Assert.Single(tops, t => t.active);
		GameObject face = faces.First(f => f.active);
		// The helmet under the second face is expected to be active only when that face is the one
		// chosen.
		Assert.Equal(face == faces[1], faces[1].transform.GetChild(0).gameObject.active);
		foreach (GameObject f in faces) f.SetActiveRecursively(true);
		outfit.enabled = false;
		outfit.enabled = true;
		// Re-enabling the component brings back the same single face and hides the others again.
		Assert.Equal(new[] { face }, faces.Where(f => f.active));
	}

	[Fact]
	public void RandomMaterialPicksOne()
	{
		Material[] skins = { new Material(), new Material() };
		Material plain = new Material();
		MeshRenderer body = null, empty = null; Projector decal = null;
		Driver.BuildScene(() => {
			body = Obj("Body").AddComponent<MeshRenderer>();
			body.gameObject.AddComponent<RandomMaterial>().materials = skins;
			decal = Obj("Blood").AddComponent<Projector>();
			var forDecal = decal.gameObject.AddComponent<RandomMaterial>();
			forDecal.materialType = MaterialType.ProjectorMaterial;
			forDecal.materials = skins;
			empty = Obj("Plain").AddComponent<MeshRenderer>();
			empty.sharedMaterial = plain;
			empty.gameObject.AddComponent<RandomMaterial>();
		});
		Driver.Step(1);
		Assert.Contains(body.sharedMaterial, skins);
		Assert.Contains(decal.material, skins);
		// A RandomMaterial with no materials leaves the renderer's own material in place.
		Assert.Same(plain, empty.sharedMaterial);
	}

	/// <summary>
	/// Builds a 1000-hit-point target with a box collider and a gravity-free body, so any velocity
	/// comes only from a blast.
	/// </summary>
	static DamageReceiver Target(string name, Vector3 position, int layer)
	{
		var go = Obj(name, position);
		go.layer = layer;
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>().useGravity = false;
		var receiver = go.AddComponent<DamageReceiver>();
		receiver.maximumHitPoints = 1000f;
		return receiver;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DetonatorDamageFallsOff(bool addForce)
	{
		DamageReceiver near = null, far = null, outside = null;
		Driver.BuildScene(() => {
			near = Target("Near barrel", new Vector3(3, 0, 0), 0);
			far = Target("Far barrel", new Vector3(4.5f, 0, 0), 0);
			outside = Target("Outside barrel", new Vector3(7, 0, 0), 0);
			Obj("Explosion").AddComponent<DetonatorDamage>().addForce = addForce;
		});
		Driver.Step(1);
		// Losses of 125 at 3 m and 50 at 4.5 m both fit a drop of 50 per metre reaching zero at
		// 5.5 m, so the barrel at 7 m is untouched.
		Assert.Equal(new[] { 875f, 950f, 1000f }, new[] { near.hitPoints, far.hitPoints, outside.hitPoints });
		Vector3 push = near.rigidbody.velocity;
		// With addForce the near barrel is pushed outward along +x and upward, harder than the far
		// one.
		Assert.Equal(addForce, push.x > 0f && push.y > 0f);
		Assert.Equal(addForce, push.magnitude > far.rigidbody.velocity.magnitude);
		Assert.Equal(Vector3.zero, outside.rigidbody.velocity);
	}

	[Fact]
	public void DetonatorVisibilityWallShields()
	{
		DamageReceiver open = null, covered = null, gas = null;
		Driver.BuildScene(() => {
			open = Target("Open barrel", new Vector3(3, 0, 0), 8);
			covered = Target("Covered barrel", new Vector3(-3, 0, 0), 8);
			Rigs.Box("Wall", new Vector3(-1.5f, 0, 0), new Vector3(0.2f, 4, 4), false);
			gas = PropRigs.GasBarrel(Vector3.zero);
		});
		// Damaging the gas barrel by 30 sets it off.
		gas.ApplyDamage(30f);
		Driver.Step(1);
		Assert.Equal(875f, open.hitPoints);
		// The wall between the blast and the covered barrel cuts its loss from 125 to 7.5 and its
		// push to a tenth.
		Assert.Equal(1000f - 7.5f, covered.hitPoints);
		Assert.True(open.rigidbody.velocity.x > 0f && covered.rigidbody.velocity.x < 0f);
		Assert.Equal(10f, open.rigidbody.velocity.magnitude / covered.rigidbody.velocity.magnitude, 2);
	}

	[Fact]
	public void FlyingBarrelsLaunchAfterDelay()
	{
		Rigidbody barrel = null;
		Driver.BuildScene(() => {
			var go = Obj("Barrel");
			// Turned 90 degrees about y, the barrel faces +x, so the launch is expected along x at
			// 15 with nothing along z.
			go.transform.rotation = Quaternion.Euler(0, 90, 0);
			barrel = go.AddComponent<Rigidbody>();
			barrel.useGravity = false;
			go.AddComponent<FlyingBarrels>().fromStartDelay = 0.2f;
		});
		Driver.Step(5);
		// No velocity is expected during the 0.2 start delay.
		Assert.Equal(Vector3.zero, barrel.velocity);
		Driver.Step(10);
		Assert.Equal(15f, barrel.velocity.x, 3);
		Assert.Equal(0f, barrel.velocity.z, 3);
	}
}
