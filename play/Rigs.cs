// Builders of the game's scene parts, shared by the start program's scenes and the tests. Art is blank:
// clips, sounds and textures are named placeholders.
using UnityEngine;

public static partial class Rigs
{
	// Trigger volumes and bullets sit on Unity's "Ignore Raycast" layer, so line-of-sight checks and bullets pass them.
	const int IgnoreRaycast = 2;

	// A touch build (set by the start program): the first-person player walks by its move stick, not the keyboard.
	public static bool TouchBuild;

	// The GameStatus object that lives through all levels, with its SlowMo (Player.Die needs one).
	public static GameStatus Game()
	{
		GameObject go = new GameObject("GameStatus");
		GameStatus game = go.AddComponent<GameStatus>();
		go.AddComponent<SlowMo>();
		game.levels = new Levels[] {
			LevelEntry("Level01", "Level 01 - Outpost"),
			LevelEntry("Level02", "Level 02 - Exit") };
		MainMenu menu = game.mainMenu;
		menu.gameTitle = "Shooter";
		menu.fadeTexture = Tex("Fade");
		menu.creditIcons = new Texture[menu.credits.Length];
		for (int i = 0; i < menu.credits.Length; i++)
			menu.creditIcons[i] = Tex("Credit icon " + i);
		IngameMenu ingame = game.ingameMenu;
		ingame.fpsView = Tex("FPS view");
		ingame.tpsView = Tex("TPS view");
		ingame.inSight = Tex("In sight");
		ingame.outOfSight = Tex("Out of sight");
		ingame.crouched = Tex("Crouched");
		ingame.standing = Tex("Standing");
		ingame.singleFireMode = Tex("Single fire");
		ingame.burstFireMode = Tex("Burst fire");
		ingame.autoFireMode = Tex("Auto fire");
		ingame.privaryMode = Tex("Primary");
		ingame.secondaryMode = Tex("Secondary");
		ingame.previousWeapon = Tex("Previous weapon");
		ingame.nextWeapon = Tex("Next weapon");
		ingame.dropWeapon = Tex("Drop weapon");
		ingame.pauseMenu = Tex("Pause menu");
		return game;
	}

	// The GameStatus left from an earlier scene, or a new one when the scene is loaded directly.
	public static GameStatus EnsureGame()
	{
		GameStatus game = (GameStatus)Object.FindObjectOfType(typeof(GameStatus));
		return game != null ? game : Game();
	}

	static Levels LevelEntry(string level, string description)
	{
		Levels entry = new Levels();
		entry.level = level;
		entry.levelDescription = description;
		entry.levelThumbnail = Tex(level + " thumbnail");
		entry.loadFadeTexture = Tex(level + " load");
		return entry;
	}

