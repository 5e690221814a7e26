// Builders of the third-person player and of water: the rig TPSAnimation expects, water surfaces, floating
// bodies and blood. Art is blank, as in Rigs.
using UnityEngine;

public static partial class Rigs
{
	// The third-person player sits on its own layer, so the camera's aim rays pass its body.
	public const int PlayerLayer = 8;

	// Root (controller, motor, Player, TPSAnimation, Animation, legs, head look, arm IK, footprints, water), the
	// model tagged Player (created first: TPSAnimation eases the first object tagged Player), its bones from the
	// hips up, the orbiting camera, and the first person's weapons in the right hand.
	public static GameObject TpsPlayer(Vector3 position)
	{
		GameObject model = Obj("Model", null, Vector3.zero);
		model.tag = "Player";
		GameObject root = Obj("Player", null, position);
		root.tag = "Player";
		root.layer = PlayerLayer;
		model.transform.parent = root.transform;
		model.transform.localPosition = new Vector3(0f, 1f, 0f);
		Controller(root);
		root.AddComponent<CharacterMotor>();
		Player player = root.AddComponent<Player>();
		TPSAnimation tps = root.AddComponent<TPSAnimation>();
		Animation anim = root.AddComponent<Animation>();
		LegAnimator legs = root.AddComponent<LegAnimator>();
		LegController legControl = root.AddComponent<LegController>();
		HeadLookController headLook = root.AddComponent<HeadLookController>();
		HeadLook look = root.AddComponent<HeadLook>();
		ArmIK armIK = root.AddComponent<ArmIK>();
		AudioSource voice = root.AddComponent<AudioSource>();
		FootPrints prints = root.AddComponent<FootPrints>();
		Transform dropPosition = Obj("DropPosition", root.transform, new Vector3(0f, 1.2f, 1f)).transform;

		Transform spine = Obj("Spine", model.transform, new Vector3(0f, 0.2f, 0f)).transform;
		Transform neck = Obj("Neck", spine, new Vector3(0f, 0.5f, 0f)).transform;
		Transform head = Obj("Head", neck, new Vector3(0f, 0.15f, 0f)).transform;
		MeshRenderer headMesh = head.gameObject.AddComponent<MeshRenderer>();
		Transform[] leftArm = ArmBones("Left", spine, -0.2f);
		Transform[] rightArm = ArmBones("Right", spine, 0.2f);
		legControl.legs = new LegController.Leg[] { Leg("LeftFoot", root.transform, -0.15f), Leg("RightFoot", root.transform, 0.15f) };

		tps.spine = spine;
		tps.tpsAnims = new TPSAnims[] { TpsAnims("hands", "hands", false), TpsAnims("rifle", "rifle", true),
			TpsAnims("pistol", "pistol", true), TpsAnims("scope", "rifle", true), TpsAnims("launcher", "rifle", true) };
		legs.motions = Motions("hands stand", "hands crouch", "rifle stand", "rifle aim", "rifle fire", "rifle crouch",
			"rifle crouch aim", "rifle crouch fire", "pistol stand", "pistol aim", "pistol fire", "pistol crouch",
			"pistol crouch aim", "pistol crouch fire");
		tps.tpsJumping.jumpingAnimation = AddClip(anim, "jump", 1f);
		tps.tpsJumping.jumpingSound = Sound("land");
		tps.tpsIdle.idleAnimations = new AnimationClip[] { new AnimationClip("idle look", 3f), new AnimationClip("idle stretch", 4f) };
		tps.tpsIdle.idleSounds = new AudioClip[] { Sound("idle hum"), Sound("idle yawn") };
		tps.deactivateAnimation = new AnimationClip("deactivate", 1f);
		tps.ladderClimbAnimation = AddClip(anim, "climb", 1f);
		tps.slidingAnimation = AddClip(anim, "slide", 1f);

		headLook.segments = new BendingSegment[] { Segment(spine, neck, true), Segment(neck, head, false) };
		headLook.nonAffectedJoints = new NonAffectedJoints[0];
		look.head = head;
		IKArm left = new IKArm();
		left.upperArm = leftArm[0];
		left.forearm = leftArm[1];
		left.hand = leftArm[2];
		armIK.arms = new IKArm[] { left };

		Steps(prints, voice);
		prints.runSounds = new AudioClip[0];
		prints.soundLayers = Physics.DefaultRaycastLayers & ~(1 << PlayerLayer);
		prints.footprintLayers = Physics.DefaultRaycastLayers & ~(1 << PlayerLayer);
		prints.bloodFootprintL = Print("Blood print L");
		prints.bloodFootprintR = Print("Blood print R");
		prints.waterFootprintL = Print("Water print L");
		prints.waterFootprintR = Print("Water print R");
		WaterEffects(Obj("Water interactions", root.transform, Vector3.zero).AddComponent<WaterInteractions>());

		GameObject cam = Obj("Camera", root.transform, new Vector3(0.4f, 1.6f, -3f));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<PauseMenuEffect>();
		TPSCamera tpsCam = cam.AddComponent<TPSCamera>();
		tpsCam.startThirdPerson = true;
		tpsCam.firstPersonPoint = head;
		tpsCam.headRenderers = new Renderer[] { headMesh };
		CameraAimTargets aimTargets = cam.AddComponent<CameraAimTargets>();
		aimTargets.aimTarget = Obj("Aim target", cam.transform, Vector3.zero).transform;
		aimTargets.angleFrom = root.transform;
		aimTargets.distanceFrom = spine;
		aimTargets.aimRaycastMask = Physics.DefaultRaycastLayers & ~(1 << PlayerLayer);
		aimTargets.fixedRaycastMask = Physics.DefaultRaycastLayers & ~(1 << PlayerLayer);
		headLook.targetTransform = aimTargets.aimTarget;
		cam.AddComponent<BlurEffect>().enabled = false;   // UnderwaterEffects turns these on under water
		cam.AddComponent<TwirlEffect>().enabled = false;
		Audio(cam, null);

		LauncherSlot(player, Arm(player, rightArm[2], new Vector3(0f, 0f, 0.1f), dropPosition).transform, dropPosition);
		foreach (Weapons slot in player.weapons)
			if (slot.weapon != null)
				slot.weapon.leftArmPos = Obj("Left hand grip", slot.weapon.transform, new Vector3(0f, 0f, 0.3f)).transform;
		player.playerHealth.deadReplacement = TpsDeadPlayer();
		return root;
	}

