// Jobs A1–A4 and A6: the enemy soldier (EnemyAI + AIAnimation + AIWeapons), patrol and path agent, reload and
// drowning flight, the friendly soldier, weapon selection.
using System.Linq;
using UnityEngine;
using Xunit;

// An open floor with the first-person player at the origin facing +z; the rest comes from the test.
static class AiArena
{
	/// <summary>
	/// The player is assigned inside the callback, so the returned value relies on BuildScene
	/// having run it. Extra runs last, after the floor and player exist.
	/// </summary>
	public static Player Build(System.Action extra)
	{
		Player player = null;
		Driver.BuildScene(() =>
		{
			Rigs.EnsureGame();
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f), false);
			player = Rigs.FpsPlayer(Vector3.zero).GetComponent<Player>();
			extra();
		});
		return player;
	}

	public static EnemyAI Soldier(Vector3 position, float yaw)
	{
		// Instantiate returns an Object, hence the cast. Yaw turns the soldier about the vertical
		// axis, so 180 faces it toward -z and the player at the origin.
		return ((GameObject)Object.Instantiate(Rigs.Enemy("Soldier"), position, Quaternion.Euler(0f, yaw, 0f))).GetComponent<EnemyAI>();
	}

	/// <summary>
	/// Counts exact-name matches among the sounds recorded in Driver.Played.
	/// </summary>
	public static int Count(string sound) { return Driver.Played.Count(s => s == sound); }
	public static int Shots() { return Count("Machine gun shot") + Count("Machine gun far shot"); }
}

// Counts the path requests (TargetPosition) a soldier sends.
public class PathRequests : MonoBehaviour
{
	public int count;
	/// <summary>
	/// Every TargetPosition the soldier sends adds one.
	/// </summary>
	void TargetPosition(Vector3 position) { count++; }
}

