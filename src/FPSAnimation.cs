/*
 * Reads look, movement, jump, crouch and fire input each frame and turns it into CharacterMotor
 * commands, aim and fire state, and crossfades on the first-person Animation, layering shoot,
 * reload and weapon-change clips over stand, walk and run loops. Start registers one set of clips
 * per weapon slot under names such as "walk0" or "reload1", and every later lookup rebuilds those
 * names from player.currentWeapon. Update runs the turn and move step, then the jump and
 * fall-damage state machine, idle clips, aiming and firing, locomotion clips with footsteps, and
 * last the smoothing of the body height. Coroutines for reloading, weapon changes, scripted moves
 * and bomb deactivation share the busy, moved and deactivate flags with Update. Trigger callbacks
 * drive ladder climbing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

/// <summary>
/// The component expects a CharacterController, CharacterMotor and Player on the same object, an
/// FPSCamera in its children, and one fpsAnims entry for every weapon index the player can select,
/// since fpsAnims[player.currentWeapon] is read without a bounds check.
/// </summary>
[Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Animation")]
public class FPSAnimation : MonoBehaviour
{
	public FPSMovement fpsMovement;

	public float aimTime;

	public bool onlyWhenRun;

	public bool noAimWhenBusy;

	public Animation animatedMesh;

	public FPSAnims[] fpsAnims;

	public float standAnimsSpeed;

	public float walkAnimsSpeed;

	public float walkHeadBobMultiplier;

	public float runAnimsSpeed;

	public float runHeadBobMultiplier;

	public AnimationClip deactivateAnimation;

	public FPSJumping fpsJumping;

	public FPSIdle fpsIdle;

	public FPSLeftHand fpsLeftHand;

	public Transform leftFoot;

	public Transform rightFoot;

	public Transform playerObject;

	public float crouchedControllerHeight;

	public float crouchedControllerCenterY;

	public float crouchedPlayerObjectY;

	/// <summary>
	/// Static, so one value is shared by every instance; while it is true, firing, idle clips and
	/// the left-hand snap are held back.
	/// </summary>
	public static bool busy;

	/// <summary>
	/// Target yaw in degrees; it is seeded from the transform and accumulated from look input, and
	/// the body turns toward it at a limited speed.
	/// </summary>
	[HideInInspector]
	public float x;

	[HideInInspector]
	public float y;

	[HideInInspector]
	public Vector3 directionVector;

	[HideInInspector]
	public bool crouch;

	[HideInInspector]
	public bool grounded;

	[HideInInspector]
	public bool aim;

	[HideInInspector]
	public bool shoot;

	[HideInInspector]
	public bool gunIsEmpty;

	[HideInInspector]
	public bool stopWaiting;

	[HideInInspector]
	public bool inWater;

	[HideInInspector]
	public bool underWater;

	/// <summary>
	/// Target local Y of playerObject, which the end of Update eases toward; Crouch, landing and
	/// long falls set it.
	/// </summary>
	[HideInInspector]
	public float playerObjectPos;

	private Transform t;

	private CharacterController controller;

	private CharacterMotor cm;

	private Player player;

	private FPSCamera fpsCam;

	private FadeGUITexture crosshair;

	private AimWeapons[] aimWeapons;

	private WaterInteractions waterScript;

	private UnderwaterEffects underwaterScript;

	private FootPrints footprintsScript;

	private ArmIK armIK;

	private float velocityMagnitude;

	private GameObject ladderTop;

	/// <summary>
	/// True when a ladder trigger may start a new climb; it is cleared while climbing and set again
	/// one second after leaving at the top.
	/// </summary>
	private bool offLadder;

	/// <summary>
	/// True while an idle clip is playing; it hides the stand pose so the idle clip is not
	/// crossfaded away.
	/// </summary>
	private bool waiting;

	/// <summary>
	/// Set during DeactivateBomb so the nested MovePlayer and WeaponChanged calls leave moved and
	/// busy set when they finish.
	/// </summary>
	private bool deactivate;

	private bool run;

	/// <summary>
	/// While true, Update skips reading turn and move input, which lets coroutines steer the
	/// CharacterMotor.
	/// </summary>
	private bool moved;

	/// <summary>
	/// A pending fire request from the fire joystick; it starts true, so the first Update with a
	/// weapon runs the press logic once.
	/// </summary>
	private bool canFire;

	private bool readyToFire;

	/// <summary>
	/// Time of the last shot or aim request; the aimTime timeout counts from it.
	/// </summary>
	private float lastFireTime;

	private float footstepTimer;

	private bool swapFoot;

	/// <summary>
	/// Standing controller height and center and playerObject height captured in Start; Crouch
	/// restores them when the player stands.
	/// </summary>
	private float currControllerHeight;

	private float currControllerCenterY;

	private float currPlayerObjectY;

	private float playerObjectVelocity;

	/// <summary>
	/// AudioSource volume captured in Start, reused for the landing sound and idle sounds.
	/// </summary>
	private float vol;

	public FPSAnimation()
	{
		fpsMovement = new FPSMovement();
		aimTime = 2f;
		onlyWhenRun = true;
		fpsAnims = new FPSAnims[1];
		standAnimsSpeed = 1f;
		walkAnimsSpeed = 1f;
		walkHeadBobMultiplier = 1f;
		runAnimsSpeed = 1f;
		runHeadBobMultiplier = 1f;
		fpsJumping = new FPSJumping();
		fpsIdle = new FPSIdle();
		fpsLeftHand = new FPSLeftHand();
		crouchedControllerHeight = 0.9f;
		crouchedControllerCenterY = 0.47f;
		crouchedPlayerObjectY = 0.8f;
		grounded = true;
		offLadder = true;
		canFire = true;
	}

	static FPSAnimation()
	{
	}

	public virtual void Start()
	{
		t = transform;
		controller = (CharacterController)GetComponent(typeof(CharacterController));
		cm = (CharacterMotor)GetComponent(typeof(CharacterMotor));
		fpsCam = (FPSCamera)GetComponentInChildren(typeof(FPSCamera));
		player = (Player)GetComponent(typeof(Player));
		if (player.playerGUI.crosshairGUI != null)
		{
			crosshair = (FadeGUITexture)player.playerGUI.crosshairGUI.GetComponent(typeof(FadeGUITexture));
		}
		aimWeapons = (AimWeapons[])GetComponentsInChildren(typeof(AimWeapons), true);
		waterScript = (WaterInteractions)GetComponentInChildren(typeof(WaterInteractions));
		underwaterScript = (UnderwaterEffects)UnityEngine.Object.FindObjectOfType(typeof(UnderwaterEffects));
		footprintsScript = (FootPrints)GetComponentInChildren(typeof(FootPrints));
		armIK = (ArmIK)GetComponent(typeof(ArmIK));
		// If no Animation is assigned or its object is inactive, the first Animation found in the
		// children is used.
		if (animatedMesh == null || !animatedMesh.gameObject.active)
		{
			animatedMesh = (Animation)GetComponentInChildren(typeof(Animation));
		}
		if (footprintsScript != null)
		{
			footprintsScript.leftFoot = leftFoot;
			footprintsScript.rightFoot = rightFoot;
			footprintsScript.alternative = false;
		}
		x = t.localRotation.eulerAngles.y;
		y = t.localRotation.eulerAngles.x;
		fpsJumping.currJumpHeight = cm.jumping.baseHeight;
		currControllerHeight = controller.height;
		currControllerCenterY = controller.center.y;
		currPlayerObjectY = playerObject.localPosition.y;
		playerObjectPos = currPlayerObjectY;
		vol = audio.volume;
		// When the player already holds weapon slot 0, play starts aimed.
		if (player.currentWeapon == 0 && player.weapons[0].hasWeapon)
		{
			aim = true;
		}
		int i = 0;
		int length = fpsAnims.Length;
		// Base loops go on layer 2 and shoot, reload and change clips go on layer 4, so the higher
		// layer overrides the pose while it plays; clips left null are skipped, and any later
		// lookup of their names finds no state.
		while (i < length)
		{
			SetupAnimation(fpsAnims[i].standAnim, "stand" + i, 2, standAnimsSpeed);
			SetupAnimation(fpsAnims[i].standAimAnim, "standAim" + i, 2, standAnimsSpeed);
			SetupAnimation(fpsAnims[i].standShootAnim, "standShoot" + i, 4, 1f);
			SetupAnimation(fpsAnims[i].walkAnim, "walk" + i, 2, walkAnimsSpeed);
			SetupAnimation(fpsAnims[i].walkAimAnim, "walkAim" + i, 2, walkAnimsSpeed);
			SetupAnimation(fpsAnims[i].walkShootAnim, "walkShoot" + i, 4, 1f);
			SetupAnimation(fpsAnims[i].runAnim, "run" + i, 2, runAnimsSpeed);
			SetupAnimation(fpsAnims[i].runAimAnim, "runAim" + i, 2, runAnimsSpeed);
			SetupAnimation(fpsAnims[i].runShootAnim, "runShoot" + i, 4, 1f);
			SetupAnimation(fpsAnims[i].reloadAnim, "reload" + i, 4, 1f);
			SetupAnimation(fpsAnims[i].changeWeaponAnim, "changeWeapon" + i, 4, 1f);
			i++;
		}
		if (deactivateAnimation != null)
		{
			animatedMesh[deactivateAnimation.name].wrapMode = WrapMode.Loop;
			animatedMesh[deactivateAnimation.name].layer = 4;
		}
		if (fpsJumping.jumpingAnimation != null)
		{
			// The jump clip sits on layer 3 with ClampForever so it holds its last frame until
			// landing stops it; jumping logic is enabled only when this clip exists.
			animatedMesh[fpsJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
			animatedMesh[fpsJumping.jumpingAnimation.name].layer = 3;
			fpsJumping.doJumping = true;
		}
		if (fpsIdle.idleAnimations.Length != 0)
		{
			int clipIndex = 0;
			AnimationClip[] idleClips = fpsIdle.idleAnimations;
			int clipCount = idleClips.Length;
			while (clipIndex < clipCount)
			{
				// ClampForever keeps the state time running past the clip length, which Update
				// uses to tell when an idle clip has finished.
				animatedMesh[idleClips[clipIndex].name].wrapMode = WrapMode.ClampForever;
				animatedMesh[idleClips[clipIndex].name].layer = 2;
				clipIndex++;
			}
			fpsIdle.doWaiting = true;
		}
		animatedMesh.playAutomatically = false;
	}

	/// <summary>
	/// Adds a clip under a new name so the same asset can serve several weapon slots with its own
	/// looping, layer and speed settings; a null clip adds nothing.
	/// </summary>
	public virtual void SetupAnimation(AnimationClip animationClip, string newName, int animLayer, float speed)
	{
		if (animationClip != null)
		{
			animatedMesh.AddClip(animationClip, newName);
			animatedMesh[newName].wrapMode = WrapMode.Loop;
			animatedMesh[newName].layer = animLayer;
			animatedMesh[newName].speed = speed;
		}
	}

	public virtual void Update()
	{
		// Nothing runs while the game is paused or in a zero-length frame.
		if (Time.deltaTime == 0f || Time.timeScale == 0f)
		{
			return;
		}
		// The speed is compared with 0.6 throughout to decide between standing and walking or
		// running poses.
		velocityMagnitude = controller.velocity.magnitude;
		if (waterScript != null)
		{
			inWater = waterScript.inWater;
			if (footprintsScript != null)
			{
				footprintsScript.inWater = inWater;
			}
		}
		if (underwaterScript != null)
		{
			if (waterScript != null)
			{
				underWater = waterScript.raycastPos.y < underwaterScript.waterLevel;
			}
			else
			{
				// Without a water script, the top of the capsule is estimated: with height 2 and
				// center.y 1 the test point is 2 units above the transform.
				underWater = t.position.y + controller.height * 0.5f + controller.center.y < underwaterScript.waterLevel;
			}
			if (footprintsScript != null)
			{
				footprintsScript.underWater = underWater;
			}
		}
		// Mouse, keyboard look axes and camera joystick are summed and clamped to -1..1 before
		// scaling, so at most one unit per frame times the multipliers is added; for example 0.3
		// plus 0.9 becomes 1.
		x += Mathf.Clamp(((!fpsCam.useKeyboard) ? 0f : (Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal2"))) + ((!(fpsCam.cameraJoystick != null)) ? 0f : fpsCam.cameraJoystick.position.x), -1, 1) * FPSCamera.fovMultiplier * GameStatus.mouseSensitivityX;
		y += Mathf.Clamp(((!fpsCam.useKeyboard) ? 0f : (Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical2"))) + ((!(fpsCam.cameraJoystick != null)) ? 0f : fpsCam.cameraJoystick.position.y), -1, 1) * FPSCamera.fovMultiplier * GameStatus.mouseSensitivityY * ((!fpsCam.invertY) ? 1 : (-1));
		if (!moved)
		{
			// The shortest signed turn to x is found: x = 10 and current yaw 350 give Repeat(-340,
			// 360) = 20, while x = 350 and yaw 10 give 340, which becomes -20, and MoveTowards
			// then turns at most maxRotationSpeed degrees per second.
			float currentY = t.localRotation.eulerAngles.y;
			float deltaAngle = Mathf.Repeat(x - currentY, 360f);
			if (!(deltaAngle <= 180f))
			{
				deltaAngle -= 360f;
			}
			float newY = Mathf.MoveTowards(currentY, currentY + deltaAngle, Time.deltaTime * cm.movement.maxRotationSpeed);
			Quaternion localRotation = t.localRotation;
			Vector3 eulerAngles = localRotation.eulerAngles;
			eulerAngles.y = newY;
			localRotation.eulerAngles = eulerAngles;
			t.localRotation = localRotation;
			cm.desiredFacingDirection = t.forward;
			if (fpsMovement.movementJoystick != null)
			{
				// On a ladder only the forward axis is used, mapped to vertical motion; when both
				// joystick and keyboard are enabled, the keyboard value wins because it is
				// assigned last.
				directionVector = ((!cm.ladderClimbing) ? new Vector3(fpsMovement.movementJoystick.position.x, 0f, fpsMovement.movementJoystick.position.y) : new Vector3(0f, fpsMovement.movementJoystick.position.y, 0f));
			}
			if (fpsMovement.useKeyboard)
			{
				directionVector = ((!cm.ladderClimbing) ? new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")) : new Vector3(0f, Input.GetAxis("Vertical"), 0f));
			}
			if (!(directionVector.magnitude <= 1f))
			{
				directionVector = directionVector.normalized;
			}
			// Walking applies when sighting, or when shift differs from defaultIsWalk: with
			// defaultIsWalk false, shift walks, and with it true, shift runs.
			if (FPSCamera.downSight || (Input.GetKey("left shift") || Input.GetKey("right shift")) != fpsMovement.defaultIsWalk)
			{
				directionVector *= fpsMovement.walkMultiplier;
				run = false;
			}
			else
			{
				run = true;
			}
			// The multipliers stack: walk 0.5 times crouch 0.5 gives a quarter speed, and sighting
			// applies both the walk and the crouch factor.
			if (crouch || FPSCamera.downSight)
			{
				directionVector *= fpsMovement.crouchMultiplier;
			}
			if ((waterScript != null && waterScript.waterDepth > fpsMovement.depthToReduceSpeed) || underWater)
			{
				directionVector *= fpsMovement.waterMultiplier;
			}
			cm.inputMoveDirection = t.TransformDirection(directionVector);
		}
		if (fpsJumping.doJumping)
		{
			if (fpsMovement.jumpJoystick != null && fpsMovement.jumpJoystick.tapCount == 2 && !fpsMovement.jumpJoystick.IsFingerDown())
			{
				fpsJumping.canJump = true;
			}
			// A double tap on the jump joystick while aiming lowers the aim instead of jumping.
			if (aim && fpsJumping.canJump)
			{
				aim = false;
				fpsJumping.canJump = false;
			}
			else if (fpsJumping.canJump)
			{
				fpsJumping.doJump = true;
				fpsJumping.canJump = false;
			}
			// The motor jumps while the button is held or while a joystick or SuperJump request is
			// pending (a joystick's request is set just above and taken below in this frame).
			cm.inputJump = Input.GetButton("Jump") || fpsJumping.doJump;
			// The local grounded flag leads the motor's flag: it is cleared when a jump starts or
			// when the motor reports leaving the ground, and set again only in the landing branch.
			if (grounded)
			{
				if (Input.GetButtonDown("Jump") || fpsJumping.doJump)
				{
					fpsJumping.doJump = false;
					cm.ladderClimbing = false;
					grounded = false;
					fpsJumping.jump = true;
					animatedMesh.CrossFade(fpsJumping.jumpingAnimation.name, 0.1f);
					animatedMesh[fpsJumping.jumpingAnimation.name].time = 0f;
					animatedMesh[fpsJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				}
				else if (!cm.grounded)
				{
					grounded = false;
				}
			}
			else if (!grounded && cm.grounded)
			{
				// Fall effects apply only after a fall longer than fallTimeThreshold; with 100
				// maximum hit points an injured landing deals 50 and a dead landing deals 200, and
				// both are skipped under water.
				if (fpsJumping.fallingTimer > fpsJumping.fallTimeThreshold)
				{
					if (fpsJumping.jumpSound)
					{
						if (fpsJumping.jumpingSound != null && !inWater && !underWater)
						{
							audio.PlayOneShot(fpsJumping.jumpingSound, vol);
						}
						fpsJumping.jumpSound = false;
					}
					if (fpsJumping.injured)
					{
						if (!underWater)
						{
							BroadcastMessage("ApplyDamage", 0.5f * player.playerHealth.maximumHitPoints);
						}
						fpsJumping.injured = false;
					}
					if (fpsJumping.dead)
					{
						if (!underWater)
						{
							BroadcastMessage("ApplyDamage", 2f * player.playerHealth.maximumHitPoints);
						}
						fpsJumping.dead = false;
					}
				}
				// This reduces to "jumped or fell long", the two cases that started the jump clip.
				if (fpsJumping.jump || (!fpsJumping.jump && fpsJumping.fallingTimer > fpsJumping.fallTimeThreshold))
				{
					animatedMesh.Stop(fpsJumping.jumpingAnimation.name);
				}
				fpsJumping.fallingTimer = 0;
				fpsJumping.jump = false;
				fpsJumping.superJump = false;
				// Landing undoes any SuperJump height and restores the body to its crouched or
				// standing height.
				cm.jumping.baseHeight = fpsJumping.currJumpHeight;
				playerObjectPos = (crouch ? crouchedPlayerObjectY : currPlayerObjectY);
				if (!cm.ladderClimbing)
				{
					offLadder = true;
					busy = false;
				}
				grounded = true;
			}
			else if (!grounded && fpsJumping.fallingTimer < fpsJumping.fallTimeThreshold)
			{
				fpsJumping.fallingTimer += Time.deltaTime;
				if (fpsJumping.fallingTimer >= fpsJumping.fallTimeThreshold && !fpsJumping.jump)
				{
					animatedMesh.CrossFade(fpsJumping.jumpingAnimation.name, 0.2f);
					animatedMesh[fpsJumping.jumpingAnimation.name].time = 0f;
					animatedMesh[fpsJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				}
			}
			else if (!grounded && fpsJumping.fallingTimer >= fpsJumping.fallTimeThreshold)
			{
				fpsJumping.fallingTimer += Time.deltaTime;
				// During a long fall the body drops to crouch height, or 0.2 lower when already
				// crouched, so landing eases back up over jumpLandCrouchTime.
				playerObjectPos = (crouch ? (crouchedPlayerObjectY - 0.2f) : crouchedPlayerObjectY);
				if (fpsJumping.fallingTimer > 0.5f)
				{
					fpsJumping.jumpSound = true;
				}
				// The injury and death flags rise as the fall lengthens and are ignored after a
				// SuperJump or when fallingDamage is off.
				if (fpsJumping.fallingTimer > fpsJumping.injuredTimeThreshold && !fpsJumping.superJump && fpsJumping.fallingDamage)
				{
					fpsJumping.injured = true;
				}
				if (fpsJumping.fallingTimer > fpsJumping.deadTimeThreshold && !fpsJumping.superJump && fpsJumping.fallingDamage)
				{
					fpsJumping.dead = true;
				}
			}
		}
		if (fpsIdle.doWaiting)
		{
			// Any movement, aiming, busy state, air time, crouch, ladder or stopWaiting resets the
			// idle timer and cuts an idle clip short.
			if (velocityMagnitude > 0f || aim || busy || !grounded || crouch || stopWaiting || cm.ladderClimbing)
			{
				if (waiting)
				{
					animatedMesh.Stop(fpsIdle.waitingAnimation);
					if (fpsIdle.idleSounds.Length != 0)
					{
						audio.Stop();
					}
				}
				fpsIdle.idleTimer = Time.time;
				waiting = false;
			}
			// A new random idle clip starts after idleTimeThreshold seconds of rest, at once while
			// the level intro plays, or when the current clip's time reaches its length.
			if ((!waiting && (LevelStatus.introIsPlaying || Time.time > fpsIdle.idleTimer + fpsIdle.idleTimeThreshold)) || (waiting && !(animatedMesh[fpsIdle.waitingAnimation].time < animatedMesh[fpsIdle.waitingAnimation].length)))
			{
				int idleIndex = UnityEngine.Random.Range(0, fpsIdle.idleAnimations.Length);
				fpsIdle.waitingAnimation = fpsIdle.idleAnimations[idleIndex].name;
				animatedMesh[fpsIdle.waitingAnimation].time = 0f;
				animatedMesh.CrossFade(fpsIdle.waitingAnimation, 0.3f);
				// idleSounds is indexed in step with idleAnimations, so when it is not empty it
				// needs at least as many entries.
				if (fpsIdle.idleSounds.Length != 0 && fpsIdle.idleSounds[idleIndex] != null && !LevelStatus.introIsPlaying)
				{
					audio.clip = fpsIdle.idleSounds[idleIndex];
					audio.volume = vol;
					audio.Play();
				}
				else
				{
					audio.Stop();
				}
				waiting = true;
			}
		}
		if (player.weapons[0].hasWeapon || player.currentWeapon != 0)
		{
			if (Screen.lockCursor && Input.GetButtonDown("DropWeapon"))
			{
				player.Drop(player.currentWeapon, true);
			}
			if (Screen.lockCursor && Input.GetButtonDown("DownSight") && !aim)
			{
				lastFireTime = Time.time;
				aim = true;
			}
			else if (Screen.lockCursor)
			{
				// For slot 0, DownSight or Fire2 drops the aim; for other weapons only DownSight
				// does, and only when not already sighting.
				if ((player.currentWeapon == 0) ? (Input.GetButtonDown("DownSight") || Input.GetButtonDown("Fire2")) : (Input.GetButtonDown("DownSight") && !FPSCamera.downSight))
				{
					if (aim)
					{
						aim = false;
					}
				}
			}
			if (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount == 2 && !fpsMovement.fireJoystick.IsFingerDown())
			{
				canFire = true;
			}
			// A press while not aimed only raises the aim and starts the timeout; a later press
			// when aimed and not busy arms readyToFire, so the first click never fires.
			if (Screen.lockCursor && Input.GetButtonDown("Fire1") || canFire)
			{
				if (aim && !busy)
				{
					readyToFire = true;
					canFire = false;
				}
				else if (!aim)
				{
					lastFireTime = Time.time;
					readyToFire = false;
					canFire = false;
					aim = true;
				}
			}
			// Fire is broadcast every frame the trigger or a double-tapped fire joystick is held
			// and firing is allowed.
			if (Screen.lockCursor && Input.GetButton("Fire1") || (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount == 2 && fpsMovement.fireJoystick.IsFingerDown()))
			{
				if (aim && !CameraAimTargets.tooClose && !busy && readyToFire)
				{
					BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
					lastFireTime = Time.time;
				}
			}
			// Slot 0 takes its shooting state from the held button; other weapons report it from
			// their own weapon component.
			shoot = aim && !CameraAimTargets.tooClose && ((player.currentWeapon == 0) ? (Input.GetButton("Fire1") && !busy && readyToFire) : player.weapons[player.currentWeapon].weapon.shoot);
			if (shoot)
			{
				if (!(velocityMagnitude <= 0.6f) && !run && fpsAnims[player.currentWeapon].walkShootAnim != null)
				{
					// When the shoot and aim clips have equal length, the shoot clip starts at the
					// aim clip's time so the overlay stays in phase; slot 0 blends in over 0.2
					// seconds, other weapons cut at once.
					if (animatedMesh["walkShoot" + player.currentWeapon].length == animatedMesh["walkAim" + player.currentWeapon].length)
					{
						animatedMesh["walkShoot" + player.currentWeapon].time = animatedMesh["walkAim" + player.currentWeapon].time;
					}
					if (player.currentWeapon == 0)
					{
						animatedMesh.CrossFade("walkShoot" + player.currentWeapon, 0.2f);
					}
					else
					{
						animatedMesh.CrossFade("walkShoot" + player.currentWeapon, 0f);
					}
				}
				else if (!(velocityMagnitude <= 0.6f) && run && fpsAnims[player.currentWeapon].runShootAnim != null)
				{
					if (animatedMesh["runShoot" + player.currentWeapon].length == animatedMesh["runAim" + player.currentWeapon].length)
					{
						animatedMesh["runShoot" + player.currentWeapon].time = animatedMesh["runAim" + player.currentWeapon].time;
					}
					if (player.currentWeapon == 0)
					{
						animatedMesh.CrossFade("runShoot" + player.currentWeapon, 0.2f);
					}
					else
					{
						animatedMesh.CrossFade("runShoot" + player.currentWeapon, 0f);
					}
				}
				else if (fpsAnims[player.currentWeapon].standShootAnim != null)
				{
					if (animatedMesh["standShoot" + player.currentWeapon].length == animatedMesh["standAim" + player.currentWeapon].length)
					{
						animatedMesh["standShoot" + player.currentWeapon].time = animatedMesh["standAim" + player.currentWeapon].time;
					}
					if (player.currentWeapon == 0)
					{
						animatedMesh.CrossFade("standShoot" + player.currentWeapon, 0.2f);
					}
					else
					{
						animatedMesh.CrossFade("standShoot" + player.currentWeapon, 0f);
					}
				}
			}
			else if (fpsAnims[player.currentWeapon].walkShootAnim != null && animatedMesh.IsPlaying("walkShoot" + player.currentWeapon))
			{
				animatedMesh.Stop("walkShoot" + player.currentWeapon);
			}
			else if (fpsAnims[player.currentWeapon].runShootAnim != null && animatedMesh.IsPlaying("runShoot" + player.currentWeapon))
			{
				animatedMesh.Stop("runShoot" + player.currentWeapon);
			}
			else if (fpsAnims[player.currentWeapon].standShootAnim != null && animatedMesh.IsPlaying("standShoot" + player.currentWeapon))
			{
				animatedMesh.Stop("standShoot" + player.currentWeapon);
			}
			if (aim)
			{
				if (!CameraAimTargets.aimed)
				{
					FPSCamera.downSight = false;
				}
				// Aim lowers on its own for weapons other than slot 0 once aimTime seconds pass
				// without firing while moving; with aimTime 2 and a last shot at 10 s, running at
				// 12.1 s drops the aim, and if onlyWhenRun is false, walking does too.
				if (player.currentWeapon != 0 && !(aimTime <= 0f) && !(Time.time - lastFireTime <= aimTime) && !(velocityMagnitude <= 0.6f) && (!onlyWhenRun || run))
				{
					aim = false;
				}
			}
			else
			{
				readyToFire = false;
			}
			int index = 0;
			int count = aimWeapons.Length;
			while (index < count)
			{
				aimWeapons[index].on = ((!noAimWhenBusy) ? aim : (aim && !busy));
				index++;
			}
			// Sighting forces aim on and refreshes lastFireTime every frame, so the timeout cannot
			// lower the aim while looking down the sight.
			if (FPSCamera.downSight)
			{
				aim = true;
				lastFireTime = Time.time;
			}
			if (crosshair != null)
			{
				crosshair.Fade(aim && !busy && CameraAimTargets.aimed && !FPSCamera.downSight);
			}
			// The left hand snaps to the weapon's leftArmPos when aiming, or when not busy if
			// alwaysSnapHandToWeapon is set, and only on the ground outside idle clips unless the
			// includingJump or includingIdle options allow it.
			if (armIK != null && player.currentWeapon != 0 && player.weapons[player.currentWeapon].weapon.leftArmPos != null
				&& ((!fpsLeftHand.alwaysSnapHandToWeapon) ? aim : (!busy))
				&& ((grounded ? (!waiting) : fpsLeftHand.includingJump) || (fpsLeftHand.includingIdle && waiting)))
			{
				armIK.arms[0].aimWeapon = player.weapons[player.currentWeapon].weapon.leftArmPos;
				armIK.arms[0].adjustment = 1;
			}
			else if (armIK != null)
			{
				armIK.arms[0].adjustment = 0;
			}
		}
		else
		{
			aim = false;
			shoot = false;
		}
		if (!(velocityMagnitude <= 0.6f) && !run)
		{
			if (!aim && fpsAnims[player.currentWeapon].walkAnim != null)
			{
				animatedMesh.CrossFade("walk" + player.currentWeapon, 0.2f);
			}
			else if (fpsAnims[player.currentWeapon].walkAimAnim != null)
			{
				animatedMesh.CrossFade("walkAim" + player.currentWeapon, 0.2f);
			}
			// headBobSpeed equals pi divided by the footstep interval set below, so the bob and
			// the steps share one pace; with a 1 s walkAim clip, multiplier 1 and speed 1, steps
			// fall every 0.5 s and the speed is 2 pi, and the walkAim clip sets the pace even when
			// the plain walk clip plays.
			fpsCam.headBobSpeed = walkAnimsSpeed * Mathf.PI / (0.5f * walkHeadBobMultiplier * animatedMesh["walkAim" + player.currentWeapon].length);
			if (grounded && !(Time.time <= footstepTimer))
			{
				// Feet alternate through swapFoot; footprints are skipped on ladders, but
				// OnFootStrike is still sent.
				if (leftFoot != null && swapFoot)
				{
					if (!cm.ladderClimbing)
					{
						BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
					}
					swapFoot = !swapFoot;
				}
				else if (rightFoot != null)
				{
					if (!cm.ladderClimbing)
					{
						BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
					}
					swapFoot = !swapFoot;
				}
				BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
				footstepTimer = Time.time + 0.5f * walkHeadBobMultiplier * animatedMesh["walkAim" + player.currentWeapon].length / walkAnimsSpeed;
			}
		}
		else if (!(velocityMagnitude <= 0.6f) && run)
		{
			if (!aim && fpsAnims[player.currentWeapon].runAnim != null)
			{
				animatedMesh.CrossFade("run" + player.currentWeapon, 0.2f);
			}
			else if (fpsAnims[player.currentWeapon].runAimAnim != null)
			{
				animatedMesh.CrossFade("runAim" + player.currentWeapon, 0.2f);
			}
			fpsCam.headBobSpeed = runAnimsSpeed * Mathf.PI / (0.5f * runHeadBobMultiplier * animatedMesh["runAim" + player.currentWeapon].length);
			if (grounded && !(Time.time <= footstepTimer))
			{
				if (leftFoot != null && swapFoot)
				{
					if (!cm.ladderClimbing)
					{
						BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
					}
					swapFoot = !swapFoot;
				}
				else if (rightFoot != null)
				{
					if (!cm.ladderClimbing)
					{
						BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
					}
					swapFoot = !swapFoot;
				}
				BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
				footstepTimer = Time.time + 0.5f * runHeadBobMultiplier * animatedMesh["runAim" + player.currentWeapon].length / runAnimsSpeed;
			}
		}
		else if (!waiting)
		{
			if (!aim && fpsAnims[player.currentWeapon].standAnim != null)
			{
				animatedMesh.CrossFade("stand" + player.currentWeapon, 0.2f);
			}
			else if (fpsAnims[player.currentWeapon].standAimAnim != null)
			{
				animatedMesh.CrossFade("standAim" + player.currentWeapon, 0.2f);
			}
		}
		// The body height eases toward its target in 0.2 seconds on the ground and in
		// jumpLandCrouchTime seconds in the air.
		float smoothedY = Mathf.SmoothDamp(playerObject.localPosition.y, playerObjectPos, ref playerObjectVelocity, grounded ? 0.2f : fpsJumping.jumpLandCrouchTime);
		Vector3 localPosition = playerObject.localPosition;
		localPosition.y = smoothedY;
		playerObject.localPosition = localPosition;
		if (Input.GetButtonDown("Crouch") && grounded && !cm.ladderClimbing)
		{
			Crouch();
		}
	}

	/// <summary>
	/// Toggles between the crouched controller shape and the standing values stored in Start; it
	/// does no headroom check of its own, and Update only calls it on the ground and off ladders.
	/// </summary>
	public virtual void Crouch()
	{
		if (!crouch)
		{
			controller.height = crouchedControllerHeight;
			Vector3 center = controller.center;
			center.y = crouchedControllerCenterY;
			controller.center = center;
			playerObjectPos = crouchedPlayerObjectY;
			crouch = true;
		}
		else
		{
			controller.height = currControllerHeight;
			Vector3 center = controller.center;
			center.y = currControllerCenterY;
			controller.center = center;
			playerObjectPos = currPlayerObjectY;
			crouch = false;
		}
	}

	/// <summary>
	/// Takes over movement until the player faces the point within 5 degrees and is within
	/// minDistance of it; the angle uses only the horizontal direction, and forward motion stops
	/// once within range while turning continues.
	/// </summary>
	public virtual IEnumerator MovePlayer(Vector3 position, float minDistance)
	{
		moved = true;
		while (true)
		{
			Vector3 direction = position - t.position;
			direction.y = 0f;
			float angle = Vector3.Angle(t.forward, direction);
			float distance = Vector3.Distance(t.position, position);
			if (!(angle >= 5f) && !(distance > minDistance))
			{
				break;
			}
			Vector3 facingDirection = direction;
			if (!(facingDirection.magnitude <= 1f))
			{
				facingDirection = facingDirection.normalized;
			}
			cm.desiredFacingDirection = facingDirection;
			Vector3 moveDirection = Vector3.forward;
			if (!(moveDirection.magnitude <= 1f))
			{
				moveDirection = moveDirection.normalized;
			}
			cm.inputMoveDirection = ((!(distance > minDistance)) ? Vector3.zero : t.TransformDirection(moveDirection));
			yield return null;
		}
		cm.inputMoveDirection = Vector3.zero;
		// During bomb deactivation moved stays set so control is not handed back early.
		if (!deactivate)
		{
			moved = false;
		}
	}

	/// <summary>
	/// Holds busy for reloadTime seconds, playing the reload clip when the slot has one, and then
	/// clears gunIsEmpty.
	/// </summary>
	public virtual IEnumerator Reloading(float reloadTime)
	{
		busy = true;
		if (fpsAnims[player.currentWeapon].reloadAnim != null)
		{
			animatedMesh.CrossFade("reload" + player.currentWeapon, 0.2f);
		}
		yield return new WaitForSeconds(reloadTime);
		if (fpsAnims[player.currentWeapon].reloadAnim != null && animatedMesh.IsPlaying("reload" + player.currentWeapon))
		{
			animatedMesh.Stop("reload" + player.currentWeapon);
		}
		gunIsEmpty = false;
		busy = false;
	}

	/// <summary>
	/// Re-resolves the Animation first, since the active mesh may have changed, then stays busy for
	/// timeForChangeWeapon when setTimeForChange is set, otherwise for the change clip's length.
	/// </summary>
	public virtual IEnumerator WeaponChanged()
	{
		busy = true;
		if (animatedMesh == null || !animatedMesh.gameObject.active)
		{
			animatedMesh = (Animation)GetComponentInChildren(typeof(Animation));
		}
		if (fpsAnims[player.currentWeapon].changeWeaponAnim != null)
		{
			animatedMesh.CrossFade("changeWeapon" + player.currentWeapon, 0.2f);
		}
		if (fpsAnims[player.currentWeapon].setTimeForChange)
		{
			yield return new WaitForSeconds(fpsAnims[player.currentWeapon].timeForChangeWeapon);
		}
		else
		{
			yield return new WaitForSeconds(animatedMesh["changeWeapon" + player.currentWeapon].length);
		}
		if (fpsAnims[player.currentWeapon].changeWeaponAnim != null && animatedMesh.IsPlaying("changeWeapon" + player.currentWeapon))
		{
			animatedMesh.Stop("changeWeapon" + player.currentWeapon);
		}
		// Under deactivate, busy stays set and aim is not restored, because DeactivateBomb still
		// owns the player.
		if (!deactivate)
		{
			if (player.currentWeapon == 0)
			{
				aim = true;
			}
			gunIsEmpty = false;
			busy = false;
		}
	}

	/// <summary>
	/// Freezes input, crouches if standing, plays the weapon change, hides the weapon and loops the
	/// deactivate clip for the rest of deactivateTime; with 5 seconds and a 1 second change it
	/// waits 4 more, then reselects the weapon and stands up again only if it crouched here.
	/// </summary>
	public virtual IEnumerator DeactivateBomb(float deactivateTime)
	{
		deactivate = true;
		busy = true;
		moved = true;
		bool wasCrouch = false;
		if (!crouch)
		{
			Crouch();
		}
		else
		{
			wasCrouch = true;
		}
		yield return StartCoroutine(WeaponChanged());
		BroadcastMessage("HideCurrentWeapon", SendMessageOptions.DontRequireReceiver);
		animatedMesh.CrossFade(deactivateAnimation.name, 0f);
		if (fpsAnims[player.currentWeapon].setTimeForChange)
		{
			yield return new WaitForSeconds(deactivateTime - fpsAnims[player.currentWeapon].timeForChangeWeapon);
		}
		else
		{
			yield return new WaitForSeconds(deactivateTime - animatedMesh["changeWeapon" + player.currentWeapon].length);
		}
		animatedMesh.Stop(deactivateAnimation.name);
		BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
		if (!wasCrouch)
		{
			Crouch();
		}
		moved = false;
		busy = false;
		deactivate = false;
	}

	public virtual void GunIsEmpty()
	{
		gunIsEmpty = true;
	}

	/// <summary>
	/// Raises the jump height and queues a jump for the next Update; superJump suppresses fall
	/// damage, and landing restores the stored height.
	/// </summary>
	public virtual void SuperJump(float superHeight)
	{
		if (fpsJumping.doJumping && !fpsJumping.superJump)
		{
			cm.jumping.baseHeight = superHeight;
			fpsJumping.superJump = true;
			fpsJumping.doJump = true;
		}
	}

	/// <summary>
	/// Runs one second after reaching the top of a ladder; it reopens ladder detection and sends
	/// ToggleTop again to the same top object.
	/// </summary>
	public virtual void OffLadder()
	{
		offLadder = true;
		ladderTop.SendMessage("ToggleTop");
	}

	/// <summary>
	/// Reaching the top trigger ends the climb, sends ToggleTop and schedules OffLadder; until then
	/// offLadder stays false, so the ladder trigger cannot restart the climb.
	/// </summary>
	public virtual void OnTriggerEnter(Collider col)
	{
		if (!offLadder && col.tag == "TopLadder")
		{
			ladderTop = col.gameObject;
			ladderTop.SendMessage("ToggleTop");
			cm.ladderClimbing = false;
			busy = false;
			Invoke("OffLadder", 1f);
			Debug.Log("OffLadder!");
		}
	}

	/// <summary>
	/// Starting a climb marks the player busy, which blocks firing and idle clips until the climb
	/// ends at the top or on landing.
	/// </summary>
	public virtual void OnTriggerStay(Collider col)
	{
		if (col.transform.tag == "Ladder" && offLadder)
		{
			busy = true;
			cm.ladderClimbing = true;
			Debug.Log("Ladder!");
			offLadder = false;
		}
	}

	/// <summary>
	/// Resyncs the look angles with the current rotation and clears jump, aim, crouch and ladder
	/// state so nothing carries over past death.
	/// </summary>
	public virtual void IsDead()
	{
		x = t.localRotation.eulerAngles.y;
		y = t.localRotation.eulerAngles.x;
		if (fpsJumping.doJumping)
		{
			fpsJumping.fallingTimer = 0;
			fpsJumping.jumpSound = false;
			fpsJumping.injured = false;
			fpsJumping.dead = false;
			animatedMesh.Stop(fpsJumping.jumpingAnimation.name);
		}
		aim = false;
		shoot = false;
		busy = false;
		if (crouch)
		{
			Crouch();
		}
		if (cm.ladderClimbing)
		{
			offLadder = true;
			cm.ladderClimbing = false;
		}
	}

	public virtual void Main()
	{
	}
}
