// Builders of the weapon, damage and prop parts (AI guns, bombs, sentry, traps, loot, death zone), shared by the
// start program's scenes and the tests. Art is blank: sounds and effects are named placeholders.
using UnityEngine;

public static class WeaponRigs
{
	const int IgnoreRaycast = 2;

	// Level02's weapons off the walk to the goal: rifle clips, a life and points on the way to the east room; there a
	// checkpoint, the missile launcher's pickup, a ghost bomb to arm (then timed) and defuse, and a target dummy, tagged
	// Enemy but not counted, that leaves a bleeding body and comes back at the checkpoint until its lives are spent.
	public static void Level02()
	{
		Rigs.PickupAt(PickupType.Ammo1, new Vector3(4f, 0.5f, -3f), 2);
		Rigs.PickupAt(PickupType.Life, new Vector3(6f, 0.5f, -3f), 1);
		Rigs.PickupAt(PickupType.Score, new Vector3(8f, 0.5f, -3f), 1).GetComponent<Pickup>().score = 500;
		Rigs.PickupAt(PickupType.Ammo4, new Vector3(17f, 0.5f, -3.5f), 2).GetComponent<Pickup>().isWeapon = true;
		Rigs.RespawnPoint(new Vector3(17f, 0f, 0f));
		BombAt(new Vector3(24f, 0.2f, 2f), BombType.ActivateBomb, true, 10f);
		CharacterDamage dummy = Dummy("Target dummy", new Vector3(28f, 0f, 10f)).GetComponent<CharacterDamage>();
		dummy.isEnemy = false;
		dummy.respawn = true;
		dummy.lives = 3;
		dummy.respawnTime = 3f;
	}

	// Hit marks for a bullet: a spark, a hole and a sound per surface tag ("hit Concrete", ...).
	public static void Marks(UniversalBullet b)
	{
		GameObject[] spark = { Effect("Spark", 1f) }, hole = { Effect("Bullet hole", 30f) };
		b.bulletThingImpact = b.bulletDirtImpact = b.bulletConcreteImpact = b.bulletMetalImpact = spark;
		b.bulletWoodImpact = b.bulletGlassImpact = b.bulletWaterImpact = b.bulletFleshImpact = spark;
		b.bulletThingHole = b.bulletDirtHole = b.bulletConcreteHole = b.bulletMetalHole = b.bulletWoodHole = b.bulletGlassHole = hole;
		b.bulletFleshSplat = new GameObject[] { Splat() };
		b.bulletThingSound = Hit("Thing"); b.bulletDirtSound = Hit("Dirt"); b.bulletConcreteSound = Hit("Concrete");
		b.bulletMetalSound = Hit("Metal"); b.bulletWoodSound = Hit("Wood"); b.bulletGlassSound = Hit("Glass");
		b.bulletWaterSound = Hit("Water"); b.bulletFleshSound = Hit("Flesh");
	}

	// The AI's bullet prefab: flies by its own raycasts (no rigidbody), with holes and sounds on glass, water, concrete, metal, flesh.
	public static GameObject AiBullet(string name, float damage)
	{
		GameObject go = new GameObject(name);
		Bullet b = go.AddComponent<Bullet>();
		b.damage = damage;
		b.speed = 100f;
		b.bulletLayerMask = Physics.DefaultRaycastLayers;
		GameObject[] spark = { Effect("Spark", 1f) }, hole = { Effect("Bullet hole", 30f) };
		b.bulletGlassImpact = b.bulletWaterImpact = b.bulletConcreteImpact = b.bulletMetalImpact = b.bulletFleshImpact = spark;
		b.bulletGlassHole = b.bulletConcreteHole = b.bulletMetalHole = hole;
		b.bulletGlassSound = Hit("Glass"); b.bulletWaterSound = Hit("Water"); b.bulletConcreteSound = Hit("Concrete");
		b.bulletMetalSound = Hit("Metal"); b.bulletFleshSound = Hit("Flesh");
		Driver.MarkPrefab(go);
		return go;
	}