public class AiSoldierTests : SceneTest
{
	[Fact]
	public void SoldierSeesAimsFiresClosesInAndPatrolsAgainWhenThePlayerIsGone()
	{
		Driver.Seed(1);
		EnemyAI ai = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(-5f, 0f, 8f), new Vector3(5f, 0f, 8f));
			ai = AiArena.Soldier(new Vector3(0f, 0f, 20f), 180f);
			// A friend nearer to the soldier but behind a wall: not a target.
			Rigs.Box("Wall", new Vector3(10f, 1.5f, 20f), new Vector3(0.3f, 3f, 6f), false);
			// The wall at x = 10, spanning z 17 to 23, stands between the soldier at x = 0 and
			// this box at x = 12, blocking the line.
			Rigs.Box("Hidden friend", new Vector3(12f, 1f, 20f), new Vector3(0.6f, 2f, 0.6f), false).tag = "Friend";
		});
		Driver.Step(100);
		Assert.True(ai.wasDetected);
		Assert.True(AiArena.Count("Machine gun far shot") > 0);
		Assert.True(player.playerHealth.hitPoints < 100f);
		Driver.Step(300);
		// After closing in, the soldier must be within dontComeCloserRange plus 0.5, yet still at
		// least 4 units away.
		Assert.InRange(Vector3.Distance(ai.transform.position, player.transform.position), 4f, ai.dontComeCloserRange + 0.5f);
		player.gameObject.SetActiveRecursively(false);
		Driver.Step(300);
		Assert.False(ai.wasDetected);
		Assert.False(ai.animation.IsPlaying("aiming0"));
		Vector3 p = ai.transform.position;
		// The waypoints sit at z = 8 with x = -5 and 5, so the soldier must be near that line and
		// between them.
		Assert.True(Mathf.Abs(p.z - 8f) < 1.5f && Mathf.Abs(p.x) <= 5f, "patrolling between the waypoints: " + p);
	}

	/// <summary>
	/// Cases: 20 units with a clear line is seen, 55 units is beyond attackRange, and 20 units
	/// behind a wall at z = 10 is not seen.
	/// </summary>
	[Theory]
	[InlineData(20f, false, true)]
	[InlineData(55f, false, false)]
	[InlineData(20f, true, false)]
	public void SoldierSeesWithinAttackRangeByAClearLine(float distance, bool wall, bool seen)
	{
		EnemyAI ai = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, distance));
			ai = AiArena.Soldier(new Vector3(0f, 0f, distance), 180f);
			// A trigger volume on the line never blocks sight.
			Rigs.TriggerAt(new Vector3(0f, 1f, 5f), new Vector3(4f, 2f, 1f), TriggerType.OnCollide, ActionType.InfoText, "");
			if (wall)
				Rigs.Box("Wall", new Vector3(0f, 1.5f, 10f), new Vector3(6f, 3f, 0.3f), false);
		});
		Driver.Step(1);
		Assert.Equal(seen, ai.CanSeeTarget(player.transform, ai.attackRange));
	}

	[Fact]
	public void PatrolPausesThenWalksToTheConnectedWaypointMostInFront()
	{
		Driver.Seed(2);
		EnemyAI ai = null;
		AutoWayPoint[] w = null;
		Player player = AiArena.Build(() =>
		{
			player = null;
			// Waypoints at z = 0.5 by the soldier, 6 ahead and -6 behind. Facing +z with yaw 0,
			// the soldier has w[1] most in front.
			w = AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 0.5f), new Vector3(0f, 0f, 6f), new Vector3(0f, 0f, -6f));
			// Another group's waypoint straight ahead is not this soldier's.
			AiRigs.Waypoints("Other", 2f, new Vector3(0f, 0f, 3f));
			ai = AiArena.Soldier(Vector3.zero, 0f);
		});
		player.transform.position = new Vector3(0f, 0f, -80f);
		Driver.Step(70);
		// After 70 frames it hasn't left the origin: it pauses at the waypoint it starts on.
		Assert.True(ai.transform.position.magnitude < 0.2f, "pausing at the first waypoint");
		// Steps up to 300 frames, stopping once within 2 units of w[1].
		for (int i = 0; i < 300 && Vector3.Distance(ai.transform.position, w[1].transform.position) >= 2f; i++)
			Driver.Step(1);
		Vector3 there = ai.transform.position;
		Driver.Step(60);
		// It reached w[1] and moved under 0.2 in the next 60 frames, so it paused there rather
		// than passing on.
		Assert.True(Vector3.Distance(there, w[1].transform.position) < 2f && Vector3.Distance(there, ai.transform.position) < 0.2f, "pausing at the waypoint in front: " + there);
	}

	// Disabled and enabled again, a soldier walks its patrol in one loop: one path request a frame.
	[Fact]
	public void ASoldierEnabledAgainPatrolsInOneLoop()
	{
		EnemyAI ai = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 40f));
			ai = AiArena.Soldier(Vector3.zero, 0f);
			ai.usePathfinding = true;
		});
		player.transform.position = new Vector3(0f, 0f, -80f);
		PathRequests requests = ai.gameObject.AddComponent<PathRequests>();
		Driver.Step(10);
		ai.enabled = false;
		ai.enabled = true;
		Driver.Step(2);
		// Two frames let the re-enable settle, then only the next 20 frames are counted.
		requests.count = 0;
		Driver.Step(20);
		// Exactly one request per frame. A second loop started by the re-enable would give about
		// 40.
		Assert.Equal(20, requests.count);
	}

	/// <summary>
	/// The soldier moves only with both pathfinding and an agent, or with neither. Pathfinding
	/// without a PathAgent leaves it standing.
	/// </summary>
	[Theory]
	[InlineData(true, true, true)]
	[InlineData(false, false, true)]
	[InlineData(true, false, false)]
	public void PathfindingMovesThroughThePathAgentOnly(bool usePathfinding, bool agent, bool moves)
	{
		EnemyAI ai = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 8f));
			ai = AiArena.Soldier(Vector3.zero, 0f);
			ai.usePathfinding = usePathfinding;
			if (!agent)
				Object.DestroyImmediate(ai.GetComponent<PathAgent>());
		});
		player.transform.position = new Vector3(0f, 0f, -80f);
		Driver.Step(150);
		// Passing z = 3 on the way to the waypoint at z = 8 counts as moving.
		Assert.Equal(moves, ai.transform.position.z > 3f);
	}

	[Fact]
	public void ReloadingPausesTheBursts()
	{
		Driver.Seed(3);
		EnemyAI ai = null;
		AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 15f));
			ai = AiArena.Soldier(new Vector3(0f, 0f, 15f), 180f);
			BulletMachineGun gun = ai.GetComponentInChildren<BulletMachineGun>();
			// A two-bullet clip forces a reload after the first short burst.
			gun.bulletsPerClip = 2;
			gun.bulletsLeft = 2;
		});
		int reloadFrame = -1, lastShot = -1, firstShotAfter = -1;
		// Each frame compares the shot count before and after one step. reloadFrame is the first
		// frame the reload sound is on record, lastShot is the last shot before it, and
		// firstShotAfter is the first shot after it, which ends the loop.
		for (int i = 0; i < 800 && firstShotAfter < 0; i++)
		{
			int shots = AiArena.Shots();
			Driver.Step(1);
			bool shot = AiArena.Shots() > shots;
			if (reloadFrame < 0 && Driver.Played.Contains("Machine gun reload")) reloadFrame = i;
			if (shot && reloadFrame < 0) lastShot = i;
			if (shot && reloadFrame >= 0) firstShotAfter = i;
		}
		Assert.True(lastShot >= 0 && reloadFrame > lastShot);
		// The gap in frames times FrameStep must reach 1.45 s, that is 1.5 s less 0.05 s of slack.
		// With no shot in 800 frames, firstShotAfter stays -1 and this fails.
		Assert.True((firstShotAfter - reloadFrame) * Driver.FrameStep >= 1.5f - 0.05f, "no shot while reloading: " + reloadFrame + " " + firstShotAfter);
	}

	[Fact]
	public void StopAttackMakesTheSoldierFleeForTwoToFourSeconds()
	{
		Driver.Seed(4);
		EnemyAI ai = null;
		AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 15f), new Vector3(20f, 0f, 30f));
			ai = AiArena.Soldier(new Vector3(0f, 0f, 15f), 180f);
		});
		Driver.Step(60);
		Assert.True(ai.wasDetected);
		// Starts the flight: danger must still hold 100 frames later and be gone 210 frames later.
		ai.SendMessage("StopAttack");
		Driver.Step(50);
		int shots = AiArena.Shots();
		ai.SendMessage("StopAttack"); // while fleeing: not extended
		Driver.Step(50);
		Assert.True(ai.danger);
		// No shot is fired while fleeing.
		Assert.Equal(shots, AiArena.Shots());
		Driver.Step(110);
		Assert.False(ai.danger);
	}

	[Fact]
	public void FriendFollowsThePlayerFightsEnemiesAndTalksOnlyWhenNoEnemyIsInSight()
	{
		Driver.Seed(5);
		FriendlyAI friend = null;
		GameObject enemy = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, -20f));
			friend = AiRigs.Friend(new Vector3(0f, 0f, -20f));
			enemy = Rigs.Box("Enemy dummy", new Vector3(30f, 1f, 60f), new Vector3(0.8f, 2f, 0.8f), false);
			enemy.tag = "Enemy";
			enemy.AddComponent<AudioSource>();
			enemy.AddComponent<CharacterDamage>().regenerateHealth = false;
		});
		Driver.Step(300);
		float d = Vector3.Distance(friend.transform.position, player.transform.position);
		// The friend settles between minDistanceToPlayer less 1 and maxDistanceToPlayer.
		Assert.InRange(d, friend.minDistanceToPlayer - 1f, friend.maxDistanceToPlayer);
		friend.Conversation(1, 0f);
		Driver.Step(20);
		Assert.Contains("friend: clear", Driver.Played);
		// A voice event with more clips than radio clips speaks each time, with the radio only where it has a clip.
		AudioClip[] said = { new AudioClip("friend: here", 0.5f), new AudioClip("friend: there", 0.5f) };
		for (int i = 0; i < 6; i++)
		{
			Driver.Step(30);
			// Every 30 frames, a voice event with two voice clips and one radio clip.
			friend.StartCoroutine(friend.MaySpeak(said, new[] { new AudioClip("radio: here", 0.5f) }, 0f));
		}
		Driver.Step(30);
		// One voice clip is expected for each of the six events.
		Assert.Equal(6, Driver.Played.Count(s => s == "friend: here" || s == "friend: there"));
		// Puts the enemy in the friend's sight, about 17 units from the player.
		enemy.transform.position = new Vector3(8f, 1f, 15f);
		Driver.Step(150);
		Assert.True(AiArena.Shots() > 0);
		Assert.True(enemy.GetComponent<CharacterDamage>().hitPoints < 100f);
		friend.Conversation(0, 0f);
		Driver.Step(20);
		// With an enemy in sight, the line for index 0 stays unspoken.
		Assert.DoesNotContain("friend: ready", Driver.Played);
	}

	[Fact]
	public void InLevel01ThePlayerTalksAndTheFriendNearAnswersWhenNoEnemyIsInSight()
	{
		Driver.LoadScene("Level01");
		Driver.Step(5);
		Driver.SetAxis("Vertical", 1f);   // a few steps; the friend stays within conversationDistance
		Driver.Step(30);
		Driver.SetAxis("Vertical", 0f);
		Driver.Step(700);
		// Expects a player voice line ending in a question mark and a reply from the friend.
		Assert.Contains(Driver.Played, s => s.StartsWith("voice: ") && s.EndsWith("?"));
		Assert.Contains(Driver.Played, s => s.StartsWith("friend: "));
	}

	// A3: in Level01 the friend follows the player through the south wall's gap down the ramp into the pool; past its
	// breath it gasps, its CharacterDamage sends StopAttack (danger: it turns back), and it loses health.
	[Fact]
	public void InLevel01TheFriendFollowsIntoThePoolGaspsAndTurnsBack()
	{
		Driver.LoadScene("Level01");
		Driver.Step(5);
		FriendlyAI friend = (FriendlyAI)Object.FindObjectOfType(typeof(FriendlyAI));
		Driver.SetAxis("Horizontal", 1f);   // right to the gap, then back down the ramp a few steps at a time
		Driver.Step(42);
		Driver.SetAxis("Horizontal", 0f);
		Driver.Step(40);
		bool danger = false;
		for (int i = 0; i < 1000 && !danger; i++)
		{
			// Walks back in pulses, pressing -1 for the first 15 of every 75 frames, until the
			// friend reports danger or 1000 frames pass.
			Driver.SetAxis("Vertical", i % 75 < 15 ? -1f : 0f);
			Driver.Step(1);
			danger = friend.danger;
		}
		Assert.True(danger);
		Assert.Contains("Friend gasp little", Driver.Played);
		Assert.True(friend.GetComponent<CharacterDamage>().hitPoints < 100f);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SelectWeaponActivatesOneWeaponOrDetachesItForADeadBody(bool detach)
	{
		AIWeapons weapons = null;
		GameObject[] guns = null;
		AiArena.Build(() =>
		{
			GameObject body = new GameObject("Body");
			guns = new[] { new GameObject("Rifle"), new GameObject("Pistol") };
			foreach (GameObject g in guns) g.transform.parent = body.transform;
			weapons = body.AddComponent<AIWeapons>();
			weapons.weapons = guns;
			weapons.detachWeapon = detach;
		});
		// Index 1 is the Pistol. One step lets the selection take effect.
		weapons.SelectWeapon(1);
		Driver.Step(1);
		Assert.Equal(1, weapons.weaponIndex);
		Assert.True(guns[1] != null && guns[1].active);
		// When detaching, the chosen gun leaves the body for the scene root; otherwise it stays
		// the body's child.
		Assert.Equal(detach ? null : weapons.transform, guns[1].transform.parent);
		// Unity's equality makes a destroyed object equal null: the other gun is destroyed only
		// when detaching, and otherwise just turned off.
		Assert.Equal(detach, guns[0] == null);
		if (!detach) Assert.False(guns[0].active);
	}

	[Fact]
	public void AKilledSoldierLeavesABodyThatDropsItsGun()
	{
		EnemyAI ai = null;
		AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 60f));
			ai = AiArena.Soldier(new Vector3(0f, 0f, 60f), 0f);
		});
		Driver.Step(2);
		ai.SendMessage("ApplyDamage", 30f); // hurt, not killed
		Driver.Step(1);
		Assert.Null(GameObject.Find("Dropped gun"));
		ai.SendMessage("ApplyDamage", 100f);
		Driver.Step(2);
		// The killed soldier has been destroyed, so Unity's equality makes it equal null.
		Assert.True(ai == null);
		GameObject gun = GameObject.Find("Dropped gun");
		Assert.NotNull(gun);
		Assert.Null(gun.transform.parent);
	}
}
