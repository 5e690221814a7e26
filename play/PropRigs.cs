// Builders of the props, sound sources, HUD extras and crosshairs (W17, F13–F15, W10, P17, P18) that Level02 shows,
// shared by the start program's scenes and the tests. Art is blank: sounds and textures are named placeholders.
using UnityEngine;

public static class PropRigs
{
	// Level02's props and HUD extras: a flickering lamp, the exit sign, a spinning health pack, crates that sound (one
	// beside a bush), a gas barrel whose blast walls stop, ambience, a silent generator, fog, the FPS counter (key 0), a
	// vignette, the Resume button while paused, the crosshairs, and a friend (patrolling by the south wall till it sees
	// the player) whose gun aims at its target while unseen.
	public static void Level02(GameObject player)
	{
		Lamp("Lamp", new Vector3(0f, 2.8f, 14f), true);
		Billboard("Exit sign", new Vector3(0f, 2.5f, 12f));
		SpinningPickup(PickupType.Health, new Vector3(8f, 0.5f, 5f), 10);
		SoundCrate(new Vector3(-8.5f, 0.5f, 9f));
		Rigs.Box("Bush", new Vector3(-8.5f, 0.5f, 12f), new Vector3(1.5f, 1f, 1f), true).tag = "SmallThing";
		TriggerSoundCrate("Crate by the bush", new Vector3(-6.5f, 0.5f, 12f));
		GasBarrel(new Vector3(-5f, 0.6f, 13.5f));
		Ambience(new Vector3(0f, 3f, 5f), 5f, new AudioClip("wind", 4f), new AudioClip("birds", 3f));
		RestartingSource("Generator", new Vector3(-8.5f, 0.5f, -4f));
		Fog(0.02f, 16.5f, 60f);
		FpsCounter();
		Overlay("Vignette", 128, 96, false, null);
		ResumeButton(Rigs.EnsureGame());
		int mask = Physics.DefaultRaycastLayers & ~(1 << Rigs.PlayerLayer);
		CameraAimTargets cam = player.GetComponentInChildren<CameraAimTargets>();
		Transform weapons = player.GetComponentInChildren<PlayerWeapons>().transform;
		GunCrosshair(weapons, mask);
		FixedCrosshair(weapons, cam.distanceFrom, mask);
		MissileCrosshair(cam.transform);
		FriendlyAI friend = AiRigs.Friend(new Vector3(-3f, 0f, -3f));
		AiRigs.Waypoints("Shared", 2f, new Vector3(-3f, 0f, -3f), new Vector3(-8f, 0f, -3f));
		OffscreenAim(friend.transform.Find("Skin"), friend.GetComponentInChildren<BulletMachineGun>().transform);
	}

	// A lamp that flickers now and then, buzzing (or not) during a flicker.
	public static FlickeringLight Lamp(string name, Vector3 position, bool buzzing)
	{
		GameObject go = Rigs.Obj(name, null, position);
		go.AddComponent<Light>();
		go.AddComponent<AudioSource>().playOnAwake = false;
		FlickeringLight flicker = go.AddComponent<FlickeringLight>();
		flicker.sounds = buzzing ? new AudioClip[] { Rigs.Sound("buzz") } : new AudioClip[0];
		return flicker;
	}

	// An explosion's flash: a light that fades out after a moment.
	public static Light Flash(Transform parent, float intensity)
	{
		Light light = Rigs.Obj("Flash", parent, Vector3.zero).AddComponent<Light>();
		light.intensity = intensity;
		light.gameObject.AddComponent<FadeLight>().delay = 0.1f;
		return light;
	}

	// A pickup that spins while it is seen.
	public static ObjectRotator SpinningPickup(PickupType type, Vector3 position, int amount)
	{
		GameObject go = Rigs.PickupAt(type, position, amount);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<ObjectRotator>();
	}

	// A sign that turns to the camera while it is seen.
	public static PropEffectsLookAt Billboard(string name, Vector3 position)
	{
		GameObject go = Rigs.Obj(name, null, position);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<PropEffectsLookAt>();
	}

	// A loose crate that thumps when it lands and scrapes while it slides.
	public static OnCollisionSound SoundCrate(Vector3 position)
	{
		GameObject go = Rigs.Obj("Crate", null, position);
		go.AddComponent<BoxCollider>();
		OnCollisionSound sound = go.AddComponent<OnCollisionSound>();
		sound.hitSound = Clips("hit");
		sound.weakHitSound = Clips("weak hit");
		sound.moveSound = Clips("slide");
		return sound;
	}

	// A loose body that sounds when it passes through triggers (bushes) at speed.
	public static OnTriggerSound TriggerSoundCrate(string name, Vector3 position)
	{
		GameObject go = Rigs.Obj(name, null, position);
		go.AddComponent<BoxCollider>();
		OnTriggerSound sound = go.AddComponent<OnTriggerSound>();
		sound.hitSound = Clips("hit");
		sound.weakHitSound = Clips("weak hit");
		sound.moveSound = Clips("slide");
		return sound;
	}

	// Background sounds played one after another from fromStartDelay on (a null clip is a pause).
	public static AmbienceRandomSound Ambience(Vector3 position, float fromStartDelay, params AudioClip[] clips)
	{
		GameObject go = Rigs.Obj("Ambience", null, position);
		go.AddComponent<AudioSource>();
		AmbienceRandomSound ambience = go.AddComponent<AmbienceRandomSound>();
		ambience.clips = clips;
		ambience.fromStartDelay = fromStartDelay;
		return ambience;
	}