	// The first-person player: root, body with its Animation (moved by crouching), head (bobbing; it shares the
	// camera's rest pose, as FPSCamera expects), camera with the weapons, and the HUD beside it.
	// Weapon slots: 0 hands (none), 1 rifle, 2 pistol, 3 the rifle's scope mode; holder children 0 hands,
	// 1 rifle/scope, 2 pistol, so keys 1 and 2 pick the groups.
	public static GameObject FpsPlayer(Vector3 position)
	{
		GameObject root = Obj("Player", null, position);
		root.tag = "Player";
		Controller(root);
		root.AddComponent<CharacterMotor>();
		Player player = root.AddComponent<Player>();
		FPSAnimation fpsAnim = root.AddComponent<FPSAnimation>();
		root.AddComponent<AudioSource>();
		root.AddComponent<FirstPersonPushBodies>();
		Steps(root.AddComponent<FootPrints>(), root.GetComponent<AudioSource>());
		Transform dropPosition = Obj("DropPosition", root.transform, new Vector3(0f, 1.2f, 1f)).transform;

		GameObject body = Obj("Body", root.transform, new Vector3(0f, 1.6f, 0f));
		Animation anim = body.AddComponent<Animation>();
		fpsAnim.animatedMesh = anim;
		fpsAnim.playerObject = body.transform;
		fpsAnim.leftFoot = Obj("LeftFoot", root.transform, new Vector3(-0.15f, 0f, 0f)).transform;
		fpsAnim.rightFoot = Obj("RightFoot", root.transform, new Vector3(0.15f, 0f, 0f)).transform;
		fpsAnim.fpsAnims = new FPSAnims[] { Anims("hands"), Anims("rifle"), Anims("pistol"), Anims("scope") };
		fpsAnim.fpsJumping.jumpingAnimation = AddClip(anim, "jump", 1f);
		fpsAnim.fpsJumping.jumpingSound = Sound("land");
		fpsAnim.fpsIdle.idleAnimations = new AnimationClip[] { AddClip(anim, "idle look", 3f), AddClip(anim, "idle stretch", 4f) };
		fpsAnim.fpsIdle.idleSounds = new AudioClip[0];
		fpsAnim.deactivateAnimation = AddClip(anim, "deactivate", 1f);

		GameObject head = Obj("Head", body.transform, Vector3.zero);
		GameObject cam = Obj("Camera", head.transform, Vector3.zero);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<PauseMenuEffect>();
		FPSCamera fpsCam = cam.AddComponent<FPSCamera>();
		fpsCam.headBobObject = head.transform;
		CameraAimTargets aimTargets = cam.AddComponent<CameraAimTargets>();
		aimTargets.angleFrom = root.transform;
		aimTargets.distanceFrom = cam.transform;
		aimTargets.aimRaycastMask = Physics.DefaultRaycastLayers;
		aimTargets.fixedRaycastMask = Physics.DefaultRaycastLayers;
		GameObject downSight = Obj("DownSight", cam.transform, Vector3.zero);
		fpsCam.downSightObject = downSight.transform;
		GameObject holder = Arm(player, downSight.transform, new Vector3(0.15f, -0.25f, 0.5f), dropPosition);
		Fists(player, holder.transform.Find("Hands").GetComponent<SwitchWeapons>());
		// The rifle's laser, toggled with LaserSight; first person only, where AimWeapons sends the ThirdLateUpdate that draws it.
		WeaponRigs.LaserSightOn(holder.transform.Find("Rifle/Rifle"));
		player.playerHealth.deadReplacement = DeadPlayer();
		TouchControls(fpsAnim.fpsMovement, fpsCam);
		fpsAnim.fpsMovement.useKeyboard = !TouchBuild;
		return root;
	}

	// The first-person player's slot 0 (` selects it): fists, a trigger at the hands that strikes what it touches on the
	// enemies' layer while Fire1 is held (MeleeStrike's player branch) and pushes a loose body.
	static void Fists(Player player, SwitchWeapons hands)
	{
		GameObject fists = Obj("Fists", hands.transform, new Vector3(-0.15f, -0.35f, 0.4f));
		fists.layer = IgnoreRaycast;   // like the dogs' mouths: the player's own aim passes through
		SphereCollider reach = fists.AddComponent<SphereCollider>();
		reach.isTrigger = true;
		reach.radius = 0.35f;   // clear of the player's own controller, whose stays would take the strike's turns
		fists.AddComponent<AudioSource>();
		MeleeStrike strike = fists.AddComponent<MeleeStrike>();
		strike.continuous = true;
		strike.strikeInterval = 0.5f;
		strike.damageLayers = 1;
		strike.sounds = new AudioClip[] { Sound("strike") };
		hands.primaryWeapon = fists;
		player.weapons[0].hasWeapon = true;
	}