	// Slot 4: a missile launcher homing on enemies, in a fourth weapons group (key 3), not carried until its pickup is found.
	static void LauncherSlot(Player player, Transform holder, Transform dropPosition)
	{
		SwitchWeapons group = Group(holder, "Launcher", 4, 4);
		UniversalGun launcher = WeaponRigs.Launcher(group.transform, "Enemy");
		group.primaryWeapon = launcher.gameObject;
		Weapons slot = Slot(launcher, "Missile launcher", "missiles", WeaponPickup("Launcher pickup", PickupType.Ammo4), dropPosition, 5);
		slot.hasWeapon = false;
		player.weapons = new Weapons[] { player.weapons[0], player.weapons[1], player.weapons[2], player.weapons[3], slot };
	}

	// Upper arm, forearm and hand hanging from the shoulder.
	static Transform[] ArmBones(string side, Transform spine, float x)
	{
		Transform upper = Obj(side + "UpperArm", spine, new Vector3(x, 0.45f, 0f)).transform;
		Transform fore = Obj(side + "Forearm", upper, new Vector3(0f, -0.3f, 0.05f)).transform;
		Transform hand = Obj(side + "Hand", fore, new Vector3(0f, -0.25f, 0.1f)).transform;
		return new Transform[] { upper, fore, hand };
	}