	// An AI machine gun (Auto) under parent, firing the given prefabs along its forward.
	public static BulletMachineGun MachineGun(Transform parent, GameObject bullet, int bulletsPerClip, int clips, float reloadTime)
	{
		GameObject go = Rigs.Obj("Machine gun", parent, Vector3.zero);
		go.AddComponent<AudioSource>();
		BulletMachineGun gun = go.AddComponent<BulletMachineGun>();
		gun.bullet = new GameObject[] { bullet };
		gun.fireRate = 0.2f;
		gun.bulletsPerClip = bulletsPerClip;
		gun.bulletsLeft = bulletsPerClip;
		gun.clips = clips;
		gun.reloadTime = reloadTime;
		gun.shotNearSound = Rigs.Sound("machine gun shot");
		gun.shotFarSound = Rigs.Sound("machine gun shot (far)");
		gun.emptySound = Rigs.Sound("machine gun empty");
		gun.reloadSound = Rigs.Sound("machine gun reload");
		gun.switchModes = false;
		return gun;
	}

	// A sentry turret on a box base: its turret turns to a Player/Friend within range and fires its machine gun;
	// the base takes damage and explodes.
	public static SentryGun Sentry(Vector3 position, GameObject bullet, float range, int bulletsPerClip, int clips)
	{
		GameObject go = Rigs.Obj("Sentry gun", null, position);
		go.tag = "Metal";
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 0.5f, 0f);
		go.AddComponent<AudioSource>();
		DamageReceiver receiver = go.AddComponent<DamageReceiver>();
		receiver.maximumHitPoints = 60f;
		receiver.explosion = Explosion("Sentry explosion", 3f, 50f).transform;
		SentryGun sentry = go.AddComponent<SentryGun>();
		sentry.attackRange = range;
		sentry.targetOffset = new Vector3(0f, 1f, 0f);
		sentry.rotationSpeed = 4f;
		sentry.detectionSound = Rigs.Sound("sentry detection");
		GameObject turret = Rigs.Obj("Turret", go.transform, new Vector3(0f, 1.5f, 0f));
		sentry.rotationObject = turret.transform;
		sentry.lookFrom = turret.transform;
		MachineGun(turret.transform, bullet, bulletsPerClip, clips, 2f);
		return sentry;
	}

	// Explosion prefab: damage falling off with distance and a push on rigidbodies, then removed.
	public static GameObject Explosion(string name, float radius, float damage)
	{
		GameObject go = new GameObject(name);
		DetonatorDamage detonator = go.AddComponent<DetonatorDamage>();
		detonator.explosionRadius = radius;
		detonator.explosionDamage = damage;
		detonator.explosionForce = 500f;
		go.AddComponent<TimedObjectDestructor>().timeOut = 2f;
		Driver.MarkPrefab(go);
		return go;
	}

	// A bomb: a solid mesh child (hit by bullets) with its tripwire line, and a reach trigger around it.
	// An ActivateBomb starts as a ghost armed with Action; a DeactivateBomb is live (timed, or a tripwire).
	public static Bomb BombAt(Vector3 position, BombType type, bool timed, float timeToDetonate)
	{
		GameObject go = Rigs.Obj("Bomb", null, position);
		go.layer = IgnoreRaycast;
		SphereCollider reach = go.AddComponent<SphereCollider>();
		reach.isTrigger = true;
		reach.radius = 1f;
		AudioSource source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		GameObject mesh = Rigs.Obj("Bomb mesh", go.transform, Vector3.zero);
		mesh.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		mesh.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { Rigs.Mat("Bomb") };
		Rigs.Obj("Tripwire", go.transform, Vector3.zero).AddComponent<LineRenderer>();
		Bomb bomb = go.AddComponent<Bomb>();
		bomb.bombType = type;
		bomb.ghostMaterial = new Material[] { Rigs.Mat("Bomb ghost") };
		bomb.isTimedBomb = timed;
		bomb.timeToDetonate = timeToDetonate;
		bomb.detonatorLength = 5f;
		bomb.detonatorLayerMask = 1;
		bomb.activateTime = 1f;
		bomb.deactivateTime = 2f;
		bomb.activatedSound = Rigs.Sound("bomb activated");
		bomb.counterSound = Rigs.Sound("bomb counter");
		DamageReceiver receiver = go.GetComponent<DamageReceiver>();
		receiver.maximumHitPoints = 20f;
		receiver.detonationDelay = 0.5f;
		receiver.explosion = Explosion("Bomb explosion", 5f, 150f).transform;
		return bomb;
	}

	// A homing missile prefab: flies without gravity, steers to the nearest object tagged enemyTag, explodes on contact.
	public static Rigidbody Missile(string enemyTag)
	{
		GameObject go = new GameObject("Homing missile");
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.mass = 0.2f;
		go.AddComponent<SphereCollider>().radius = 0.1f;
		HomingMissile missile = go.AddComponent<HomingMissile>();
		missile.enemyTag = enemyTag;
		missile.explosion = Explosion("Missile explosion", 3f, 80f);
		Driver.MarkPrefab(go);
		return body;
	}

	// A missile launcher (a UniversalGun firing homing missiles) under parent.
	public static UniversalGun Launcher(Transform parent, string enemyTag)
	{
		GameObject go = Rigs.Obj("Missile launcher", parent, Vector3.zero);
		go.AddComponent<AudioSource>();
		UniversalGun gun = go.AddComponent<UniversalGun>();
		gun.bullet = new Rigidbody[] { Missile(enemyTag) };
		gun.burstMode = BurstMode.Single;
		gun.switchModes = false;
		gun.fireRate = 1f;
		gun.bulletSpeed = 10f;
		gun.bulletsPerClip = 1;
		gun.bulletsLeft = 1;
		gun.clips = 3;
		gun.baseInaccuracy = 0f;
		gun.shotNearSound = Rigs.Sound("missile launch");
		gun.shotFarSound = Rigs.Sound("missile launch (far)");
		return gun;
	}

	// A laser sight on a gun: a line from the gun to what it points at, toggled with the LaserSight button. Its name is
	// the one PlayerWeapons.ShowOptics leaves shown while the scope is up.
	public static LaserSight LaserSightOn(Transform gun)
	{
		GameObject go = Rigs.Obj("laserSight", gun, Vector3.zero);
		LaserSight sight = go.AddComponent<LaserSight>();
		sight.raycastMask = Physics.DefaultRaycastLayers;
		return sight;
	}

	// A laser trap bobbing up and down, its beam along its forward for width metres.
	public static LaserTrap LaserTrapAt(Vector3 position, Quaternion rotation, float width, float damage)
	{
		GameObject go = Rigs.Obj("Laser trap", null, position);
		go.transform.rotation = rotation;
		go.AddComponent<AudioSource>();
		LaserTrap trap = go.AddComponent<LaserTrap>();
		trap.laserWidth = width;
		trap.height = 1.5f;
		trap.damage = damage;
		trap.damageLayerMask = Physics.DefaultRaycastLayers;
		trap.hitEffect = Effect("Laser spark", 0.5f);
		trap.workingSound = Rigs.Sound("laser hum");
		return trap;
	}

	// Spikes: a trigger that strikes what stands in it on the damage layers, every strikeInterval (continuous).
	public static MeleeStrike Spikes(Vector3 center, Vector3 size, float damage, int damageLayers)
	{
		GameObject go = Rigs.Box("Spikes", center, size, true);
		go.AddComponent<AudioSource>();
		MeleeStrike strike = go.AddComponent<MeleeStrike>();
		strike.isCharacter = false;
		strike.continuous = true;
		strike.damage = damage;
		strike.damageLayers = damageLayers;
		strike.sounds = new AudioClip[] { Rigs.Sound("spikes") };
		return strike;
	}

	// A barrel: a rigidbody that explodes when shot (DamageReceiver) and flies off after fromStartDelay (FlyingBarrels).
	public static GameObject Barrel(Vector3 position, float fromStartDelay)
	{
		GameObject go = Rigs.Obj("Barrel", null, position);
		go.tag = "Metal";
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Rigidbody>();
		DamageReceiver receiver = go.AddComponent<DamageReceiver>();
		receiver.maximumHitPoints = 30f;
		receiver.explosion = Explosion("Barrel explosion", 4f, 100f).transform;
		go.AddComponent<FlyingBarrels>().fromStartDelay = fromStartDelay;
		return go;
	}

	// A spent shell prefab the gun throws out; it clinks when it lands hard and goes after its life.
	public static Rigidbody Shell()
	{
		GameObject go = new GameObject("Shell");
		go.layer = IgnoreRaycast;
		Rigidbody body = go.AddComponent<Rigidbody>();
		go.AddComponent<BoxCollider>().size = new Vector3(0.02f, 0.02f, 0.05f);
		AudioSource source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = Rigs.Sound("shell clink");
		go.AddComponent<EmptyHull>().life = 5f;
		Driver.MarkPrefab(go);
		return body;
	}

	// A crate that drops its loot (a pickup carried by a DroppableMover) delay seconds after it appears.
	public static Droppable LootCrate(Vector3 position, PickupType type, int amount, float delay)
	{
		GameObject loot = new GameObject(type + " loot");
		loot.layer = IgnoreRaycast;
		SphereCollider reach = loot.AddComponent<SphereCollider>();
		reach.isTrigger = true;
		reach.radius = 0.5f;
		DroppableMover mover = loot.AddComponent<DroppableMover>();
		Pickup pickup = loot.AddComponent<Pickup>();
		pickup.pickupType = type;
		pickup.amountMin = amount;
		pickup.amountMax = amount;
		pickup.deleteAfterUse = true;
		pickup.sound = Rigs.Sound(type + " pickup");
		Driver.MarkPrefab(loot);
		GameObject crate = Rigs.Box("Loot crate", position + new Vector3(0f, 0.5f, 0f), Vector3.one, false);
		Droppable drop = crate.AddComponent<Droppable>();
		drop.dropPrefab = mover;
		drop.delay = delay;
		return drop;
	}

	// A pit or lava: a trigger that kills or removes what enters it.
	public static InstantDeathCollider DeathZone(Vector3 center, Vector3 size)
	{
		return Rigs.Box("Death zone", center, size, true).AddComponent<InstantDeathCollider>();
	}

	// A target dummy: a character (controller, CharacterDamage as an enemy, no regeneration) leaving a bleeding body.
	public static GameObject Dummy(string name, Vector3 position)
	{
		GameObject go = Rigs.Obj(name, null, position);
		go.tag = "Enemy";
		CharacterController controller = go.AddComponent<CharacterController>();
		controller.center = new Vector3(0f, 1f, 0f);
		go.AddComponent<AudioSource>();
		CharacterDamage damage = go.AddComponent<CharacterDamage>();
		damage.regenerateHealth = false;
		damage.painLittle = Rigs.Sound("dummy pain little");
		damage.painBig = Rigs.Sound("dummy pain big");
		damage.dieSound = new AudioClip[] { Rigs.Sound("dummy die") };
		damage.deadReplacement = DeadBody("Dead " + name).transform;
		return go;
	}

	// A body left by a dead character: a rigidbody that bleeds a growing pool once it lies still.
	public static GameObject DeadBody(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.3f, 1.8f);
		Rigidbody body = go.AddComponent<Rigidbody>();
		BloodPool pool = go.AddComponent<BloodPool>();
		pool.bloodPoolPrefab = Splat().transform;
		pool.bloodPoolOrigin = body;
		pool.delay = 1f;
		pool.bleedingTime = 2f;
		pool.finalSize = 1.5f;
		pool.raycastLayerMask = Physics.DefaultRaycastLayers;
		go.AddComponent<TimedObjectDestructor>().timeOut = 30f;
		Driver.MarkPrefab(go);
		return go;
	}

	// A blood stain prefab: a projector counted in GameStatus.projectors until it is removed.
	static GameObject Splat()
	{
		GameObject go = new GameObject("Blood splat");
		Projector projector = Rigs.Obj("Projector", go.transform, Vector3.zero).AddComponent<Projector>();
		projector.orthographicSize = 0.1f;
		TimedObjectDestructor timer = go.AddComponent<TimedObjectDestructor>();
		timer.timeOut = 5f;
		timer.isProjector = true;
		Driver.MarkPrefab(go);
		return go;
	}

	// An effect prefab removed after life seconds.
	static GameObject Effect(string name, float life)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<TimedObjectDestructor>().timeOut = life;
		Driver.MarkPrefab(go);
		return go;
	}

	static AudioClip[] Hit(string tag)
	{
		return new AudioClip[] { Rigs.Sound("hit " + tag) };
	}
}