	// A player's footsteps (both rigs): the animation's OnFootStrike plays a step by the tag of the ground below.
	static void Steps(FootPrints prints, AudioSource source)
	{
		prints.footAudioSource = source;
		prints.dirtSteps = new AudioClip[] { Sound("step dirt") };
		prints.concreteSteps = new AudioClip[] { Sound("step concrete") };
		prints.woodSteps = new AudioClip[] { Sound("step wood") };
		prints.metalSteps = new AudioClip[] { Sound("step metal") };
		prints.soundLayers = Physics.DefaultRaycastLayers;
	}

	// The weapons holder with its groups and guns, the player's weapon slots and sounds, and the HUD; both rigs share them.
	public static GameObject Arm(Player player, Transform parent, Vector3 localPosition, Transform dropPosition)
	{
		GameObject holder = Obj("Weapons", parent, localPosition);
		holder.AddComponent<PlayerWeapons>();
		holder.AddComponent<AimWeapons>().targetType = Target.CameraFixedTarget;

		Group(holder.transform, "Hands", 0, 0);
		SwitchWeapons rifles = Group(holder.transform, "Rifle", 1, 3);
		SwitchWeapons pistols = Group(holder.transform, "Pistol", 2, 2);
		UniversalGun rifle = Gun(rifles.transform, "Rifle", BurstMode.Auto, 0.1f, 30, 4, 2f, 20f);
		UniversalGun scope = Gun(rifles.transform, "Rifle scope", BurstMode.Single, 0.5f, 10, 3, 2f, 60f);
		scope.scopeTexture = Tex("Scope");
		UniversalGun pistol = Gun(pistols.transform, "Pistol", BurstMode.Single, 0.25f, 12, 3, 1.5f, 15f);
		rifles.primaryWeapon = rifle.gameObject;
		rifles.secondaryWeapon = scope.gameObject;
		pistols.primaryWeapon = pistol.gameObject;
		Rigidbody rifleDrop = WeaponPickup("Rifle pickup", PickupType.Ammo1);
		player.weapons = new Weapons[] {
			Slot(null, "Hands", "", null, dropPosition, 0),
			Slot(rifle, "Rifle", "rifle clips", rifleDrop, dropPosition, 8),
			Slot(pistol, "Pistol", "pistol clips", WeaponPickup("Pistol pickup", PickupType.Ammo2), dropPosition, 6),
			Slot(scope, "Rifle scope", "scope clips", rifleDrop, dropPosition, 6) };
		player.weaponChangeSound = Sound("weapon change");

		PlayerHealth health = player.playerHealth;
		health.painLittle = Sound("pain little");
		health.painBig = Sound("pain big");
		health.gaspLittle = Sound("gasp little");
		health.gaspBig = Sound("gasp big");
		health.dieSound = new AudioClip[] { Sound("die") };

		Hud(player.playerGUI);
		return holder;
	}

	// A weapons group; a group without a secondary names its primary index twice.
	static SwitchWeapons Group(Transform holder, string name, int primaryIndex, int secondaryIndex)
	{
		SwitchWeapons group = Obj(name, holder, Vector3.zero).AddComponent<SwitchWeapons>();
		group.primaryIndex = primaryIndex;
		group.secondaryIndex = secondaryIndex;
		return group;
	}

	static FPSAnims Anims(string weapon)
	{
		FPSAnims a = new FPSAnims();
		a.standAnim = new AnimationClip(weapon + " stand", 1f);
		a.standAimAnim = new AnimationClip(weapon + " stand aim", 1f);
		a.standShootAnim = new AnimationClip(weapon + " stand shoot", 1f);
		a.walkAnim = new AnimationClip(weapon + " walk", 1f);
		a.walkAimAnim = new AnimationClip(weapon + " walk aim", 1f);
		a.walkShootAnim = new AnimationClip(weapon + " walk shoot", 1f);
		a.runAnim = new AnimationClip(weapon + " run", 0.6f);
		a.runAimAnim = new AnimationClip(weapon + " run aim", 0.6f);
		a.runShootAnim = new AnimationClip(weapon + " run shoot", 0.6f);
		a.reloadAnim = new AnimationClip(weapon + " reload", 1.5f);
		a.changeWeaponAnim = new AnimationClip(weapon + " change", 0.5f);
		return a;
	}