	static LegController.Leg Leg(string name, Transform root, float x)
	{
		LegController.Leg leg = new LegController.Leg();
		leg.ankle = Obj(name, root, new Vector3(x, 0.05f, 0f)).transform;
		return leg;
	}

	static BendingSegment Segment(Transform first, Transform last, bool aiming)
	{
		BendingSegment s = new BendingSegment();
		s.firstTransform = first;
		s.lastTransform = last;
		s.useForAiming = aiming;
		s.effect = 0f;
		return s;
	}

	// A weapon's upper-body clips and motion-group names; a weapon without aiming (hands) has no aim or fire groups.
	static TPSAnims TpsAnims(string weapon, string groups, bool aims)
	{
		TPSAnims a = new TPSAnims();
		a.reloadAnim = new AnimationClip(weapon + " reload", 1.5f);
		a.crouchReloadAnim = new AnimationClip(weapon + " crouch reload", 1.5f);
		a.changeWeaponAnim = new AnimationClip(weapon + " change", 0.5f);
		a.crouchChangeWeapon = new AnimationClip(weapon + " crouch change", 0.5f);
		a.normalGroup = groups + " stand";
		a.crouchGroup = groups + " crouch";
		a.normalAimGroup = aims ? groups + " aim" : "";
		a.normalFireGroup = aims ? groups + " fire" : "";
		a.crouchAimGroup = aims ? groups + " crouch aim" : "";
		a.crouchFireGroup = aims ? groups + " crouch fire" : "";
		return a;
	}

	// Each motion group stands still at speed 0 and walks at 4.
	static LegAnimator.Motion[] Motions(params string[] groups)
	{
		LegAnimator.Motion[] motions = new LegAnimator.Motion[groups.Length * 2];
		for (int i = 0; i < groups.Length; i++)
		{
			motions[2 * i] = Motion(groups[i], " idle", 0f);
			motions[2 * i + 1] = Motion(groups[i], " walk", 4f);
		}
		return motions;
	}

	static LegAnimator.Motion Motion(string group, string kind, float speed)
	{
		LegAnimator.Motion m = new LegAnimator.Motion();
		m.clip = new AnimationClip(group + kind, 1f);
		m.motionGroup = group;
		m.speed = speed;
		return m;
	}

	// A footprint prefab.
	static GameObject Print(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<TimedObjectDestructor>().timeOut = 30f;
		Driver.MarkPrefab(go);
		return go;
	}

	// Prefab the third-person player is replaced with while dead: its own orbiting camera and a head to hide.
	static Transform TpsDeadPlayer()
	{
		GameObject go = new GameObject("Dead player");
		go.AddComponent<TimedObjectDestructor>();
		MeshRenderer head = Obj("Head", go.transform, new Vector3(0f, 1.8f, 0f)).AddComponent<MeshRenderer>();
		GameObject cam = Obj("Dead camera", go.transform, new Vector3(0f, 2f, -3f));
		cam.AddComponent<Camera>();
		cam.AddComponent<TPSCamera>().headRenderers = new Renderer[] { head };
		Driver.MarkPrefab(go);
		return go.transform;
	}

	// The ripples (moving and standing emitters, the moving one with its looping sound) and the splash prefab
	// that WaterInteractions drives; water surfaces are on the Ignore Raycast layer.
	static void WaterEffects(WaterInteractions water)
	{
		water.waterLayers = 1 << IgnoreRaycast;
		GameObject moving = Obj("Ripples moving", water.transform, Vector3.zero);
		AudioSource wading = Audio(moving, Sound("wading"));
		wading.loop = true;
		Obj("Ripples", moving.transform, Vector3.zero).AddComponent<ParticleEmitter>();
		water.movementContainer = moving.transform;
		GameObject standing = Obj("Ripples standing", water.transform, Vector3.zero);
		Obj("Ripples", standing.transform, Vector3.zero).AddComponent<ParticleEmitter>();
		water.standingContainer = standing.transform;
		GameObject splash = new GameObject("Splash");
		Audio(splash, null);
		Obj("Drops", splash.transform, Vector3.zero).AddComponent<ParticleEmitter>();
		Driver.MarkPrefab(splash);
		water.jumpParticle = splash;
		water.waterImpactSound = Sound("water impact");
		water.waterJumpingSound = Sound("water jump");
	}

