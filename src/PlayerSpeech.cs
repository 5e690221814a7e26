/*
 * Picks and plays the player's voice lines from what it sees each frame. It finds the closest
 * visible Friend- and Enemy-tagged objects, checks line of sight with linecasts, and casts rays
 * from the weapon sight while the player aims or shoots. Three coroutines play the lines on the
 * attached AudioSource and share the playing flag: MaySpeak gives way to a clip already playing,
 * while PrioritySpeak and IndexedSpeak cut it off. Most lines use a cooldown of the form Time.time
 * plus a randomized interval; conversation and search lines count up elapsed seconds instead.
 * Start must find the Player-tagged object before Update runs, because every distance is measured
 * from it.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Speech")]
public class PlayerSpeech : MonoBehaviour
{
	/// <summary>
	/// Range for enemy sighting. It also caps the distance at which search and death lines may
	/// play.
	/// </summary>
	public float seekRange;

	/// <summary>
	/// A friend closer than this, while no enemy is in sight, lets the conversation timer run.
	/// </summary>
	public float conversationDistance;

	/// <summary>
	/// Range for sighting friends. Beyond it friendDetected clears, so the detection line can play
	/// again on the next sighting.
	/// </summary>
	public float friendLostDistance;

	public AudioClip[] atLevelStartSound;

	public float atLevelStartDelay;

	/// <summary>
	/// Chosen by index from PlayerSpeechTrigger.soundIndex, not at random.
	/// </summary>
	public AudioClip[] triggeredSound;

	public AudioClip[] noKeySound;

	public AudioClip[] getHealthSound;

	public AudioClip[] getLifeSound;

	/// <summary>
	/// Element n-1 plays for the nth item found while the array is long enough; after that a random
	/// element plays.
	/// </summary>
	public AudioClip[] getItemSound;

	public AudioClip[] friendDetectionSound;

	public AudioClip[] conversationSound;

	/// <summary>
	/// Seconds a friend must stay close before a conversation line plays; counted up each frame and
	/// not randomized.
	/// </summary>
	public float conversationInterval;

	public AudioClip[] enemyDetectionSound;

	/// <summary>
	/// When a line plays, its cooldown interval is scaled by a random factor from 0.75 to 1.25: a
	/// value of 10 gives a gap of 7.5 to 12.5 seconds.
	/// </summary>
	public float enemyDetectionInterval;

	public AudioClip[] inSightSound;

	public float inSightInterval;

	public AudioClip[] shootSound;

	public float shootInterval;

	public AudioClip[] friendlyShootSound;

	public float friendlyShootInterval;

	public AudioClip[] friendSearchSound;

	/// <summary>
	/// The two search intervals are compared with accumulated time out of sight and are not
	/// randomized.
	/// </summary>
	public float friendSearchInterval;

	public AudioClip[] enemySearchSound;

	public float enemySearchInterval;

	public AudioClip[] currEnemyDeadSound;

	public float currEnemyDeadInterval;

	public AudioClip[] enemyDeadSound;

	public float enemyDeadInterval;

	/// <summary>
	/// Shared by the line-of-sight linecast and the sight rays; the constructor's -1 selects every
	/// layer.
	/// </summary>
	public LayerMask layerMask;

	[HideInInspector]
	public bool wasDetected;

	private Transform friend;

	/// <summary>
	/// Closest visible enemy. It is kept while no enemy is visible, so it can point at one that is
	/// out of sight.
	/// </summary>
	private Transform enemy;

	private Transform currentEnemy;

	private Player player;

	private FPSAnimation fpsAnim;

	private TPSAnimation tpsAnim;

	private HeadLookController headLookControl;

	/// <summary>
	/// Head-look target captured in Start and restored while no enemy is in view.
	/// </summary>
	private Transform originalHeadLookTarget;

	/// <summary>
	/// Origin of every distance and line-of-sight check; looked up by the Player tag rather than
	/// taken from this object.
	/// </summary>
	private Transform playerObject;

	/// <summary>
	/// Distance to the tracked enemy, refreshed only while it is active. The 10000 start keeps the
	/// seekRange checks false until an enemy has been measured.
	/// </summary>
	private float distance;

	private float conversationTimer;

	/// <summary>
	/// Cooldown timers hold the earliest Time.time at which their line may play again; -1 lets the
	/// first one play at once.
	/// </summary>
	private float enemyDetectionTimer;

	private float inSightTimer;

	private float shootTimer;

	private float friendlyShootTimer;

	private float friendSearchTimer;

	private float enemySearchTimer;

	private float currEnemyDeadTimer;

	private float enemyDeadTimer;

	private bool friendDetected;

	private bool underWater;

	/// <summary>
	/// Shared by all three speak coroutines. MaySpeak starts a clip only while this is false.
	/// </summary>
	private bool playing;

	/// <summary>
	/// Blocks a repeat conversation line until the friend leaves range or an enemy comes into
	/// sight.
	/// </summary>
	private bool played;

	/// <summary>
	/// AudioSource volume read in Start and applied again before each clip.
	/// </summary>
	private float vol;

	public PlayerSpeech()
	{
		seekRange = 30f;
		conversationDistance = 4f;
		friendLostDistance = 30f;
		atLevelStartDelay = 1f;
		conversationInterval = 10f;
		enemyDetectionInterval = 10f;
		inSightInterval = 10f;
		shootInterval = 10f;
		friendlyShootInterval = 2f;
		friendSearchInterval = 30f;
		enemySearchInterval = 30f;
		currEnemyDeadInterval = 10f;
		enemyDeadInterval = 10f;
		layerMask = -1;
		distance = 10000f;
		enemyDetectionTimer = -1f;
		inSightTimer = -1f;
		shootTimer = -1f;
		friendlyShootTimer = -1f;
		currEnemyDeadTimer = -1f;
		enemyDeadTimer = -1f;
	}

	public virtual void Start()
	{
		player = GetComponent<Player>();
		fpsAnim = GetComponent<FPSAnimation>();
		tpsAnim = GetComponent<TPSAnimation>();
		headLookControl = GetComponent<HeadLookController>();
		if (headLookControl != null)
		{
			originalHeadLookTarget = headLookControl.targetTransform;
		}
		// An object tagged Player must exist when Start runs.
		playerObject = GameObject.FindWithTag("Player").transform;
		vol = base.audio.volume;
		// A friend already visible at start counts as detected, so no detection line plays for it.
		if (FindClosestFriend() != null)
		{
			friendDetected = true;
		}
		if (atLevelStartSound.Length != 0)
		{
			StartCoroutine(MaySpeak(atLevelStartSound, atLevelStartDelay));
		}
	}

	/// <summary>
	/// Clears both speech flags each time the component is enabled, so a stale value cannot hold
	/// back lines.
	/// </summary>
	public virtual void OnEnable()
	{
		playing = false;
		played = false;
	}

	public virtual void Update()
	{
		// Nothing is evaluated while the level intro plays.
		if (!LevelStatus.introIsPlaying)
		{
			// A previously seen enemy has vanished. At most one death line plays, the
			// current-enemy line taking precedence, and both require the last measured distance to
			// be under seekRange. Clearing wasDetected makes this run once per loss.
			if (wasDetected && (enemy == null || !enemy.gameObject.active))
			{
				if (!(distance >= seekRange) && enemy == currentEnemy && currEnemyDeadSound.Length != 0 && !(Time.time <= currEnemyDeadTimer))
				{
					StartCoroutine(MaySpeak(currEnemyDeadSound, 0.5f));
					currEnemyDeadTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * currEnemyDeadInterval;
				}
				else if (!(distance >= seekRange) && enemyDeadSound.Length != 0 && !(Time.time <= enemyDeadTimer))
				{
					StartCoroutine(MaySpeak(enemyDeadSound, 0.5f));
					enemyDeadTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * enemyDeadInterval;
				}
				wasDetected = false;
			}
			// Only visible enemies within seekRange are returned, so the old enemy stays tracked
			// when none is visible.
			if (FindClosestEnemy() != null)
			{
				enemy = FindClosestEnemy().transform;
			}
			if (FindClosestFriend() != null)
			{
				friend = FindClosestFriend().transform;
			}
			if (friend == null || !friend.gameObject.active)
			{
				friendDetected = false;
			}
			else
			{
				float friendDistance = Vector3.Distance(playerObject.position, friend.position);
				// A friend beyond friendLostDistance is no longer detected, so seeing it again
				// triggers the detection line.
				if (!(friendDistance <= friendLostDistance))
				{
					friendDetected = false;
				}
				if (conversationSound.Length != 0 && !(friendDistance >= conversationDistance) && !CanSeeTarget(enemy, seekRange))
				{
					conversationTimer += Time.deltaTime;
					// With an interval of 10, a friend who stays close and out of combat for just
					// over 10 seconds gets one line. played then holds until the else branch
					// resets both values.
					if (!(conversationTimer <= conversationInterval) && !played)
					{
						int index = UnityEngine.Random.Range(0, conversationSound.Length);
						StartCoroutine(IndexedSpeak(conversationSound[index], 0f));
						// The friend's root FriendlyAI receives the chosen index and the clip's
						// length.
						FriendlyAI friendlyAI = friend.transform.root.GetComponent<FriendlyAI>();
						if (friendlyAI != null)
						{
							friendlyAI.Conversation(index, conversationSound[index].length);
						}
						played = true;
					}
				}
				else
				{
					conversationTimer = 0f;
					played = false;
				}
				// Regaining sight of an undetected friend plays the detection line. Losing sight
				// while detected accumulates time until friendSearchInterval, then a search line
				// plays and the count restarts.
				if (CanSeeTarget(friend, friendLostDistance))
				{
					if (friendDetectionSound.Length != 0 && !friendDetected)
					{
						StartCoroutine(MaySpeak(friendDetectionSound, 0.5f));
					}
					friendDetected = true;
				}
				else if (friendSearchSound.Length != 0 && friendDetected)
				{
					friendSearchTimer += Time.deltaTime;
					if (!(friendSearchTimer <= friendSearchInterval))
					{
						StartCoroutine(MaySpeak(friendSearchSound, 0.5f));
						friendSearchTimer = 0f;
					}
				}
			}
			if (enemy != null && enemy.gameObject.active)
			{
				distance = Vector3.Distance(playerObject.position, enemy.position);
			}
			// Weapon index 0 skips all aim and shot checks.
			if (player.currentWeapon != 0)
			{
				Transform sightTarget = player.weapons[player.currentWeapon].weapon.sightTarget;
				Vector3 direction = sightTarget.TransformDirection(Vector3.forward);
				Ray ray = new Ray(sightTarget.position, direction);
				RaycastHit hitInfo = default(RaycastHit);
				// FPSAnimation flags are used when that component exists, otherwise
				// TPSAnimation's. The aim line needs the player aiming down sights, no enemy
				// already in line of sight, the ray hitting an Enemy-tagged object, and an expired
				// cooldown.
				if (((!(fpsAnim != null)) ? (tpsAnim.aim && TPSCamera.downSight) : (fpsAnim.aim && FPSCamera.downSight)) && !CanSeeTarget(enemy, seekRange) && Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, layerMask.value) && hitInfo.transform.tag == "Enemy" && inSightSound.Length != 0 && !(Time.time <= inSightTimer))
				{
					StartCoroutine(MaySpeak(inSightSound, 0.3f));
					inSightTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * inSightInterval;
				}
				// The hit object's root gets OnFire or FrendlyFire on every frame the shoot flag
				// holds. The cooldowns gate only the voice lines.
				if (((!(fpsAnim != null)) ? tpsAnim.shoot : fpsAnim.shoot) && Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, layerMask.value))
				{
					if (hitInfo.transform.tag == "Enemy")
					{
						hitInfo.transform.root.SendMessage("OnFire", SendMessageOptions.DontRequireReceiver);
						if (shootSound.Length != 0 && !(Time.time <= shootTimer))
						{
							StartCoroutine(MaySpeak(shootSound, 0.1f));
							shootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * shootInterval;
						}
					}
					else if (hitInfo.transform.tag == "Friend")
					{
						hitInfo.transform.root.SendMessage("FrendlyFire", SendMessageOptions.DontRequireReceiver);
						if (friendlyShootSound.Length != 0 && !(Time.time <= friendlyShootTimer))
						{
							StartCoroutine(MaySpeak(friendlyShootSound, 0.1f));
							friendlyShootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * friendlyShootInterval;
						}
					}
				}
			}
			if (CanSeeTarget(enemy, seekRange))
			{
				if (tpsAnim != null)
				{
					tpsAnim.stopWaiting = true;
					if (tpsAnim.lookAtEnemies && headLookControl != null)
					{
						// In third person and not aiming, the head turns toward the enemy;
						// otherwise it keeps its original target.
						headLookControl.targetTransform = ((!tpsAnim.aim && player.tpsCam.startThirdPerson) ? enemy : originalHeadLookTarget);
					}
				}
				else
				{
					fpsAnim.stopWaiting = true;
				}
				// The detection line plays only when sight begins, since wasDetected is still
				// false then, and only after its cooldown.
				if (enemyDetectionSound.Length != 0 && !wasDetected && !(Time.time <= enemyDetectionTimer))
				{
					StartCoroutine(MaySpeak(enemyDetectionSound, 0.5f));
					enemyDetectionTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * enemyDetectionInterval;
				}
				wasDetected = true;
			}
			else
			{
				if (tpsAnim != null)
				{
					tpsAnim.stopWaiting = false;
					if (tpsAnim.lookAtEnemies && headLookControl != null)
					{
						headLookControl.targetTransform = originalHeadLookTarget;
					}
				}
				else
				{
					fpsAnim.stopWaiting = false;
				}
				// A search line needs an enemy seen before, still active, within seekRange but out
				// of sight. Time accumulates until enemySearchInterval, and the count is not reset
				// when the enemy is seen again.
				if (enemySearchSound.Length != 0 && wasDetected && enemy != null && enemy.gameObject.active && !(distance >= seekRange))
				{
					enemySearchTimer += Time.deltaTime;
					if (!(enemySearchTimer <= enemySearchInterval))
					{
						StartCoroutine(MaySpeak(enemySearchSound, 0.5f));
						enemySearchTimer = 0f;
					}
				}
			}
		}
	}

	/// <summary>
	/// index must be valid for triggeredSound. The clip interrupts whatever is playing.
	/// </summary>
	public virtual void TriggeredSound(int index)
	{
		if (triggeredSound.Length != 0)
		{
			StartCoroutine(IndexedSpeak(triggeredSound[index], 0f));
		}
	}

	/// <summary>
	/// After one second, the line is dropped if another is still playing.
	/// </summary>
	public virtual void NoKey()
	{
		if (noKeySound.Length != 0)
		{
			StartCoroutine(MaySpeak(noKeySound, 1f));
		}
	}

	/// <summary>
	/// Priority lines stop the current clip once their one-second delay ends.
	/// </summary>
	public virtual void GetHealth()
	{
		if (getHealthSound.Length != 0)
		{
			StartCoroutine(PrioritySpeak(getHealthSound, 1f));
		}
	}

	public virtual void GetLife()
	{
		if (getLifeSound.Length != 0)
		{
			StartCoroutine(PrioritySpeak(getLifeSound, 1f));
		}
	}

	/// <summary>
	/// GameStatus.itemsFound picks the clip: with three clips and itemsFound 2, element 1 plays;
	/// with itemsFound 4, a random clip plays instead.
	/// </summary>
	public virtual void GetItem()
	{
		if (getItemSound.Length >= GameStatus.itemsFound)
		{
			StartCoroutine(IndexedSpeak(getItemSound[GameStatus.itemsFound - 1], 1f));
		}
		else if (getItemSound.Length != 0)
		{
			StartCoroutine(PrioritySpeak(getItemSound, 1f));
		}
	}

	/// <summary>
	/// Nothing plays underwater. The playing check happens after the delay, so when two requests
	/// wait at once, only the first to finish waiting plays. playing stays true for the clip's
	/// length.
	/// </summary>
	public virtual IEnumerator MaySpeak(AudioClip[] sound, float delay)
	{
		underWater = ((!(fpsAnim != null)) ? tpsAnim.underWater : fpsAnim.underWater);
		if (underWater)
		{
			playing = false;
			yield break;
		}
		yield return new WaitForSeconds(delay);
		if (!playing)
		{
			playing = true;
			base.audio.clip = sound[UnityEngine.Random.Range(0, sound.Length)];
			base.audio.loop = false;
			base.audio.volume = vol;
			base.audio.Play();
			yield return new WaitForSeconds(base.audio.clip.length);
			playing = false;
		}
	}

	/// <summary>
	/// The random pick matches MaySpeak, but this stops the current clip instead of yielding. An
	/// interrupted coroutine still clears playing when its own wait ends, which may come before
	/// this clip finishes.
	/// </summary>
	public virtual IEnumerator PrioritySpeak(AudioClip[] sound, float delay)
	{
		underWater = ((!(fpsAnim != null)) ? tpsAnim.underWater : fpsAnim.underWater);
		if (underWater)
		{
			playing = false;
			yield break;
		}
		yield return new WaitForSeconds(delay);
		playing = true;
		base.audio.Stop();
		base.audio.clip = sound[UnityEngine.Random.Range(0, sound.Length)];
		base.audio.loop = false;
		base.audio.volume = vol;
		base.audio.Play();
		yield return new WaitForSeconds(base.audio.clip.length);
		playing = false;
	}

	/// <summary>
	/// Plays the given clip and interrupts the current one, as PrioritySpeak does.
	/// </summary>
	public virtual IEnumerator IndexedSpeak(AudioClip sound, float delay)
	{
		underWater = ((!(fpsAnim != null)) ? tpsAnim.underWater : fpsAnim.underWater);
		if (underWater)
		{
			playing = false;
			yield break;
		}
		yield return new WaitForSeconds(delay);
		playing = true;
		base.audio.Stop();
		base.audio.clip = sound;
		base.audio.loop = false;
		base.audio.volume = vol;
		base.audio.Play();
		yield return new WaitForSeconds(base.audio.clip.length);
		playing = false;
	}

	/// <summary>
	/// A target is visible when it is active, within distanceToTarget of playerObject, and the
	/// first hit of a linecast on layerMask is its own transform. A hit on a child collider or on
	/// anything in between counts as not visible.
	/// </summary>
	public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
	{
		bool result;
		if (target == null || !target.gameObject.active)
		{
			result = false;
		}
		else if (!(Vector3.Distance(playerObject.position, target.position) <= distanceToTarget))
		{
			result = false;
		}
		else
		{
			RaycastHit hitInfo = default(RaycastHit);
			result = (Physics.Linecast(playerObject.position, target.position, out hitInfo, layerMask.value) && hitInfo.transform == target);
		}
		return result;
	}

	/// <summary>
	/// Squared distances are compared, so no square roots are needed. The visibility test runs only
	/// for nearer candidates, and a hidden closer enemy loses to a farther visible one. Returns
	/// null when none qualifies.
	/// </summary>
	public virtual GameObject FindClosestEnemy()
	{
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		GameObject result = null;
		float closestDistance = float.PositiveInfinity;
		Vector3 position = playerObject.position;
		int i = 0;
		for (int count = enemies.Length; i < count; i = i + 1)
		{
			Vector3 offset = enemies[i].transform.position - position;
			float sqrDistance = offset.sqrMagnitude;
			if (!(sqrDistance >= closestDistance) && CanSeeTarget(enemies[i].transform, seekRange))
			{
				result = enemies[i];
				closestDistance = sqrDistance;
			}
		}
		return result;
	}

	/// <summary>
	/// Same search over Friend-tagged objects, with friendLostDistance as the range.
	/// </summary>
	public virtual GameObject FindClosestFriend()
	{
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		GameObject result = null;
		float closestDistance = float.PositiveInfinity;
		Vector3 position = playerObject.position;
		int i = 0;
		for (int count = friends.Length; i < count; i = i + 1)
		{
			Vector3 offset = friends[i].transform.position - position;
			float sqrDistance = offset.sqrMagnitude;
			if (!(sqrDistance >= closestDistance) && CanSeeTarget(friends[i].transform, friendLostDistance))
			{
				result = friends[i];
				closestDistance = sqrDistance;
			}
		}
		return result;
	}
}
