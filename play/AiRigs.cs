// Builders of the AI and spawning parts (jobs A1–A10): the soldier's body and guns (shared by the enemy in Rigs.Enemy and
// the friend), waypoint groups, animals, the trickle spawn, the pool and Level02's west room. Art is blank placeholders.
using UnityEngine;

public static class AiRigs
{
	const int IgnoreRaycast = 2;

	// What EnemyAI and FriendlyAI drive: motor, animation with the "aiming0/shoot0/reload0" clips, the gun in slot 0,
	// the path agent, eyes (lookFrom), a random outfit and skin, and a dead body that drops the gun.
	public static Transform Soldier(GameObject go)
	{
		go.AddComponent<CharacterMotor>();
		go.AddComponent<Animation>();
		go.AddComponent<PathAgent>();
		AIAnimation anim = go.AddComponent<AIAnimation>();
		anim.aiAnims = new AIAnims[] { Clips("rifle") };
		AIWeapons weapons = go.AddComponent<AIWeapons>();
		weapons.weapons = new GameObject[] { Gun(go.transform, "Machine gun").gameObject };
		RandomCharacter outfit = go.AddComponent<RandomCharacter>();
		outfit.faces = new GameObject[] { Rigs.Obj("Face A", go.transform, Vector3.up * 1.7f), Rigs.Obj("Face B", go.transform, Vector3.up * 1.7f) };
		outfit.tops = new GameObject[] { Rigs.Obj("Jacket", go.transform, Vector3.up * 1.3f), Rigs.Obj("Vest", go.transform, Vector3.up * 1.3f) };
		GameObject skin = Rigs.Obj("Skin", go.transform, Vector3.up);
		skin.AddComponent<MeshRenderer>();
		skin.AddComponent<RandomMaterial>().materials = new Material[] { Rigs.Mat("Camo green"), Rigs.Mat("Camo sand") };
		CharacterDamage damage = go.GetComponent<CharacterDamage>();
		GameObject dead = new GameObject(go.name + " body");
		AIWeapons dropped = dead.AddComponent<AIWeapons>();
		dropped.weapons = new GameObject[] { Rigs.Obj("Dropped gun", dead.transform, new Vector3(0.2f, 1.4f, 0.5f)) };
		dropped.detachWeapon = true;
		Driver.MarkPrefab(dead);
		damage.deadReplacement = dead.transform;
		return Rigs.Obj("Eyes", go.transform, Vector3.up * 1.6f).transform;
	}

	// A weapon's aim, shoot and reload clips for AIAnimation.
	static AIAnims Clips(string weapon)
	{
		AIAnims clips = new AIAnims();
		clips.aimingAnim = new AnimationClip(weapon + " aim", 1f);
		clips.shootAnim = new AnimationClip(weapon + " shoot", 0.1f);
		clips.reloadAnim = new AnimationClip(weapon + " reload", 1.5f);
		return clips;
	}

	// The AI's machine gun: short clips, so it reloads now and then; it fires Bullet prefabs.
	public static BulletMachineGun Gun(Transform parent, string name)
	{
		GameObject go = Rigs.Obj(name, parent, new Vector3(0.2f, 1.4f, 0.5f));
		go.AddComponent<AudioSource>();
		BulletMachineGun gun = go.AddComponent<BulletMachineGun>();
		gun.bullet = new GameObject[] { Bullet(name + " bullet", 5f) };
		gun.switchModes = false;
		gun.fireRate = 0.15f;
		gun.bulletsPerClip = 10;
		gun.bulletsLeft = 10;
		gun.clips = 50;
		gun.reloadTime = 1.5f;
		gun.shotNearSound = Rigs.Sound(name + " shot");
		gun.shotFarSound = Rigs.Sound(name + " far shot");
		gun.reloadSound = Rigs.Sound(name + " reload");
		return gun;
	}

	public static GameObject Bullet(string name, float damage)
	{
		GameObject go = new GameObject(name);
		go.layer = IgnoreRaycast;
		Bullet bullet = go.AddComponent<Bullet>();
		bullet.damage = damage;
		bullet.speed = 200f;
		bullet.bulletLayerMask = Physics.DefaultRaycastLayers;
		Driver.MarkPrefab(go);
		return go;
	}

	// A second gun in slot 1 of a soldier prefab (Rigs.Enemy), with its clips, and on its dead body, so AIWeapons picks
	// between the two.
	public static BulletMachineGun SecondGun(GameObject soldier, string name)
	{
		BulletMachineGun gun = Gun(soldier.transform, name);
		AIWeapons weapons = soldier.GetComponent<AIWeapons>();
		weapons.weapons = new GameObject[] { weapons.weapons[0], gun.gameObject };
		AIAnimation anim = soldier.GetComponent<AIAnimation>();
		anim.aiAnims = new AIAnims[] { anim.aiAnims[0], Clips(name) };
		AIWeapons dropped = soldier.GetComponent<CharacterDamage>().deadReplacement.GetComponent<AIWeapons>();
		dropped.weapons = new GameObject[] { dropped.weapons[0], Rigs.Obj("Dropped " + name, dropped.transform, new Vector3(0.2f, 1.4f, 0.5f)) };
		Driver.MarkPrefab(soldier);
		Driver.MarkPrefab(dropped.gameObject);
		return gun;
	}