	// A water surface: a thin trigger tagged Water at the surface level (rays from above and from below meet it).
	public static GameObject Water(Vector3 surfaceCenter, float width, float length)
	{
		GameObject go = Box("Water", surfaceCenter - new Vector3(0f, 0.01f, 0f), new Vector3(width, 0.02f, length), true);
		go.tag = "Water";
		return go;
	}

	// A crate that floats: a rigidbody with WaterInteractions in advanced mode, lifted while submerged.
	public static Rigidbody FloatingCrate(Vector3 position)
	{
		GameObject go = Box("Crate", position, Vector3.one * 0.5f, false);
		Rigidbody body = go.AddComponent<Rigidbody>();
		WaterInteractions water = go.AddComponent<WaterInteractions>();
		water.advanced = true;
		water.waterGravity = -0.5f;
		WaterEffects(water);
		return body;
	}

	// A pool of blood: walking out of it starts a trail of bloody footprints.
	public static FootPrintsStarter Blood(Vector3 center, Vector3 size)
	{
		GameObject go = Box("Blood", center, size, true);
		FootPrintsStarter starter = go.AddComponent<FootPrintsStarter>();
		starter.footprintsType = FootprintsType.Blood;
		return starter;
	}

	// Level02's third-person extras off the walk to the goal: a jump pad south of the steep slope (a jump from it lands
	// on the slope, which slides); in the east room a wet strip across the way in, and a ladder by the east wall whose
	// top leads over it into a deep pool outside, with a ladder out and back over the wall (the pool's water level, below
	// the floors, switches the camera's fog, effects and sound); the camera that shows the player at the goal.
	public static void TpsLevel02(LevelStatus level)
	{
		FpsRigs.JumpPad(new Vector3(8f, 0f, 7f), 2.5f);
		WetStrip(new Vector3(14f, 0f, -3.5f), 1f, 3f);
		FpsRigs.Ladder(new Vector3(33.5f, 0f, 8f), 3f);
		FpsRigs.Pool(new Vector3(45f, -4f, 5f), -0.5f).uAudio = Sound("underwater");
		Box("Pool wall", new Vector3(34.5f, -2f, 5f), new Vector3(1f, 4f, 20f), false);
		Water(new Vector3(45f, -0.5f, 5f), 20f, 20f);
		FpsRigs.Ladder(new Vector3(36f, -4f, 12f), 7f);
		level.levelCompleteCamera = Obj("Level complete camera", null, new Vector3(6f, 2f, 10f));
		level.levelCompleteCamera.transform.LookAt(new Vector3(0f, 1f, 10f));
		level.levelCompleteCamera.AddComponent<Camera>();
	}

	// A shallow strip of water to wade through: a floor tagged Water (FootPrints wets the feet on it) under its surface.
	public static GameObject WetStrip(Vector3 center, float width, float length)
	{
		Box("Wet floor", center + new Vector3(0f, 0.02f, 0f), new Vector3(width, 0.04f, length), false).tag = "Water";
		return Water(center + new Vector3(0f, 0.2f, 0f), width, length);
	}

	// A ramp rising angle degrees toward +x: a slab whose top face starts on the floor at foot and runs length
	// up the slope, width along z. Steeper than the controller's slope limit (45), the player slides down it.
	public static GameObject Slope(Vector3 foot, float angle, float length, float width)
	{
		Quaternion tilt = Quaternion.Euler(0f, 0f, angle);
		GameObject go = Box("Slope", foot - tilt * new Vector3(-length * 0.5f, 0.25f, 0f), new Vector3(length, 0.5f, width), false);
		go.transform.rotation = tilt;
		return go;
	}
}
