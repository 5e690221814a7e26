/*
 * Drives an animal NPC: it patrols waypoints, spots hostile targets by tag and line of sight, and
 * then chases, attacks, retreats or searches. A friendly animal can instead follow the player.
 * Update handles per-frame state: water flags, the jump and fall state machine with fall damage,
 * idle animations, and manual walk and run clips when there is no leg animator. The behaviour runs
 * as one chain of coroutines. Patrol yields to GoTogether, AttackPlayer, SearchPlayer, Retreat and
 * Idle, which start one another and block until the inner one finishes. Movement always goes
 * through SetSpeed followed by FindPath or MoveTowards, which write the CharacterMotor's speed,
 * facing and input fields.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Shooter Engine/Enemy/Animal AI")]
public class AnimalAI : MonoBehaviour {

	public AnimalMovement animalMovement = new AnimalMovement();

	public string locomotionAnim = "locomotion";

	public AnimalNoLocomotion animalNoLocomotion = new AnimalNoLocomotion();
	public bool useAttackAnim = false;
	public Transform spine;
	public AnimationClip[] attackAnim;

	public bool jumpWhenAttack = true;

	public AnimalJumping animalJumping = new AnimalJumping();

	public float sightRange = 40;
	public float attackRange = 20;
	public float attackAngle = 10;
	public float jumpRange = 2.5f;

	public float retreatProbability = 0.2f;
	public float retreatDistance = 5;
	public float searchTimeMin = 30;
	public float searchTimeMax = 60;

	public string waypointsGroupName = "Shared";
	public float pickNextWaypointDistance = 2;

	public Transform lookFrom;
	public LayerMask lookFromLayerMask = -1;

	public AnimalIdle animalIdle = new AnimalIdle();
	public AudioClip[] walkSounds;
	public AudioClip[] runSounds;
	public AudioClip[] growlSound;
	public float growlInterval = 6;
	public AudioClip[] barkSound;
	public float barkInterval = 3;
	public AudioClip[] attackSound;
	public float attackInterval = 1;

	public LayerMask gridProjectionMask;
	public bool usePathfinding = true;

	[HideInInspector]public bool wasDetected = false;
	[HideInInspector]public bool attack = false;
	[HideInInspector]public bool danger = false;

	Transform t;
	new Animation animation;
	Transform target;
	Transform player;

	CharacterController controller;
	CharacterMotor cm;
	HeadLookController headLookControl;
	WaterInteractions waterScript;
	UnderwaterEffects underwaterScript;
	FootPrints footprintsScript;
	LegAnimator la;

	Vector3 currentWaypoint;

	bool playerDetected;
	float velocityMagnitude;

	float patrolPauseTime = 10;
	float intuitiveSearchTime = 4;
	float growlTimer = -1;
	float barkTimer = -1;
	float attackTimer = -1;

	bool friendly;
	bool grounded = true;
	bool inWater;
	bool underWater;

	bool waiting;
	bool playing;

	AnimationClip attackAnimation;
	float vol;

	public virtual void Start () {
		t = transform;
		animation = GetComponent<Animation>();
		// Whether the animal is friendly comes from the tag on lookFrom, so lookFrom must be
		// assigned. FindClosest later picks enemies or friends and players based on this flag.
		if(lookFrom.gameObject.tag == "Enemy")
			friendly = false;
		else if(lookFrom.gameObject.tag == "Friend")
			friendly = true;
		// An object tagged "Player" must exist when Start runs, or .transform throws.
		player = GameObject.FindWithTag("Player").transform;
		controller = GetComponent<CharacterController> ();
		cm = GetComponent <CharacterMotor>();
		cm.desiredFacingDirection = t.forward;
		headLookControl = GetComponent<HeadLookController>();
		waterScript = GetComponentInChildren<WaterInteractions>();
		underwaterScript = (UnderwaterEffects)FindObjectOfType(typeof(UnderwaterEffects));
		footprintsScript = GetComponentInChildren<FootPrints>();
		if(animalNoLocomotion.hasNoLocomotion && footprintsScript != null)
		{
			footprintsScript.leftFoot = animalNoLocomotion.leftFoot;
			footprintsScript.rightFoot = animalNoLocomotion.rightFoot;
			footprintsScript.alternative = false;
		}
		audio.loop = false;
		vol = audio.volume;

		// Each attack clip must already be in the Animation component under its own name. It is
		// copied as "<name>UpperBody" and masked to the spine on layer 2, so it plays over the
		// locomotion on the lower layers.
		if(attackAnim.Length != 0 && useAttackAnim)
		{
			for(int i = 0;i < attackAnim.Length;i++)
			{
				animation.AddClip(animation[attackAnim[i].name].clip, attackAnim[i].name+"UpperBody");
				animation[attackAnim[i].name+"UpperBody"].AddMixingTransform(spine);
				animation[attackAnim[i].name+"UpperBody"].wrapMode = WrapMode.Once;
				animation[attackAnim[i].name+"UpperBody"].layer = 2;
			}
		}
		if(animalJumping.jumpAnim.Length != 0)
		{
			foreach(AnimationClip jumpAnim in animalJumping.jumpAnim)
			{
				// ClampForever holds the last frame, so a jump or fall pose stays until the
				// landing branch in Update replaces it.
				animation[jumpAnim.name].wrapMode = WrapMode.ClampForever;
				
				if(animalNoLocomotion.hasNoLocomotion)
					animation[jumpAnim.name].layer = 1;
			}
			// Starting as not grounded means the first frame with cm.grounded runs the landing
			// branch with fallingTimer 0, which resets the jump state.
			animalJumping.doJumping = true;
			grounded = false;
		}
		if(animalIdle.idleAnim.Length != 0)
		{
			for(int i=0;i<animalIdle.idleAnim.Length;i++)
			{
				if(animalIdle.idleOnlyUpperBody)
				{
					if(animalIdle.idleAnim[i] != null)
					{
						// Upper-body idles are registered as "idleAnimation0", "idleAnimation1"
						// and so on. Update rebuilds these names from the same index.
						animation.AddClip(animalIdle.idleAnim[i], "idleAnimation"+i);
						animation["idleAnimation"+i].AddMixingTransform(spine);
						animation["idleAnimation"+i].wrapMode = WrapMode.ClampForever;
						animation["idleAnimation"+i].layer = 2;
					}
				}else{
					animation[animalIdle.idleAnim[i].name].wrapMode = WrapMode.ClampForever;
					
					if(animalNoLocomotion.hasNoLocomotion)
						animation[animalIdle.idleAnim[i].name].layer = 1;
				}
			}
			animalIdle.doWaiting = true;
		}
		animation.playAutomatically = false;
		if(animalNoLocomotion.hasNoLocomotion)
		{
			if(animalNoLocomotion.standingAnim != null)
				animation[animalNoLocomotion.standingAnim.name].wrapMode = WrapMode.Loop;
			if(animalNoLocomotion.walkAnim != null)
				animation[animalNoLocomotion.walkAnim.name].wrapMode = WrapMode.Loop;
			if(animalNoLocomotion.runAnim != null)
				animation[animalNoLocomotion.runAnim.name].wrapMode = WrapMode.Loop;
		}else{
			// Without the no-locomotion setup, leg motion is delegated to LegAnimator, and Update
			// only cross-fades locomotionAnim.
			la = GetComponent <LegAnimator>();
			la.startAutomatically = true;
		}
	}

	public virtual void OnEnable ()
	{
		// OnEnable runs before Start on first activation, while t is still unassigned. This is why
		// IsDead reads transform and calls GetComponent itself.
		IsDead();
		StartCoroutine(FindPlayer());
	}
	
	public virtual void OnDisable ()
	{
		wasDetected = false;
		StopAllCoroutines();
	}

	public virtual IEnumerator FindPlayer ()
	{
		// Yielding a bool makes the coroutine resume on the next frame, and only then does Patrol
		// start.
		yield return Time.timeSinceLevelLoad > 0;
		
		StartCoroutine(Patrol());
	}

	public virtual void Update () {
		velocityMagnitude = controller.velocity.magnitude;
		if(waterScript != null)
		{
			inWater = waterScript.inWater;
			if(footprintsScript != null)
				footprintsScript.inWater = inWater;
		}
		if(underwaterScript != null)
		{
			if(waterScript != null)
				underWater = waterScript.raycastPos.y < underwaterScript.waterLevel;
			else
				underWater = t.position.y+controller.height*0.5f+controller.center.y < underwaterScript.waterLevel;
			
			if(footprintsScript != null)
				footprintsScript.underWater = underWater;
		}

		if(usePathfinding)
			Debug.DrawLine(t.position, currentWaypoint, Color.blue);

		if(target != null && target.gameObject.active)
		{
			Debug.DrawLine(t.position, target.position, Color.red);
			Debug.DrawRay(target.position,Vector3.up*10,Color.red);
		}

		if(animalJumping.doJumping)
		{
			// inputJump is consumed here. It is set by Shoot when jumpWhenAttack is on, so a jump
			// plays only when jump clips exist.
			if(cm.inputJump)
			{
				cm.inputJump = false;
				grounded = false;
				animalJumping.jump = true;
				animalJumping.jumpingAnimation = animalJumping.jumpAnim[UnityEngine.Random.Range(0,animalJumping.jumpAnim.Length)];
				animation.CrossFade(animalJumping.jumpingAnimation.name, 0.1f);
				// The jump clip starts at jumpTimeStart instead of 0, skipping its lead-in.
				animation[animalJumping.jumpingAnimation.name].time = animalJumping.jumpTimeStart;
				animation[animalJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
			}else if(grounded && !cm.grounded){
				grounded = false;
			}else if(!grounded && cm.grounded){
				// Landing effects apply only after a fall longer than fallTimeThreshold. The flags
				// were armed by the airborne branch below and are cleared once used.
				if(animalJumping.fallingTimer > animalJumping.fallTimeThreshold)
				{
					if(animalJumping.jumpSound)
					{
						if(animalJumping.jumpingSound != null && !inWater && !underWater)
							audio.PlayOneShot(animalJumping.jumpingSound, vol);
						animalJumping.jumpSound = false;
					}
					if(animalJumping.injured)
					{
						if(!underWater)
							BroadcastMessage("ApplyDamage", 50f);
						animalJumping.injured = false;
					}
					if(animalJumping.dead)
					{
						if(!underWater)
							BroadcastMessage("ApplyDamage", 150f);
						animalJumping.dead = false;
					}
				}
				// This is equivalent to jump || fallingTimer > threshold. A short unannounced drop
				// keeps the current animation.
				if(animalJumping.jump || (!animalJumping.jump && animalJumping.fallingTimer > animalJumping.fallTimeThreshold))
				{
					if(!animalNoLocomotion.hasNoLocomotion)animation.CrossFade(locomotionAnim, 0.1f);
					else
						animation.Stop(animalJumping.jumpingAnimation.name);
				}
				animalJumping.fallingTimer = 0;
				animalJumping.jump = false;
				grounded = true;
			}else if(!grounded && animalJumping.fallingTimer < animalJumping.fallTimeThreshold){
				animalJumping.fallingTimer += Time.deltaTime;
				// Once an unannounced fall crosses the threshold, a random jump clip is used as
				// the falling pose.
				if(animalJumping.fallingTimer >= animalJumping.fallTimeThreshold && !animalJumping.jump)
				{
					animalJumping.jumpingAnimation = animalJumping.jumpAnim[UnityEngine.Random.Range(0,animalJumping.jumpAnim.Length)];
					animation.CrossFade(animalJumping.jumpingAnimation.name, 0.2f);
					animation[animalJumping.jumpingAnimation.name].time = animalJumping.jumpTimeStart;
					animation[animalJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				}
			}else if(!grounded && animalJumping.fallingTimer >= animalJumping.fallTimeThreshold){
				animalJumping.fallingTimer += Time.deltaTime;
				// After 0.5 s airborne the landing sound is armed. Longer falls also arm the
				// injured and dead flags by their own thresholds when fallingDamage is on.
				if(animalJumping.fallingTimer > 0.5f)
					animalJumping.jumpSound = true;
				if(animalJumping.fallingTimer > animalJumping.injuredTimeThreshold && animalJumping.fallingDamage)
					animalJumping.injured = true;
				if(animalJumping.fallingTimer > animalJumping.deadTimeThreshold && animalJumping.fallingDamage)
					animalJumping.dead = true;
			}
		}

		if(animalIdle.doWaiting)
		{
			// Any movement, airborne state, detection or danger cancels the idle: it stops the
			// idle clip and its sound, and restarts the stillness clock.
			if(velocityMagnitude > 0 || !grounded || wasDetected || danger)
			{
				if(waiting)
				{
					if(animalIdle.idleOnlyUpperBody || animalNoLocomotion.hasNoLocomotion)
						animation.Stop(animalIdle.waitingAnimation);
					else if(grounded)
						animation.CrossFade(locomotionAnim);
					if(animalIdle.idleSounds.Length != 0)
					{
						audio.Stop();
						playing = false;
					}
				}
				animalIdle.idleTimer = Time.time;
				waiting = false;
			}
			// A new idle starts after idleTimeThreshold seconds of stillness, or when the current
			// idle clip's time reaches its length. ClampForever lets its time keep growing past
			// the end.
			if((!waiting && Time.time > animalIdle.idleTimer+animalIdle.idleTimeThreshold) || (waiting && !(animation[animalIdle.waitingAnimation].time < animation[animalIdle.waitingAnimation].length)))
			{
				int rand = UnityEngine.Random.Range(0,animalIdle.idleAnim.Length);
				if(animalIdle.idleOnlyUpperBody)
					animalIdle.waitingAnimation = animation["idleAnimation"+rand].name;
				else
					animalIdle.waitingAnimation = animalIdle.idleAnim[rand].name;
				animation[animalIdle.waitingAnimation].time = 0;
				animation.CrossFade(animalIdle.waitingAnimation, 0.3f);
				// The same random index picks the sound, so a non-empty idleSounds needs an entry
				// for each idle clip.
				if(animalIdle.idleSounds.Length != 0 && animalIdle.idleSounds[rand] != null)
				{
					audio.clip = animalIdle.idleSounds[rand];
					audio.volume = vol;
					audio.Play();
					playing = true;
				}else{
					audio.Stop();
					playing = false;
				}
				waiting = true;
			}
		}
		if(animalNoLocomotion.hasNoLocomotion)
		{
			Vector3 localVelocity = t.InverseTransformDirection(controller.velocity);
			// Clip choice follows the motor's speed cap, not the actual velocity. Below 0.1 m/s
			// the standing clip plays; at or below walkSpeed the walk clip plays; above it the run
			// clip plays.
			if(velocityMagnitude < 0.1f)
				animation.CrossFade(animalNoLocomotion.standingAnim.name, 0.3f);
			else if(cm.movement.maxForwardSpeed <= animalMovement.walkSpeed)
			{
				animation.CrossFade(animalNoLocomotion.walkAnim.name, 0.3f);
				// The playback rate is the speed ratio clamped to 0.5–2, times the multiplier,
				// negated when moving backwards. For example, walkSpeed 2, velocity 3 and
				// multiplier 1 give a rate of 1.5.
				animation[animalNoLocomotion.walkAnim.name].speed = animalNoLocomotion.speedMultiplier*Mathf.Clamp(velocityMagnitude/animalMovement.walkSpeed, 0.5f, 2) * Mathf.Sign(localVelocity.z);
				//Footprint Code
				if(grounded && Time.time > animalNoLocomotion.footstepTimer)
				{
					// The feet alternate via swapFoot. With no left foot assigned, every print
					// uses the right foot.
					if(animalNoLocomotion.leftFoot != null && animalNoLocomotion.swapFoot)
					{
						BroadcastMessage("FootPrint", animalNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}else if(animalNoLocomotion.rightFoot != null){
						BroadcastMessage("FootPrint", animalNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}
					BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
					// The next step comes after half a cycle. For example, a 1 s clip at rate 1.5
					// gives a step every 0.33 s.
					animalNoLocomotion.footstepTimer = Time.time + 0.5f *animation[animalNoLocomotion.walkAnim.name].length/Mathf.Abs(animation[animalNoLocomotion.walkAnim.name].speed);
				}
			}else if(cm.movement.maxForwardSpeed > animalMovement.walkSpeed)
			{
				animation.CrossFade(animalNoLocomotion.runAnim.name, 0.3f);
				animation[animalNoLocomotion.runAnim.name].speed = animalNoLocomotion.speedMultiplier*Mathf.Clamp(velocityMagnitude/animalMovement.runSpeed, 0.5f, 2) * Mathf.Sign(localVelocity.z);
				//Footprint Code
				if(grounded && Time.time > animalNoLocomotion.footstepTimer)
				{
					if(animalNoLocomotion.leftFoot != null && animalNoLocomotion.swapFoot)
					{
						BroadcastMessage("FootPrint", animalNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}else if(animalNoLocomotion.rightFoot != null){
						BroadcastMessage("FootPrint", animalNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}
					BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
					animalNoLocomotion.footstepTimer = Time.time + 0.5f *animation[animalNoLocomotion.runAnim.name].length/Mathf.Abs(animation[animalNoLocomotion.runAnim.name].speed);
				}
			}
		}
	}

	public virtual void SetSpeed (float speed)
	{
		if(cm == null)
			return;
		// At or below minMovementSpeed only the move input is cleared, and maxForwardSpeed keeps
		// its last value.
		if(speed <= animalMovement.minMovementSpeed)
			cm.inputMoveDirection = Vector3.zero;
		else
			cm.movement.maxForwardSpeed = (waterScript != null && waterScript.waterDepth > animalMovement.depthToReduceSpeed) || underWater ? speed*animalMovement.waterMultiplier : speed;
	}

	public virtual void FindPath (Vector3 destination)
	{
		if(usePathfinding)
		{
			// The destination is dropped onto the gridProjectionMask surface below it, then sent
			// as "TargetPosition" to components on this object. The step goes toward
			// currentWaypoint, which CurrentWaypoint updates.
			Vector3 gridDestination = GridProjection(destination, 50);
			SendMessage("TargetPosition", gridDestination, SendMessageOptions.DontRequireReceiver);
			MoveTowards(currentWaypoint);
		}else{
			MoveTowards(destination);
		}
	}

	/// <summary>
	/// This stores the next path node that FindPath steers toward when pathfinding is on.
	/// </summary>
	public virtual void CurrentWaypoint (Vector3 position)
	{
		currentWaypoint = position;
	}

	public virtual IEnumerator Patrol ()
	{
		// This local waypoint shadows the currentWaypoint field. The local holds the patrol
		// AutoWayPoint, while the field holds the pathfinding node.
		AutoWayPoint currentWaypoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);
		while (true)
		{
			if(target == null || !target.gameObject.active)
				wasDetected = false;
			if(FindClosest() != null)
				target = FindClosest().transform;
			// A friendly animal that sees the player switches to following and returns here only
			// after GoTogether ends.
			if(friendly && !danger && !playerDetected && CanSeeTarget(player, sightRange))
			{
				playerDetected = true;
				yield return StartCoroutine("GoTogether");
			}
			// Each yield return StartCoroutine suspends Patrol until the inner behaviour finishes.
			// Only then does patrolling resume.
			if(!danger && (!friendly || !playerDetected) && CanSeeTarget(target, sightRange))
			{
				if(barkSound.Length != 0 && Time.time > barkTimer && !playing)
				{
					StartCoroutine(PlaySounds(barkSound[UnityEngine.Random.Range(0,barkSound.Length)], vol));
					barkTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f)*barkInterval;
				}
				yield return StartCoroutine("AttackPlayer");
			}
			if(!friendly || !playerDetected)
			{
				if(headLookControl != null)
				{
					headLookControl.targetTransform = target;
					for(int i=0;i < headLookControl.segments.Length;i++)
					{
						// During patrol every head-look segment fades toward zero effect, at a
						// rate of three times deltaTime per frame.
						headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, 0, Time.deltaTime*3);
					}
				}
				Vector3 wayPointPosition = currentWaypoint.transform.position;
				patrolPauseTime = currentWaypoint.pauseTime;
				// On reaching a waypoint, the animal picks the connected one most in front of it
				// and pauses there via Idle.
				if(Vector3.Distance(wayPointPosition, t.position) < pickNextWaypointDistance)
				{
					currentWaypoint = PickNextWaypoint(currentWaypoint);
					yield return StartCoroutine("Idle");
				}
				SetSpeed(!danger ? animalMovement.walkSpeed : animalMovement.runSpeed);
				FindPath(wayPointPosition);
			}
			yield return null;
		}
	}

	public virtual IEnumerator Idle ()
	{
		// The pause lasts the waypoint's pauseTime randomized by ±25%. It ends early on danger or
		// on a visible target.
		float timeout = UnityEngine.Random.Range(0.75f, 1.25f)*patrolPauseTime;
		while(timeout > 0)
		{
			if(FindClosest() != null)
				target = FindClosest().transform;
			if(danger || CanSeeTarget(target,sightRange))
				yield break;
			SetSpeed(0);
			timeout -= Time.deltaTime;
			yield return null;
		}
	}

	public virtual IEnumerator StopAttack()
	{
		// When already in danger this returns at once, so overlapping calls do not extend the
		// window.
		if(danger)
			yield break;
		else
		{
			float timeout = UnityEngine.Random.Range(2f,4f);
			while(timeout > 0)
			{
				// danger stays true for 2–4 s. During that time AttackPlayer, SearchPlayer and
				// GoTogether exit as soon as they run and check it.
				danger = true;
				timeout -= Time.deltaTime;
				if(timeout <= 0)
					danger = false;
				yield return null;
			}
		}
	}

	public virtual IEnumerator GoTogether()
	{
		int i;
		while (true)
		{
			if(danger)
			{
				playerDetected = false;
				yield break;
			}
			if(player == null || !player.gameObject.active)
			{
				playerDetected = false;
				yield break;
			}
			if(target == null || !target.gameObject.active)
				wasDetected = false;
			if(FindClosest() != null)
			target = FindClosest().transform;
			// While following, an enemy within attackRange interrupts with an attack, after which
			// following resumes.
			if(CanSeeTarget(target,attackRange))
				yield return StartCoroutine("AttackPlayer");

			float distance = Vector3.Distance(t.position,player.position);
			if(distance > sightRange)
			{
				playerDetected = false;
				yield break;
			}
			if(headLookControl != null)
			{
				headLookControl.targetTransform = player;
				for(i=0;i < headLookControl.segments.Length;i++)
				{
					headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, headLookControl.segments[i].useForAiming ? 0 : 1, Time.deltaTime*3);
				}
			}
			// The animal walks within attackRange of the player and runs beyond it.
			SetSpeed(distance <= attackRange ? animalMovement.walkSpeed : animalMovement.runSpeed);
			if(CanSeeTarget(player, sightRange))
			{
				Vector3 forward = t.TransformDirection(Vector3.forward);
				Vector3 targetDirection = player.position - t.position;
				targetDirection.y = 0;
				var angle = Vector3.Angle(targetDirection, forward);
				// Within 5 units the animal stops, and beyond 15 it paths to the player. In
				// between, no new move input is set, so the input left by the previous call
				// remains.
				if(distance < 5)
					SetSpeed(0);
				if(distance > 15)
					FindPath(player.position);
			}else{
				// A lost player triggers SearchPlayer; the player's position is used for the
				// search, not a remembered one.
				yield return StartCoroutine("SearchPlayer", player);
			}
			yield return null;
		}
	}

	public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
	{
		if(target == null || !target.gameObject.active)
			return false;
		if(Vector3.Distance(t.position,target.position) > distanceToTarget)
			return false;
		RaycastHit hit = new RaycastHit();
		// Sight needs the first collider hit between lookFrom and the target to belong to the
		// target's own transform. A collider on a child counts as blocked, and so does a clear
		// line that hits nothing.
		return Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && hit.transform == target;
	}

	public virtual IEnumerator Shoot()
	{
		// attack stays true after a jumping attack. AttackPlayer clears it once the target is
		// beyond jumpRange, and IsDead clears it too.
		attack = true;
		if(attackSound.Length != 0 && !playing)
			StartCoroutine(PlaySounds(attackSound[UnityEngine.Random.Range(0,attackSound.Length)], vol));

		if(jumpWhenAttack)
			cm.inputJump = true;

		if(attackAnim.Length != 0 && useAttackAnim)
		{
			attackAnimation = attackAnim[UnityEngine.Random.Range(0,attackAnim.Length)];
			this.animation.CrossFade(attackAnimation.name+"UpperBody", 0.2f);
			// The coroutine waits for the full upper-body clip length before stopping it.
			// AttackPlayer, which yields on Shoot, is blocked for that time.
			yield return new WaitForSeconds(animation[attackAnimation.name+"UpperBody"].length);
			this.animation.Stop(attackAnimation.name+"UpperBody");
			if(!jumpWhenAttack)
				attack = false;		
		}
	}

	public virtual IEnumerator AttackPlayer()
	{
		// target must be non-null here. Patrol and GoTogether start this only after CanSeeTarget
		// confirmed the target.
		Vector3 lastKnownPosition = target.position;
		while(true)
		{
			if(danger)
				yield break;
			if(target == null || !target.gameObject.active)
			{
				wasDetected = false;
				if(friendly && playerDetected && !CanSeeTarget(player, sightRange))
					yield return StartCoroutine("SearchPlayer", player);
				yield break;
			}else{
				// The closest visible target is re-picked every frame, so the chase can switch to
				// a nearer target.
				if(FindClosest() != null)
					target = FindClosest().transform;
				float distanceToTarget = Vector3.Distance(t.position,target.position);
				if(distanceToTarget <= sightRange)
				{
					if(CanSeeTarget(target,sightRange))
					{
						wasDetected =true;
						lastKnownPosition = target.position;
						Vector3 forward = t.TransformDirection(Vector3.forward);
						Vector3 targetDirection = lastKnownPosition - t.position;
						targetDirection.y = 0;
						var angle = Vector3.Angle(targetDirection, forward);
						// The animal runs once within attackRange, and walks and growls while it
						// is only within sight range.
						if(distanceToTarget <= attackRange)
						{
							SetSpeed(animalMovement.runSpeed);
						}else{
							SetSpeed(animalMovement.walkSpeed);
							if(growlSound.Length != 0 && Time.time > growlTimer && !playing)
							{
								StartCoroutine(PlaySounds(growlSound[UnityEngine.Random.Range(0,growlSound.Length)], vol));
								growlTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f)*growlInterval;
							}
						}
						// Beyond jumpRange the animal paths to the last seen position. Within it,
						// the head segments switch to aiming, and it attacks, retreats or closes
						// in.
						if(distanceToTarget > jumpRange)
						{
							attack = false;
							if(headLookControl != null)
							{
								headLookControl.targetTransform = target;
								for(int i=0;i < headLookControl.segments.Length;i++)
								{
									headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, headLookControl.segments[i].useForAiming ? 0 : 1, Time.deltaTime*3);
								}
							}
							FindPath(lastKnownPosition);
						}else{
							if(headLookControl != null)
							{
								for(int i=0;i < headLookControl.segments.Length;i++)
								{
									headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, headLookControl.segments[i].useForAiming ? 1 : 0, Time.deltaTime*3);
								}
							}
							// An attack needs the target within attackAngle degrees of forward,
							// measured on the horizontal plane, and an expired cooldown. The
							// cooldown is attackInterval randomized by ±25%.
							if(angle < attackAngle && Time.time > attackTimer)
							{
								yield return StartCoroutine("Shoot");
								attackTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f)*attackInterval;
							}else if(UnityEngine.Random.value <= Mathf.Clamp01(retreatProbability)){
								// The retreat point lies on the line away from the target, at
								// retreatDistance minus the current distance. For example, 5 − 2
								// puts it 3 units behind.
								Vector3 retreatPosition = t.position - targetDirection.normalized*(retreatDistance-distanceToTarget);
								yield return StartCoroutine("Retreat", retreatPosition);
								yield break;
							}else{
								MoveTowards(lastKnownPosition);
							}
						}
					}else{
						// A target that breaks line of sight is searched for. If it is still
						// unseen afterwards, a friendly animal looks for the player before this
						// coroutine ends.
						yield return StartCoroutine("SearchPlayer", target);
						if(!CanSeeTarget(target,sightRange))
						{
							if(friendly && playerDetected && !CanSeeTarget(player, sightRange))
								yield return StartCoroutine("SearchPlayer", player);
							yield break;
						}
					}
				}else{
					yield break;
				}
			}
			yield return null;
		}
	}

	public virtual IEnumerator Retreat (Vector3 position)
	{
		// The retreat lasts as long as running retreatDistance takes. For example, 5 units at
		// runSpeed 5 takes 1 s.
		float timeout = retreatDistance/animalMovement.runSpeed;
		while(timeout > 0)
		{
			if(headLookControl != null)
			{
				for(int i=0;i < headLookControl.segments.Length;i++)
				{
					headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, headLookControl.segments[i].useForAiming ? 0 : 1, Time.deltaTime*3);
				}
			}
			SetSpeed(animalMovement.runSpeed);
			FindPath(position);
			timeout -= Time.deltaTime;
			yield return null;
		}
	}

	public virtual IEnumerator SearchPlayer (Transform searchTarget)
	{
		// This uses the int overload of Random.Range for the player, giving 60–119 whole seconds.
		// Other targets use the float range searchTimeMin–searchTimeMax.
		float timeout = searchTarget != target ? UnityEngine.Random.Range(60,120) : UnityEngine.Random.Range(searchTimeMin,searchTimeMax);
		// For the first 3.2–5 s of a target search, the goal keeps tracking the target's real
		// position while unseen. After that it stays frozen. For example, with a timeout of 40 and
		// an offset of 4, tracking stops once the timeout falls below 36.
		float startIntuitiveSearch = timeout-UnityEngine.Random.Range(0.8f, 1.25f)*intuitiveSearchTime;
		Vector3 lastKnownPosition = new Vector3();
		while(timeout > 0)
		{
			if(danger)
				yield break;
			if(searchTarget == null || !searchTarget.gameObject.active)
				yield break;
			if(friendly && searchTarget == player && CanSeeTarget(player, sightRange))
				yield break;
			if(FindClosest() != null)
				target = FindClosest().transform;
			// Any visible target ends the search, not only the one being searched for.
			if(CanSeeTarget(target,sightRange))
				yield break;
			else{
				if(searchTarget == target)//If target then we go to last position
				{
					if(timeout > startIntuitiveSearch)
						lastKnownPosition = target.position;
				}else{
					lastKnownPosition = player.position;//Else we go to the player position
				}
			}
			if(headLookControl != null)
			{
				headLookControl.targetTransform = searchTarget;
				for(int i=0;i < headLookControl.segments.Length;i++)
				{
					headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, headLookControl.segments[i].useForAiming ? 0 : 1, Time.deltaTime*3);
				}
			}
			// Barking happens only while searching for the current target, outside an attack, with
			// no other sound playing.
			if(searchTarget == target && barkSound.Length != 0 && Time.time > barkTimer && !attack && !playing)
			{
				StartCoroutine(PlaySounds(barkSound[UnityEngine.Random.Range(0,barkSound.Length)], vol));
				barkTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f)*barkInterval;
			}
			SetSpeed(animalMovement.runSpeed);
			FindPath(lastKnownPosition);
			timeout -= Time.deltaTime;
			yield return null;
		}

	}

	public virtual void RotateTowards (Vector3 position)
	{
		// Only the facing changes. Forward speed is zeroed first, and directions under 0.1 units
		// are ignored.
		SetSpeed(0);
		Vector3 direction = (position - t.position);
		direction.y = 0;
		Debug.DrawRay(t.position,direction*direction.magnitude,Color.magenta);
		if(direction.magnitude < 0.1f)
			return;
		Vector3 _direction = direction;
		if(_direction.magnitude > 1)
			_direction = _direction.normalized;
		cm.desiredFacingDirection = _direction;
	}

	public virtual void MoveTowards (Vector3 position)
	{
		Vector3 direction = (position - t.position);
		direction.y = 0;
		Debug.DrawRay(t.position,direction*direction.magnitude,Color.green);
		// Within 0.5 units horizontally the animal stops instead of steering.
		if(direction.magnitude < 0.5f)
			SetSpeed(0);
		else{
			Vector3 _direction = direction;
			if(_direction.magnitude > 1)
				_direction = _direction.normalized;
			// The facing vector is capped at unit length. The motor turns toward it, while the
			// move input below is always the animal's own forward.
			cm.desiredFacingDirection = _direction;
			
			Vector3 forward = t.TransformDirection(Vector3.forward);
			var dot = Vector3.Dot(forward, direction.normalized);
			dot = Mathf.Clamp01(dot);
			// The speed cap is scaled by how well the animal faces the goal. A goal 90° to the
			// side gives dot 0, so the cap drops under the minimum and the animal only turns.
			// Because this multiplies the existing cap, SetSpeed must run before each call.
			if(animalMovement.minMovementSpeed > 0)
				cm.movement.maxForwardSpeed = cm.movement.maxForwardSpeed * dot;
			Vector3 directionVector = Vector3.forward;
			if(directionVector.magnitude > 1)
				directionVector = directionVector.normalized;
			if(cm.movement.maxForwardSpeed < animalMovement.minMovementSpeed)
				cm.inputMoveDirection = Vector3.zero;
			else
				cm.inputMoveDirection = t.TransformDirection(directionVector);
		}
	}
	
	public virtual AutoWayPoint PickNextWaypoint (AutoWayPoint currentWaypoint)
	{
		Vector3 forward = t.TransformDirection(Vector3.forward);
		AutoWayPoint result = currentWaypoint;
		// A start value of -10 is below any dot product, so the first connected waypoint other
		// than the current one is always accepted. With no other connections, the current waypoint
		// is returned.
		var maxDot = -10f;
		foreach (AutoWayPoint waypoint in currentWaypoint.connected)
		{
			Vector3 directionVector = Vector3.Normalize(waypoint.transform.position - t.position);
			var curDot = Vector3.Dot(directionVector, forward);
			if(curDot > maxDot && waypoint != currentWaypoint)
			{
				maxDot = curDot;
				result = waypoint;
			}
		}
		return result;
	}

	/// <summary>
	/// Hostile animals target objects tagged Friend and Player, and friendly ones target Enemy. The
	/// nearest by squared distance that CanSeeTarget accepts within sightRange wins, or null if
	/// none does.
	/// </summary>
	public virtual GameObject FindClosest ()
	{
		List<GameObject> targets = new List<GameObject>();
		if(!friendly)
		{
			GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
			for(int i = 0; i < friends.Length; i ++)
				targets.Add(friends[i]);
			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			for(int i = 0; i < players.Length; i ++)
				targets.Add(players[i]);
		}else{
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
			for(int i = 0; i < enemies.Length; i ++)
				targets.Add(enemies[i]);
		}
		GameObject bestTarget = null;
		var closestDistanceSqr = Mathf.Infinity;
		var currentPosition = t.position;
		foreach(GameObject potentialTarget in targets)
		{
			var directionToTarget = potentialTarget.transform.position - currentPosition;
			var dSqrToTarget = directionToTarget.sqrMagnitude;
			if(dSqrToTarget < closestDistanceSqr && CanSeeTarget(potentialTarget.transform, sightRange))
			{
				closestDistanceSqr = dSqrToTarget;
				bestTarget = potentialTarget;
			}
		}
		return bestTarget;
	}

	public virtual IEnumerator PlayStepSounds()
	{
		while(true)
		{
			// Steps sound only while grounded and moving faster than 0.3 m/s. The clip set follows
			// the motor's speed cap, not the measured velocity.
			if(controller.isGrounded && velocityMagnitude > 0.3f && (walkSounds.Length != 0 || runSounds.Length != 0))
			{
				if(walkSounds.Length != 0 && cm.movement.maxForwardSpeed <= animalMovement.walkSpeed)
					audio.clip = walkSounds[UnityEngine.Random.Range(0,walkSounds.Length)];
				if(runSounds.Length != 0 && cm.movement.maxForwardSpeed > animalMovement.walkSpeed)
					audio.clip = runSounds[UnityEngine.Random.Range(0,runSounds.Length)];
				audio.volume = vol*0.5f;
				audio.Play();
				// Each step clip starts at a random point in its first half, and the wait covers
				// the rest. For example, a 1 s clip starting at 0.3 waits 0.7 s.
				float timeOut = UnityEngine.Random.Range(0.0f, audio.clip.length*0.5f);
				audio.time = timeOut;
				yield return new WaitForSeconds(audio.clip.length - timeOut);
			}
			else
				yield return null;
		}
	}

	public virtual IEnumerator PlaySounds (AudioClip sound, float soundVolume)
	{
		// playing stays true for the clip's length, which blocks barks, growls, attack sounds and
		// idle sounds from overlapping.
		playing = true;
		audio.PlayOneShot(sound, soundVolume);
		yield return new WaitForSeconds(sound.length);
		playing = false;
	}

	public virtual Vector3 GridProjection(Vector3 target, float gridProjectionDist)
	{
		RaycastHit hit = new RaycastHit();
		Vector3 result;
		// The raycast points straight down from the point, up to gridProjectionDist. With no hit,
		// the point is returned unchanged.
		if(Physics.Raycast(target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value)){
			Debug.DrawRay(target, -Vector3.up*hit.distance, Color.cyan);
			result = hit.point;
		}else{
			result = target;
		}
		return result;
	}

	/// <summary>
	/// This resets the detection, attack, danger and sound flags and parks the path node at the
	/// current position, so the animal starts fresh on each enable.
	/// </summary>
	public virtual void IsDead()
	{
		currentWaypoint = transform.position;
		playerDetected = false;
		attack = false;
		danger = false;
		playing = false;
		if(animalJumping.doJumping)
		{
			grounded = false;
			animalJumping.jumpSound = false;
			animalJumping.injured = false;
			animalJumping.dead = false;
		}
		// This stops a leftover upper-body attack clip that would otherwise keep layering over the
		// spine after re-enable.
		if(attackAnimation != null)
			GetComponent<Animation>().Stop(attackAnimation.name+"UpperBody");

	}

}