	static Weapons Slot(UniversalGun gun, string weaponName, string ammoName, Rigidbody drop, Transform dropPosition, int maxClips)
	{
		Weapons slot = new Weapons();
		slot.weapon = gun;
		slot.hasWeapon = gun != null;
		slot.weaponName = weaponName;
		slot.ammoName = ammoName;
		slot.weaponMaxClips = maxClips;
		if (gun != null)
		{
			slot.weaponTexture = Tex(weaponName + " icon");
			slot.crosshairTexture = Tex("Crosshair");
		}
		slot.droppableWeapon = drop;
		slot.dropPosition = dropPosition;
		return slot;
	}

	// A player's gun firing rigidbody bullets, full clip, with a sight target for the down-sight and a port throwing shells.
	public static UniversalGun Gun(Transform parent, string name, BurstMode mode, float fireRate, int bulletsPerClip, int clips, float reloadTime, float damage)
	{
		GameObject go = Obj(name, parent, Vector3.zero);
		go.AddComponent<AudioSource>();
		UniversalGun gun = go.AddComponent<UniversalGun>();
		gun.bullet = new Rigidbody[] { Bullet(name + " bullet", damage) };
		gun.burstMode = mode;
		gun.fireRate = fireRate;
		gun.bulletsPerClip = bulletsPerClip;
		gun.bulletsLeft = bulletsPerClip;
		gun.clips = clips;
		gun.reloadTime = reloadTime;
		gun.shotNearSound = Sound(name + " shot");
		gun.shotFarSound = Sound(name + " far shot");
		gun.emptySound = Sound(name + " empty");
		gun.reloadSound = Sound(name + " reload");
		gun.sightTarget = Obj("Sight", go.transform, new Vector3(0f, 0.08f, 0f)).transform;
		gun.throwPos = Obj("Shell port", go.transform, new Vector3(0.05f, 0.03f, 0f)).transform;
		gun.throwPos.localRotation = Quaternion.Euler(0f, 90f, 0f);
		gun.emptyHull = WeaponRigs.Shell();
		return gun;
	}

	// Bullet prefab: a small sphere flying straight; its collider is a trigger, so the bullet's own raycast finds the hit
	// (marks: a spark, a hole and a sound per surface tag).
	public static Rigidbody Bullet(string name, float damage)
	{
		GameObject go = new GameObject(name);
		go.layer = IgnoreRaycast;
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		SphereCollider shape = go.AddComponent<SphereCollider>();
		shape.radius = 0.05f;
		shape.isTrigger = true;
		UniversalBullet bullet = go.AddComponent<UniversalBullet>();
		bullet.damage = damage;
		bullet.bulletLayerMask = Physics.DefaultRaycastLayers;
		WeaponRigs.Marks(bullet);
		Driver.MarkPrefab(go);
		return body;
	}

