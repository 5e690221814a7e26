/*
 * Drives a first- or third-person player. Awake caches its cameras, animators, the scene-wide
 * status objects and the weapon-pair switchers. Each frame, Update handles oxygen and
 * regeneration, and LateUpdate redraws the GUI textures and texts from health, oxygen, the current
 * weapon slot and static GameStatus counters. Damage from ApplyDamage, or drowning in
 * UnderwaterDamage, starts the Die coroutine: it hides the player, spawns a dead replacement,
 * moves to the current respawn point, waits deadTime and then restores everything. Weapon slots
 * are indices into weapons, and SwitchWeapons pairs tie a primary and a secondary slot together,
 * so ownership, counting and dropping go through the pair helpers.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Player")]
public class Player : MonoBehaviour
{
	public PlayerHealth playerHealth = new PlayerHealth();

	public PlayerGUI playerGUI = new PlayerGUI();

	/// <summary>
	/// Slot array indexed by weapon number. Slot 0 counts as no weapon for the scope, ammo and
	/// burst texts, though the crosshair and weapon textures are still read from it.
	/// </summary>
	public Weapons[] weapons = new Weapons[1];

	/// <summary>
	/// Index into weapons. It must stay within the array's length, because UpdateGUI indexes it
	/// every frame.
	/// </summary>
	public int currentWeapon = 1;

	/// <summary>
	/// A value of exactly 1 forces weapon autoselection in Awake.
	/// </summary>
	public int maxCarriedWeapons = 10;

	public AudioClip weaponChangeSound;

	public bool hasFirstKey;

	public bool firstKeyUsed;

	public bool hasSecondKey;

	public bool secondKeyUsed;

	public bool hasThirdKey;

	public bool thirdKeyUsed;

	[NonSerialized]
	public GameStatus gameStatus;

	[NonSerialized]
	public LevelStatus levelStateMachine;

	[NonSerialized]
	public FPSCamera fpsCam;

	[NonSerialized]
	public TPSCamera tpsCam;

	[NonSerialized]
	public FPSAnimation fpsAnim;

	[NonSerialized]
	public TPSAnimation tpsAnim;

	[NonSerialized]
	public SwitchWeapons[] switchWeapons;

	[NonSerialized]
	public bool primary = true;

	[NonSerialized]
	public bool isDead;

	private Transform t;

	private CharacterController controller;

	private SlowMo timeScaler;

	/// <summary>
	/// Behaviours captured when the player was last hidden, so unhiding re-enables that same set.
	/// </summary>
	private Behaviour[] coms;

	/// <summary>
	/// Time before which no new pain or gasp sound plays. Damage and drowning share it, so their
	/// sounds don't overlap.
	/// </summary>
	private float gotHitTimer = -1f;

	private bool underWater;

	private bool hidePlayer;

	private bool hideGUI;

	/// <summary>
	/// Volume of this object's AudioSource, read at the end of Awake. It is used for weapon-change
	/// and death sounds, and its reciprocal scales the pain and gasp sounds.
	/// </summary>
	private float vol;

	public virtual void Awake()
	{
		t = transform;
		controller = GetComponent<CharacterController>();
		fpsCam = GetComponentInChildren<FPSCamera>();
		tpsCam = GetComponentInChildren<TPSCamera>();
		fpsAnim = GetComponent<FPSAnimation>();
		tpsAnim = GetComponent<TPSAnimation>();
		gameStatus = (GameStatus)UnityEngine.Object.FindObjectOfType(typeof(GameStatus));
		levelStateMachine = (LevelStatus)UnityEngine.Object.FindObjectOfType(typeof(LevelStatus));
		timeScaler = (SlowMo)UnityEngine.Object.FindObjectOfType(typeof(SlowMo));
		switchWeapons = GetComponentsInChildren<SwitchWeapons>();
		if (gameStatus == null)
		{
			Debug.Log("GameStatus script not found!");
		}
		if (levelStateMachine == null)
		{
			Debug.Log("LevelStatus script not found!");
		}
		// A single carry slot turns on autoselection in the static flag and copies it to the
		// GameStatus instance.
		if (maxCarriedWeapons == 1)
		{
			GameStatus.autoselectWeapon = true;
			gameStatus.autoselectWeapons = GameStatus.autoselectWeapon;
		}
		// The corpse's lifetime is matched to deadTime, the same wait Die uses before respawning.
		if (playerHealth.deadReplacement != null && playerHealth.deadReplacement.GetComponent<TimedObjectDestructor>() != null)
		{
			playerHealth.deadReplacement.GetComponent<TimedObjectDestructor>().timeOut = playerHealth.deadTime;
		}
		if (playerGUI.scopeGUI != null)
		{
			// Sizing the inset to the texture first makes scopeAspect the texture's own ratio. For
			// example, a 1024x512 texture gives 2, so the scope stays 2:1 at any screen height.
			if (playerGUI.scopeGUI.texture != null)
			{
				Rect pixelInset = playerGUI.scopeGUI.pixelInset;
				pixelInset.width = playerGUI.scopeGUI.texture.width;
				playerGUI.scopeGUI.pixelInset = pixelInset;
				pixelInset = playerGUI.scopeGUI.pixelInset;
				pixelInset.height = playerGUI.scopeGUI.texture.height;
				playerGUI.scopeGUI.pixelInset = pixelInset;
			}
			playerGUI.scopeAspect = playerGUI.scopeGUI.pixelInset.width / playerGUI.scopeGUI.pixelInset.height;
			playerGUI.scopePosition = playerGUI.scopeGUI.transform.position;
		}
		if (playerGUI.healthGUI != null)
		{
			// Full bar widths are remembered here, and UpdateGUI shrinks the bars from these
			// values.
			playerGUI.healthGUIWidth = playerGUI.healthGUI.pixelInset.width;
		}
		if (playerGUI.oxigenGUI != null)
		{
			playerGUI.oxigenFadeGUI = playerGUI.oxigenGUI.GetComponent<FadeGUITexture>();
			playerGUI.oxigenGUIWidth = playerGUI.oxigenGUI.pixelInset.width;
		}
		// Marks the starting slot's pair as owned and shows its objects before the first frame.
		ActivateWeapon(currentWeapon, true, true);
		vol = audio.volume;
	}

	public virtual void Update()
	{
		// Reads the water state from whichever animation component exists, preferring the
		// first-person one.
		underWater = (fpsAnim != null) ? fpsAnim.underWater : tpsAnim.underWater;
		// UnderwaterDamage also handles regeneration, so it runs when either feature is on.
		if (playerHealth.regenerateHealth || playerHealth.underwaterDamage)
		{
			UnderwaterDamage();
		}
	}

	public virtual void LateUpdate()
	{
		UpdateGUI();
	}

	public virtual void FoundItem(int numFound)
	{
		// The count is static on GameStatus and feeds the items text in UpdateGUI.
		GameStatus.itemsFound += numFound;
	}

	public virtual void LevelCompleted()
	{
		levelStateMachine.StartCoroutine(levelStateMachine.LevelCompleted());
	}

	public virtual void WeaponChanged()
	{
		if (weaponChangeSound != null)
		{
			audio.PlayOneShot(weaponChangeSound, vol);
		}
	}

	public virtual void ApplyDamage(float damage)
	{
		// Once dead or at zero, hits are ignored, so a further hit can't restart Die or play pain
		// sounds.
		if (playerHealth.hitPoints <= 0 || isDead)
		{
			return;
		}
		playerHealth.hitPoints -= damage;
		playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0f, playerHealth.maximumHitPoints);
		// Pain sounds need both clips assigned and an expired gotHitTimer.
		if (!(playerHealth.painBig == null) && !(playerHealth.painLittle == null) && !(Time.time <= gotHitTimer))
		{
			// The big pain sound plays when remaining health is under 20% of max or the hit
			// exceeds 20% of max. With max 100, 50 left after a 25 hit is big, and 50 left after a
			// 10 hit is little.
			if (playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.2f || !(damage <= playerHealth.maximumHitPoints * 0.2f))
			{
				audio.PlayOneShot(playerHealth.painBig, 1f / vol);
				// The next pain sound is allowed after two to three clip lengths, for example 2 to
				// 3 seconds for a 1-second clip.
				gotHitTimer = Time.time + Random.Range(playerHealth.painBig.length * 2f, playerHealth.painBig.length * 3f);
			}
			else
			{
				audio.PlayOneShot(playerHealth.painLittle, 1f / vol);
				gotHitTimer = Time.time + Random.Range(playerHealth.painLittle.length * 2f, playerHealth.painLittle.length * 3f);
			}
		}
		if (!(playerHealth.hitPoints > 0))
		{
			StartCoroutine(Die());
		}
	}

	public virtual void UnderwaterDamage()
	{
		if (playerHealth.hitPoints <= 0 || isDead)
		{
			return;
		}
		// Regeneration wins whenever it is enabled and the player is dry or still has oxygen.
		// Drowning damage applies only otherwise, underwater with no oxygen left.
		if (playerHealth.regenerateHealth && (!underWater || playerHealth.oxigenAmount > 0))
		{
			playerHealth.hitPoints += Time.deltaTime * playerHealth.regeneratingSpeed;
			playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0f, playerHealth.maximumHitPoints);
		}
		else if (playerHealth.underwaterDamage && underWater && playerHealth.oxigenAmount <= 0)
		{
			// Drowning drains health at the same rate oxygen is spent.
			playerHealth.hitPoints -= Time.deltaTime * playerHealth.oxigenSpeed;
			playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0f, playerHealth.maximumHitPoints);
			if (!(playerHealth.gaspBig == null) && !(playerHealth.gaspLittle == null) && !(Time.time <= gotHitTimer))
			{
				// The gasp size depends only on remaining health, not on the amount lost.
				if (playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.2f)
				{
					audio.PlayOneShot(playerHealth.gaspBig, 1f / vol);
					gotHitTimer = Time.time + Random.Range(playerHealth.gaspBig.length * 2f, playerHealth.gaspBig.length * 3f);
				}
				else
				{
					audio.PlayOneShot(playerHealth.gaspLittle, 1f / vol);
					gotHitTimer = Time.time + Random.Range(playerHealth.gaspLittle.length * 2f, playerHealth.gaspLittle.length * 3f);
				}
			}
			if (!(playerHealth.hitPoints > 0))
			{
				StartCoroutine(Die());
			}
		}
		// Oxygen is spent only underwater and refills at a fixed 40 per second on the surface.
		// With max 100, an empty tank refills in 2.5 seconds.
		if (underWater && playerHealth.underwaterDamage && playerHealth.oxigenAmount > 0)
		{
			playerHealth.oxigenAmount -= Time.deltaTime * playerHealth.oxigenSpeed;
			playerHealth.oxigenAmount = Mathf.Clamp(playerHealth.oxigenAmount, 0f, playerHealth.maxOxigenAmount);
		}
		else if (!underWater && playerHealth.underwaterDamage)
		{
			playerHealth.oxigenAmount += Time.deltaTime * 40f;
			playerHealth.oxigenAmount = Mathf.Clamp(playerHealth.oxigenAmount, 0f, playerHealth.maxOxigenAmount);
		}
	}

	public virtual IEnumerator Die()
	{
		// Both damage paths can start this coroutine, and the flag keeps one death from being
		// handled twice.
		if (isDead)
		{
			yield break;
		}
		isDead = true;
		playerHealth.lives--;
		GameStatus.playerDeaths++;
		// Plays one random clip from dieSound at the player's position.
		if (playerHealth.dieSound.Length != 0)
		{
			AudioSource.PlayClipAtPoint(playerHealth.dieSound[Random.Range(0, playerHealth.dieSound.Length)], t.position, vol);
		}
		InfoText("You are dead");
		HidePlayer(true);
		if (controller != null)
		{
			// Collisions are turned off so the hidden body doesn't block anything while dead.
			controller.detectCollisions = false;
		}
		if (playerHealth.deadReplacement != null)
		{
			Transform deadClone = null;
			// FPS mode spawns the corpse raised by deadOffsetY in first-person view. TPS mode
			// spawns it at the player and copies the live model's child transforms by name, so it
			// takes the same pose.
			if (fpsAnim != null)
			{
				deadClone = Spawner.Spawn(playerHealth.deadReplacement.gameObject, t.position + Vector3.up * playerHealth.deadOffsetY, t.rotation).GetComponent<Transform>();
				deadClone.BroadcastMessage("SwitchView", false, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				deadClone = Spawner.Spawn(playerHealth.deadReplacement.gameObject, t.position, t.rotation).GetComponent<Transform>();
				deadClone.BroadcastMessage("SwitchView", tpsCam.startThirdPerson, SendMessageOptions.DontRequireReceiver);
				CopyTransformsRecurse(t, deadClone);
			}
			// The corpse shows the weapon held at death and becomes the active camera until
			// respawn.
			deadClone.BroadcastMessage("SelectWeapon", currentWeapon, SendMessageOptions.DontRequireReceiver);
			levelStateMachine.ChangeCamera(deadClone.GetComponentInChildren<Camera>().gameObject);
		}
		if (playerHealth.deathHidesGUI)
		{
			HideGUI(true);
		}
		if (playerHealth.deathSlowsTime)
		{
			// Runs SlowMo at a quarter speed for the death sequence; it is reset after the wait
			// below.
			timeScaler.timeMultiplier = 0.25f;
		}
		// Out of lives: time returns to normal and the game-over level loads, with a texture fade
		// if one is set and a colour fade otherwise.
		if (playerHealth.lives <= 0)
		{
			if (playerHealth.deathSlowsTime)
			{
				timeScaler.timeMultiplier = 1f;
			}
			Time.timeScale = 1f;
			if (gameStatus.mainMenu.fadeTexture != null)
			{
				LevelLoadFade.FadeAndLoadLevel(gameStatus.gameOverLevel, gameStatus.mainMenu.fadeTexture, gameStatus.mainMenu.fadeTime);
			}
			else
			{
				LevelLoadFade.FadeAndLoadLevel(gameStatus.gameOverLevel, gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime);
			}
		}
		// The hidden player moves to the respawn point now, taking only its yaw; pitch and roll of
		// the current rotation are kept.
		t.position = Respawn.currentRespawn.transform.position;
		float currentRotation = Respawn.currentRespawn.transform.rotation.eulerAngles.y;
		Quaternion rotation = t.rotation;
		Vector3 eulerAngles = rotation.eulerAngles;
		eulerAngles.y = currentRotation;
		rotation.eulerAngles = eulerAngles;
		t.rotation = rotation;
		yield return new WaitForSeconds(playerHealth.deadTime);
		HidePlayer(false);
		if (playerHealth.deathHidesGUI)
		{
			HideGUI(false);
		}
		if (playerHealth.deathSlowsTime)
		{
			timeScaler.timeMultiplier = 1f;
		}
		if (controller != null)
		{
			controller.detectCollisions = true;
		}
		// Passing true includes inactive children, so every audio source's pitch is reset to 1.
		AudioSource[] audioSources = GetComponentsInChildren<AudioSource>(true);
		for (int i = 0; i < audioSources.Length; i++)
		{
			audioSources[i].pitch = 1f;
		}
		InfoText(string.Empty);
		// Health and oxygen refill to their maximums before other components hear IsDead and the
		// weapon is re-selected.
		playerHealth.hitPoints = playerHealth.maximumHitPoints;
		playerHealth.oxigenAmount = playerHealth.maxOxigenAmount;
		BroadcastMessage("IsDead");
		// The camera returns to the FPS camera if the first-person animator exists, and to the TPS
		// camera otherwise.
		levelStateMachine.ChangeCamera((!(fpsAnim != null)) ? tpsCam.gameObject : fpsCam.gameObject);
		BroadcastMessage("SelectCurrentWeapon", currentWeapon);
		Respawn.currentRespawn.StartCoroutine(Respawn.currentRespawn.FireEffect());
		// Cleared last, so damage stays ignored until the respawn is complete.
		isDead = false;
	}

	public virtual void UpdateGUI()
	{
		// Skipped while paused, so the GUI stays frozen.
		if (Time.deltaTime == 0f || Time.timeScale == 0f)
		{
			return;
		}
		// The scope overlay needs a real weapon slot that is in scope with a scope texture, plus a
		// visible, living player. Any failed check hides it.
		if (playerGUI.scopeGUI != null && currentWeapon != 0 && weapons[currentWeapon].weapon != null && weapons[currentWeapon].weapon.scopeTexture != null && weapons[currentWeapon].weapon.inScope && !hideGUI && !isDead)
		{
			playerGUI.scopeGUI.enabled = true;
			playerGUI.scopeGUI.texture = weapons[currentWeapon].weapon.scopeTexture;
			// The scope is as tall as the screen and as wide as height times scopeAspect; 720 high
			// at aspect 2 gives 1440 wide. It is offset by half of the inset size read before this
			// assignment.
			playerGUI.scopeGUI.pixelInset = new Rect(-playerGUI.scopeGUI.pixelInset.width * 0.5f, -playerGUI.scopeGUI.pixelInset.height * 0.5f, (float)Screen.height * playerGUI.scopeAspect, Screen.height);
		}
		else if (playerGUI.scopeGUI != null)
		{
			playerGUI.scopeGUI.enabled = false;
		}
		if (playerGUI.crosshairGUI != null && weapons[currentWeapon].crosshairTexture != null && !hideGUI && !isDead)
		{
			playerGUI.crosshairGUI.enabled = true;
			playerGUI.crosshairGUI.texture = weapons[currentWeapon].crosshairTexture;
		}
		else if (playerGUI.crosshairGUI != null)
		{
			playerGUI.crosshairGUI.enabled = false;
		}
		if (playerGUI.weaponGUI != null && weapons[currentWeapon].weaponTexture != null)
		{
			playerGUI.weaponGUI.texture = weapons[currentWeapon].weaponTexture;
		}
		// Clamping both fractions to 0..1 keeps the bars within their stored widths.
		float healthFraction = Mathf.Clamp01(playerHealth.hitPoints / playerHealth.maximumHitPoints);
		float oxigenFraction = Mathf.Clamp01(playerHealth.oxigenAmount / playerHealth.maxOxigenAmount);
		if (playerGUI.healthGUI != null)
		{
			Rect pixelInset = playerGUI.healthGUI.pixelInset;
			// The bar shrinks from the right: a width of 200 at 30 of 100 hit points sets xMax to
			// xMin + 60.
			pixelInset.xMax = pixelInset.xMin + playerGUI.healthGUIWidth * healthFraction;
			playerGUI.healthGUI.pixelInset = pixelInset;
		}
		if (playerGUI.oxigenGUI != null)
		{
			// The oxygen bar shows while underwater or still refilling, using a fade component
			// when one is present.
			if ((underWater || playerHealth.oxigenAmount < playerHealth.maxOxigenAmount) && !hideGUI && !isDead)
			{
				if (playerGUI.oxigenFadeGUI != null)
				{
					playerGUI.oxigenFadeGUI.Fade(true);
				}
				else
				{
					playerGUI.oxigenGUI.enabled = true;
				}
				Rect pixelInset = playerGUI.oxigenGUI.pixelInset;
				pixelInset.xMax = pixelInset.xMin + playerGUI.oxigenGUIWidth * oxigenFraction;
				playerGUI.oxigenGUI.pixelInset = pixelInset;
			}
			else
			{
				if (playerGUI.oxigenFadeGUI != null)
				{
					playerGUI.oxigenFadeGUI.Fade(false);
				}
				else
				{
					playerGUI.oxigenGUI.enabled = false;
				}
			}
		}
		if (playerGUI.livesGUI != null)
		{
			// The lives text is blank at zero or below.
			playerGUI.livesGUI.text = ((playerHealth.lives <= 0) ? string.Empty : playerHealth.lives.ToString());
		}
		if (playerGUI.burstModeGUI != null)
		{
			playerGUI.burstModeGUI.text = ((weapons[currentWeapon].weapon != null && currentWeapon != 0) ? weapons[currentWeapon].weapon.burstMode.ToString() : string.Empty);
		}
		if (playerGUI.bulletsLeftGUI != null)
		{
			// Shows the bullet count unless the magazine is empty, clips remain and the weapon
			// object is active; in that case a fixed marker string appears instead. Slot 0 or an
			// empty slot shows nothing.
			playerGUI.bulletsLeftGUI.text = ((weapons[currentWeapon].weapon != null && currentWeapon != 0) ? ((weapons[currentWeapon].weapon.bulletsLeft != 0 || weapons[currentWeapon].weapon.clips <= 0 || !weapons[currentWeapon].weapon.gameObject.active) ? weapons[currentWeapon].weapon.GetBulletsLeft().ToString() : "*") : string.Empty);
		}
		if (playerGUI.clipsGUI != null)
		{
			playerGUI.clipsGUI.text = ((weapons[currentWeapon].weapon != null && currentWeapon != 0) ? weapons[currentWeapon].weapon.GetClips().ToString() : string.Empty);
		}
		if (playerGUI.itemsGUI != null)
		{
			// Counter texts stay blank while their level total is zero or less.
			playerGUI.itemsGUI.text = ((GameStatus.itemsOnLevel <= 0) ? string.Empty : (GameStatus.itemsFound + "*" + GameStatus.itemsOnLevel));
		}
		if (playerGUI.enemiesGUI != null)
		{
			playerGUI.enemiesGUI.text = ((GameStatus.enemiesOnLevel <= 0) ? string.Empty : ("Enemies: " + GameStatus.enemiesKilled + "*" + GameStatus.enemiesOnLevel));
		}
		if (playerGUI.bossesGUI != null)
		{
			playerGUI.bossesGUI.text = ((GameStatus.bossesOnLevel <= 0) ? string.Empty : ("Bosses: " + GameStatus.bossesKilled + "*" + GameStatus.bossesOnLevel));
		}
		if (playerGUI.scoreGUI != null)
		{
			playerGUI.scoreGUI.text = ((GameStatus.levelScore <= 0) ? string.Empty : ("Score: " + GameStatus.levelScore));
		}
	}

	public virtual void InfoText(string text)
	{
		if (playerGUI.infoTextGUI != null)
		{
			// Expects the info text object to carry a TimedFadeText. Die passes an empty string to
			// clear the text.
			playerGUI.infoTextGUI.GetComponent<TimedFadeText>().Fade(text);
		}
	}

	public virtual void HidePlayer(bool hide)
	{
		hidePlayer = hide;
		// Hiding snapshots the current behaviours and showing reuses that snapshot, so a hide must
		// come first.
		if (hide == true)
		{
			coms = GetComponents<Behaviour>();
		}
		foreach (Behaviour behaviour in coms)
		{
			// This script is skipped, so its own Update and LateUpdate keep running while hidden.
			if (behaviour != this)
			{
				behaviour.enabled = !hide;
			}
		}
		// Every child object is switched recursively. Showing reactivates all children whatever
		// their earlier state, and Die then re-selects the weapon.
		for (int j = 0; j < t.childCount; j++)
		{
			t.GetChild(j).gameObject.SetActiveRecursively(!hide);
		}
	}

	public virtual void HideGUI(bool hide)
	{
		hideGUI = hide;
		// Every HideGuiWhenPaused in the scene is told to hide or show through DidPause.
		HideGuiWhenPaused[] hiders = UnityEngine.Object.FindObjectsOfType(typeof(HideGuiWhenPaused)) as HideGuiWhenPaused[];
		foreach (HideGuiWhenPaused hideGuiWhenPaused in hiders)
		{
			hideGuiWhenPaused.DidPause(hide);
		}
	}

	public virtual int GetWeaponsCount()
	{
		int count = 0;
		// Counts owned slots that have a droppable prefab, then subtracts one for each pair whose
		// halves are both owned, so a full pair counts once. A fully owned pair plus one other
		// droppable weapon gives 3 - 1 = 2.
		for (int i = 0; i < weapons.Length; i++)
		{
			if (weapons[i].hasWeapon && weapons[i].droppableWeapon != null)
			{
				count++;
			}
		}
		foreach (SwitchWeapons switchWeapon in switchWeapons)
		{
			if (switchWeapon.primaryWeapon != null && weapons[switchWeapon.primaryIndex].hasWeapon && switchWeapon.secondaryWeapon != null && weapons[switchWeapon.secondaryIndex].hasWeapon)
			{
				count--;
			}
		}
		return count;
	}

	public virtual bool IsSameWeapon(int index, int otherIndex)
	{
		// The first pair containing index decides the answer. It is true only if otherIndex is in
		// that same pair, and an unpaired index matches nothing.
		foreach (SwitchWeapons switchWeapon in switchWeapons)
		{
			if (switchWeapon.primaryIndex == index || switchWeapon.secondaryIndex == index)
			{
				if (switchWeapon.primaryIndex == otherIndex || switchWeapon.secondaryIndex == otherIndex)
				{
					return true;
				}
				return false;
			}
		}
		return false;
	}

	public virtual int FindPrimary(int index)
	{
		// Maps either slot of a pair to its primary; unpaired slots map to themselves.
		foreach (SwitchWeapons switchWeapon in switchWeapons)
		{
			if (switchWeapon.primaryIndex == index || switchWeapon.secondaryIndex == index)
			{
				return switchWeapon.primaryIndex;
			}
		}
		return index;
	}

	public virtual void ActivateWeapon(int index, bool has, bool activated)
	{
		// Only slots listed in a pair change. Both halves get the same ownership, but only the
		// half matching index has its object activated or deactivated.
		foreach (SwitchWeapons switchWeapon in switchWeapons)
		{
			if (switchWeapon.primaryIndex == index || switchWeapon.secondaryIndex == index)
			{
				weapons[switchWeapon.primaryIndex].hasWeapon = has;
				if (switchWeapon.primaryIndex == index && switchWeapon.primaryWeapon != null)
				{
					switchWeapon.primaryWeapon.SetActiveRecursively(activated);
				}
				weapons[switchWeapon.secondaryIndex].hasWeapon = has;
				if (switchWeapon.secondaryIndex == index && switchWeapon.secondaryWeapon != null)
				{
					switchWeapon.secondaryWeapon.SetActiveRecursively(activated);
				}
			}
		}
	}

	public virtual void Drop(int index, bool doSelect)
	{
		// Nothing drops without a droppable prefab. When a new weapon must be selected afterwards,
		// nothing drops unless at least two weapons are carried.
		if (weapons[index].droppableWeapon == null || (doSelect && GetWeaponsCount() < 2))
		{
			return;
		}
		ActivateWeapon(index, false, false);
		Rigidbody droppedBody = Spawner.Spawn(weapons[index].droppableWeapon.gameObject, weapons[index].dropPosition.position, weapons[index].dropPosition.rotation).GetComponent<Rigidbody>();
		// The weapon is thrown along the player's facing at 0.8 to 1.25 times dropSpeed, plus the
		// controller's own velocity.
		droppedBody.velocity = controller.velocity + t.forward * Random.Range(0.8f, 1.25f) * weapons[index].dropSpeed;
		// Broadcasts SetAmount with 0 to the spawned object's components, if any receive it.
		droppedBody.BroadcastMessage("SetAmount", 0, SendMessageOptions.DontRequireReceiver);
		// Ignoring collisions for a while lets the dropped weapon clear the player's collider.
		StartCoroutine(HandleCollisions(droppedBody.gameObject));
		if (doSelect)
		{
			// Picks the highest-index owned slot, then maps it to its pair's primary.
			for (int j = 0; j < weapons.Length; j++)
			{
				if (weapons[j].hasWeapon)
				{
					currentWeapon = j;
				}
			}
			currentWeapon = FindPrimary(currentWeapon);
			BroadcastMessage("SelectCurrentWeapon", currentWeapon);
		}
	}

	public virtual IEnumerator HandleCollisions(GameObject go)
	{
		Collider[] colliders = go.GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			Physics.IgnoreCollision(colliders[i], t.root.collider, true);
		}
		// Collisions return after 2 seconds, unless the object has been destroyed by then.
		yield return new WaitForSeconds(2f);
		if (go != null)
		{
			for (int j = 0; j < colliders.Length; j++)
			{
				Physics.IgnoreCollision(colliders[j], t.root.collider, false);
			}
		}
	}

	public virtual void CopyTransformsRecurse(Transform src, Transform dst)
	{
		// Keeps the copy's collider from hitting the living player's collider.
		if (dst.collider != null)
		{
			Physics.IgnoreCollision(dst.collider, collider);
		}
		// Each node takes the source's world position and rotation, then recurses into children
		// with the same name. Children with no match keep their spawned pose.
		dst.position = src.position;
		dst.rotation = src.rotation;
		for (int i = 0; i < dst.childCount; i++)
		{
			Transform child = dst.GetChild(i);
			Transform srcChild = src.Find(child.name);
			if (srcChild != null)
			{
				CopyTransformsRecurse(srcChild, child);
			}
		}
	}

	/// <summary>
	/// Empty; calling it does nothing.
	/// </summary>
	public virtual void Main()
	{
	}
}
