/*
 * Tracks a character's hit points, regenerates or drowns them over time, and handles death and
 * respawn. ApplyDamage and UnderwaterDamage lower hitPoints, and each starts the Detonate
 * coroutine at zero. Detonate updates the GameStatus tallies, spawns a dead replacement in the
 * same pose, then destroys the object or hides it, moves it to Respawn.currentRespawn and brings
 * it back. SelectWeapon records the weapon index so it can be rebroadcast to the corpse and after
 * respawn. isDead keeps death from running twice, and pain and gasp sounds share the gotHitTimer
 * throttle.
 */
using System;

[Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Enemy/Character Damage")]
public class CharacterDamage : UnityEngine.MonoBehaviour
{
	public float maximumHitPoints = 100f;
	public float hitPoints = 100f;
	public bool regenerateHealth = true;
	public float regeneratingSpeed = 2f;
	public bool underwaterDamage = true;
	public float maxUnderwaterTime = 30f;
	public float underwaterDamageSpeed = 5f;
	public UnityEngine.Transform deadReplacement;
	public UnityEngine.AudioClip painLittle;
	public UnityEngine.AudioClip painBig;
	public UnityEngine.AudioClip gaspLittle;
	public UnityEngine.AudioClip gaspBig;
	public UnityEngine.AudioClip[] dieSound;
	public bool respawn = false;
	public float respawnTime = 5f;
	public int lives = 5;
	public bool isEnemy = true;
	public bool isBoss = false;
	public int score;
	public bool showScoreInfo;
	[UnityEngine.HideInInspector]
	public bool isDead;
	private UnityEngine.Transform t;
	private UnityEngine.Transform player;
	private UnityEngine.CharacterController controller;
	private UnderwaterEffects underwaterScript;
	private bool underWater = false;
	private float underwaterTimer;
	private float gotHitTimer = -1f;
	private int weaponIndex;
	private float vol;
	private UnityEngine.Behaviour[] coms;
	
	public virtual void OnEnable()
	{
		// Re-enabling restores full health and collisions with the player.
		hitPoints = maximumHitPoints;
		isDead = false;
		if (player != null)
		{
			UnityEngine.Physics.IgnoreCollision(player.root.collider, this.collider, false);
		}
		if (controller != null)
		{
			controller.detectCollisions = true;
		}
	}
	
	public virtual void Start()
	{
		t = this.transform;
		player = UnityEngine.GameObject.FindWithTag("Player").transform;
		controller = this.GetComponent<UnityEngine.CharacterController>();
		underwaterScript = ((UnderwaterEffects)UnityEngine.Object.FindObjectOfType(typeof(UnderwaterEffects)));
		// Pain sounds play at 1/vol, e.g. vol 0.5 gives a volume scale of 2.
		vol = this.audio.volume;
	}
	
	public virtual void Update()
	{
		if (underwaterScript != null)
		{
			// Underwater means the collider's top is below waterLevel, e.g. center y 1 and height
			// 2 give a top of 2, so waterLevel must exceed 2.
			underWater = this.collider.bounds.size.y * 0.5f + this.collider.bounds.center.y < underwaterScript.waterLevel;
		}
		if (regenerateHealth || underwaterDamage)
		{
			UnderwaterDamage();
		}
	}
	
	public virtual void ApplyDamage(float damage)
	{
		// Hits after death are ignored.
		if (hitPoints <= 0 || isDead)
		{
			return;
		}
		hitPoints -= damage;
		// Keeps hitPoints in 0..maximumHitPoints, so negative damage heals only up to the maximum.
		hitPoints = UnityEngine.Mathf.Clamp(hitPoints, 0, maximumHitPoints);
		if (painBig != null && painLittle != null)
		{
			if (!(UnityEngine.Time.time <= gotHitTimer))
			{
				// Big pain when under 20% remains or the hit exceeds 20% of max: with max 100, a
				// 25 hit is big, 10 leaving 50 is little, and 10 leaving 15 is big.
				if (hitPoints < maximumHitPoints * 0.2f || !(damage <= maximumHitPoints * 0.2f))
				{
					this.audio.PlayOneShot(painBig, 1f / vol);
					// The next pain sound waits 2 to 3 clip lengths.
					gotHitTimer = UnityEngine.Time.time + UnityEngine.Random.Range(painBig.length * 2f, painBig.length * 3f);
				}
				else
				{
					this.audio.PlayOneShot(painLittle, 1f / vol);
					gotHitTimer = UnityEngine.Time.time + UnityEngine.Random.Range(painLittle.length * 2f, painLittle.length * 3f);
				}
			}
		}
		// After the clamp, this means hitPoints reached exactly zero.
		if (!(hitPoints > 0))
		{
			StartCoroutine_Auto(Detonate());
		}
	}
	
	public virtual void UnderwaterDamage()
	{
		if (hitPoints <= 0 || isDead)
		{
			return;
		}
		// Regeneration wins unless the character has been underwater for maxUnderwaterTime, so
		// healing and drowning never happen in the same frame.
		if (regenerateHealth && (underwaterTimer < maxUnderwaterTime || !underWater))
		{
			hitPoints += UnityEngine.Time.deltaTime * regeneratingSpeed;
			hitPoints = UnityEngine.Mathf.Clamp(hitPoints, 0, maximumHitPoints);
		}
		else if (underwaterDamage && underWater && !(underwaterTimer < maxUnderwaterTime))
		{
			hitPoints -= UnityEngine.Time.deltaTime * underwaterDamageSpeed;
			hitPoints = UnityEngine.Mathf.Clamp(hitPoints, 0, maximumHitPoints);
			if (gaspBig != null && gaspLittle != null)
			{
				if (!(UnityEngine.Time.time <= gotHitTimer))
				{
					// Same 20% split as pain, with the small gasp above it.
					if (hitPoints >= maximumHitPoints * 0.2f)
					{
						this.audio.PlayOneShot(gaspLittle, 1f / vol);
						gotHitTimer = UnityEngine.Time.time + UnityEngine.Random.Range(gaspLittle.length * 2f, gaspLittle.length * 3f);
					}
					else
					{
						this.audio.PlayOneShot(gaspBig, 1f / vol);
						gotHitTimer = UnityEngine.Time.time + UnityEngine.Random.Range(gaspBig.length * 2f, gaspBig.length * 3f);
					}
				}
			}
			// A drowning character is told to stop attacking.
			this.SendMessage("StopAttack", UnityEngine.SendMessageOptions.DontRequireReceiver);
			if (!(hitPoints > 0))
			{
				StartCoroutine_Auto(Detonate());
			}
		}
		// The timer grows only underwater and resets on surfacing.
		if (underwaterDamage && underWater && !(underwaterTimer >= maxUnderwaterTime))
		{
			underwaterTimer += UnityEngine.Time.deltaTime;
		}
		else if (underwaterDamage && !underWater)
		{
			underwaterTimer = 0f;
		}
	}
	
	public virtual System.Collections.IEnumerator Detonate()
	{
		// Guards against a second death from both damage paths.
		if (isDead)
		{
			yield break;
		}
		isDead = true;
		if (isEnemy)
		{
			GameStatus.enemiesKilled = GameStatus.enemiesKilled + 1;
		}
		if (isBoss)
		{
			GameStatus.bossesKilled = GameStatus.bossesKilled + 1;
		}
		if (score > 0)
		{
			GameStatus.levelScore = GameStatus.levelScore + score;
			if (showScoreInfo && player != null)
			{
				player.root.SendMessage("InfoText", "Score + " + score, UnityEngine.SendMessageOptions.DontRequireReceiver);
			}
		}
		if (dieSound.Length != 0)
		{
			// Plays a random death clip at this position with the cached volume.
			UnityEngine.AudioSource.PlayClipAtPoint(dieSound[UnityEngine.Random.Range(0, dieSound.Length)], t.position, vol);
		}
		if (controller != null)
		{
			controller.detectCollisions = false;
		}
		if (player != null)
		{
			// The player stops colliding with the dead body.
			UnityEngine.Physics.IgnoreCollision(player.root.collider, this.collider, true);
		}
		if (deadReplacement != null)
		{
			UnityEngine.Transform dead = Spawner.Spawn(deadReplacement.gameObject, t.position, t.rotation).GetComponent<UnityEngine.Transform>();
			CopyTransformsRecurse(t, dead);
			// Hands the current weapon to the corpse.
			dead.BroadcastMessage("SelectWeapon", weaponIndex, UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
		if (!respawn)
		{
			Spawner.Destroy(this.gameObject);
		}
		else
		{
			// Each death costs a life, so lives 5 gives four respawns and the fifth death
			// destroys.
			lives = lives - 1;
			if (lives <= 0)
			{
				Spawner.Destroy(this.gameObject);
			}
			else
			{
				// Hidden before moving so the jump to the respawn point isn't seen.
				HideCharacter(true);
				t.position = Respawn.currentRespawn.transform.position;
				UnityEngine.Quaternion rotation = t.rotation;
				UnityEngine.Vector3 angles = rotation.eulerAngles;
				// Takes only the yaw of the respawn point and keeps the other angles.
				angles.y = Respawn.currentRespawn.transform.rotation.eulerAngles.y;
				rotation.eulerAngles = angles;
				t.rotation = rotation;
				yield return new UnityEngine.WaitForSeconds(respawnTime);
				if (player != null)
				{
					// Collision stays off until the player is at least 1 unit away, so the
					// character doesn't appear inside them.
					UnityEngine.Physics.IgnoreCollision(player.root.collider, this.collider, true);
					float distance = UnityEngine.Vector3.Distance(t.position, player.root.position);
					while (distance < 1f)
					{
						distance = UnityEngine.Vector3.Distance(t.position, player.root.position);
						yield return null;
					}
					UnityEngine.Physics.IgnoreCollision(player.root.collider, this.collider, false);
				}
				HideCharacter(false);
				if (controller != null)
				{
					controller.detectCollisions = true;
				}
				foreach (UnityEngine.AudioSource source in this.GetComponentsInChildren<UnityEngine.AudioSource>(true))
				{
					// Pitch goes back to normal on every child audio source.
					source.pitch = 1f;
				}
				hitPoints = maximumHitPoints;
				// Other components on this object hear about the respawn.
				this.SendMessage("IsDead", UnityEngine.SendMessageOptions.DontRequireReceiver);
				this.BroadcastMessage("SelectWeapon", weaponIndex, UnityEngine.SendMessageOptions.DontRequireReceiver);
				Respawn.currentRespawn.StartCoroutine_Auto(Respawn.currentRespawn.FireEffect());
			}
		}
		// Cleared so a respawned character can be hurt and die again.
		isDead = false;
	}
	
	public virtual void HideCharacter(bool hide)
	{
		if (hide)
		{
			// The list is captured only when hiding, so showing needs a prior hide.
			coms = this.GetComponents<UnityEngine.Behaviour>();
		}
		foreach (UnityEngine.Behaviour com in coms)
		{
			// This component stays enabled.
			if (com != this)
			{
				com.enabled = !hide;
			}
		}
		for (int index = 0; index < t.childCount; ++index)
		{
			t.GetChild(index).gameObject.SetActiveRecursively(!hide);
		}
	}
	
	public virtual void CopyTransformsRecurse(UnityEngine.Transform src, UnityEngine.Transform dst)
	{
		// Corpse parts don't collide with the live collider.
		if (dst.collider != null)
		{
			UnityEngine.Physics.IgnoreCollision(dst.collider, this.collider);
		}
		dst.position = src.position;
		dst.rotation = src.rotation;
		// Children are matched by name; a child with no match keeps its own pose.
		for (int index = 0; index < dst.childCount; index++)
		{
			UnityEngine.Transform child = dst.GetChild(index);
			UnityEngine.Transform source = src.Find(child.name);
			if (source != null)
			{
				CopyTransformsRecurse(source, child);
			}
		}
	}
	
	public virtual void SelectWeapon(int index)
	{
		weaponIndex = index;
	}
}