	// Prefab that Player.Drop throws: a rigidbody carrying the weapon's pickup (a solid box and a trigger to reach it).
	public static Rigidbody WeaponPickup(string name, PickupType ammo)
	{
		GameObject go = new GameObject(name);
		go.layer = IgnoreRaycast;
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.drag = 2f;
		go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.8f);
		SphereCollider reach = go.AddComponent<SphereCollider>();
		reach.isTrigger = true;
		reach.radius = 1f;
		Pickup pickup = go.AddComponent<Pickup>();
		pickup.pickupType = ammo;
		pickup.isWeapon = true;
		pickup.amountMin = 1;
		pickup.amountMax = 1;
		pickup.sound = Sound(name);
		Driver.MarkPrefab(go);
		return body;
	}

	// Prefab the player's body is replaced with while dead: a camera looking on, removed after deadTime.
	static Transform DeadPlayer()
	{
		GameObject go = new GameObject("Dead player");
		go.AddComponent<TimedObjectDestructor>();
		GameObject cam = Obj("Dead camera", go.transform, new Vector3(0f, 3f, -3f));
		cam.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
		cam.AddComponent<Camera>();
		Driver.MarkPrefab(go);
		return go.transform;
	}

	// The HUD elements PlayerGUI reads (positions are viewport points, sizes pixel insets).
	static void Hud(PlayerGUI gui)
	{
		Transform hud = new GameObject("HUD").transform;
		gui.enemiesGUI = Text(hud, "Enemies", 0.02f, 0.95f);
		gui.bossesGUI = Text(hud, "Bosses", 0.02f, 0.9f);
		gui.itemsGUI = Text(hud, "Items", 0.02f, 0.85f);
		gui.scoreGUI = Text(hud, "Score", 0.8f, 0.95f);
		gui.livesGUI = Text(hud, "Lives", 0.02f, 0.1f);
		gui.burstModeGUI = Text(hud, "BurstMode", 0.8f, 0.15f);
		gui.bulletsLeftGUI = Text(hud, "BulletsLeft", 0.85f, 0.1f);
		gui.clipsGUI = Text(hud, "Clips", 0.92f, 0.1f);
		gui.infoTextGUI = Text(hud, "InfoText", 0.5f, 0.7f);
		gui.infoTextGUI.gameObject.AddComponent<TimedFadeText>();
		gui.healthGUI = Image(hud, "Health", 0.05f, 0.05f, new Rect(0f, 0f, 200f, 16f), Tex("Health bar"));
		gui.oxigenGUI = Image(hud, "Oxygen", 0.05f, 0.08f, new Rect(0f, 0f, 200f, 8f), Tex("Oxygen bar"));
		gui.oxigenGUI.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		gui.oxigenGUI.gameObject.AddComponent<FadeGUITexture>();
		gui.weaponGUI = Image(hud, "Weapon", 0.85f, 0.15f, new Rect(0f, 0f, 128f, 64f), null);
		gui.crosshairGUI = Image(hud, "Crosshair", 0.5f, 0.5f, new Rect(-16f, -16f, 32f, 32f), null);
		gui.crosshairGUI.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		gui.crosshairGUI.gameObject.AddComponent<FadeGUITexture>();
		gui.crosshairGUI.gameObject.AddComponent<CrosshairAnimator>();
		gui.scopeGUI = Image(hud, "Scope", 0.5f, 0.5f, new Rect(-256f, -256f, 512f, 512f), null);
		gui.scopeGUI.enabled = false;
	}

	static GUIText Text(Transform hud, string name, float x, float y)
	{
		GameObject go = Obj(name, hud, new Vector3(x, y, 0f));
		go.AddComponent<HideGuiWhenPaused>();
		return go.AddComponent<GUIText>();
	}

	// The on-screen sticks the first-person rig reads beside the keyboard: move (bottom left), jump and fire (bottom
	// right, double taps), look (a pad right of the middle). At 1024x768 their centres are (128,192), (768,192),
	// (896,192) and (768,480).
	static void TouchControls(FPSMovement movement, FPSCamera cam)
	{
		Transform hud = new GameObject("Touch HUD").transform;
		movement.movementJoystick = Stick(hud, "Move stick", 0.125f, 0.25f, new Rect(-40f, -40f, 80f, 80f), JoystickType.Joystick);
		movement.jumpJoystick = Stick(hud, "Jump button", 0.75f, 0.25f, new Rect(-40f, -40f, 80f, 80f), JoystickType.Button);
		movement.fireJoystick = Stick(hud, "Fire button", 0.875f, 0.25f, new Rect(-40f, -40f, 80f, 80f), JoystickType.Button);
		cam.cameraJoystick = Stick(hud, "Look pad", 0.75f, 0.625f, new Rect(-128f, -96f, 256f, 192f), JoystickType.TouchPad);
	}

	static Joystick Stick(Transform hud, string name, float x, float y, Rect inset, JoystickType type)
	{
		GUITexture image = Image(hud, name, x, y, inset, Tex(name));
		Joystick stick = image.gameObject.AddComponent<Joystick>();
		stick.type = type;
		return stick;
	}

	static GUITexture Image(Transform hud, string name, float x, float y, Rect inset, Texture texture)
	{
		GameObject go = Obj(name, hud, new Vector3(x, y, 0f));
		go.transform.localScale = Vector3.zero;   // sized by its pixel inset alone
		go.AddComponent<HideGuiWhenPaused>();
		GUITexture image = go.AddComponent<GUITexture>();
		image.pixelInset = inset;
		image.texture = texture;
		return image;
	}

	// A level's pickup: a trigger that gives its amount to the player and goes away.
	public static GameObject PickupAt(PickupType type, Vector3 position, int amount)
	{
		GameObject go = Obj(type + " pickup", null, position);
		go.layer = IgnoreRaycast;
		SphereCollider reach = go.AddComponent<SphereCollider>();
		reach.isTrigger = true;
		reach.radius = 1f;
		Pickup pickup = go.AddComponent<Pickup>();
		pickup.pickupType = type;
		pickup.amountMin = amount;
		pickup.amountMax = amount;
		pickup.deleteAfterUse = true;
		pickup.sound = Sound(type + " pickup");
		return go;
	}

	// A door that opens (hides) with the access card: the door box, and in front of it (toward -z) the card
	// reader with its trigger.
	public static KeyOpensDoor KeyDoor(Vector3 position, KeyType key)
	{
		GameObject door = Box("Door", position + new Vector3(0f, 1.5f, 0f), new Vector3(3f, 3f, 0.3f), false);
		Audio(door, Sound("door open"));
		GameObject reader = Obj("Card reader", null, position + new Vector3(0f, 1f, -1f));
		reader.layer = IgnoreRaycast;
		SphereCollider reach = reader.AddComponent<SphereCollider>();
		reach.isTrigger = true;
		reach.radius = 1.5f;
		Audio(reader, null);
		KeyOpensDoor opener = reader.AddComponent<KeyOpensDoor>();
		opener.keyType = key;
		opener.doorObject = door;
		opener.lockedSound = Sound("door locked");
		opener.openSound = Sound("card used");
		opener.openDistance = 3f;
		opener.hideDoorOnAction = true;
		return opener;
	}

	// A designer trigger box (one use).
	public static Trigger TriggerAt(Vector3 center, Vector3 size, TriggerType type, ActionType action, string infoText)
	{
		GameObject go = Box("Trigger", center, size, true);
		Trigger trigger = go.AddComponent<Trigger>();
		trigger.triggerType = type;
		trigger.actionType = action;
		trigger.infoText = infoText;
		trigger.oneTimeUse = true;
		return trigger;
	}

	// A checkpoint: a trigger box with Respawn.
	public static Respawn RespawnPoint(Vector3 position)
	{
		GameObject go = Obj("Respawn", null, position);
		go.layer = IgnoreRaycast;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0f, 1f, 0f);
		box.size = new Vector3(2f, 2f, 2f);
		Respawn respawn = go.AddComponent<Respawn>();
		respawn.effect = Obj("Respawn effect", go.transform, Vector3.zero);
		respawn.respawnSound = Sound("respawn");
		return respawn;
	}

	// Enemy soldier prefab: tagged Enemy, a controller to be hit, CharacterDamage, and the soldier's body, gun and
	// EnemyAI (AiRigs.Soldier); it patrols the "Shared" waypoints.
	public static GameObject Enemy(string name)
	{
		GameObject go = new GameObject(name);
		go.tag = "Enemy";
		Controller(go);
		go.AddComponent<AudioSource>();
		CharacterDamage damage = go.AddComponent<CharacterDamage>();
		damage.isEnemy = true;
		damage.painLittle = Sound("enemy pain little");
		damage.painBig = Sound("enemy pain big");
		damage.dieSound = new AudioClip[] { Sound("enemy die") };
		EnemyAI ai = go.AddComponent<EnemyAI>();
		ai.lookFrom = AiRigs.Soldier(go);
		ai.lookFromLayerMask = Physics.DefaultRaycastLayers;
		ai.detectionSound = new AudioClip[] { Sound("enemy: contact") };
		Driver.MarkPrefab(go);
		return go;
	}

	// A group spawn that places its enemies in a circle when the player comes within spawnRange.
	public static EnemyRespawn EnemySpawn(Vector3 position, GameObject enemyPrefab, int count, float spawnRange)
	{
		GameObject go = Obj("Enemy spawn", null, position);
		EnemyRespawn spawn = go.AddComponent<EnemyRespawn>();
		spawn.enemyPrefab = enemyPrefab;
		spawn.respawnPoint = go;
		spawn.numberOfEnemies = count;
		spawn.radius = 2f;
		spawn.spawnRange = spawnRange;
		spawn.respawnSound = Sound("enemy spawn");
		return spawn;
	}

	// The level's goal: a trigger box carrying LevelCompleted.
	public static GameObject Goal(Vector3 position)
	{
		GameObject go = Box("Level goal", position + new Vector3(0f, 1.5f, 0f), new Vector3(4f, 3f, 2f), true);
		go.AddComponent<LevelCompleted>().sound = Sound("goal reached");
		return go;
	}

	// The level's state machine with its goals; build it after the player, pickups and spawns it counts.
	public static LevelStatus Level(string title, bool killAll, bool findAll, GameObject goal, GameObject exitGateway)
	{
		LevelStatus level = new GameObject("LevelStatus").AddComponent<LevelStatus>();
		level.levelNameToShow = title;
		level.needToKillAllEnemies = killAll;
		level.needToFindAllItems = findAll;
		level.objectsToDestroy = new GameObject[0];
		level.levelGoal = goal;
		level.exitGateway = exitGateway;
		level.unlockedGateSound = Sound("exit unlocked");
		level.levelCompleteSound = Sound("level completed");
		GameStatus game = EnsureGame();
		GUIButton pause = new GameObject("Pause button").AddComponent<GUIButton>();
		pause.text = "";
		pause.texture = game.ingameMenu.pauseMenu;
		pause.x = 0.95f;
		pause.y = 0.05f;
		pause.target = game.gameObject;
		return level;
	}

	// A solid (or trigger) box: floors, walls, gates.
	public static GameObject Box(string name, Vector3 center, Vector3 size, bool trigger)
	{
		GameObject go = Obj(name, null, center);
		if (trigger)
			go.layer = IgnoreRaycast;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	internal static GameObject Obj(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	// A character's controller: 2 m tall, standing on the object's origin.
	internal static CharacterController Controller(GameObject go)
	{
		CharacterController controller = go.AddComponent<CharacterController>();
		controller.height = 2f;
		controller.radius = 0.4f;
		controller.center = new Vector3(0f, 1f, 0f);
		return controller;
	}

	internal static AudioSource Audio(GameObject go, AudioClip clip)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = clip;
		return source;
	}

	internal static AnimationClip AddClip(Animation anim, string name, float length)
	{
		AnimationClip clip = new AnimationClip(name, length);
		anim.AddClip(clip, name);
		return clip;
	}

	internal static AudioClip Sound(string name)
	{
		return new AudioClip(name, 0.5f);
	}

	internal static Material Mat(string name)
	{
		Material material = new Material();
		material.name = name;
		return material;
	}

	internal static Texture2D Tex(string name)
	{
		Texture2D texture = new Texture2D(64, 64);
		texture.name = name;
		return texture;
	}
}
