// The game's scenes, built in code from its components (see Rigs). Every scene but the start menu finds the
// GameStatus left by an earlier one, or builds it when loaded directly.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Driver.RegisterScene("StartMenu", () => Rigs.EnsureGame());
		Driver.RegisterScene("Level01", Level01);
		Driver.RegisterScene("Level02", Level02);
		Driver.RegisterScene("Score", () => { Rigs.EnsureGame(); new GameObject("Score").AddComponent<Score>(); });
		Driver.RegisterScene("GameOver", () => { Rigs.EnsureGame(); new GameObject("GameOver").AddComponent<GameOver>(); });
		Driver.RegisterScene("Intro", () => FlowExtraRigs.IntroLevel(3f));   // an intro-only level before the start menu
	}

	// Kill the enemies and find the items; the card opens the door to the enemies, and the exit gateway
	// in front of the goal opens once both are done.
	static void Level01()
	{
		Rigs.EnsureGame();
		Room(40f, 80f, 8.5f, 3f);   // the gap leads down a ramp into the pool
		FlowExtraRigs.Speech(Rigs.FpsPlayer(Vector3.zero));
		FlowExtraRigs.Music();
		Rigs.RespawnPoint(Vector3.zero);
		Rigs.PickupAt(PickupType.Health, new Vector3(3f, 0.5f, 6f), 25);
		Rigs.PickupAt(PickupType.Item, new Vector3(-4f, 0.5f, 10f), 1);
		Rigs.PickupAt(PickupType.Item, new Vector3(4f, 0.5f, 20f), 1);
		Rigs.PickupAt(PickupType.FirstKey, new Vector3(0f, 0.5f, 15f), 1);
		Rigs.Box("Wall west of door", new Vector3(-10.75f, 1.5f, 30f), new Vector3(18.5f, 3f, 0.3f), false);
		Rigs.Box("Wall east of door", new Vector3(10.75f, 1.5f, 30f), new Vector3(18.5f, 3f, 0.3f), false);
		Rigs.KeyDoor(new Vector3(0f, 0f, 30f), KeyType.FirstKey);
		FlowExtraRigs.SpeechTrigger(new Vector3(0f, 1f, 26f), new Vector3(20f, 2f, 1f), 0);
		Rigs.TriggerAt(new Vector3(0f, 1f, 34f), new Vector3(40f, 2f, 1f), TriggerType.OnCollide, ActionType.InfoText, "Enemies ahead");
		// Weapons and hazards off the main path (x beyond 10): a ghost bomb to arm, a laser trap, spikes, a barrel that
		// flies off, a pit, a crate dropping pistol clips, and a short-ranged sentry behind the door.
		WeaponRigs.BombAt(new Vector3(-16f, 0.2f, 20f), BombType.ActivateBomb, false, 15f);
		WeaponRigs.LaserTrapAt(new Vector3(16f, 0.2f, 12f), Quaternion.Euler(0f, 90f, 0f), 4f, 10f);
		WeaponRigs.Spikes(new Vector3(14f, 0.25f, 24f), new Vector3(2f, 0.5f, 2f), 10f, 1);
		WeaponRigs.Barrel(new Vector3(14f, 0.6f, 4f), 10f).transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		WeaponRigs.DeathZone(new Vector3(-16f, 0.1f, 10f), new Vector3(3f, 0.2f, 3f));
		WeaponRigs.LootCrate(new Vector3(-12f, 0f, 4f), PickupType.Ammo2, 2, 2f);
		WeaponRigs.Sentry(new Vector3(16f, 0f, 48f), WeaponRigs.AiBullet("Sentry bullet", 5f), 6f, 10, 2);
		// AI and spawning: two pooled soldiers (bullets pooled too) patrol the waypoints behind the door, two dogs come
		// there one at a time down the middle (into the fire of a player coming from the door); a friendly soldier and a
		// friendly dog follow the player from the start; the friend aims its gun at its target while it is off-screen.
		GameObject soldier = Rigs.Enemy("Soldier");
		Rigs.EnemySpawn(new Vector3(0f, 0f, 45f), soldier, 2, 18f);
		AiRigs.Pool(4, soldier, soldier.GetComponentInChildren<BulletMachineGun>().bullet[0]);
		AiRigs.Waypoints("Shared", 2f, new Vector3(-8f, 0f, 40f), new Vector3(8f, 0f, 40f), new Vector3(8f, 0f, 52f), new Vector3(-8f, 0f, 52f), new Vector3(0f, 0f, 8f));
		AiRigs.MassSpawn(new Vector3(0f, 0f, 50f), AiRigs.DogPrefab(), 2, 15f, new Vector3(0f, 0f, 50f), new Vector3(0f, 0f, 54f));
		FriendlyAI friend = AiRigs.Friend(new Vector3(-2f, 0f, -2f));
		PropRigs.OffscreenAim(friend.transform.Find("Skin"), friend.GetComponentInChildren<BulletMachineGun>().transform);
		AiRigs.Animal("Friendly dog", new Vector3(2f, 0f, -2f), true);
		GameObject gateway = Rigs.Box("Exit gateway", new Vector3(0f, 1.5f, 60f), new Vector3(40f, 3f, 0.3f), false);
		GameObject goal = Rigs.Goal(new Vector3(0f, 0f, 65f));
		// First-person extras: a jump pad, a crate to push, the radar, and a ladder tower by the south wall
		// whose top leads over the wall into the pool outside.
		FpsRigs.JumpPad(new Vector3(-10f, 0f, 0f), 6f);
		FpsRigs.Crate(new Vector3(-5f, 0f, 3f));
		FpsRigs.Radar(30f);
		FpsRigs.Ladder(new Vector3(15f, 0f, -4.5f), 3f);
		FpsRigs.Pool(new Vector3(15f, -6f, -16f), -1f);
		FpsRigs.Ramp(new Vector3(8.5f, 0f, -5f), 6f, 30f, 3f);
		AiRigs.Waypoints("Pool", 0f, new Vector3(8.5f, 0f, -5.5f));   // the ramp's top: a path down it for the AI
		// Flow extras off the main path: the yellow card west and its closet by the dividing wall, holding the red card on
		// a metal plate; east the red card's closet and a gate closet with rifle clips, whose gate opens once all three
		// doors are open; a second goal by the dividing wall's east end that says what is missing until the level's goals
		// are met; a radio west of the path that plays on Action.
		Rigs.PickupAt(PickupType.SecondKey, new Vector3(-13f, 0.5f, 15f), 1);
		FlowExtraRigs.Closet(new Vector3(-13f, 0f, 24f));
		Rigs.KeyDoor(new Vector3(-13f, 0f, 24f), KeyType.SecondKey);
		Rigs.Box("Metal plate", new Vector3(-13f, 0f, 25.5f), new Vector3(3f, 0.04f, 3f), false).tag = "Metal";
		Rigs.PickupAt(PickupType.ThirdKey, new Vector3(-13f, 0.5f, 25.5f), 1);
		FlowExtraRigs.Closet(new Vector3(12.5f, 0f, 16f));
		Rigs.KeyDoor(new Vector3(12.5f, 0f, 16f), KeyType.ThirdKey);
		FlowExtraRigs.Closet(new Vector3(17.5f, 0f, 16f));
		Rigs.PickupAt(PickupType.Ammo1, new Vector3(17.5f, 0.5f, 17.5f), 2);
		Rigs.Goal(new Vector3(17.5f, 0f, 27.5f));
		FlowExtraRigs.Radio(new Vector3(-12f, 0.5f, 12f));
		LevelStatus level = Rigs.Level("Level 01 - Outpost", true, true, goal, gateway);
		FlowExtraRigs.Gate(level, GateType.AllDoorsOpened, new Vector3(17.5f, 0f, 16f), new Vector3(15f, 2.5f, 10f));
	}

	// No requirements: the goal ahead is open from the start. The main room (x within 10) has side rooms west and east
	// (to x 34), entered through gaps by the south wall.
	static void Level02()
	{
		Rigs.EnsureGame();
		Room(68f, 20f);
		Rigs.Box("Wall to the west room", new Vector3(-10.5f, 1.5f, 6.5f), new Vector3(1f, 3f, 17f), false);
		Rigs.Box("Wall to the east room", new Vector3(10.5f, 1.5f, 6.5f), new Vector3(1f, 3f, 17f), false);
		GameObject player = Rigs.TpsPlayer(Vector3.zero);
		Rigs.RespawnPoint(Vector3.zero);
		Rigs.Water(new Vector3(-6f, 0.8f, 3f), 6f, 6f);
		Rigs.FloatingCrate(new Vector3(-6f, 3f, 5f));
		Rigs.Blood(new Vector3(5f, 0.05f, 3f), new Vector3(2f, 0.1f, 2f));
		Rigs.Slope(new Vector3(7.5f, 0f, 11f), 60f, 2.5f, 3f); // too steep to stand on: slides down
		WeaponRigs.Level02();   // pickups by the south wall; the east room's checkpoint, launcher, bomb and target dummy
		PropRigs.Level02(player);
		AiRigs.Level02();   // the west room: a spawn waiting for its card, a pooled soldier with two guns
		GameObject goal = Rigs.Goal(new Vector3(0f, 0f, 10f));
		Rigs.TpsLevel02(Rigs.Level("Level 02 - Exit", false, false, goal, null));   // jump pad, wet strip, ladders, pool, goal camera
	}

	// A floor with its top at y 0 and four walls, from z -5 to length - 5; the south wall has a gap gapWidth wide at x gapX.
	static void Room(float width, float length, float gapX = 0f, float gapWidth = 0f)
	{
		float mid = length * 0.5f - 5f;
		Rigs.Box("Floor", new Vector3(0f, -0.5f, mid), new Vector3(width, 1f, length), false).tag = "Concrete";
		Rigs.Box("Wall west", new Vector3(-width * 0.5f - 0.5f, 1.5f, mid), new Vector3(1f, 3f, length), false);
		Rigs.Box("Wall east", new Vector3(width * 0.5f + 0.5f, 1.5f, mid), new Vector3(1f, 3f, length), false);
		float west = gapWidth > 0f ? width * 0.5f + gapX - gapWidth * 0.5f : width, east = width - west - gapWidth;
		Rigs.Box("Wall south", new Vector3((west - width) * 0.5f, 1.5f, -5.5f), new Vector3(west, 3f, 1f), false);
		if (gapWidth > 0f)
			Rigs.Box("Wall south east of the gap", new Vector3((width - east) * 0.5f, 1.5f, -5.5f), new Vector3(east, 3f, 1f), false);
		Rigs.Box("Wall north", new Vector3(0f, 1.5f, length - 4.5f), new Vector3(width, 3f, 1f), false);
	}
}