	// A silent sound source whose attenuation is restored (a new source) when its range shrinks.
	public static ForcedAudioSourceRestart RestartingSource(string name, Vector3 position)
	{
		GameObject go = Rigs.Obj(name, null, position);
		AudioSource source = go.AddComponent<AudioSource>();
		source.volume = 0.7f;
		source.minDistance = 2f;
		source.maxDistance = 40f;
		return go.AddComponent<ForcedAudioSourceRestart>();
	}

	// The scene's fog, thickening for a while fromStartDelay seconds after the start.
	public static OnStartFog Fog(float density, float fromStartDelay, float fogTime)
	{
		RenderSettings.fogDensity = density;
		OnStartFog fog = Rigs.Obj("Fog event", null, Vector3.zero).AddComponent<OnStartFog>();
		fog.fromStartDelay = fromStartDelay;
		fog.fogTime = fogTime;
		return fog;
	}

	// The frame counter in the top right corner, toggled with the 0 key.
	public static FramesPerSecond FpsCounter()
	{
		GameObject go = Rigs.Obj("FPS counter", null, new Vector3(0.9f, 0.9f, 0f));
		go.AddComponent<HideGuiWhenPaused>();
		go.AddComponent<GUIText>();
		return go.AddComponent<FramesPerSecond>();
	}

	// A screen overlay fitted to the screen (inscribed or covering), shown only for onlyCamera if one is given.
	public static FullscreenGUITexture Overlay(string name, int width, int height, bool inscribed, Camera onlyCamera)
	{
		FullscreenGUITexture full = Image(name, width, height).gameObject.AddComponent<FullscreenGUITexture>();
		full.inscribed = inscribed;
		full.onlySpecificCamera = onlyCamera;
		return full;
	}

	// The Resume button, enabled only while the game is paused; it sends InGameMenu to the GameStatus.
	public static EnableWhenPaused ResumeButton(GameStatus game)
	{
		GUIButton resume = Rigs.Obj("Resume button", null, Vector3.zero).AddComponent<GUIButton>();
		resume.text = "Resume";
		resume.y = 0.85f;
		resume.buttonWidth = 128f;
		resume.showWhenPaused = true;
		resume.target = game.gameObject;
		resume.enabled = false;
		EnableWhenPaused when = resume.gameObject.AddComponent<EnableWhenPaused>();
		when.target = resume;
		return when;
	}

	// A gas barrel that explodes at the first hit; walls shield from its blast (DetonatorDamageCheckVisibility).
	public static DamageReceiver GasBarrel(Vector3 position)
	{
		GameObject go = Rigs.Obj("Gas barrel", null, position);
		go.tag = "Metal";
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Rigidbody>();
		DamageReceiver receiver = go.AddComponent<DamageReceiver>();
		receiver.maximumHitPoints = 10f;
		GameObject blast = new GameObject("Gas explosion");
		blast.AddComponent<DetonatorDamageCheckVisibility>();
		blast.AddComponent<TimedObjectDestructor>().timeOut = 2f;
		Flash(blast.transform, 4f);
		Driver.MarkPrefab(blast);
		receiver.explosion = blast.transform;
		return receiver;
	}

	// A character's off-screen aim: while body's renderer is unseen, aimObject points at the AI's target.
	public static AimOffscreen OffscreenAim(Transform body, Transform aimObject)
	{
		AimOffscreen aim = body.gameObject.AddComponent<AimOffscreen>();
		aim.aimObject = aimObject;
		return aim;
	}

	// A crosshair that marks what the gun (from) points at, or its range.
	public static CrosshairRayCast GunCrosshair(Transform from, int mask)
	{
		CrosshairRayCast cross = from.gameObject.AddComponent<CrosshairRayCast>();
		cross.crosshair = Image("Gun crosshair", 32, 32);
		cross.raycastMask = mask;
		return cross;
	}

	// A crosshair at the fixed range, unless something is closer than 1 m to distanceFrom.
	public static CrosshairFixedRayCast FixedCrosshair(Transform from, Transform distanceFrom, int mask)
	{
		CrosshairFixedRayCast cross = from.gameObject.AddComponent<CrosshairFixedRayCast>();
		cross.crosshair = Image("Fixed crosshair", 32, 32);
		cross.distanceFrom = distanceFrom;
		cross.raycastMask = mask;
		return cross;
	}

	// A missile lock marker on the enemy most ahead of from.
	public static CrosshairMissileTarget MissileCrosshair(Transform from)
	{
		CrosshairMissileTarget cross = from.gameObject.AddComponent<CrosshairMissileTarget>();
		cross.crosshair = Image("Missile lock", 32, 32);
		return cross;
	}

	// A HUD image at the screen centre, hidden with the rest of the HUD.
	static GUITexture Image(string name, int width, int height)
	{
		GameObject go = Rigs.Obj(name, null, new Vector3(0.5f, 0.5f, 0f));
		go.transform.localScale = Vector3.zero;   // sized by its pixel inset alone
		go.AddComponent<HideGuiWhenPaused>();
		GUITexture image = go.AddComponent<GUITexture>();
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		image.texture = texture;
		image.pixelInset = new Rect(-width * 0.5f, -height * 0.5f, width, height);
		return image;
	}

	static AudioClip[] Clips(string name)
	{
		return new AudioClip[] { Rigs.Sound(name) };
	}
}
