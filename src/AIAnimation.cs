/*
 * Drives an AI character's CharacterMotor and Animation for EnemyAI and FriendlyAI. SetSpeed sets the
 * speed (0 stops), MoveTowards faces a direction and walks, RotateTowards turns in place and
 * MoveBackwards steps back without turning. Start adds each weapon slot's aiming, shoot and reload
 * clips as upper-body states "aiming"+i, "shoot"+i and "reload"+i, which the AI scripts cross-fade
 * and stop. Update plays falls and landings with fall damage, idle clips while the character rests,
 * the stand, walk and run clips of a character without leg animation (with footprints), and puts the
 * left hand on the weapon.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Turns an AI's chosen speed and direction into CharacterMotor input, and keeps the Animation
/// component's clips in step with what the motor and the AI are doing. Start must run before Update
/// or any movement call: it caches the components and registers the per-slot and idle states that
/// Update and Reloading later look up by name. The private grounded, waiting and reloading flags
/// are shared by Falling, Idle and LeftHand, while aim and stopWaiting are set from outside to
/// interrupt idle clips. The weapon index read from AIWeapons chooses which AIAnims entry supplies
/// the locomotion, stand, walk, run and reload clips.
/// </summary>
[Serializable]
[RequireComponent(typeof(CharacterMotor))]
public class AIAnimation : MonoBehaviour
{
	public AIMovement aiMovement = new AIMovement();
	public Transform spine;
	/// <summary>
	/// One entry per weapon slot, chosen by AIWeapons.weaponIndex clamped into range; null entries
	/// get no states, so lookups for their names return null.
	/// </summary>
	public AIAnims[] aiAnims = new AIAnims[1];
	public AINoLocomotion aiNoLocomotion = new AINoLocomotion();
	public AIJumping aiJumping = new AIJumping();
	public AIIdle aiIdle = new AIIdle();
	public AILeftHand aiLeftHand = new AILeftHand();

	/// <summary>
	/// Set from outside; while true, idle clips are cut short, and unless alwaysSnapHandToWeapon is
	/// set it is what puts the left hand on the weapon.
	/// </summary>
	[HideInInspector]
	public bool aim;
	[HideInInspector]
	public bool stopWaiting;

	Transform t;
	new Animation animation;
	CharacterController controller;
	CharacterMotor cm;
	AIWeapons aiWeapons;
	ArmIK armIK;
	CharacterDamage damage;
	WaterInteractions waterScript;
	UnderwaterEffects underwaterScript;
	FootPrints footprintsScript;

	bool grounded = true;
	bool inWater;
	bool underWater;
	bool waiting;
	bool reloading;
	/// <summary>
	/// The AudioSource volume as found at Start; the landing and idle sounds play at this level.
	/// </summary>
	float vol;

	public virtual void Start()
	{
		t = transform;
		animation = GetComponent<Animation>();
		controller = GetComponent<CharacterController>();
		cm = GetComponent<CharacterMotor>();
		cm.desiredFacingDirection = t.forward;
		aiWeapons = GetComponent<AIWeapons>();
		armIK = GetComponent<ArmIK>();
		damage = GetComponent<CharacterDamage>();
		waterScript = GetComponentInChildren<WaterInteractions>();
		// One scene-wide UnderwaterEffects, whose waterLevel Update compares against to decide
		// underWater.
		underwaterScript = (UnderwaterEffects)FindObjectOfType(typeof(UnderwaterEffects));
		footprintsScript = GetComponentInChildren<FootPrints>();
		if (aiNoLocomotion.hasNoLocomotion && footprintsScript != null)
		{
			footprintsScript.leftFoot = aiNoLocomotion.leftFoot;
			footprintsScript.rightFoot = aiNoLocomotion.rightFoot;
			footprintsScript.alternative = false;
		}
		if (audio != null)
			vol = audio.volume;

		for (int i = 0; i < aiAnims.Length; i++)
		{
			if (aiAnims[i] == null)
				continue;
			// Aiming sits on layer 2 and shoot and reload on layer 3, so the later clips win when
			// both play; the spine mixing transform keeps them to the upper body.
			SetupAnimation(aiAnims[i].aimingAnim, "aiming" + i, 2);
			SetupAnimation(aiAnims[i].shootAnim, "shoot" + i, 3);
			SetupAnimation(aiAnims[i].reloadAnim, "reload" + i, 3);
			if (aiNoLocomotion.hasNoLocomotion)
			{
				SetLoop(aiAnims[i].noLocomotionStand);
				SetLoop(aiAnims[i].noLocomotionWalk);
				SetLoop(aiAnims[i].noLocomotionRun);
			}
		}
		if (aiJumping.jumpingAnimation != null)
		{
			// ClampForever holds the jump clip's last frame for as long as the fall lasts; on
			// layer 1 it overrides the layer-0 stand, walk and run clips.
			State(aiJumping.jumpingAnimation).wrapMode = WrapMode.ClampForever;
			if (aiNoLocomotion.hasNoLocomotion)
				State(aiJumping.jumpingAnimation).layer = 1;
			aiJumping.doJumping = true;
			// Starting ungrounded means the first grounded frame takes Falling's landing branch
			// with a zero timer, so it only sets grounded, with no sound or damage.
			grounded = false;
		}
		if (aiIdle.idleAnimations.Length != 0)
		{
			for (int i = 0; i < aiIdle.idleAnimations.Length; i++)
			{
				if (aiIdle.idleAnimations[i] == null)
					continue;
				if (aiIdle.idleOnlyUpperBody)
				{
					SetupAnimation(aiIdle.idleAnimations[i], "idleAnimation" + i, 2);
					// Clamped rather than looped so that Idle can tell the clip has finished once
					// its time reaches its length.
					animation["idleAnimation" + i].wrapMode = WrapMode.ClampForever;
				}
				else
				{
					State(aiIdle.idleAnimations[i]).wrapMode = WrapMode.ClampForever;
					if (aiNoLocomotion.hasNoLocomotion)
						State(aiIdle.idleAnimations[i]).layer = 1;
				}
			}
			aiIdle.doWaiting = true;
		}
		// Nothing plays until Update or the AI scripts pick a clip.
		animation.playAutomatically = false;
		if (!aiNoLocomotion.hasNoLocomotion)
		{
			LegAnimator la = GetComponent<LegAnimator>();
			if (la != null)
				la.startAutomatically = true;
		}
	}

	/// <summary>
	/// A null clip is ignored, so no state is created under that name.
	/// </summary>
	public virtual void SetupAnimation(AnimationClip animationClip, string newName, int animLayer)
	{
		if (animationClip != null)
		{
			animation.AddClip(animationClip, newName);
			if (spine != null)
				animation[newName].AddMixingTransform(spine);
			animation[newName].wrapMode = WrapMode.Loop;
			animation[newName].layer = animLayer;
		}
	}

	void SetLoop(AnimationClip clip)
	{
		if (clip != null)
			State(clip).wrapMode = WrapMode.Loop;
	}

	// The clip's state, added under the clip's name when the Animation lacks it.
	AnimationState State(AnimationClip clip)
	{
		if (animation[clip.name] == null)
			animation.AddClip(clip, clip.name);
		return animation[clip.name];
	}

	public virtual void Update()
	{
		// A zero deltaTime, as while time is stopped, skips the frame so fall timers and footsteps
		// do not advance.
		if (Time.deltaTime == 0f)
			return;
		float velocityMagnitude = controller.velocity.magnitude;
		if (waterScript != null)
		{
			inWater = waterScript.inWater;
			if (footprintsScript != null)
				footprintsScript.inWater = inWater;
		}
		if (underwaterScript != null)
		{
			// Without WaterInteractions the head is taken as the top of the controller: at y 0
			// with height 2 and center.y 1 that is 2, so underwater means waterLevel above 2.
			if (waterScript != null)
				underWater = waterScript.raycastPos.y < underwaterScript.waterLevel;
			else
				underWater = t.position.y + controller.height * 0.5f + controller.center.y < underwaterScript.waterLevel;
			if (footprintsScript != null)
				footprintsScript.underWater = underWater;
		}

		if (aiJumping.doJumping)
			Falling();
		if (aiIdle.doWaiting)
			Idle(velocityMagnitude);
		if (aiNoLocomotion.hasNoLocomotion)
			NoLocomotion(velocityMagnitude);
		LeftHand();
	}

	/// <summary>
	/// Tracks the airborne time: leaving the ground clears grounded, the timer then counts up, and
	/// once it passes fallTimeThreshold the jump clip fades in. After that, the sound, injury and
	/// death flags are raised by time, and landing acts on them: a fall past both thresholds
	/// applies 0.5 and then 2 times the maximum hit points.
	/// </summary>
	void Falling()
	{
		string jumpName = aiJumping.jumpingAnimation.name;
		if (grounded && !cm.grounded)
			grounded = false;
		else if (!grounded && cm.grounded)
		{
			if (aiJumping.fallingTimer > aiJumping.fallTimeThreshold)
			{
				if (aiJumping.jumpSound)
				{
					if (aiJumping.jumpingSound != null && !inWater && !underWater && audio != null)
						audio.PlayOneShot(aiJumping.jumpingSound, vol);
					aiJumping.jumpSound = false;
				}
				// With no CharacterDamage the damage is scaled to 100 hit points, so an injuring
				// fall sends 50.
				float maximumHitPoints = damage != null ? damage.maximumHitPoints : 100f;
				if (aiJumping.injured)
				{
					if (!underWater)
						BroadcastMessage("ApplyDamage", 0.5f * maximumHitPoints);
					aiJumping.injured = false;
				}
				if (aiJumping.dead)
				{
					if (!underWater)
						BroadcastMessage("ApplyDamage", 2f * maximumHitPoints);
					aiJumping.dead = false;
				}
				AIAnims anims = CurrentAnims();
				// Hands the body back to the locomotion clip when it exists; otherwise the held
				// jump clip is simply stopped.
				if (!aiNoLocomotion.hasNoLocomotion && anims != null && !string.IsNullOrEmpty(anims.locomotionAnim) && animation[anims.locomotionAnim] != null)
					animation.CrossFade(anims.locomotionAnim, 0.1f);
				else
					animation.Stop(jumpName);
			}
			// Reset on every landing, including short hops that never passed the threshold or
			// showed the jump clip.
			aiJumping.fallingTimer = 0;
			grounded = true;
		}
		else if (!grounded && aiJumping.fallingTimer < aiJumping.fallTimeThreshold)
		{
			aiJumping.fallingTimer += Time.deltaTime;
			if (aiJumping.fallingTimer >= aiJumping.fallTimeThreshold)
			{
				animation.CrossFade(jumpName, 0.2f);
				animation[jumpName].time = aiJumping.jumpTimeStart;
			}
		}
		else if (!grounded)
		{
			aiJumping.fallingTimer += Time.deltaTime;
			if (aiJumping.fallingTimer > 0.5f)
				aiJumping.jumpSound = true;
			if (aiJumping.fallingTimer > aiJumping.injuredTimeThreshold && aiJumping.fallingDamage)
				aiJumping.injured = true;
			if (aiJumping.fallingTimer > aiJumping.deadTimeThreshold && aiJumping.fallingDamage)
				aiJumping.dead = true;
		}
	}

	/// <summary>
	/// Any movement, being airborne, aim, stopWaiting or reloading stops the current idle clip and
	/// restarts the rest timer. After idleTimeThreshold seconds of rest a random clip starts from
	/// time zero, and each time it finishes another is chosen. A null pick returns and is retried
	/// on the next frame.
	/// </summary>
	void Idle(float velocityMagnitude)
	{
		if (velocityMagnitude > 0f || !grounded || aim || stopWaiting || reloading)
		{
			if (waiting)
			{
				animation.Stop(aiIdle.waitingAnimation);
				if (aiIdle.idleSounds.Length != 0 && audio != null)
					audio.Stop();
			}
			aiIdle.idleTimer = Time.time;
			waiting = false;
		}
		if ((!waiting && Time.time > aiIdle.idleTimer + aiIdle.idleTimeThreshold) ||
			(waiting && !(animation[aiIdle.waitingAnimation].time < animation[aiIdle.waitingAnimation].length)))
		{
			int rand = UnityEngine.Random.Range(0, aiIdle.idleAnimations.Length);
			if (aiIdle.idleAnimations[rand] == null)
				return;
			// Upper-body idle clips were registered under "idleAnimation"+index, full-body ones
			// under the clip's own name.
			aiIdle.waitingAnimation = aiIdle.idleOnlyUpperBody ? "idleAnimation" + rand : aiIdle.idleAnimations[rand].name;
			animation[aiIdle.waitingAnimation].time = 0;
			animation.CrossFade(aiIdle.waitingAnimation, 0.3f);
			if (audio != null)
			{
				// Sounds pair with clips by index; a clip with no matching sound stops the
				// previous one.
				if (rand < aiIdle.idleSounds.Length && aiIdle.idleSounds[rand] != null)
				{
					audio.clip = aiIdle.idleSounds[rand];
					audio.volume = vol;
					audio.Play();
				}
				else if (aiIdle.idleSounds.Length != 0)
					audio.Stop();
			}
			waiting = true;
		}
	}

	// Without leg animation: stand, walk or run clips by speed, played backwards when moving back.
	void NoLocomotion(float velocityMagnitude)
	{
		AIAnims anims = CurrentAnims();
		if (anims == null)
			return;
		if (velocityMagnitude < 0.1f)
		{
			if (anims.noLocomotionStand != null)
				animation.CrossFade(anims.noLocomotionStand.name, 0.3f);
			return;
		}
		// Runs above the midpoint of walk and run speeds: with walk 2 and run 6, anything over 4
		// uses the run clip.
		bool run = velocityMagnitude > (aiMovement.walkSpeed + aiMovement.runSpeed) * 0.5f;
		AnimationClip clip = run ? anims.noLocomotionRun : anims.noLocomotionWalk;
		if (clip == null)
			return;
		AnimationState state = animation[clip.name];
		Vector3 localVelocity = t.InverseTransformDirection(controller.velocity);
		animation.CrossFade(clip.name, 0.3f);
		// Clip speed follows the ratio to the nominal speed, clamped to 0.5 to 2, and turns
		// negative when moving backwards: 3 m/s walking at walkSpeed 2 gives 1.5 times the
		// multiplier.
		state.speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / (run ? aiMovement.runSpeed : aiMovement.walkSpeed), 0.5f, 2f) * Mathf.Sign(localVelocity.z);
		if (grounded && Time.time > aiNoLocomotion.footstepTimer)
		{
			// Alternates feet through swapFoot; when leftFoot is null every footprint comes from
			// the right foot.
			if (aiNoLocomotion.leftFoot != null && aiNoLocomotion.swapFoot)
			{
				BroadcastMessage("FootPrint", aiNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
				aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
			}
			else if (aiNoLocomotion.rightFoot != null)
			{
				BroadcastMessage("FootPrint", aiNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
				aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
			}
			BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
			// The next step comes after half a clip cycle at the current rate: a 1-second clip at
			// speed 1.5 steps every third of a second.
			aiNoLocomotion.footstepTimer = Time.time + 0.5f * state.length / Mathf.Abs(state.speed);
		}
	}

	void LeftHand()
	{
		if (armIK == null || armIK.arms.Length == 0)
			return;
		// The hand goes on the weapon only when the first arm has an aim weapon, and either not
		// reloading (alwaysSnapHandToWeapon) or aiming. It also has to be grounded and not idling,
		// airborne with includingJump, or idling with includingIdle.
		bool hold = armIK.arms[0].aimWeapon != null && (aiLeftHand.alwaysSnapHandToWeapon ? !reloading : aim) &&
			((grounded ? !waiting : aiLeftHand.includingJump) || (aiLeftHand.includingIdle && waiting));
		armIK.arms[0].adjustment = hold ? 1 : 0;
	}

	AIAnims CurrentAnims()
	{
		if (aiAnims.Length == 0)
			return null;
		// An out-of-range weapon index falls back to the nearest slot instead of throwing.
		int index = aiWeapons != null ? Mathf.Clamp(aiWeapons.weaponIndex, 0, aiAnims.Length - 1) : 0;
		return aiAnims[index];
	}

	bool InDeepWater()
	{
		return (waterScript != null && waterScript.waterDepth > aiMovement.depthToReduceSpeed) || underWater;
	}

	public virtual void SetSpeed(float speed)
	{
		if (cm == null)
			return;
		// At or below the minimum the character stops, and maxForwardSpeed keeps its old value;
		// above it only the speed cap changes, since MoveTowards sets the direction.
		if (speed <= aiMovement.minMovementSpeed)
			cm.inputMoveDirection = Vector3.zero;
		else
			cm.movement.maxForwardSpeed = InDeepWater() ? speed * aiMovement.waterMultiplier : speed;
	}

	// Faces the direction and walks forward, slower while still turned away from it; below
	// minMovementSpeed it only turns.
	public virtual void MoveTowards(Vector3 direction)
	{
		if (cm == null)
			return;
		direction.y = 0;
		if (direction.sqrMagnitude < 1e-6f)
		{
			cm.inputMoveDirection = Vector3.zero;
			return;
		}
		direction = direction.normalized;
		cm.desiredFacingDirection = direction;
		// Facing more than 90 degrees away gives zero; if the resulting speed is under the minimum
		// it turns in place: maxForwardSpeed 4 with dot 0.2 gives 0.8, which stands still when the
		// minimum is 1.
		float dot = Mathf.Clamp01(Vector3.Dot(t.forward, direction));
		cm.inputMoveDirection = cm.movement.maxForwardSpeed * dot < aiMovement.minMovementSpeed ? Vector3.zero : t.forward * dot;
	}

	public virtual void RotateTowards(Vector3 direction)
	{
		if (cm == null)
			return;
		direction.y = 0;
		cm.inputMoveDirection = Vector3.zero;
		if (direction.sqrMagnitude >= 1e-6f)
			cm.desiredFacingDirection = direction.normalized;
	}

	// Steps along the direction at walking pace, keeping the facing.
	public virtual void MoveBackwards(Vector3 direction)
	{
		if (cm == null)
			return;
		direction.y = 0;
		if (direction.sqrMagnitude < 1e-6f)
		{
			cm.inputMoveDirection = Vector3.zero;
			return;
		}
		// Input length is walkSpeed over maxBackwardsSpeed, capped at 1: walkSpeed 2 with
		// maxBackwardsSpeed 4 gives 0.5; the 0.01 floor keeps a zero maximum from dividing by
		// zero.
		cm.inputMoveDirection = direction.normalized * Mathf.Clamp01(aiMovement.walkSpeed / Mathf.Max(cm.movement.maxBackwardsSpeed, 0.01f));
	}

	// Sent upwards by the AI's gun when it reloads.
	public virtual IEnumerator Reloading(float reloadTime)
	{
		string reloadName = "reload" + (aiWeapons != null ? aiWeapons.weaponIndex : 0);
		// While set, Idle does not start idle clips, and with alwaysSnapHandToWeapon the left hand
		// leaves the weapon.
		reloading = true;
		if (animation[reloadName] != null)
			animation.CrossFade(reloadName, 0.2f);
		yield return new WaitForSeconds(reloadTime);
		animation.Stop(reloadName);
		reloading = false;
	}

	/// <summary>
	/// Clears the aim, reload and fall state so that a fall in progress does no damage, and leaves
	/// grounded false, so the next grounded frame lands with a zero timer.
	/// </summary>
	public virtual void IsDead()
	{
		aim = false;
		reloading = false;
		if (aiJumping.doJumping)
		{
			aiJumping.fallingTimer = 0;
			aiJumping.jumpSound = false;
			aiJumping.injured = false;
			aiJumping.dead = false;
			animation.Stop(aiJumping.jumpingAnimation.name);
			grounded = false;
		}
	}
}
