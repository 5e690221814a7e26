/*
 * Drives a third-person player's input handling and animation blending every frame. Look input
 * accumulates into a target yaw, and movement input is turned into a move direction for the
 * CharacterMotor. Jump, fall, landing, slide, ladder, idle and crouch states are tracked and
 * turned into 0..1 weights for each weapon's animation groups. Aim, fire and drop input are
 * handled here, with firing sent out through BroadcastMessage and down-sight mode switched through
 * the static TPSCamera.downSight flag. The reload, weapon-change and bomb-deactivation coroutines
 * hold the static busy flag while they run, and Update reads it to hold back idles, firing and
 * head-look. Start must run first, because it caches components and registers the renamed clips
 * that Update, Crouch and the coroutines look up by name.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Player/Player Animation")]
[System.Serializable]
public class TPSAnimation : MonoBehaviour
{	
    /// <summary>
    /// Holds the input sources and speed multipliers. CrossFadeMaxSpeed rewrites walkMultiplier at
    /// runtime, while currWalkMultiplier keeps the value copied in Start.
    /// </summary>
    public TPSMovement tpsMovement = new TPSMovement();
    /// <summary>
    /// Seconds after the last aim or fire activity before aim is dropped, provided the player moves
    /// faster than 0.3 units per second with a non-knife weapon. Zero or less turns this off.
    /// </summary>
    public float aimTime;
    public bool lookAtEnemies = true;
    public Transform spine;
    [HideInInspector]
    public float x, y;
    [HideInInspector]
    public bool crouch;
    [HideInInspector]
    public bool aim;
    [HideInInspector]
    public bool shoot;
    [HideInInspector]
    public bool gunIsEmpty;
    [HideInInspector]
    public bool stopWaiting;
    /// <summary>
    /// Indexed by weapon index, the same as player.weapons and player.currentWeapon. Update reads
    /// an entry for every weapon, so it needs at least as many entries as player.weapons.
    /// </summary>
    public TPSAnims[] tpsAnims = new TPSAnims[1];
    /// <summary>
    /// When true, the weight of the "LocomotionSystem" state is reduced by the weights of the
    /// current weapon's no-locomotion clips.
    /// </summary>
    public bool noLocomotionOnStops = false;
    public AnimationClip deactivateAnimation;
    public AnimationClip ladderClimbAnimation;
    public AnimationClip slidingAnimation;
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public bool underWater;
    
    /// <summary>
    /// References cached once in Start and used for the rest of the component's life.
    /// </summary>
    Transform t;
    Animation a;
    CharacterController controller;
    CharacterMotor cm;
    Player player;
    Transform playerObject;
    TPSCamera tpsCam;
	WaterInteractions waterScript;
	UnderwaterEffects underwaterScript;
	FootPrints footprintsScript;
    FadeGUITexture crosshair;
    AimWeapons[] aimWeapons;
	LegAnimator la;
	ArmIK armIK;
    HeadLook headLook;
    HeadLookController headLookControl;
    /// <summary>
    /// The HeadLook rotation multiplier captured in Start. It is restored whenever the player is
    /// not shooting or busy.
    /// </summary>
    float headLookRotation;
        
    public TPSJumping tpsJumping = new TPSJumping();
    public TPSIdle tpsIdle = new TPSIdle();
    public TPSLeftHand tpsLeftHand = new TPSLeftHand();
        
    /// <summary>
    /// The ladder-top trigger object last entered. OffLadder sends it ToggleTop a second time.
    /// </summary>
    GameObject ladderTop;
    
    /// <summary>
    /// Equals 1 on the ground and fades to 0 during a jump, a long fall, ladder climbing or
    /// sliding. It multiplies every weapon group weight, and aiming, crouching and idles only run
    /// while it is exactly 1.
    /// </summary>
    float groundedWeight = 1;
    float crouchWeight;
    float aimWeight;
    float fireWeight;
    
    /// <summary>
    /// While true, Update skips body turning and input-driven movement so MovePlayer or
    /// DeactivateBomb can steer the motor.
    /// </summary>
    bool moved;
    bool grounded = true;
    bool waiting;
    bool sliding;
    bool deactivate;
    /// <summary>
    /// Stays false from the moment climbing starts until OffLadder runs, so the ladder trigger
    /// cannot restart climbing every frame.
    /// </summary>
    bool offLadder = true;
    /// <summary>
    /// Remembers that down-sight was on before something switched it off, so it can be switched
    /// back on afterward.
    /// </summary>
    bool inSight;
    /// <summary>
    /// Armed by a Fire1 press made while already aiming. Fire is only broadcast while this is set.
    /// </summary>
    bool readyToFire;
    /// <summary>
    /// Set by a completed double tap on the fire joystick, which then counts as a Fire1 press.
    /// </summary>
    bool canFire = true;
    
    /// <summary>
    /// Static, so every instance shares it. Coroutines and trigger handlers set it to block firing,
    /// idles and head-look.
    /// </summary>
    static public bool busy;
    /// <summary>
    /// Time of the last aim or fire activity, compared against aimTime.
    /// </summary>
    float lastFireTime;
    
    public float crouchedControllerHeight = 0.9f;
    public float crouchedControllerCenterY = 0.47f;
    public float crouchedPlayerObjectY = 0.8f;
    
    /// <summary>
    /// Standing controller and player-object values captured in Start, which Crouch restores on
    /// standing up.
    /// </summary>
    float currControllerHeight;
    float currControllerCenterY;
    float currPlayerObjectY;
    /// <summary>
    /// The target local Y that SmoothDamp eases the "Player"-tagged object toward.
    /// playerObjectVelocity carries SmoothDamp's velocity between frames.
    /// </summary>
    float playerObjectPos;
    float playerObjectVelocity;
	
	/// <summary>
	/// The AudioSource volume captured at Start, used for the landing sound and for idle sounds.
	/// </summary>
	float vol;
    
    public virtual void Start()
    {
        t = transform;
        a = animation;
        controller = GetComponent < CharacterController > ();
        cm = GetComponent < CharacterMotor > ();
        player = GetComponent < Player > ();
        // The object found by the "Player" tag is the one whose local height is lowered when
        // crouching.
        playerObject = GameObject.FindWithTag("Player").transform;
        tpsCam = GetComponentInChildren < TPSCamera > ();
        aimWeapons = GetComponentsInChildren < AimWeapons > (true);
		waterScript = GetComponentInChildren < WaterInteractions > ();
		underwaterScript = FindObjectOfType(typeof(UnderwaterEffects)) as UnderwaterEffects;
		footprintsScript = GetComponentInChildren < FootPrints > ();
        headLookControl = GetComponent < HeadLookController > ();
		la = GetComponent < LegAnimator > ();
		armIK = GetComponent < ArmIK > ();
		headLook = GetComponent < HeadLook > ();
        if(headLook != null) headLookRotation = headLook.rotationMultiplier;
		if(player.playerGUI.crosshairGUI != null)
	        crosshair = player.playerGUI.crosshairGUI.gameObject.GetComponent < FadeGUITexture > ();
		
        // Seeding yaw from the current rotation keeps the first Update from swinging the body
        // toward 0 degrees.
        x = t.localRotation.eulerAngles.y;
        y = t.localRotation.eulerAngles.x;
        
        // The configured multiplier is kept here because walkMultiplier itself is overwritten by
        // CrossFadeMaxSpeed.
        tpsMovement.currWalkMultiplier = tpsMovement.walkMultiplier;
        // Saved so that a landing can restore the motor's jump height after SuperJump raised it.
        tpsJumping.currJumpHeight = cm.jumping.baseHeight;
        
        currControllerHeight = controller.height;
        currControllerCenterY = controller.center.y;
        currPlayerObjectY = playerObject.localPosition.y;
        playerObjectPos = currPlayerObjectY;
		
		vol = audio.volume;
		
        // Index 0 is the knife. An owned knife starts in aim mode, since knife attacks go through
        // the aim path.
        if(player.currentWeapon == 0) //Check if current weapon is knife
        {
            if(player.weapons[0].hasWeapon)
                aim = true;
        }
        
        // Each weapon's clips are re-registered under indexed names on layer 3 and masked to the
        // spine. For example, tpsAnims[2].reloadAnim becomes the state "reload2", which Reloading
        // later looks up by name.
        for(int i = 0; i < tpsAnims.Length; i++)
        {
            SetupAnimation(tpsAnims[i].reloadAnim,  "reload"  + i, 3);
            SetupAnimation(tpsAnims[i].crouchReloadAnim,  "creload"  + i, 3);
            SetupAnimation(tpsAnims[i].changeWeaponAnim,  "changeWeapon"  + i, 3);
            SetupAnimation(tpsAnims[i].crouchChangeWeapon,  "cchangeWeapon"  + i, 3);
        }
        
        SetupAnimation(deactivateAnimation, "deactivateUpperBody", 2);
        
        // The ladder clip loops on layer 1, and Update sets its playback speed from the vertical
        // velocity.
        if(ladderClimbAnimation != null)
        {
            a[ladderClimbAnimation.name].wrapMode = WrapMode.Loop;
            a[ladderClimbAnimation.name].layer = 1;
        }
        if(slidingAnimation != null)
            a[slidingAnimation.name].wrapMode = WrapMode.Loop;
        
        // Jump handling is only switched on when a jumping clip exists, because Update and IsDead
        // use that clip's name without checking it.
        if(tpsJumping.jumpingAnimation != null)
        {
            a[tpsJumping.jumpingAnimation.name].wrapMode = WrapMode.Once;
            a[tpsJumping.jumpingAnimation.name].layer = 1;
            tpsJumping.doJumping = true;
        }
        
        // Idles are registered either as upper-body copies named "idleAnimation0",
        // "idleAnimation1" and so on (layer 2), or as full-body clips on layer 1 that play once.
        // doWaiting is only set when there is at least one clip to pick at random.
        if(tpsIdle.idleAnimations.Length > 0)
        {
            for(int i = 0; i < tpsIdle.idleAnimations.Length; i ++)
                if(tpsIdle.idleOnlyUpperBody)
                    SetupAnimation(tpsIdle.idleAnimations[i], "idleAnimation" + i, 2);
                else
                {
                    a[tpsIdle.idleAnimations[i].name].wrapMode = WrapMode.Once;
                    a[tpsIdle.idleAnimations[i].name].layer = 1;
                }
            tpsIdle.doWaiting = true;
        }
        // Turning off automatic play means no clip starts until Update crossfades one. The
        // LegAnimator is told to start on its own.
        a.playAutomatically = false;
        la.startAutomatically = true;
    }
    
    /// <summary>
    /// Adds a copy of the clip under newName, masked to spine and its children, looping on the
    /// given layer. A null clip adds nothing, so later lookups of that name find no state.
    /// </summary>
    public virtual void SetupAnimation(AnimationClip animationClip, string newName, int animLayer)
    {
        if(animationClip != null)
        {
            a.AddClip(animationClip, newName);
            a[newName].AddMixingTransform(spine);
            a[newName].wrapMode = WrapMode.Loop;
            a[newName].layer = animLayer;
        }
    }

    public virtual void Update()
    {
        // Returning early on paused frames stops unscaled mouse input from piling up into x and y.
        // It also keeps deltaTime above zero for the CrossFade helpers below.
        if(Time.deltaTime == 0 || Time.timeScale == 0)
            return;
			
       //Get water state from water interactions script
        if(waterScript != null)
        {
            inWater = waterScript.inWater;
            if(footprintsScript != null)
                footprintsScript.inWater = inWater;
        }
		
        //Get underwater state from water
        if(underwaterScript != null)
        {
            // With a water script, the player counts as underwater when its raycast point is below
            // the water level. Otherwise the capsule top is used, position.y + height/2 +
            // center.y; for example 10 + 1 + 1 = 12 is compared against waterLevel.
            if(waterScript != null)
                underWater = waterScript.raycastPos.y < underwaterScript.waterLevel;
            else
                underWater = t.position.y + controller.height * 0.5f + controller.center.y < underwaterScript.waterLevel;
            if(footprintsScript != null)
                footprintsScript.underWater = underWater;
        }
		
		
        //Get the rotations
        x += (Mathf.Clamp((tpsCam.useKeyboard ? (Input.GetAxis ("Mouse X") + Input.GetAxis ("Horizontal2")) : 0) +
            (tpsCam.cameraJoystick != null ? tpsCam.cameraJoystick.position.x : 0), -1, 1)) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityX;	
        // Like x above, y sums mouse or second-stick input (only when the camera uses the
        // keyboard) with the camera joystick, clamps the sum to -1..1 per frame, and scales it by
        // the FOV multiplier and sensitivity. For example, 0.6 + 0.7 clamps to 1, which with
        // sensitivity 3 moves the angle by 3 degrees.
        y -= (Mathf.Clamp((tpsCam.useKeyboard ? (Input.GetAxis ("Mouse Y") + Input.GetAxis ("Vertical2")) : 0) +
            (tpsCam.cameraJoystick != null ? tpsCam.cameraJoystick.position.y : 0), -1, 1)) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityY;
        
        // MovePlayer and DeactivateBomb set moved, and while it is set the player's own input is
        // ignored.
        if(!moved)
        {
            Vector3 direction = Vector3.zero;
            // Strafe mode turns the body toward the camera yaw and reads input relative to the
            // body. It is used unless combined controls are on with a third-person camera, no aim
            // and no down-sight.
            if(!GameStatus.combinedControls || aim || !tpsCam.startThirdPerson || TPSCamera.downSight)
            {
				float playerRot = t.localRotation.eulerAngles.y;
				// Repeat wraps the difference to 0..360, and shifting values above 180 gives the
				// shortest signed turn. For example, x = 10 and playerRot = 350 gives Repeat(-340)
				// = 20, so the body turns +20 degrees rather than -340.
				float delta = Mathf.Repeat (x - playerRot, 360);
				
				if (delta > 180)
					delta -= 360;
					
				// MoveTowards caps the turn at maxRotationSpeed degrees per second.
				float newRot = Mathf.MoveTowards(playerRot, playerRot + delta, Time.deltaTime * cm.movement.maxRotationSpeed);
				t.localRotation = Quaternion.Euler(new Vector3(t.localRotation.eulerAngles.x, newRot, t.localRotation.eulerAngles.z));
				
                cm.desiredFacingDirection = t.forward;
                
                // Keyboard input is assigned after the joystick, so it overrides the joystick when
                // both are active. On a ladder, forward input maps to local up.
                if(tpsMovement.movementJoystick != null)
                    direction = cm.ladderClimbing ? new Vector3(0, tpsMovement.movementJoystick.position.y, 0) :
                        new Vector3(tpsMovement.movementJoystick.position.x, 0, tpsMovement.movementJoystick.position.y);
                if(tpsMovement.useKeyboard)
                    direction = cm.ladderClimbing ? new Vector3(0, Input.GetAxis("Vertical"), 0) :
                        new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
                // Capping the length at 1 keeps diagonal input from moving faster than straight
                // input.
                if(direction.magnitude > 1)
                    direction = direction.normalized;
            }
            else if(GameStatus.combinedControls)
            {
                // Combined controls set no facing target. Input is laid in the camera's screen
                // plane and rotated into world space. It is then rotated so the camera's backward
                // axis lines up with the body's up, which puts the screen plane onto the plane the
                // body walks on, and finally converted back to body-local space.
                cm.desiredFacingDirection = Vector3.zero;
                if(tpsMovement.movementJoystick != null)
                    direction = cm.ladderClimbing ? new Vector3(0, 0, -tpsMovement.movementJoystick.position.y) :
                        new Vector3(tpsMovement.movementJoystick.position.x, tpsMovement.movementJoystick.position.y, 0);
                if(tpsMovement.useKeyboard)
                    direction = cm.ladderClimbing ? new Vector3(0, 0, -Input.GetAxis("Vertical")) :
                        new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0);
                if(direction.magnitude > 1)
                    direction = direction.normalized;
                
                // Squaring the length gives finer control near the centre. A deflection of 0.5
                // gives speed 0.25, and full deflection stays at 1.
                direction = direction.normalized * Mathf.Pow(direction.magnitude, 2);
                
                //Transform the direction relative to third person camera
                direction = TPSCamera.rotation * direction;
                
                //Rotate the direction relative to transform.up (used for looping)
                Quaternion r = Quaternion.FromToRotation(TPSCamera.rotation * -Vector3.forward, t.up);
                direction = r * direction;
                
                //Transform direction back to local coordinate system
                direction = Quaternion.Inverse(t.rotation) * direction;
            }
            
            // The multiplier applies when the shift state differs from defaultIsWalk. With
            // defaultIsWalk false, holding shift slows the player. Aiming sets defaultIsWalk, and
            // then holding shift restores full speed. A multiplier of exactly 1 skips the test.
            if(tpsMovement.walkMultiplier != 1 && (Input.GetKey ("left shift") || Input.GetKey ("right shift")) != tpsMovement.defaultIsWalk)
                direction *= tpsMovement.walkMultiplier;
            if(crouch)
                direction *= tpsMovement.crouchMultiplier;
			// && binds tighter than ||, so this reads as (water script present and depth beyond
			// threshold) or underwater.
			if(waterScript != null && waterScript.waterDepth > tpsMovement.depthToReduceSpeed || underWater)
				direction *= tpsMovement.waterMultiplier;
            
            // The body-local direction is converted to world space before it goes to the motor.
            cm.inputMoveDirection = t.TransformDirection(direction);
        }
        
        if(ladderClimbAnimation != null)
        {
            if(cm.ladderClimbing == true)
            {
                a.CrossFade(ladderClimbAnimation.name, 0.2f);
                // Speed follows vertical velocity clamped to ±1, so climbing down plays the clip
                // backward and standing still freezes it.
                a[ladderClimbAnimation.name].speed = Mathf.Clamp(controller.velocity.y, -1.0f,  1.0f);
            }
            else if(ladderClimbAnimation != null)
                a.Stop(ladderClimbAnimation.name);
        }
        
        // The slide only starts on the transition into sliding while grounded. It zeroes head-look
        // so the head does not twist, and sets busy so firing is blocked.
        if(slidingAnimation != null && cm.IsSliding() == true && sliding == false && grounded == true)
        {
            a.CrossFade(slidingAnimation.name, 0.2f);
            for(int i = 0 ; i < headLookControl.segments.Length; i ++)
                headLookControl.segments[i].effect = 0;
            busy = true;
            sliding = true;
        }
        else if(slidingAnimation != null && cm.IsSliding() == false && sliding == true && grounded == true)
        {
            a.Stop(slidingAnimation.name);
            busy = false;
            sliding = false;   
        }
        
        if(tpsJumping.doJumping)
        {
            // A jump is requested by the held button or by a pending doJump, which comes from a
            // joystick double tap or from SuperJump.
            cm.inputJump = Input.GetButton("Jump") || tpsJumping.doJump;
            // A finished double tap on the jump joystick, with the finger lifted, requests a jump.
            // While aiming, that first request only drops aim.
            if(tpsMovement.jumpJoystick != null && tpsMovement.jumpJoystick.tapCount == 2 && !tpsMovement.jumpJoystick.IsFingerDown())
                tpsJumping.canJump = true;
            
            if(aim && tpsJumping.canJump)
            {
                aim = false;
                tpsJumping.canJump = false;
            }
            else if(tpsJumping.canJump)
            {
                tpsJumping.doJump = true;
                tpsJumping.canJump = false;
            }
            
            // The chain compares the local grounded flag with the motor's. The branches are: start
            // of a jump, walking off an edge, landing, a short fall, and a fall past the
            // threshold.
            if(grounded == true && (Input.GetButtonDown("Jump") || tpsJumping.doJump))
            {
                tpsJumping.doJump = false;
                cm.ladderClimbing = false;
                grounded = false;
                tpsJumping.jump = true;
                a.CrossFade(tpsJumping.jumpingAnimation.name, 0.1f);
                // The clip starts at jumpTimeStart instead of at 0.
                a[tpsJumping.jumpingAnimation.name].time = tpsJumping.jumpTimeStart;
                a[tpsJumping.jumpingAnimation.name].wrapMode = WrapMode.Once;
            }
            else if(grounded == true && cm.grounded == false)
                grounded = false;
            else if(grounded == false && cm.grounded == true)
            {
                // Landing effects only happen after a fall longer than fallTimeThreshold.
                if(tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold)
                {
                    //Do some stuff when landing (sound, injured sequence,...)
                    if(tpsJumping.jumpSound)
                    {
                        if(tpsJumping.jumpingSound != null && !inWater && !underWater)
							audio.PlayOneShot(tpsJumping.jumpingSound, vol);
                        tpsJumping.jumpSound = false;
                    }
                    
                    if(tpsJumping.injured)
                    {
						// An injured landing deals half of max hit points and a fatal one deals
						// twice max. Both are skipped underwater, and the two flags are checked
						// separately, so both can apply on the same landing.
						if(!underWater) BroadcastMessage("ApplyDamage", 0.5f * player.playerHealth.maximumHitPoints);
                        tpsJumping.injured = false;
                    }
                    
                    if(tpsJumping.dead)
                    {
						if(!underWater) BroadcastMessage("ApplyDamage", 2.0f * player.playerHealth.maximumHitPoints);
                        tpsJumping.dead = false;
                    }
                    //Done
                }
                
                // This condition amounts to: a jump happened, or the fall lasted longer than the
                // threshold.
                if(tpsJumping.jump || (!tpsJumping.jump && tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold))
                    a.Stop(tpsJumping.jumpingAnimation.name);
                
                tpsJumping.fallingTimer = 0;
                tpsJumping.jump = false;
                tpsJumping.superJump = false;
                // Restores the normal jump height after a SuperJump raised it.
                cm.jumping.baseHeight = tpsJumping.currJumpHeight;
                // Landing while still on a ladder leaves offLadder and busy as they are.
                if(!cm.ladderClimbing)
                {
                    offLadder = true;
                    busy = false;
                }
                grounded = true;
            }
            else if(grounded == false && tpsJumping.fallingTimer < tpsJumping.fallTimeThreshold)
            {
                // During the first part of a fall, time is counted. When the count crosses the
                // threshold without a jump, the falling clip starts.
                tpsJumping.fallingTimer += Time.deltaTime;
                
                if(tpsJumping.fallingTimer >= tpsJumping.fallTimeThreshold && !tpsJumping.jump)
                {
                    a.CrossFade(tpsJumping.jumpingAnimation.name, 0.2f);
                    a[tpsJumping.jumpingAnimation.name].time = tpsJumping.jumpTimeStart;
                    a[tpsJumping.jumpingAnimation.name].wrapMode = WrapMode.Once;
                }
            }
            else if(grounded == false && tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold)
            {
                tpsJumping.fallingTimer += Time.deltaTime;
                
                // The landing sound is armed after half a second of falling. Injury and death are
                // armed by their own thresholds unless falling damage is off or the fall came from
                // a super jump.
                if(tpsJumping.fallingTimer > 0.5f)
                    tpsJumping.jumpSound = true;
                if(tpsJumping.fallingTimer > tpsJumping.injuredTimeThreshold && tpsJumping.fallingDamage && !tpsJumping.superJump)
                    tpsJumping.injured = true;
                if(tpsJumping.fallingTimer > tpsJumping.deadTimeThreshold && tpsJumping.fallingDamage && !tpsJumping.superJump)
                    tpsJumping.dead = true;
            }
        }
        
        if(tpsIdle.doWaiting)
        {
            //Interupt waiting
            if(controller.velocity.magnitude > 0 || aim || busy || groundedWeight < 1 || crouch || stopWaiting == true)
            {
                // Any movement, aiming, busy state, airborne weight, crouch or stopWaiting resets
                // the idle timer every frame. A playing idle clip stops, along with its sound.
                if(waiting == true)
                {
                    a.Stop(tpsIdle.waitingAnimation);
                    if(tpsIdle.idleSounds.Length > 0)
                        audio.Stop();
                }
                tpsIdle.idleTimer = Time.time;
                waiting = false;
            }
            //Idle timer
            if((!waiting && (LevelStatus.introIsPlaying || Time.time > tpsIdle.idleTimer + tpsIdle.idleTimeThreshold)) ||
               (waiting && !(a[tpsIdle.waitingAnimation].time < a[tpsIdle.waitingAnimation].length)))
            {
                //Play waiting animation
                int randIdle = Random.Range(0, tpsIdle.idleAnimations.Length);
                // A new idle starts after idleTimeThreshold seconds with no activity, at once
                // during an intro, or when the current idle clip has reached its length, so idles
                // chain one after another. The same random index also picks the sound.
                if(tpsIdle.idleOnlyUpperBody)
                    tpsIdle.waitingAnimation = a["idleAnimation" + randIdle].name;
                else
                    tpsIdle.waitingAnimation = tpsIdle.idleAnimations[randIdle].name;
                // Resetting the time replays the clip from its start even if the same one is
                // chosen again.
                a[tpsIdle.waitingAnimation].time = 0;
                a[tpsIdle.waitingAnimation].wrapMode = WrapMode.Once;
                a.CrossFade(tpsIdle.waitingAnimation, 0.3f);
                //Play idle sound
                if(tpsIdle.idleSounds.Length > 0 && tpsIdle.idleSounds[randIdle] != null && !LevelStatus.introIsPlaying)
                {
                    audio.clip = tpsIdle.idleSounds[randIdle];
					audio.volume = vol;
                    audio.Play();
                }
                else
                    audio.Stop();
                waiting = true;
            }
        }
        
        // Crouch weight fades in over 0.3 s when crouched, over 1/jumpLandCrouchAmount seconds
        // while airborne (an amount of 2 gives 0.5 s), and otherwise fades out over 0.35 s.
        if(crouch) crouchWeight = CrossFadeUp(crouchWeight, 0.3f);
        else if(!grounded && tpsJumping.jumpLandCrouchAmount > 0)
            crouchWeight = CrossFadeUp(crouchWeight, 1.0f/tpsJumping.jumpLandCrouchAmount);
        else crouchWeight = CrossFadeDown(crouchWeight, 0.35f);
        
        float standWeight = 1 - crouchWeight;
        
        if(shoot)
        {
            // A fade time of 0 makes deltaTime/0 infinite, which Clamp01 turns into 1, so shooting
            // snaps both weights up at once. The early return above guarantees deltaTime is not 0.
            aimWeight = CrossFadeUp(aimWeight, 0);
            fireWeight = CrossFadeUp(fireWeight, 0);
        }
        else if(aim && !CameraAimTargets.tooClose)
        {
            aimWeight = CrossFadeUp(aimWeight, 0.15f);
            fireWeight = CrossFadeDown(fireWeight, 0);
        }
        else
        {
            aimWeight = CrossFadeDown(aimWeight, 0.3f);
            fireWeight = CrossFadeDown(fireWeight, 0);
        }
        
        // Aim minus fire, so while firing (aim 1, fire 1) the aim-only groups drop to 0 and the
        // fire groups take over.
        float noAimWeight = 1 - aimWeight;
        float aimNoFireWeight = aimWeight - fireWeight;
        
        // Grounded weight fades down over 0.2 s in the air, on a ladder or while sliding, and
        // fades back up over 0.1 s.
        if(tpsJumping.jump || (!tpsJumping.jump && tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold)
            || cm.ladderClimbing || sliding)
            groundedWeight = CrossFadeDown(groundedWeight, 0.2f);
        else
            groundedWeight = CrossFadeUp(groundedWeight, 0.1f);
        
        // Starts at 1. With noLocomotionOnStops, it is multiplied by 1 minus the summed weights of
        // the current weapon's three stand or crouch no-locomotion clips. For example, 0.2 + 0.3
        // gives 0.5, which is then written to "LocomotionSystem".
        float locomotionSystemWeight = 1;
        for(int i = 0; i < player.weapons.Length; i ++)
        {
            // The current weapon's six groups get stand or crouch, times no-aim, aim-only or fire,
            // times grounded. With every group present these sum to groundedWeight, since (stand +
            // crouch)(noAim + aimNoFire + fire) = 1. Only the crouch names are checked for empty,
            // so the three standing names must name existing states.
            if(i == player.currentWeapon)
            {
                //Normal weapon animations
                a[tpsAnims[i].normalGroup].weight = standWeight * noAimWeight * groundedWeight;
                if(tpsAnims[i].crouchGroup != string.Empty)
                    a[tpsAnims[i].crouchGroup].weight = crouchWeight * noAimWeight * groundedWeight;
                
                if(player.weapons[0].hasWeapon || player.currentWeapon != 0)
                {
                    //Aiming animations
                    a[tpsAnims[i].normalAimGroup].weight = standWeight * aimNoFireWeight * groundedWeight;
                    if(tpsAnims[i].crouchAimGroup != string.Empty)
                        a[tpsAnims[i].crouchAimGroup].weight = crouchWeight * aimNoFireWeight * groundedWeight;
                    
                    //Aiming + Firing animations
                    a[tpsAnims[i].normalFireGroup].weight = standWeight * fireWeight * groundedWeight;
                    if(tpsAnims[i].crouchFireGroup != string.Empty)
                        a[tpsAnims[i].crouchFireGroup].weight = crouchWeight * fireWeight * groundedWeight;
                }

                //Only if no locomotion on stop is activated
                if(noLocomotionOnStops)
                    if(!crouch) locomotionSystemWeight *= 1 - (a[tpsAnims[i].noLocomotionStand.name].weight + a[tpsAnims[i].noLocomotionStandAim.name].weight + a[tpsAnims[i].noLocomotionStandFire.name].weight);
                    else locomotionSystemWeight *= 1 - (a[tpsAnims[i].noLocomotionCrouch.name].weight + a[tpsAnims[i].noLocomotionCrouchAim.name].weight + a[tpsAnims[i].noLocomotionCrouchFire.name].weight);
            }
            else if(player.weapons.Length > 1)
            {
                // Other weapons' groups get 1 minus the matching product. Empty names and names
                // shared with the current weapon are skipped, so a shared group keeps the current
                // weapon's weight.
                if(tpsAnims[i].normalGroup != string.Empty && tpsAnims[i].normalGroup != tpsAnims[player.currentWeapon].normalGroup)
                    a[tpsAnims[i].normalGroup].weight = 1 - (standWeight * noAimWeight * groundedWeight);
                if(tpsAnims[i].crouchGroup != string.Empty && tpsAnims[i].crouchGroup != tpsAnims[player.currentWeapon].crouchGroup)
                    a[tpsAnims[i].crouchGroup].weight = 1 - (crouchWeight * noAimWeight * groundedWeight);
                
                if(player.weapons[0].hasWeapon || player.currentWeapon != 0)
                {
                    //Aiming animations
                    if(tpsAnims[i].normalAimGroup != string.Empty && tpsAnims[i].normalAimGroup != tpsAnims[player.currentWeapon].normalAimGroup)
                        a[tpsAnims[i].normalAimGroup].weight = 1 - (standWeight * aimNoFireWeight * groundedWeight);
                    if(tpsAnims[i].crouchAimGroup != string.Empty && tpsAnims[i].crouchAimGroup != tpsAnims[player.currentWeapon].crouchAimGroup)
                        a[tpsAnims[i].crouchAimGroup].weight = 1 - (crouchWeight * aimNoFireWeight * groundedWeight);
                    
                    //Aiming + Firing animations
                    if(tpsAnims[i].normalFireGroup != string.Empty && tpsAnims[i].normalFireGroup != tpsAnims[player.currentWeapon].normalFireGroup)
                        a[tpsAnims[i].normalFireGroup].weight = 1 - (standWeight * fireWeight * groundedWeight);
                    if(tpsAnims[i].crouchFireGroup != string.Empty && tpsAnims[i].crouchFireGroup != tpsAnims[player.currentWeapon].crouchFireGroup)
                        a[tpsAnims[i].crouchFireGroup].weight = 1 - (crouchWeight * fireWeight * groundedWeight);
                }
            }
        }
        
        //Only if no locomotion on stop is activated
        if(noLocomotionOnStops)
            a["LocomotionSystem"].weight = locomotionSystemWeight;
        
        //Has weapon?
        if(player.weapons[0].hasWeapon || player.currentWeapon != 0) //Knife
        {
            //Drop weapon!
            if(Screen.lockCursor && Input.GetButtonDown("DropWeapon"))
                player.Drop(player.currentWeapon, true);
            
            //Aiming button
            if(Screen.lockCursor && ((Input.GetButtonDown("Fire2") && !aim) || Input.GetButton("Zoom")))
            {
                //If camera is sliding aside because of obstacles make it straight on zooming
                if(inSight && !Input.GetButton("Zoom"))
                {
                    // Only a Fire2 press brings back the down-sight remembered in inSight. Holding
                    // Zoom just aims.
                    TPSCamera.downSight = true;
                }
                
                // Starting to aim counts as activity for the aimTime timeout.
                lastFireTime = Time.time;
                aim = true;
            }
            else if(Screen.lockCursor && Input.GetButtonDown("Fire2") && aim && !Input.GetButton("Zoom"))
            {
                // Fire2 while aiming leaves aim. Down-sight, if on, is switched off but remembered
                // in inSight, so the next aim restores it.
                if(TPSCamera.downSight)
                {
                    TPSCamera.downSight = false;
                    inSight = true;
                }
                aim = false;
            }
            
            // A completed double tap on the fire joystick, with the finger lifted, acts like a
            // Fire1 press.
            if(tpsMovement.fireJoystick != null && tpsMovement.fireJoystick.tapCount == 2 && !tpsMovement.fireJoystick.IsFingerDown())
                canFire = true;
            
            //Ready to fire?
            if((Screen.lockCursor && Input.GetButtonDown("Fire1")) || canFire)
            {
                // The order of these two blocks matters. From rest, the first block does nothing
                // and the second raises aim and clears readyToFire, so the first press only aims
                // and a second press arms firing. In the reverse order, a single press would aim
                // and arm at once.
                if(aim)
                {
                    readyToFire = true;
                    canFire = false;
                }
            }
            
            if((Screen.lockCursor && Input.GetButtonDown("Fire1")) || canFire)
            {
                if(!aim)
                {
                    if(inSight)
                        TPSCamera.downSight = true;
                    lastFireTime = Time.time;
                    readyToFire = false;
                    canFire = false;
                    aim = true;
                }
            }
            
            //Fire button
            if((Screen.lockCursor && Input.GetButton("Fire1")) ||
              (tpsMovement.fireJoystick != null && tpsMovement.fireJoystick.tapCount == 2 && tpsMovement.fireJoystick.IsFingerDown()))
                if(aim && !CameraAimTargets.tooClose && !busy && readyToFire)
                {
                    // Fire is broadcast each frame the button is held while aiming, not too close,
                    // not busy and armed. A receiver is optional.
                    BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
                    lastFireTime = Time.time;
                }
            // For the knife, shoot comes from input. For other weapons, it comes from the weapon's
            // own shoot flag. The blend step reads it on the next frame.
            shoot = aim && !CameraAimTargets.tooClose && (player.currentWeapon == 0 ? (Input.GetButton("Fire1") && !busy && readyToFire) : player.weapons[player.currentWeapon].weapon.shoot);
        
            if(headLook != null)
                headLook.rotationMultiplier = (!shoot && !busy && tpsCam.startThirdPerson) ? headLookRotation : 0;
            
            //Aiming
            if(aim && !busy && groundedWeight == 1)
            {
                //Crosshair control on weapons, not for knife
                if(player.currentWeapon != 0)
                {
                    // Aiming with a gun makes walking the default, which flips the meaning of
                    // shift in the movement step.
                    tpsMovement.defaultIsWalk = true;
                    // Until the camera has an aim target, the crosshair fades out and down-sight
                    // is set aside into inSight. Once a target is acquired, the crosshair fades in
                    // and down-sight returns.
                    if(!CameraAimTargets.aimed)
                    {
                        if(crosshair != null) crosshair.Fade(false);
                        if(TPSCamera.downSight)
                        {
                            TPSCamera.downSight = false;
                            inSight = true;
                        }
                    }
                    else if(!TPSCamera.downSight)
                    {
                        if(crosshair != null) crosshair.Fade(true);
                        if(inSight)
                            TPSCamera.downSight = true;
                    }
                    
                    //Activate scopes!
                        if(aimWeapons.Length > 0 && aimWeight == 1)
                            foreach(AimWeapons aimW in aimWeapons)
                                aimW.on = true;
                }
                
                // For guns, aim segments follow aimWeight and the others follow noAimWeight. For
                // the knife the two are swapped.
                for(int i = 0 ; i < headLookControl.segments.Length; i ++)
                    if(headLookControl.segments[i].useForAiming)
                        headLookControl.segments[i].effect = player.currentWeapon == 0 ? noAimWeight : aimWeight;
                    else
                        headLookControl.segments[i].effect = player.currentWeapon == 0 ? aimWeight : noAimWeight;
                // A coroutine is started every aiming frame. It exits at once when walkMultiplier
                // already equals the goal.
                StartCoroutine(CrossFadeMaxSpeed(tpsMovement.currWalkMultiplier, 0.3f));
            }
            else
            {
                // Leaving aim disarms firing, so the next Fire1 press only raises aim again.
                readyToFire = false;
                if(tpsMovement.walkMultiplier == 1 || busy)
                    tpsMovement.defaultIsWalk = false;
                
                if(crosshair != null) crosshair.Fade(false);
                
                //Deactivate scopes!
                if(aimWeapons.Length > 0)
                        foreach(AimWeapons aimW in aimWeapons)
                            aimW.on = false;
                
                //Reset bone effects
                if(!busy && groundedWeight == 1 && !waiting && !deactivate)
                {
                    // Segment effects are set from the aim weights only when the player is fully
                    // grounded, not busy, not idling and not deactivating. Otherwise they decay
                    // toward 0 by Lerp at rate 3 per second, and during deactivation they are left
                    // as DeactivateBomb set them.
                    for(int i = 0 ; i < headLookControl.segments.Length; i ++)
                        if(headLookControl.segments[i].useForAiming)
                            headLookControl.segments[i].effect = aimWeight;
                        else
                            headLookControl.segments[i].effect = noAimWeight;
                }
                else if(!deactivate)
                {
                    for(int i = 0 ; i < headLookControl.segments.Length; i ++)
                        headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, 0, Time.deltaTime * 3.0f);
                }
                
                // Outside aiming, the speed multiplier fades back to 1 over 0.3 s.
                StartCoroutine(CrossFadeMaxSpeed(1, 0.3f));
            }
            //Set back to walking after amount of seconds
            if(aim && aimTime > 0)
                if(Time.time - lastFireTime > aimTime)
                    if(controller.velocity.magnitude > 0.3f && player.currentWeapon != 0)
                        aim = false;
            
            //Left hand controller
            if(armIK != null && player.currentWeapon != 0 && player.weapons[player.currentWeapon].weapon.leftArmPos != null &&
               (!tpsLeftHand.alwaysSnapHandToWeapon ? aim : !busy) && ((grounded ? !waiting : tpsLeftHand.includingJump) || (tpsLeftHand.includingIdle && waiting)))
            {
                // The left hand follows the weapon's leftArmPos. With alwaysSnapHandToWeapon it
                // does so whenever the player is not busy, otherwise only while aiming. In both
                // cases the player must also be grounded and not idling, airborne with
                // includingJump, or idling with includingIdle.
                armIK.arms[0].aimWeapon = player.weapons[player.currentWeapon].weapon.leftArmPos; //left arm
                armIK.arms[0].adjustment = 1;
            }
            else
                if(armIK != null) armIK.arms[0].adjustment = 0;
            
            //Activate / deactivate aiming
            if(TPSCamera.downSight)
            {
                // Down-sight forces aim and hides the crosshair. inSight is cleared because
                // down-sight is now actually on, and the moment counts as activity for aimTime.
                aim = true;
                if(crosshair != null) crosshair.Fade(false);
                inSight = false;
                lastFireTime = Time.time;
            }
        }
        else
        {
            // With no weapon at all, aim and shoot are cleared every frame and only head-look is
            // updated.
            aim = false;
            shoot = false;
            if(!busy && groundedWeight == 1 && !waiting && !deactivate)
            {
                for(int i = 0 ; i < headLookControl.segments.Length; i ++)
                    if(headLookControl.segments[i].useForAiming)
                        headLookControl.segments[i].effect = aimWeight;
                    else
                        headLookControl.segments[i].effect = noAimWeight;
            }
            else if(!deactivate)
            {
                for(int i = 0 ; i < headLookControl.segments.Length; i ++)
                    headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, 0, Time.deltaTime * 3.0f);
            }
        }
        
        //Lerping the player height when crouching
        float newPosY = Mathf.SmoothDamp(playerObject.localPosition.y, playerObjectPos, ref playerObjectVelocity, 0.1f);
        // The visual height eases toward the target set by Crouch over about 0.1 s, while the
        // controller changes size at once.
        playerObject.localPosition = new Vector3(playerObject.localPosition.x, newPosY, playerObject.localPosition.z);
        
        // Crouching toggles only when fully grounded and when the current weapon has a crouch
        // group.
        if(Input.GetButtonDown("Crouch") && groundedWeight == 1 && tpsAnims[player.currentWeapon].crouchGroup != string.Empty)
            Crouch();
    }
    
    /// <summary>
    /// Raises weight by deltaTime/fadeTime, clamped to 0..1, so fadeTime is the number of seconds
    /// for a full 0-to-1 fade. For example, at deltaTime 0.02 and fadeTime 0.3, each frame adds
    /// about 0.067, reaching 1 in 15 frames.
    /// </summary>
    public virtual float CrossFadeUp(float weight, float fadeTime) { return Mathf.Clamp01(weight + Time.deltaTime/fadeTime); }
    /// <summary>
    /// The mirror of CrossFadeUp: the weight drops by deltaTime/fadeTime and is clamped at 0.
    /// </summary>
    public virtual float CrossFadeDown(float weight, float fadeTime) { return Mathf.Clamp01(weight - Time.deltaTime/fadeTime); }
    /// <summary>
    /// Lerps walkMultiplier from its current value to the goal over fadeLength seconds of game
    /// time, one step per frame, and ends exactly on the goal.
    /// </summary>
    public virtual IEnumerator CrossFadeMaxSpeed(float goalValue, float fadeLength)
    {
        if(tpsMovement.walkMultiplier == goalValue)
            yield break;
        float startTime = Time.time;
        float startValue = tpsMovement.walkMultiplier;
        while(Time.time < startTime + fadeLength)
        {
            tpsMovement.walkMultiplier = Mathf.Lerp(startValue, goalValue, Mathf.InverseLerp(startTime, startTime+fadeLength, Time.time));
            yield return null;
        }
        tpsMovement.walkMultiplier = goalValue;
    }
    
    /// <summary>
    /// Toggles between the crouched values and the standing values from Start. Controller height
    /// and center change at once, while the visual object eases toward playerObjectPos in Update.
    /// </summary>
    public virtual void Crouch()
    {
        if(crouch == false)
        {
            controller.height = crouchedControllerHeight;
            controller.center = new Vector3(controller.center.x, crouchedControllerCenterY, controller.center.z);
            playerObjectPos = crouchedPlayerObjectY;
            crouch = true;
        }
        else
        {
            controller.height = currControllerHeight;
            controller.center = new Vector3(controller.center.x, currControllerCenterY, controller.center.z);
            playerObjectPos = currPlayerObjectY;
            crouch = false;
        }
    }
    
    /// <summary>
    /// Walks forward while turning toward the position until facing it within 5 degrees and within
    /// minDistance, then stops the motor. It clears moved on exit unless a bomb deactivation is
    /// running, because DeactivateBomb clears moved itself.
    /// </summary>
    public virtual IEnumerator MovePlayer(Vector3 position, float minDistance)
    {
        moved = true;
        while(true)
        {
            Vector3 direction = position - t.position;
            direction.y = 0;
            // The angle uses the flattened direction, but the distance includes the height
            // difference.
            float angle = Vector3.Angle(t.forward, direction);
            float distance = Vector3.Distance(t.position, position);
            if(angle < 5 && distance <= minDistance)
            {
                cm.inputMoveDirection = Vector3.zero;
                if(deactivate == false)
                    moved = false;
                yield break;
            }
            
            Vector3 facingDirection = direction;
            if(facingDirection.magnitude > 1)
                facingDirection = facingDirection.normalized;
            cm.desiredFacingDirection = facingDirection;
            
            Vector3 directionVector = Vector3.forward;
            if(directionVector.magnitude > 1)
                directionVector = directionVector.normalized;
            // Movement is along the body's own forward, so the player walks along its turning arc.
            // Once within minDistance it only turns.
            if(distance > minDistance)
                cm.inputMoveDirection = t.TransformDirection(directionVector);
            else
                cm.inputMoveDirection = Vector3.zero;
            
            yield return null;
        }
    }
    
    /// <summary>
    /// Holds busy, sets down-sight aside, and plays the current weapon's standing or crouching
    /// reload. It waits reloadTime and then restores down-sight and clears gunIsEmpty. busy stays
    /// set on a ladder or slide, since those states own it.
    /// </summary>
    public virtual IEnumerator Reloading(float reloadTime)
    {
        busy = true;
        
        if(TPSCamera.downSight)
        {
            TPSCamera.downSight = false;
            inSight = true;
        }
        
        // A crouched player, or a weapon with no standing reload clip, falls back to the crouch
        // reload if one exists.
        if(!crouch && a["reload" + player.currentWeapon] != null)
            a.CrossFade("reload" + player.currentWeapon, 0.3f);
        else if(a["creload" + player.currentWeapon] != null)
            a.CrossFade("creload" + player.currentWeapon, 0.3f);
        
        yield return new WaitForSeconds(reloadTime);
        
        if(a["reload" + player.currentWeapon] != null && a.IsPlaying("reload" + player.currentWeapon))
            a.Stop("reload" + player.currentWeapon);
        else if(a["creload" + player.currentWeapon] != null)
            a.Stop("creload" + player.currentWeapon);
        
        if(inSight)
            TPSCamera.downSight = true;
        gunIsEmpty = false;
        if(!cm.ladderClimbing && !sliding)
            busy = false;
    }
    
    /// <summary>
    /// Plays the standing or crouching weapon-change clip for the new weapon index. It waits either
    /// the fixed timeForChangeWeapon or the clip's length, and then stops the clip.
    /// </summary>
    public virtual IEnumerator WeaponChanged()
    {
        busy = true;
        
        if(TPSCamera.downSight)
        {
            TPSCamera.downSight = false;
            inSight = true;
        }
        
        if(!crouch)
            a.CrossFade("changeWeapon" + player.currentWeapon, 0.3f);
        else
            a.CrossFade("cchangeWeapon" + player.currentWeapon, 0.3f);
            
        if(tpsAnims[player.currentWeapon].setTimeForChange)
            yield return new WaitForSeconds(tpsAnims[player.currentWeapon].timeForChangeWeapon);
        else if(!crouch)
            yield return new WaitForSeconds(a["changeWeapon" + player.currentWeapon].length);
        else if(crouch)
            yield return new WaitForSeconds(a["cchangeWeapon" + player.currentWeapon].length);
        
        if(a.IsPlaying("changeWeapon" + player.currentWeapon))
            a.Stop("changeWeapon" + player.currentWeapon);
        else
            a.Stop("cchangeWeapon" + player.currentWeapon);
        
        // During a bomb deactivation, aim, down-sight and busy are left to DeactivateBomb to
        // restore.
        if(deactivate == false)
        {
            if(player.currentWeapon == 0)
                aim = true;
            
            if(inSight)
                TPSCamera.downSight = true;
            gunIsEmpty = false;
            if(!cm.ladderClimbing && !sliding)
                busy = false;
        }
    }
    
    /// <summary>
    /// Freezes input through moved and busy, crouches if the weapon allows it, and runs the
    /// weapon-change routine to completion. It then hides the weapon and plays the upper-body clip
    /// for the rest of deactivateTime. For example, 5 s with a 1 s change waits 4 s more.
    /// </summary>
    public virtual IEnumerator DeactivateBomb(float deactivateTime)
    {
        deactivate = true;
        busy = true;
        moved = true;
        aim = false;
        
        if(TPSCamera.downSight)
        {
            TPSCamera.downSight = false;
            inSight = true;
        }
        
        bool wasCrouch = false;
        // wasCrouch also becomes true when crouching is not possible, so in that case the routine
        // does not stand up at the end.
        if(!crouch && tpsAnims[player.currentWeapon].crouchGroup != string.Empty)
            Crouch();
        else
            wasCrouch = true;
        
        // Yielding the started coroutine waits until WeaponChanged has finished.
        yield return StartCoroutine(WeaponChanged());
        
        BroadcastMessage("HideCurrentWeapon", SendMessageOptions.DontRequireReceiver);
        a.CrossFade("deactivateUpperBody", 0);

        
        
        // Non-aiming head-look segments go to full effect and aiming segments go to none.
        for(int i = 0 ; i < headLookControl.segments.Length; i ++)
            headLookControl.segments[i].effect = !headLookControl.segments[i].useForAiming ? 1 : 0;
        
        if(tpsAnims[player.currentWeapon].setTimeForChange)
            yield return new WaitForSeconds(deactivateTime - tpsAnims[player.currentWeapon].timeForChangeWeapon);
        else
            yield return new WaitForSeconds(deactivateTime - a[(crouch ? "cchangeWeapon" : "changeWeapon") + player.currentWeapon].length);
        
        a.Stop("deactivateUpperBody");
        // The hidden weapon is shown again by broadcasting SelectCurrentWeapon with the current
        // index.
        BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
        
        if(!wasCrouch)
            Crouch();
        
        if(inSight)
            TPSCamera.downSight = true;
        
        moved = false;
        busy = false;
        deactivate = false;
    }
    
    /// <summary>
    /// Receives the GunIsEmpty message by setting a flag. Reloading and weapon changes clear it.
    /// </summary>
    public virtual void GunIsEmpty() { gunIsEmpty = true; }
    
    /// <summary>
    /// Raises the motor's jump height and queues a jump. It is ignored while a super jump is
    /// already active. Landing restores the height, and super jumps skip fall damage.
    /// </summary>
    public virtual void SuperJump(float superHeight)
    {
        if (tpsJumping.doJumping && !tpsJumping.superJump) {
            cm.jumping.baseHeight = superHeight;
            tpsJumping.superJump = true;
            tpsJumping.doJump = true;

        }
    }
    
    /// <summary>
    /// Invoked one second after the ladder top is reached. It sends ToggleTop again and allows
    /// climbing to start once more.
    /// </summary>
    public virtual void OffLadder()
    {
        offLadder = true;
        ladderTop.SendMessage("ToggleTop");
    }
    
    public virtual void OnTriggerEnter(Collider col) {

        // Reaching the top trigger while climbing stops the climb and clears busy. offLadder stays
        // false for one second, so the ladder trigger cannot start the climb again in that time.
        if(offLadder == false && col.tag == "TopLadder") {
            ladderTop = col.gameObject;
            ladderTop.SendMessage("ToggleTop");
            cm.ladderClimbing = false;
            busy = false;
            Invoke("OffLadder", 1.0f);
            Debug.Log("OffLadder!");
    	}
    }

    public virtual void OnTriggerStay(Collider col) {
        // Starts climbing once and sets busy. Clearing offLadder keeps further stay calls from
        // repeating this.
        if((col.transform).tag == "Ladder" && offLadder) {
            busy = true;
            cm.ladderClimbing = true;
            Debug.Log("Ladder!");
            offLadder = false;
        }
    }
    
    /// <summary>
    /// Resets state on death. It resyncs the look angles, clears jump, fall, aim, shoot and busy,
    /// stands up, and leaves any ladder or slide.
    /// </summary>
    public virtual void IsDead()
    {
        x = t.localRotation.eulerAngles.y;
        y = t.localRotation.eulerAngles.x;
        if(tpsJumping.doJumping)
        {
            tpsJumping.fallingTimer = 0;
            tpsJumping.jumpSound = false;
            tpsJumping.injured = false;
            tpsJumping.dead = false;
            a.Stop(tpsJumping.jumpingAnimation.name);
        }
        
        aim = false;
        shoot = false;
        busy = false;
        if(crouch)
            Crouch();
        TPSCamera.downSight = false;
        if(cm.ladderClimbing)
        {
            if(ladderClimbAnimation != null)
                a.Stop(ladderClimbAnimation.name);
            offLadder = true;
            cm.ladderClimbing = false;
        }
        if(sliding)
        {
            a.Stop(slidingAnimation.name);
            sliding = false;
        }
    }
}
