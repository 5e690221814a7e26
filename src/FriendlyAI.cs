/*
 * Drives a friendly NPC through coroutine states. Patrol walks between AutoWayPoint nodes. On
 * seeing the player it hands control to GoTogether, which follows the player at a distance. Seeing
 * an object tagged "Enemy" starts AttackPlayer, which closes in, turns and runs Shoot bursts, and
 * falls back to SearchPlayer when sight is lost. Each state waits for the one it starts via yield
 * return StartCoroutine, while voice lines run alongside through MaySpeak and IndexedSpeak,
 * guarded by the shared playing flag. The states share closestEnemy, playerDetected, danger and
 * wasDetected, and move the body only through AIAnimation, with FindPath steering toward
 * currentWaypoint, which changes only through CurrentWaypoint or OnEnable.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Friendly AI")]
public class FriendlyAI : MonoBehaviour
{
	/// <summary>
	/// Sight range for enemies: FindClosest only picks enemies within it, and AttackPlayer gives up
	/// once the enemy is farther.
	/// </summary>
	public float attackRange;

	/// <summary>
	/// Enemies nearer than this but beyond dontComeCloserRange are fired at from range; Shoot also
	/// needs sight within this distance to keep firing.
	/// </summary>
	public float shootRange;

	/// <summary>
	/// A new ranged burst starts when the enemy distance differs from currDistance by more than
	/// this, or shootTimer has passed. Example: last burst at 20, enemy now at 26 gives 6 &gt; 5,
	/// so fire again.
	/// </summary>
	public float shootDistStep;

	/// <summary>
	/// After each ranged burst shootTimer is set to now plus 0.75–1.25 times this, so 5 gives
	/// 3.75–6.25 s.
	/// </summary>
	public float shootTimeStep;

	/// <summary>
	/// Largest angle in degrees between the flattened facing and the direction to the enemy at
	/// which a burst may start.
	/// </summary>
	public float shootAngle;

	/// <summary>
	/// Inside this distance the NPC stops approaching and fires close in; under 2 units it backs
	/// away and does not shoot.
	/// </summary>
	public float dontComeCloserRange;

	public bool shootEnemies;

	public bool moveTowardsEnemies;

	public bool searchForEnemies;

	/// <summary>
	/// Bounds of the random length of an enemy search; a player search lasts 60–119 s instead.
	/// </summary>
	public float searchTimeMin;

	public float searchTimeMax;

	/// <summary>
	/// Bounds of the seconds Shoot spends turning and aiming before the trigger phase.
	/// </summary>
	public float burstIntervalMin;

	public float burstIntervalMax;

	/// <summary>
	/// Bounds of the firing phase in Shoot, during which Fire is broadcast every frame.
	/// </summary>
	public float burstTimeMin;

	public float burstTimeMax;

	/// <summary>
	/// Group passed to AutoWayPoint.FindClosest to choose the starting node.
	/// </summary>
	public string waypointsGroupName;

	/// <summary>
	/// When the NPC is nearer than this to its current node, Patrol picks the next node and idles.
	/// </summary>
	public float pickNextWaypointDistance;

	/// <summary>
	/// Looked up by the "Player" tag in Start when unassigned; transmitted clips play on its root
	/// AudioSource.
	/// </summary>
	public Transform player;

	/// <summary>
	/// Local offset turned into a world point by player.TransformPoint; GoTogether paths to that
	/// point, so zero means the player's own position.
	/// </summary>
	public Vector3 offsetFromPlayer;

	/// <summary>
	/// Closer than this, GoTogether stops and only turns toward the player; beyond
	/// maxDistanceToPlayer it paths toward the offset point.
	/// </summary>
	public float minDistanceToPlayer;

	public float maxDistanceToPlayer;

	/// <summary>
	/// Sight distance for the player, and the distance past which GoTogether drops the player.
	/// </summary>
	public float playerLostDistance;

	/// <summary>
	/// Each voice event pairs clips played on this NPC's AudioSource with clips played on the
	/// player's root. MaySpeak uses one random index for both arrays.
	/// </summary>
	public AudioClip[] playerDetectionSound;

	public AudioClip[] playerDetectionTransmit;

	/// <summary>
	/// Used only by Conversation, indexed by its caller.
	/// </summary>
	public AudioClip[] conversationSound;

	public AudioClip[] conversationTransmit;

	public AudioClip[] enemyDetectionSound;

	public AudioClip[] enemyDetectionTransmit;

	/// <summary>
	/// Each interval is jittered by 0.75–1.25 and sets the gap before the same kind of line may
	/// play again.
	/// </summary>
	public float enemyDetectionInterval;

	public AudioClip[] beforeShootSound;

	public AudioClip[] beforeShootTransmit;

	public float beforeShootInterval;

	public AudioClip[] playerSearchSound;

	public AudioClip[] playerSearchTransmit;

	public float playerSearchInterval;

	public AudioClip[] enemySearchSound;

	public AudioClip[] enemySearchTransmit;

	public float enemySearchInterval;

	public AudioClip[] enemyDeadSound;

	public AudioClip[] enemyDeadTransmit;

	public float enemyDeadInterval;

	/// <summary>
	/// Eye point for the line-of-sight linecast in CanSeeTarget.
	/// </summary>
	public Transform lookFrom;

	/// <summary>
	/// Layers the sight linecast can hit; the first hit must be the target itself, so any collider
	/// in between hides it.
	/// </summary>
	public LayerMask lookFromLayerMask;

	/// <summary>
	/// Layers the downward ray in GridProjection snaps destinations onto.
	/// </summary>
	public LayerMask gridProjectionMask;

	/// <summary>
	/// When true, movement steers toward the pathfinder's currentWaypoint; when false, straight at
	/// the destination.
	/// </summary>
	public bool usePathfinding;

	/// <summary>
	/// Set while an enemy is in sight during AttackPlayer, cleared when the enemy is gone or on
	/// disable; with danger it drives aiAnim.stopWaiting.
	/// </summary>
	[HideInInspector]
	public bool wasDetected;

	/// <summary>
	/// While true, Patrol skips detection and runs, and GoTogether, AttackPlayer and SearchPlayer
	/// end. In this class only StopAttack sets it.
	/// </summary>
	[HideInInspector]
	public bool danger;

	/// <summary>
	/// Transform cached in Start.
	/// </summary>
	private Transform t;

	private AIAnimation aiAnim;

	private HeadLookController headLookControl;

	private AIWeapons aiWeapons;

	private AimWeapons[] aimWeapons;

	private AimOffscreen aimOffscreen;

	/// <summary>
	/// FindClosest replaces this only when a visible enemy exists, so it can keep pointing at one
	/// that is unseen or inactive.
	/// </summary>
	private Transform closestEnemy;

	private Vector3 currentWaypoint;

	private Vector3 lastVisiblePlayerPosition;

	private Vector3 lastVisibleEnemyPosition;

	/// <summary>
	/// Enemy distance at the last ranged burst; reset to shootRange when the enemy leaves
	/// shootRange or sight.
	/// </summary>
	private float currDistance;

	/// <summary>
	/// Copied from the current node's pauseTime; Idle waits 0.75–1.25 times this.
	/// </summary>
	private float patrolPauseTime;

	/// <summary>
	/// Base seconds at the start of an enemy search during which the search point tracks the
	/// enemy's live position.
	/// </summary>
	private float intuitiveSearchTime;

	/// <summary>
	/// Each timer holds the Time.time before which its voice line is suppressed.
	/// </summary>
	private float enemyDetectionTimer;

	private float shootTimer;

	private float beforeShootTimer;

	private float playerSearchTimer;

	private float enemySearchTimer;

	private float enemyDeadTimer;

	/// <summary>
	/// Angle in degrees beyond which GoTogether turns the NPC toward a nearby player.
	/// </summary>
	private float angleToPlayer;

	private bool playerDetected;

	private bool reloading;

	/// <summary>
	/// True while a voice line plays; MaySpeak and IndexedSpeak drop any line that comes due
	/// meanwhile.
	/// </summary>
	private bool playing;

	/// <summary>
	/// AudioSource volume read in Start and restored before each clip.
	/// </summary>
	private float vol;

	/// <summary>
	/// Inspector defaults; values serialized on the component replace them.
	/// </summary>
	public FriendlyAI()
	{
		this.attackRange = 50f;
		this.shootRange = 30f;
		this.shootDistStep = 5f;
		this.shootTimeStep = 5f;
		this.shootAngle = 4f;
		this.dontComeCloserRange = 5f;
		this.shootEnemies = true;
		this.moveTowardsEnemies = true;
		this.searchForEnemies = true;
		this.searchTimeMin = 15f;
		this.searchTimeMax = 30f;
		this.burstIntervalMin = 0.5f;
		this.burstIntervalMax = 1f;
		this.burstTimeMin = 0.05f;
		this.burstTimeMax = 0.3f;
		this.waypointsGroupName = "Shared";
		this.pickNextWaypointDistance = 2f;
		this.offsetFromPlayer = Vector3.zero;
		this.minDistanceToPlayer = 3f;
		this.maxDistanceToPlayer = 6f;
		this.playerLostDistance = 50f;
		this.enemyDetectionInterval = 10f;
		this.beforeShootInterval = 10f;
		this.playerSearchInterval = 30f;
		this.enemySearchInterval = 30f;
		this.enemyDeadInterval = 10f;
		// -1 sets every bit, so the sight linecast hits all layers by default.
		this.lookFromLayerMask = -1;
		this.usePathfinding = true;
		this.patrolPauseTime = 10f;
		this.intuitiveSearchTime = 4f;
		// Starting at -1 makes the first Time.time <= timer check fail, so the first line of each
		// kind may play at once.
		this.enemyDetectionTimer = -1f;
		this.shootTimer = -1f;
		this.beforeShootTimer = -1f;
		this.playerSearchTimer = -1f;
		this.enemySearchTimer = -1f;
		this.enemyDeadTimer = -1f;
		this.angleToPlayer = 90f;
	}

	/// <summary>
	/// Caches the transform and sibling components and remembers the volume that MaySpeak and
	/// IndexedSpeak restore.
	/// </summary>
	public virtual void Start()
	{
		this.t = base.transform;
		if ((this.player == null) && GameObject.FindWithTag("Player"))
		{
			this.player = GameObject.FindWithTag("Player").transform;
		}
		this.aiAnim = (AIAnimation)base.GetComponent(typeof(AIAnimation));
		this.headLookControl = (HeadLookController)base.GetComponent(typeof(HeadLookController));
		this.aiWeapons = (AIWeapons)base.GetComponent(typeof(AIWeapons));
		// Passing true also collects aim components on inactive children.
		this.aimWeapons = (AimWeapons[])base.GetComponentsInChildren(typeof(AimWeapons), true);
		this.aimOffscreen = (AimOffscreen)base.GetComponentInChildren(typeof(AimOffscreen));
		this.vol = base.audio.volume;
	}

	/// <summary>
	/// Resets per-life state on each enable and restarts the behaviour chain; OnDisable stops every
	/// coroutine, so a re-enabled NPC starts patrolling afresh.
	/// </summary>
	public virtual void OnEnable()
	{
		this.currentWaypoint = base.transform.position;
		this.currDistance = this.shootRange;
		this.playerDetected = false;
		this.danger = false;
		this.reloading = false;
		this.playing = false;
		StartCoroutine(this.FindPlayer());
	}

	public virtual void OnDisable()
	{
		this.wasDetected = false;
		this.StopAllCoroutines();
	}

	/// <summary>
	/// The single yield holds Patrol back one frame; Unity calls OnEnable before Start, so this
	/// lets Start cache t and aiAnim before Patrol uses them.
	/// </summary>
	public virtual System.Collections.IEnumerator FindPlayer()
	{
		yield return Time.timeSinceLevelLoad > 0;
		this.StartCoroutine(this.Patrol());
	}

	public virtual void Update()
	{
		this.aiAnim.stopWaiting = this.danger || this.wasDetected;
		if (this.usePathfinding)
		{
			Debug.DrawLine(this.t.position, this.currentWaypoint, Color.blue);
		}
		if (this.closestEnemy != null && this.closestEnemy.gameObject.active)
		{
			Debug.DrawLine(this.t.position, this.closestEnemy.position, Color.red);
		}
	}

	/// <summary>
	/// Snaps the destination to the surface up to 50 units below it and sends it as TargetPosition,
	/// then steers toward currentWaypoint as last set.
	/// </summary>
	public virtual void FindPath(Vector3 destination)
	{
		if (this.usePathfinding)
		{
			Vector3 pathTargetPoint = GridProjection(destination, 50f);
			SendMessage("TargetPosition", pathTargetPoint, SendMessageOptions.DontRequireReceiver);
			MoveTowards(this.currentWaypoint);
		}
		else
		{
			MoveTowards(destination);
		}
	}

	public virtual void CurrentWaypoint(Vector3 position)
	{
		this.currentWaypoint = position;
	}

	/// <summary>
	/// Each frame refreshes the enemy and checks the player, then the enemy. Otherwise it walks
	/// toward the current node, switching node and idling on arrival.
	/// </summary>
	public virtual System.Collections.IEnumerator Patrol()
	{
		AutoWayPoint currWayPoint = AutoWayPoint.FindClosest(this.t.position, this.waypointsGroupName);
		while (true)
		{
			if (this.closestEnemy == null || !this.closestEnemy.gameObject.active)
			{
				this.wasDetected = false;
			}
			if (FindClosest() != null)
			{
				this.closestEnemy = FindClosest().transform;
			}
			// Once the player is seen, GoTogether runs until one of its exits clears
			// playerDetected.
			if (!this.danger && !this.playerDetected && CanSeeTarget(this.player, this.playerLostDistance))
			{
				if (this.playerDetectionSound.Length > 0 || this.playerDetectionTransmit.Length > 0)
				{
					StartCoroutine(this.MaySpeak(this.playerDetectionSound, this.playerDetectionTransmit, 0.5f));
				}
				this.playerDetected = true;
				yield return StartCoroutine("GoTogether");
			}
			// With shootEnemies false the NPC announces the enemy but does not engage.
			if (!this.danger && !this.playerDetected && CanSeeTarget(this.closestEnemy, this.attackRange))
			{
				if ((this.enemyDetectionSound.Length > 0 || this.enemyDetectionTransmit.Length > 0) && !(Time.time <= this.enemyDetectionTimer))
				{
					StartCoroutine(this.MaySpeak(this.enemyDetectionSound, this.enemyDetectionTransmit, 0.3f));
					this.enemyDetectionTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.enemyDetectionInterval;
				}
				if (this.shootEnemies)
				{
					yield return StartCoroutine("AttackPlayer");
				}
			}
			if (this.playerDetected)
			{
				yield return null;
				continue;
			}
			// Keeps the head target on the enemy but fades every segment's influence toward zero.
			if (this.headLookControl != null)
			{
				this.headLookControl.targetTransform = this.closestEnemy;
				for (int i = 0; i < this.headLookControl.segments.Length; i++)
				{
					this.headLookControl.segments[i].effect = Mathf.Lerp(this.headLookControl.segments[i].effect, 0, Time.deltaTime * 3);
				}
			}
			// On arrival a new node is chosen, but this pass still paths toward the old node's
			// position.
			Vector3 prevWayPoint = currWayPoint.transform.position;
			this.patrolPauseTime = currWayPoint.pauseTime;
			if (Vector3.Distance(prevWayPoint, this.t.position) < this.pickNextWaypointDistance)
			{
				currWayPoint = PickNextWaypoint(currWayPoint);
				yield return StartCoroutine("Idle");
			}
			// Walks normally and runs while danger is set.
			this.aiAnim.SetSpeed((!this.danger) ? this.aiAnim.aiMovement.walkSpeed : this.aiAnim.aiMovement.runSpeed);
			FindPath(prevWayPoint);
			yield return null;
		}
	}

	/// <summary>
	/// Stands still for 0.75–1.25 times pauseTime (10 gives 7.5–12.5 s) and ends early on danger or
	/// on seeing an enemy or the player.
	/// </summary>
	public virtual System.Collections.IEnumerator Idle()
	{
		float timeout = UnityEngine.Random.Range(0.75f, 1.25f) * this.patrolPauseTime;
		while (timeout > 0)
		{
			if (FindClosest() != null)
			{
				this.closestEnemy = FindClosest().transform;
			}
			if (this.danger || CanSeeTarget(this.closestEnemy, this.attackRange) || CanSeeTarget(this.player, this.playerLostDistance))
			{
				yield break;
			}
			this.aiAnim.SetSpeed(0f);
			timeout -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Holds danger true for a random 2–4 s, setting it again every frame, then clears it. If
	/// danger is already set it returns at once, so overlapping calls do not extend it.
	/// </summary>
	public virtual System.Collections.IEnumerator StopAttack()
	{
		if (!this.danger)
		{
			float timeout = UnityEngine.Random.Range(2f, 4f);
			while (timeout > 0)
			{
				this.danger = true;
				timeout -= Time.deltaTime;
				if (!(timeout > 0))
				{
					this.danger = false;
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// Follows the player while within playerLostDistance. A visible enemy interrupts it with
	/// AttackPlayer, and losing sight of the player starts a search. Each exit clears
	/// playerDetected so Patrol can detect the player again.
	/// </summary>
	public virtual System.Collections.IEnumerator GoTogether()
	{
		this.lastVisiblePlayerPosition = this.player.position;
		while (true)
		{
			int i;
			if (this.danger)
			{
				this.playerDetected = false;
				yield break;
			}
			if (this.player == null || !this.player.gameObject.active)
			{
				this.playerDetected = false;
				yield break;
			}
			if (this.closestEnemy == null || !this.closestEnemy.gameObject.active)
			{
				this.wasDetected = false;
			}
			if (FindClosest() != null)
			{
				this.closestEnemy = FindClosest().transform;
			}
			if (CanSeeTarget(this.closestEnemy, this.attackRange))
			{
				if ((this.enemyDetectionSound.Length > 0 || this.enemyDetectionTransmit.Length > 0) && !(Time.time <= this.enemyDetectionTimer))
				{
					StartCoroutine(this.MaySpeak(this.enemyDetectionSound, this.enemyDetectionTransmit, 0.3f));
					this.enemyDetectionTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.enemyDetectionInterval;
				}
				if (this.shootEnemies)
				{
					yield return StartCoroutine("AttackPlayer");
				}
			}
			float distanceToPlayer = Vector3.Distance(this.t.position, this.player.position);
			if (!(distanceToPlayer <= this.playerLostDistance))
			{
				this.playerDetected = false;
				yield break;
			}
			// Runs by default; the near branch below sets speed back to zero.
			this.aiAnim.SetSpeed(this.aiAnim.aiMovement.runSpeed);
			if (CanSeeTarget(this.player, this.playerLostDistance))
			{
				Vector3 forward = this.t.TransformDirection(Vector3.forward);
				Vector3 toPlayer = this.player.position - this.t.position;
				toPlayer.y = 0;
				float playerAngle = Vector3.Angle(toPlayer, forward);
				if (distanceToPlayer >= this.minDistanceToPlayer)
				{
					if (this.headLookControl != null)
					{
						this.headLookControl.targetTransform = this.player;
						for (i = 0; i < this.headLookControl.segments.Length; i++)
						{
							// Between the two distances the head tracks the player with the
							// non-aiming segments fully weighted.
							this.headLookControl.segments[i].effect = Mathf.Lerp(this.headLookControl.segments[i].effect, (this.headLookControl.segments[i].useForAiming) ? 0 : 1, Time.deltaTime * 3);
						}
					}
				}
				else
				{
					this.aiAnim.SetSpeed(0f);
					// Turns only when the player is more than angleToPlayer degrees off the
					// facing.
					if (playerAngle > this.angleToPlayer)
					{
						RotateTowards(this.player.position);
					}
					if (this.headLookControl != null)
					{
						for (i = 0; i < this.headLookControl.segments.Length; i++)
						{
							this.headLookControl.segments[i].effect = Mathf.Lerp(this.headLookControl.segments[i].effect, 0, Time.deltaTime * 3);
						}
					}
				}
				// The follow point is updated only while the player is visible.
				this.lastVisiblePlayerPosition = this.player.TransformPoint(this.offsetFromPlayer);
				if (distanceToPlayer > this.maxDistanceToPlayer)
				{
					FindPath(this.lastVisiblePlayerPosition);
				}
			}
			else
			{
				// A player search ends once the player is visible again, or after 60–119 s.
				yield return StartCoroutine("SearchPlayer", this.player);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Returns false for a missing or inactive target or one beyond the range. Otherwise a linecast
	/// from lookFrom must hit the target transform itself first; a hit on a child collider counts
	/// as unseen.
	/// </summary>
	public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
	{
		bool result;
		if (target == null || !target.gameObject.active)
		{
			result = false;
		}
		else if (Vector3.Distance(this.t.position, target.position) > distanceToTarget)
		{
			result = false;
		}
		else
		{
			RaycastHit hit = default(RaycastHit);
			result = Physics.Linecast(this.lookFrom.position, target.position, out hit, this.lookFromLayerMask.value) && (hit.transform == target);
		}
		return result;
	}

	/// <summary>
	/// Runs one burst. It aims every AimWeapons, the offscreen aimer and the head at the enemy, and
	/// turns for burstInterval seconds. For burstTime seconds it then broadcasts Fire each frame,
	/// with the shoot animation following the weapon's shoot flag. The aim pose is left on until
	/// the next StopAim.
	/// </summary>
	public virtual System.Collections.IEnumerator Shoot()
	{
		if (FindClosest() != null)
		{
			this.closestEnemy = FindClosest().transform;
		}
		this.aiAnim.aim = true;
		if (this.aimWeapons.Length != 0)
		{
			int j2 = 0;
			int len2 = this.aimWeapons.Length;
			while (j2 < len2)
			{
				AimWeapons aimW = this.aimWeapons[j2];
				aimW.customTarget = this.closestEnemy;
				aimW.on = true;
				j2++;
			}
		}
		if (this.aimOffscreen != null)
		{
			this.aimOffscreen.target = this.closestEnemy;
		}
		if (this.headLookControl != null)
		{
			this.headLookControl.targetTransform = this.closestEnemy;
		}
		// Clip names are built from the weapon index, e.g. "aiming0" for weapon 0.
		base.animation.CrossFade("aiming" + this.aiWeapons.weaponIndex, 0.1f);
		int j = 0;
		float timer = UnityEngine.Random.Range(this.burstIntervalMin, this.burstIntervalMax);
		while (timer > 0)
		{
			if (this.closestEnemy == null || !this.closestEnemy.gameObject.active)
			{
				yield break;
			}
			if (this.headLookControl != null)
			{
				for (j = 0; j < this.headLookControl.segments.Length; j++)
				{
					this.headLookControl.segments[j].effect = Mathf.Lerp(this.headLookControl.segments[j].effect, (!this.headLookControl.segments[j].useForAiming) ? 0 : 1, Time.deltaTime * 6);
				}
			}
			RotateTowards(this.closestEnemy.position);
			timer -= Time.deltaTime;
			yield return null;
		}
		timer = UnityEngine.Random.Range(this.burstTimeMin, this.burstTimeMax);
		while (timer > 0)
		{
			// Firing stops when the enemy is gone or on reload; when the enemy leaves shootRange
			// sight, each frame has a 75% chance to stop.
			if (this.closestEnemy == null || !this.closestEnemy.gameObject.active || !CanSeeTarget(this.closestEnemy, this.shootRange) && UnityEngine.Random.value > 0.25f || this.reloading)
			{
				base.animation.Stop("shoot" + this.aiWeapons.weaponIndex);
				yield break;
			}
			// The bullet weapon in the slot takes precedence; the rigidbody weapon is checked only
			// when that slot is null.
			if (this.aiWeapons.bulletWeapons[this.aiWeapons.weaponIndex] != null)
			{
				if (this.aiWeapons.bulletWeapons[this.aiWeapons.weaponIndex].shoot)
				{
					base.animation.CrossFade("shoot" + this.aiWeapons.weaponIndex, 0f);
				}
				else
				{
					base.animation.Stop("shoot" + this.aiWeapons.weaponIndex);
				}
			}
			else if (this.aiWeapons.rigidbodyWeapons[this.aiWeapons.weaponIndex] != null)
			{
				if (this.aiWeapons.rigidbodyWeapons[this.aiWeapons.weaponIndex].shoot)
				{
					base.animation.CrossFade("shoot" + this.aiWeapons.weaponIndex, 0f);
				}
				else
				{
					base.animation.Stop("shoot" + this.aiWeapons.weaponIndex);
				}
			}
			if (this.headLookControl != null)
			{
				for (j = 0; j < this.headLookControl.segments.Length; j++)
				{
					this.headLookControl.segments[j].effect = Mathf.Lerp(this.headLookControl.segments[j].effect, (!this.headLookControl.segments[j].useForAiming) ? 0 : 1, Time.deltaTime * 6);
				}
			}
			RotateTowards(this.closestEnemy.position);
			// Reaches this object and all children; DontRequireReceiver allows none to answer.
			BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
			timer -= Time.deltaTime;
			yield return null;
		}
		base.animation.Stop("shoot" + this.aiWeapons.weaponIndex);
	}

	public virtual void StopAim()
	{
		this.aiAnim.aim = false;
		if (this.aimWeapons.Length != 0)
		{
			int j = 0;
			int len = this.aimWeapons.Length;
			while (j < len)
			{
				AimWeapons aimW = this.aimWeapons[j];
				aimW.on = false;
				j++;
			}
		}
		if (this.headLookControl != null)
		{
			this.headLookControl.targetTransform = this.closestEnemy;
			for (int i = 0; i < this.headLookControl.segments.Length; i++)
			{
				this.headLookControl.segments[i].effect = Mathf.Lerp(this.headLookControl.segments[i].effect, (this.headLookControl.segments[i].useForAiming) ? 0 : 1, Time.deltaTime * 3);
			}
		}
		base.animation.Stop("aiming" + this.aiWeapons.weaponIndex);
	}

	/// <summary>
	/// Sets reloading, which blocks new bursts and ends a running one, for reloadTime seconds.
	/// </summary>
	public virtual System.Collections.IEnumerator Reloading(float reloadTime)
	{
		this.reloading = true;
		yield return new WaitForSeconds(reloadTime);
		this.reloading = false;
	}

	/// <summary>
	/// Engages closestEnemy until it dies, leaves attackRange, stays unseen after a search, or
	/// danger is set. Beyond dontComeCloserRange it paths closer. Under shootRange it fires when
	/// the distance or timer rule allows. Under dontComeCloserRange it fires close in and backs off
	/// below 2 units.
	/// </summary>
	public virtual System.Collections.IEnumerator AttackPlayer()
	{
		// Both callers start this only after CanSeeTarget succeeded, which requires a non-null
		// closestEnemy.
		this.lastVisibleEnemyPosition = this.closestEnemy.position;
		while (true)
		{
			// Clears the pose left by the previous Shoot on every pass.
			StopAim();
			if (this.danger)
			{
				break;
			}
			// After a kill it announces the death, then searches for the player if following was
			// under way and the player is out of sight.
			if (this.closestEnemy == null || !this.closestEnemy.gameObject.active)
			{
				if ((this.enemyDeadSound.Length > 0 || this.enemyDeadTransmit.Length > 0) && !(Time.time <= this.enemyDeadTimer))
				{
					StartCoroutine(this.MaySpeak(this.enemyDeadSound, this.enemyDeadTransmit, 0.5f));
					this.enemyDeadTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.enemyDeadInterval;
				}
				this.wasDetected = false;
				if (this.playerDetected && !CanSeeTarget(this.player, this.playerLostDistance))
				{
					yield return StartCoroutine("SearchPlayer", this.player);
				}
				break;
			}
			if (FindClosest() != null)
			{
				this.closestEnemy = FindClosest().transform;
			}
			float distanceToEnemy = Vector3.Distance(this.t.position, this.closestEnemy.position);
			if (!(distanceToEnemy <= this.attackRange))
			{
				break;
			}
			this.aiAnim.SetSpeed(this.aiAnim.aiMovement.runSpeed);
			if (CanSeeTarget(this.closestEnemy, this.attackRange))
			{
				this.wasDetected = true;
				this.lastVisibleEnemyPosition = this.closestEnemy.position;
				Vector3 forward = this.t.TransformDirection(Vector3.forward);
				Vector3 toEnemy = this.lastVisibleEnemyPosition - this.t.position;
				toEnemy.y = 0;
				float enemyAngle = Vector3.Angle(toEnemy, forward);
				if (this.moveTowardsEnemies && !(distanceToEnemy <= this.dontComeCloserRange))
				{
					FindPath(this.lastVisibleEnemyPosition);
				}
				if (distanceToEnemy < this.dontComeCloserRange)
				{
					this.currDistance = this.dontComeCloserRange;
					if ((this.beforeShootSound.Length > 0 || this.beforeShootTransmit.Length > 0) && !(Time.time <= this.beforeShootTimer))
					{
						StartCoroutine(this.MaySpeak(this.beforeShootSound, this.beforeShootTransmit, 0.1f));
						this.beforeShootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.beforeShootInterval;
					}
					RotateTowards(this.lastVisibleEnemyPosition);
					if (!(distanceToEnemy <= 2f) && !(enemyAngle >= this.shootAngle) && !this.reloading)
					{
						yield return StartCoroutine("Shoot");
					}
				}
				// Example with defaults: enemy at 18 and currDistance 30 gives |18-30| = 12 > 5,
				// so a burst fires and currDistance becomes 18. The next burst needs the enemy
				// nearer than 13 or beyond 23, or shootTimer to pass.
				if (distanceToEnemy < this.shootRange && distanceToEnemy > this.dontComeCloserRange && (Mathf.Abs(distanceToEnemy - this.currDistance) > this.shootDistStep || !(Time.time <= this.shootTimer)))
				{
					if ((this.beforeShootSound.Length > 0 || this.beforeShootTransmit.Length > 0) && !(Time.time <= this.beforeShootTimer))
					{
						StartCoroutine(this.MaySpeak(this.beforeShootSound, this.beforeShootTransmit, 0.1f));
						this.beforeShootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.beforeShootInterval;
					}
					RotateTowards(this.lastVisibleEnemyPosition);
					if (!(enemyAngle >= this.shootAngle) && !this.reloading)
					{
						yield return StartCoroutine("Shoot");
						this.currDistance = distanceToEnemy;
						this.shootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.shootTimeStep;
					}
				}
				if (!(distanceToEnemy <= this.shootRange))
				{
					this.currDistance = this.shootRange;
				}
				// Backs off by 2 minus the distance along the flat line to the enemy; on level
				// ground at 1.5 units, movePos lies 0.75 behind.
				if (!(distanceToEnemy >= 2f))
				{
					Vector3 movePos = this.t.position - toEnemy * (2f - distanceToEnemy);
					MoveBackwards(movePos);
				}
			}
			else
			{
				// Out of sight, it searches for the enemy when allowed, then stops engaging unless
				// the enemy is visible again.
				this.currDistance = this.shootRange;
				if (this.searchForEnemies)
				{
					yield return StartCoroutine("SearchPlayer", this.closestEnemy);
				}
				if (!CanSeeTarget(this.closestEnemy, this.attackRange))
				{
					if (this.playerDetected && !CanSeeTarget(this.player, this.playerLostDistance))
					{
						yield return StartCoroutine("SearchPlayer", this.player);
					}
					break;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Runs toward a search point until the timer ends, danger is set, the target is missing, the
	/// player is seen during a player search, or any enemy becomes visible. Enemy searches use
	/// searchTimeMin–searchTimeMax seconds.
	/// </summary>
	public virtual System.Collections.IEnumerator SearchPlayer(Transform target)
	{
		float timer = (target != this.closestEnemy) ? ((float)UnityEngine.Random.Range(60, 120)) : UnityEngine.Random.Range(this.searchTimeMin, this.searchTimeMax);
		// For the first 0.8–1.25 times intuitiveSearchTime (3.2–5 s by default) the point follows
		// the enemy's real position; after that it stays where the enemy was.
		float intuitiveSearchEnd = timer - UnityEngine.Random.Range(0.8f, 1.25f) * this.intuitiveSearchTime;
		Vector3 searchPoint = default(Vector3);
		while (timer > 0)
		{
			if (this.danger)
			{
				break;
			}
			if (target == null || !target.gameObject.active)
			{
				break;
			}
			if (target == this.player && CanSeeTarget(target, this.playerLostDistance))
			{
				break;
			}
			if (FindClosest() != null)
			{
				this.closestEnemy = FindClosest().transform;
			}
			if (CanSeeTarget(this.closestEnemy, this.attackRange))
			{
				break;
			}
			if (target == this.closestEnemy)
			{
				if (!(timer <= intuitiveSearchEnd))
				{
					searchPoint = this.closestEnemy.position;
				}
			}
			else
			{
				// A player search always heads for the player's live position.
				searchPoint = this.player.position;
			}
			if (this.headLookControl != null)
			{
				this.headLookControl.targetTransform = this.closestEnemy;
				for (int i = 0; i < this.headLookControl.segments.Length; i++)
				{
					this.headLookControl.segments[i].effect = Mathf.Lerp(this.headLookControl.segments[i].effect, 0, Time.deltaTime * 3);
				}
			}
			if ((this.playerSearchSound.Length > 0 || this.playerSearchTransmit.Length > 0) && target == this.player && !(Time.time <= this.playerSearchTimer))
			{
				StartCoroutine(this.MaySpeak(this.playerSearchSound, this.playerSearchTransmit, 0.5f));
				this.playerSearchTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.playerSearchInterval;
			}
			if ((this.enemySearchSound.Length > 0 || this.enemySearchTransmit.Length > 0) && target == this.closestEnemy && !(Time.time <= this.enemySearchTimer))
			{
				StartCoroutine(this.MaySpeak(this.enemySearchSound, this.enemySearchTransmit, 0.5f));
				this.enemySearchTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.enemySearchInterval;
			}
			this.aiAnim.SetSpeed(this.aiAnim.aiMovement.runSpeed);
			FindPath(searchPoint);
			timer -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Stops movement and turns on the flat plane; targets within 0.1 units cause no turn.
	/// </summary>
	public virtual void RotateTowards(Vector3 position)
	{
		this.aiAnim.SetSpeed(0f);
		Vector3 direction = position - this.t.position;
		direction.y = 0;
		if (!(direction.magnitude < 0.1f))
		{
			this.aiAnim.RotateTowards(direction);
		}
	}

	/// <summary>
	/// Moves only when at least 0.5 units away horizontally; otherwise it stops.
	/// </summary>
	public virtual void MoveTowards(Vector3 position)
	{
		Vector3 direction = position - this.t.position;
		direction.y = 0;
		if (direction.magnitude >= 0.5f)
		{
			this.aiAnim.MoveTowards(direction);
		}
		else
		{
			this.aiAnim.SetSpeed(0f);
		}
	}

	/// <summary>
	/// Backs off only along flat vectors up to 2 units long; a longer vector stops the NPC instead.
	/// </summary>
	public virtual void MoveBackwards(Vector3 position)
	{
		Vector3 direction = position - this.t.position;
		direction.y = 0;
		if (direction.magnitude <= 2f)
		{
			this.aiAnim.MoveBackwards(direction);
		}
		else
		{
			this.aiAnim.SetSpeed(0f);
		}
	}

	/// <summary>
	/// Picks the connected node most in front of the NPC by the dot product of its facing with the
	/// unit direction to each node. A node straight ahead scores 1 and one behind -1. With no other
	/// connection it keeps the current node.
	/// </summary>
	public virtual AutoWayPoint PickNextWaypoint(AutoWayPoint currentWaypoint)
	{
		Vector3 forward = this.t.TransformDirection(Vector3.forward);
		AutoWayPoint nextWayPoint = currentWaypoint;
		// -10 is below any dot of unit vectors, so the first other node always beats it.
		float bestDot = -10f;
		System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(currentWaypoint.connected);
		while (enumerator.MoveNext())
		{
			AutoWayPoint w = (AutoWayPoint)enumerator.Current;
			Vector3 toNext = Vector3.Normalize(w.transform.position - this.t.position);
			float dot = Vector3.Dot(toNext, forward);
			if (!(dot <= bestDot))
			{
				if (w != currentWaypoint)
				{
					bestDot = dot;
					nextWayPoint = w;
				}
			}
		}
		return nextWayPoint;
	}

	/// <summary>
	/// Returns the nearest object tagged Enemy that passes CanSeeTarget within attackRange, or
	/// null. Squared distances keep the same order without square roots, and the sight test runs
	/// only for candidates nearer than the best so far.
	/// </summary>
	public virtual GameObject FindClosest()
	{
		GameObject[] targets = GameObject.FindGameObjectsWithTag("Enemy");
		GameObject closest = null;
		float distance = float.PositiveInfinity;
		Vector3 position = this.t.position;
		int i = 0;
		int len = targets.Length;
		while (i < len)
		{
			Vector3 diff = targets[i].transform.position - position;
			float curDistance = diff.sqrMagnitude;
			if (!(curDistance >= distance))
			{
				if (CanSeeTarget(targets[i].transform, this.attackRange))
				{
					closest = targets[i];
					distance = curDistance;
				}
			}
			i++;
		}
		return closest;
	}

	/// <summary>
	/// After the delay, plays one line unless another is playing. A random index picks from the own
	/// clips, or from the transmitted clips when there are none, and the same index selects the
	/// transmitted clip if that array is long enough. playing stays set for the local clip's
	/// length, else the transmitted clip's.
	/// </summary>
	public virtual System.Collections.IEnumerator MaySpeak(AudioClip[] sound, AudioClip[] transmitted, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (!this.playing)
		{
			this.playing = true;
			int rnd = 0;
			if (sound.Length != 0)
			{
				rnd = UnityEngine.Random.Range(0, sound.Length);
			}
			else
			{
				rnd = UnityEngine.Random.Range(0, transmitted.Length);
			}
			if (sound.Length != 0 && sound[rnd] != null)
			{
				base.audio.clip = sound[rnd];
				base.audio.volume = this.vol;
				base.audio.Play();
			}
			if (rnd < transmitted.Length && transmitted[rnd] != null)
			{
				this.player.transform.root.audio.PlayOneShot(transmitted[rnd]);
			}
			if (sound.Length != 0 && sound[rnd] != null)
			{
				yield return new WaitForSeconds(sound[rnd].length);
			}
			else if (rnd < transmitted.Length && transmitted[rnd] != null)
			{
				yield return new WaitForSeconds(transmitted[rnd].length);
			}
			this.playing = false;
		}
	}

	/// <summary>
	/// Plays the line at index with 0.3 s added to the delay, only while no enemy is visible; when
	/// one array is empty, only the other's clip is used.
	/// </summary>
	public virtual void Conversation(int index, float delay)
	{
		if (this.conversationSound.Length != 0 || this.conversationTransmit.Length != 0)
		{
			if (!CanSeeTarget(this.closestEnemy, this.attackRange))
			{
				if (this.conversationSound.Length == 0)
				{
					StartCoroutine(this.IndexedSpeak(null, this.conversationTransmit[index], delay + 0.3f));
				}
				else if (this.conversationTransmit.Length == 0)
				{
					StartCoroutine(this.IndexedSpeak(this.conversationSound[index], null, delay + 0.3f));
				}
				else
				{
					StartCoroutine(this.IndexedSpeak(this.conversationSound[index], this.conversationTransmit[index], delay + 0.3f));
				}
			}
		}
	}

	/// <summary>
	/// Works like MaySpeak for a fixed clip pair; a line that comes due while another plays is
	/// dropped.
	/// </summary>
	public virtual System.Collections.IEnumerator IndexedSpeak(AudioClip sound, AudioClip transmitted, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (!this.playing)
		{
			this.playing = true;
			if (sound != null)
			{
				base.audio.clip = sound;
				base.audio.volume = this.vol;
				base.audio.Play();
			}
			if (transmitted != null)
			{
				this.player.transform.root.audio.PlayOneShot(transmitted);
			}
			if (sound != null)
			{
				yield return new WaitForSeconds(sound.length);
			}
			else if (transmitted != null)
			{
				yield return new WaitForSeconds(transmitted.length);
			}
			this.playing = false;
		}
	}

	/// <summary>
	/// Casts straight down from the target up to gridProjectionDist units on gridProjectionMask and
	/// returns the hit point; a miss returns the target unchanged.
	/// </summary>
	public virtual Vector3 GridProjection(Vector3 target, float gridProjectionDist)
	{
		RaycastHit hit = default(RaycastHit);
		Vector3 result;
		if (Physics.Raycast(target, -Vector3.up, out hit, gridProjectionDist, this.gridProjectionMask.value))
		{
			Debug.DrawRay(target, -Vector3.up * hit.distance, Color.cyan);
			result = hit.point;
		}
		else
		{
			result = target;
		}
		return result;
	}
}