	// Level02's west room (x -34..-11, off the walk to the goal): a pooled soldier with two guns, its spawn picking the
	// second; it comes in the far corner only once the player, within spawnRange of the room's middle, holds the access
	// card found there, comes back after a kill, holds its ground and is hidden while far from the camera. It is not
	// counted as an enemy: Level02's goal is open and its score counts none. In the room's south-west corner a dog waits
	// on a ledge.
	public static void Level02()
	{
		GameObject soldier = Rigs.Enemy("West soldier");
		SecondGun(soldier, "Carbine");
		soldier.GetComponent<CharacterDamage>().isEnemy = false;
		Pool(1, soldier);
		Waypoints("West", 2f, new Vector3(-30f, 0f, 13f), new Vector3(-30f, 0f, 7f));
		EnemyRespawn spawn = Rigs.EnemySpawn(new Vector3(-22f, 0f, 5f), soldier, 1, 10f);
		spawn.respawnPoint = Rigs.Obj("West spawn point", null, new Vector3(-32f, 0f, 13f));
		spawn.respawnType = RespawnIf.PlayerHasFirstKey;
		spawn.oneTimeRespawn = false;
		spawn.respawnDelayMin = 2f;
		spawn.respawnDelayMax = 2f;
		spawn.deleteRange = 21f;
		spawn.weaponIndex = 1;
		spawn.setMove = true;
		spawn.moveTowardsEnemies = false;
		spawn.setSearch = true;
		spawn.searchForEnemies = false;
		spawn.waypointsGroupName = new string[] { "West" };
		Rigs.PickupAt(PickupType.FirstKey, new Vector3(-19f, 0.5f, 1f), 1);
		LedgeDog(new Vector3(-33.25f, 0f, -4f), 7f);
	}

	// A friendly soldier that follows the player and fights enemies; its radio lines for Conversation.
	public static FriendlyAI Friend(Vector3 position)
	{
		GameObject go = Character("Friend", "Friend", position, 100f, false);
		Transform eyes = Soldier(go);
		FriendlyAI ai = go.AddComponent<FriendlyAI>();
		ai.lookFrom = eyes;
		ai.lookFromLayerMask = Physics.DefaultRaycastLayers;
		ai.conversationSound = new AudioClip[] { Rigs.Sound("friend: ready"), Rigs.Sound("friend: clear") };
		return ai;
	}

	// A dog: hostile (hunts Player/Friend) or friendly (follows the player, hunts enemies); it bites through its mouth
	// trigger while attacking, and takes fall damage.
	public static AnimalAI Animal(string name, Vector3 position, bool friendly)
	{
		GameObject go = Character(name, friendly ? "Friend" : "Enemy", position, 40f, !friendly);
		go.GetComponent<CharacterController>().height = 1f;
		go.GetComponent<CharacterController>().center = new Vector3(0f, 0.5f, 0f);
		go.AddComponent<CharacterMotor>();
		go.AddComponent<PathAgent>();
		Animation anim = go.AddComponent<Animation>();
		AnimalAI ai = go.AddComponent<AnimalAI>();
		ai.animalNoLocomotion.hasNoLocomotion = true;
		ai.animalNoLocomotion.standingAnim = Rigs.AddClip(anim, "dog stand", 1f);
		ai.animalNoLocomotion.walkAnim = Rigs.AddClip(anim, "dog walk", 1f);
		ai.animalNoLocomotion.runAnim = Rigs.AddClip(anim, "dog run", 0.5f);
		ai.animalJumping.jumpAnim = new AnimationClip[] { Rigs.AddClip(anim, "dog jump", 1f) };
		ai.barkSound = new AudioClip[] { Rigs.Sound("bark") };
		ai.lookFrom = Rigs.Obj("Eyes", go.transform, new Vector3(0f, 0.7f, 0.3f)).transform;
		ai.lookFrom.gameObject.tag = friendly ? "Friend" : "Enemy";
		ai.lookFromLayerMask = Physics.DefaultRaycastLayers;
		GameObject mouth = Rigs.Obj("Mouth", go.transform, new Vector3(0f, 0.5f, 0.8f));
		mouth.layer = IgnoreRaycast;
		SphereCollider reach = mouth.AddComponent<SphereCollider>();
		reach.isTrigger = true;
		reach.radius = 0.7f;
		MeleeStrike bite = mouth.AddComponent<MeleeStrike>();
		bite.damage = 10f;
		bite.damageLayers = 1;
		return ai;
	}

	// A hostile dog on a ledge height high (a pillar at foot): short-sighted, slow, tough, and a wild animal (tagged
	// Flesh: no side hunts it, the radar does not show it, nor is it counted). It runs off the edge toward a player it
	// sees (no waypoint is in sight up there) and the fall hurts it.
	public static AnimalAI LedgeDog(Vector3 foot, float height)
	{
		Vector3 top = foot + Vector3.up * height;
		Rigs.Box("Dog ledge", foot + new Vector3(0f, height * 0.5f, 0f), new Vector3(1.5f, height, 2f), false);
		AnimalAI dog = Animal("Ledge dog", top, false);
		dog.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		dog.gameObject.tag = dog.lookFrom.gameObject.tag = "Flesh";   // still hostile: AnimalAI is friendly only for "Friend" eyes
		dog.sightRange = 10f;
		dog.animalMovement.runSpeed = 3f;   // it lands short of the player it runs at
		dog.waypointsGroupName = "Ledge";   // it patrols only its own spot up there
		Waypoints("Ledge", 5f, top);
		CharacterDamage damage = dog.GetComponent<CharacterDamage>();
		damage.isEnemy = false;
		damage.maximumHitPoints = damage.hitPoints = 100f;
		return dog;
	}

	// The hostile dog as a spawn prefab.
	public static GameObject DogPrefab()
	{
		GameObject go = Animal("Dog", Vector3.zero, false).gameObject;
		Driver.MarkPrefab(go);
		return go;
	}

	// Waypoints of one group at the given points; each links at Start to those of its group it can see.
	public static AutoWayPoint[] Waypoints(string group, float pauseTime, params Vector3[] points)
	{
		AutoWayPoint[] res = new AutoWayPoint[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			res[i] = Rigs.Obj("Waypoint " + group + " " + i, null, points[i]).AddComponent<AutoWayPoint>();
			res[i].groupName = group;
			res[i].pauseTime = pauseTime;
		}
		return res;
	}

	// One enemy at a time at a random point of the given ones, up to count, while the player is within spawnRange.
	public static EnemyMassRespawn MassSpawn(Vector3 position, GameObject enemyPrefab, int count, float spawnRange, params Vector3[] points)
	{
		GameObject go = Rigs.Obj("Enemy mass spawn", null, position);
		EnemyMassRespawn spawn = go.AddComponent<EnemyMassRespawn>();
		spawn.enemyPrefab = enemyPrefab;
		spawn.numberOfEnemies = count;
		spawn.startRateEnemies = count;
		spawn.spawnRange = spawnRange;
		spawn.respawnSound = Rigs.Sound("enemy spawn");
		spawn.respawnPoint = new GameObject[points.Length];
		for (int i = 0; i < points.Length; i++)
			spawn.respawnPoint[i] = Rigs.Obj("Respawn point " + i, go.transform, points[i] - position);
		return spawn;
	}

	// The level's pool: size copies of each prefab, reused by Spawner.Spawn and returned by Spawner.Destroy.
	public static Spawner Pool(int size, params GameObject[] prefabs)
	{
		Spawner spawner = new GameObject("Spawner").AddComponent<Spawner>();
		spawner.caches = new ObjectCache[prefabs.Length];
		for (int i = 0; i < prefabs.Length; i++)
		{
			spawner.caches[i] = new ObjectCache();
			spawner.caches[i].prefab = prefabs[i];
			spawner.caches[i].cacheSize = size;
		}
		return spawner;
	}

	// Root of an AI character: tag, controller, voice and CharacterDamage (counted as an enemy or not, short of breath).
	static GameObject Character(string name, string tag, Vector3 position, float hitPoints, bool enemy)
	{
		GameObject go = Rigs.Obj(name, null, position);
		go.tag = tag;
		Rigs.Controller(go);
		go.AddComponent<AudioSource>();
		CharacterDamage damage = go.AddComponent<CharacterDamage>();
		damage.isEnemy = enemy;
		damage.maximumHitPoints = hitPoints;
		damage.hitPoints = hitPoints;
		damage.painLittle = Rigs.Sound(name + " pain little");
		damage.painBig = Rigs.Sound(name + " pain big");
		damage.dieSound = new AudioClip[] { Rigs.Sound(name + " die") };
		damage.maxUnderwaterTime = 3f;   // then it gasps, stops attacking and drowns
		damage.underwaterDamageSpeed = 25f;
		damage.gaspLittle = Rigs.Sound(name + " gasp little");
		damage.gaspBig = Rigs.Sound(name + " gasp big");
		return go;
	}
}
