/*
 * Exercises the third-person player in Level02 through simulated input only. Load resets the
 * static flags that outlive a scene, loads the level, finds the one TPSAnimation and caches the
 * components on its object, then steps two frames. Each test presses, holds or sets axes through
 * Driver, steps frames, and asserts on transforms, controller velocity, animation weights and the
 * names of played clips or spawned clones. The cached fields belong to the last Load, so every
 * test calls Load first, and a test that loads again must use the refreshed fields.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The third-person player of Level02 (Rigs.TpsPlayer): movement, jumps, crouch, aim, motion groups, idle,
// sequences, ladder, respawn, view, footsteps and footprints, water.
public class TpsTests : SceneTest
{
	/// <summary>
	/// Filled by Load and replaced on every later Load; using them before Load fails on null.
	/// </summary>
	TPSAnimation tps;
	Player player;
	Transform root;
	CharacterController cc;
	Animation anim;

	/// <summary>
	/// beforeStart runs after the components are found but before the first Step, so a change it
	/// makes is in place before the level's first frames run.
	/// </summary>
	void Load(System.Action beforeStart = null)
	{
		Driver.Seed(1);
		// These static flags belong to game classes and keep their values across scene loads, so
		// each Load sets them back explicitly.
		TPSAnimation.busy = false;
		TPSCamera.downSight = false;
		GameStatus.combinedControls = true;
		Driver.LoadScene("Level02");
		Screen.lockCursor = true;
		tps = (TPSAnimation)Object.FindObjectOfType(typeof(TPSAnimation));
		player = tps.GetComponent<Player>();
		root = tps.transform;
		cc = tps.GetComponent<CharacterController>();
		anim = tps.animation;
		if (beforeStart != null) beforeStart();
		// Two frames let the scene's start-up and first updates run before a test gives any input.
		Driver.Step(2);
	}

	// The rifle is drawn and aimed from the start; Fire2 toggles aiming.
	void Aim(bool on)
	{
		// Fire2 toggles aiming, so it is pressed only when the state differs. The 30 frames give
		// the change time to take effect before any weights or head look are checked.
		if (tps.aim != on)
			Driver.Press("Fire2");
		Driver.Step(30);
	}

	/// <summary>
	/// Holds the axis for the given frames and then releases it; the release only takes effect at
	/// the next Step.
	/// </summary>
	void Walk(string axis, float value, int frames)
	{
		Driver.SetAxis(axis, value);
		Driver.Step(frames);
		Driver.SetAxis(axis, 0f);
	}

	/// <summary>
	/// Heading in degrees about y, measured from +z toward +x as eulerAngles.y is. For example,
	/// (1,0,0) gives 90 and (0,0,-1) gives 180, while (-1,0,0) gives -90, not 270.
	/// </summary>
	static float Yaw(Vector3 v) { return Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg; }

	/// <summary>
	/// Matches names exactly. The x limit lets the water test count only clones at x below -7,
	/// around the pool near x = -8.
	/// </summary>
	static int Count(string name, float maxX = 100f)
	{
		return Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Count(o => o.name == name && o.position.x < maxX);
	}

	[Fact]
	public void CombinedControlsMoveAlongTheCameraAndTurnTheBodyThatWay()
	{
		Load();
		Aim(false);
		Driver.SetAxis("Mouse X", 5f); // beyond 1: clamped, turns as fast as 1
		Driver.Step(10);
		Driver.SetAxis("Mouse X", 0f);
		// With the input clamped to 1, the body turns one mouse sensitivity per frame, so 10
		// frames give 10 times it, checked to two decimals.
		Assert.Equal(10 * GameStatus.mouseSensitivityX, tps.x, 2);
		Assert.Equal(tps.x, TPSCamera.rotation.eulerAngles.y, 1);
		Driver.SetAxis("Vertical", -1f); // toward the camera
		// These 15 frames let the body turn around before start is taken, so the measured walk
		// runs along the settled heading.
		Driver.Step(15);
		Vector3 start = root.position;
		Walk("Vertical", -1f, 10);
		// Repeat maps the result of Atan2 into 0..360; for example, -170 becomes 190 and can then
		// be compared with tps.x + 180.
		Assert.Equal(tps.x + 180f, Mathf.Repeat(Yaw(root.position - start), 360f), 1);
		Assert.Equal(tps.x + 180f, root.eulerAngles.y, 1);
		// Ten frames with no input show that the body keeps the turned heading instead of swinging
		// back.
		Driver.Step(10);
		Assert.Equal(tps.x + 180f, root.eulerAngles.y, 1);
	}

	[Theory]
	[InlineData(false, false)] // plain controls
	[InlineData(true, true)]   // combined controls, but aiming
	public void PlainControlsTurnTheBodyAndMoveInItsFrame(bool combined, bool aiming)
	{
		Load();
		Aim(aiming);
		// This is set after Aim, so the aim toggle still ran under the combined mode that Load
		// sets.
		GameStatus.combinedControls = combined;
		Driver.SetAxis("Mouse X", 1f);
		Driver.Step(10);
		Driver.SetAxis("Mouse X", 0f);
		Driver.Step(5);
		Assert.Equal(tps.x, root.eulerAngles.y, 1);
		Vector3 start = root.position;
		Walk("Horizontal", 1f, 10); // D: the body's right
		// D moves along the body's right, which is the body's yaw plus 90.
		Assert.Equal(tps.x + 90f, Yaw(root.position - start), 1);
	}

	// Aiming walks by default, and shift runs then.
	[Theory]
	[InlineData(false, 5f)]
	[InlineData(true, 10f)]
	public void ShiftSwitchesWalkAndRunWhileAiming(bool shift, float speed)
	{
		Load();
		Aim(true);
		if (shift)
			Driver.Hold("left shift", 60);
		Driver.SetAxis("Vertical", 1f);
		Driver.Step(40);
		Assert.Equal(speed, cc.velocity.magnitude, 1);
	}

	// Deeper than depthToReduceSpeed (0.6) slows to waterMultiplier (0.6); shallower water doesn't.
	[Theory]
	[InlineData(0.8f, 0.6f)]
	[InlineData(0.4f, 1f)]
	public void DeepWaterSlowsDown(float surface, float factor)
	{
		Load();
		Aim(false);
		// The scene's water surface sits at 0.8; shifting it by surface - 0.8 puts the top at
		// surface, so 0.4 lowers it by 0.4. The depth check then equals surface, so the pool floor
		// there is at 0.
		GameObject.Find("Water").transform.position += Vector3.up * (surface - 0.8f);
		GameStatus.combinedControls = false;
		Driver.Step(60); // the walk multiplier eases back to 1 after aiming
		// This spot lies in the pool, and walking 28 frames along +z stays inside it.
		root.position = new Vector3(-8f, 0f, 0.2f);
		Driver.SetAxis("Vertical", 1f);
		Driver.Step(28);
		Assert.Equal(surface, root.GetComponentInChildren<WaterInteractions>().waterDepth, 2);
		// With unit input, the motor's direction length is the speed factor: 0.6 in deep water, 1
		// in shallow.
		Assert.Equal(factor, tps.GetComponent<CharacterMotor>().inputMoveDirection.magnitude, 1);
	}

	[Theory]
	[InlineData(1.5f, 100f)] // a short drop: no harm
	[InlineData(5f, 50f)]    // injured: half the hit points
	[InlineData(9f, 0f)]     // dead
	public void FallsHurt(float height, float hitPoints)
	{
		Load();
		root.position = new Vector3(0f, height, 0f);
		Driver.Step(100);
		// The range accepts 1 below to 3 above the expected value; for example, 50 accepts 49..53.
		Assert.InRange(player.playerHealth.hitPoints, hitPoints - 1f, hitPoints + 3f);
	}

	[Fact]
	public void JumpAndSuperJump()
	{
		Load();
		float top = 0f;
		Driver.Press("Jump");
		// The peak is taken frame by frame, since a single reading after the jump would miss the
		// top.
		for (int i = 0; i < 60; i++) { Driver.Step(1); top = Mathf.Max(top, root.position.y); }
		Assert.InRange(top, 0.5f, 1.5f);
		Assert.Contains("jump", tps.tpsJumping.jumpingAnimation.name);
		// SuperJump is given a height of 6, so the peak must land between 5 and 7.
		root.SendMessage("SuperJump", 6f);
		top = 0f;
		for (int i = 0; i < 150; i++) { Driver.Step(1); top = Mathf.Max(top, root.position.y); }
		Assert.InRange(top, 5f, 7f);
		Assert.Equal(100f, player.playerHealth.hitPoints); // a super jump's long fall does no harm
	}

	[Fact]
	public void CrouchLowersTheModelAndSlows()
	{
		Load();
		Aim(false);
		Transform model = GameObject.FindWithTag("Player").transform;
		Driver.Press("Jump"); // in the air, Crouch is ignored
		// After 5 frames the player is still in the air, so this Crouch is dropped. It is not
		// applied on landing either, as the check after 60 frames shows.
		Driver.Step(5);
		Driver.Press("Crouch");
		Driver.Step(60);
		Assert.False(tps.crouch);
		Driver.Press("Crouch");
		Driver.Step(30);
		Assert.True(tps.crouch);
		// Crouching shrinks the controller to 0.9 and lowers the tagged model to a local height of
		// 0.8.
		Assert.Equal(0.9f, cc.height, 3);
		Assert.Equal(0.8f, model.localPosition.y, 2);
		Walk("Vertical", 1f, 40);
		Assert.Equal(8f, cc.velocity.magnitude, 1);
	}

	[Fact]
	public void AimTurnsHeadLookAndArmFiresAndDrops()
	{
		Load();
		Aim(false);
		HeadLookController look = tps.GetComponent<HeadLookController>();
		IKArm arm = tps.GetComponent<ArmIK>().arms[0];
		GUITexture crosshair = player.playerGUI.crosshairGUI;
		Assert.Equal(0f, look.segments[0].effect, 3);
		Assert.Equal(0f, crosshair.color.a, 3);
		UniversalGun rifle = player.weapons[1].weapon;
		Driver.Press("Fire1"); // not aiming: the first shot only raises the gun
		Driver.SetAxis("Mouse Y", 1f); // look up
		Driver.Step(10);
		Driver.SetAxis("Mouse Y", 0f);
		Driver.Step(20);
		Assert.True(tps.aim);
		// A full 30 shows that the first Fire1 spent no bullet.
		Assert.Equal(30, rifle.bulletsLeft);
		Assert.Equal(1f, look.segments[0].effect);
		Assert.True(look.segments[0].lastTransform.forward.y > 0.05f); // the spine bends up toward the raised aim
		Assert.Same(rifle.leftArmPos, arm.aimWeapon);
		Assert.Equal(1f, arm.adjustment);
		Assert.True(crosshair.color.a > 0f);
		Driver.Hold("Fire1", 10);
		Driver.Step(12);
		// The trigger is held for 10 frames, so anywhere from 1 to 10 bullets are spent.
		Assert.InRange(rifle.bulletsLeft, 20, 29);
		Assert.Contains("Rifle shot", Driver.Played);
		Driver.Press("DropWeapon");
		Driver.Step(2);
		Assert.False(player.weapons[1].hasWeapon);
		// Dropping the rifle spawns exactly one pickup clone.
		Assert.Equal(1, Count("Rifle pickup(Clone)"));
	}

	[Fact]
	public void MotionGroupWeightsFollowStandCrouchAimAndFire()
	{
		Load();
		Aim(false);
		Assert.Equal(1f, anim["rifle stand"].weight, 2);
		Assert.Equal(0f, anim["rifle aim"].weight, 2);
		Aim(true);
		Assert.Equal(0f, anim["rifle stand"].weight, 2);
		Assert.Equal(1f, anim["rifle aim"].weight, 2);
		Driver.Press("Fire1");
		Driver.Hold("Fire1", 10);
		Driver.Step(5);
		Assert.Equal(1f, anim["rifle fire"].weight, 2);
		Assert.Equal(0f, anim["rifle aim"].weight, 2);
		// These 20 frames let the burst finish before aiming is switched off and the crouch group
		// is checked.
		Driver.Step(20);
		Aim(false);
		Driver.Press("Crouch");
		Driver.Step(30);
		Assert.Equal(1f, anim["rifle crouch"].weight, 2);
		Assert.Equal(0f, anim["rifle stand"].weight, 2);
	}

	[Fact]
	public void IdleClipAndSoundAfterTheThreshold()
	{
		Load();
		Aim(false);
		// The threshold is lowered to 1 second so the idle clip starts within the 90 still frames.
		tps.tpsIdle.idleTimeThreshold = 1f;
		Walk("Vertical", 1f, 45); // moving keeps the idle away
		Assert.False(anim.IsPlaying("idleAnimation0") || anim.IsPlaying("idleAnimation1"));
		Driver.Step(90);
		Assert.True(anim.IsPlaying("idleAnimation0") || anim.IsPlaying("idleAnimation1"));
		Assert.True(Driver.Played.Contains("idle hum") || Driver.Played.Contains("idle yawn"));
	}

	[Fact]
	public void ReloadChangeAndDefuseAreBusyWithUpperBodyClips()
	{
		Load();
		// The clip is full here, so this Reload must not set busy.
		Driver.Press("Reload"); // a full clip isn't reloaded
		Driver.Step(2);
		Assert.False(TPSAnimation.busy);
		// One shot leaves the clip short, so the next Reload is accepted.
		Driver.Press("Fire1");
		Driver.Step(5);
		Driver.Press("Reload");
		Driver.Step(2);
		Assert.True(TPSAnimation.busy);
		Assert.True(anim.IsPlaying("reload1"));
		Driver.Step(110);
		Assert.False(TPSAnimation.busy);
		Driver.Press("2");
		Driver.Step(2);
		Assert.True(TPSAnimation.busy);
		Assert.True(anim.IsPlaying("changeWeapon2"));
		Driver.Step(30);
		Assert.False(TPSAnimation.busy);
		// A 2-second defuse, sent as a message as a bomb trigger would send it.
		root.SendMessage("DeactivateBomb", 2f);
		Driver.Step(40);
		Assert.True(TPSAnimation.busy);
		Assert.True(tps.crouch);
		Assert.True(anim.IsPlaying("deactivateUpperBody"));
		Driver.Step(70);
		Assert.False(TPSAnimation.busy);
		Assert.False(tps.crouch);
		// A weapon with no crouch group, crouched change clip or fixed change time defuses standing.
		Load(() => { tps.tpsAnims[2].crouchGroup = string.Empty; tps.tpsAnims[2].crouchChangeWeapon = null; });
		Driver.Press("2");
		// The 32 frames cover the two-frame press step plus the 30-frame weapon change.
		Driver.Step(32);
		root.SendMessage("DeactivateBomb", 2f);
		Driver.Step(40);
		Assert.False(tps.crouch);
		Assert.True(anim.IsPlaying("deactivateUpperBody"));
		Driver.Step(70);
		Assert.False(TPSAnimation.busy);
	}

	// The third-person player arms Level02's ghost bomb with Action: the bomb targets the model tagged Player, and its
	// line of sight meets the controller on the model's root.
	[Fact]
	public void ArmsLevel02sGhostBomb()
	{
		Load();
		root.position = new Vector3(24f, 0f, 0f);
		Driver.Step(2);
		Driver.Press("Action");
		Driver.Step(80);
		Assert.Contains("bomb activated", Driver.Played);
	}

	[Fact]
	public void LadderClimbs()
	{
		Load();
		// A trigger box tagged Wood touches the player without starting ladder climbing; only the
		// Ladder tag does.
		Rigs.Box("Fence", new Vector3(0f, 1f, 1f), new Vector3(1f, 2f, 1f), true).tag = "Wood"; // not a ladder
		Driver.Step(2);
		Assert.False(tps.GetComponent<CharacterMotor>().ladderClimbing);
		Rigs.Box("Ladder", new Vector3(0f, 3f, 0.5f), new Vector3(2f, 6f, 1f), true).tag = "Ladder";
		Driver.Step(2);
		Assert.True(tps.GetComponent<CharacterMotor>().ladderClimbing);
		Walk("Vertical", 1f, 20);
		Assert.True(root.position.y > 1f);
		Assert.True(anim.IsPlaying("climb"));
	}

	// Level02's 60° slope is steeper than the slope limit (45): the motor slides down it and TPSAnimation plays the
	// slide clip, busy, with the head look off, until the floor. A walkable 30° slope holds the player still.
	[Fact]
	public void SteepSlopeSlides()
	{
		Load();
		CharacterMotor cm = tps.GetComponent<CharacterMotor>();
		// A 30-degree slope to the player's east that the motor can walk.
		Rigs.Slope(new Vector3(1f, 0f, 0f), 30f, 3f, 3f); // walkable: no sliding
		Walk("Horizontal", 1f, 25);
		Driver.Step(10);
		Vector3 held = root.position;
		Driver.Step(20);
		// A height above 0.3 shows the player stands on the slope, and an unchanged position after
		// 20 frames shows it does not slide.
		Assert.True(held.y > 0.3f && held == root.position);
		Assert.False(cm.IsSliding() || anim.IsPlaying("slide") || TPSAnimation.busy);
		Assert.True(tps.GetComponent<HeadLookController>().segments[0].effect > 0f); // aiming
		root.position = new Vector3(8.4f, 2f, 11f); // on the steep slope
		Driver.Step(12);
		Assert.True(cm.IsSliding() && anim.IsPlaying("slide") && TPSAnimation.busy);
		// Starting from x = 8.4 and y = 2, the player must have moved down the slope in 12 frames.
		Assert.True(root.position.x < 8.3f && root.position.y < 1.8f);
		Assert.Equal(0f, tps.GetComponent<HeadLookController>().segments[0].effect);
		Driver.Step(20);
		Assert.True(root.position.y < 0.05f);
		Assert.False(cm.IsSliding() || anim.IsPlaying("slide") || TPSAnimation.busy);
	}

	[Fact]
	public void RespawnResetsAimCrouchLadderAndDownSightAndTheDeadCameraTakesTheView()
	{
		Load();
		TPSCamera cam = root.GetComponentInChildren<TPSCamera>();
		// In this view the head renderers are hidden; the dead camera later copies that.
		cam.SwitchView(false);
		Assert.False(cam.headRenderers[0].enabled);
		Driver.Press("Crouch");
		// Holding Zoom here sets both downSight and aim, and Crouch is pressed in the same frames.
		Driver.Hold("Zoom", 5);
		Driver.Step(3);
		Assert.True(TPSCamera.downSight && tps.crouch && tps.aim);
		player.playerHealth.deathSlowsTime = false;
		root.SendMessage("ApplyDamage", 500f);
		Driver.Step(2);
		// Single throws unless exactly one TPSCamera besides the player's exists, which is the one
		// made at death.
		TPSCamera dead = Object.FindObjectsOfType(typeof(TPSCamera)).Cast<TPSCamera>().Single(c => c != cam);
		Assert.False(dead.startThirdPerson);
		Assert.False(dead.headRenderers[0].enabled);
		Driver.Step(150); // deadTime 3 s
		Assert.False(player.isDead);
		Assert.False(TPSCamera.downSight || tps.crouch || tps.aim);
	}

	[Fact]
	public void LevelCompleteCameraShowsTheHead()
	{
		Load();
		TPSCamera cam = root.GetComponentInChildren<TPSCamera>();
		cam.SwitchView(false);
		LevelStatus level = (LevelStatus)Object.FindObjectOfType(typeof(LevelStatus));
		// No frame is stepped, so the head is shown by the part of the coroutine that runs before
		// its first yield.
		level.StartCoroutine(level.LevelCompleted());
		Assert.True(cam.headRenderers[0].enabled);
	}

	[Theory]
	[InlineData("Concrete", "step concrete")]
	[InlineData("Wood", "step wood")]
	[InlineData("Sand", "step dirt")]
	[InlineData("Untagged", "step dirt")] // an unknown ground sounds like dirt
	public void FootstepsByGroundTag(string tag, string step)
	{
		Load();
		GameObject.Find("Floor").tag = tag;
		Driver.Played.Clear();
		Walk("Vertical", 1f, 20);
		Assert.Contains(step, Driver.Played);
		// Every step sound is the expected one, not just one of them.
		Assert.All(Driver.Played.Where(p => p.StartsWith("step")), p => Assert.Equal(step, p));
	}

	[Fact]
	public void BloodLeavesNumberOfFootprintsPerFoot()
	{
		Load();
		Aim(false);
		FootPrints prints = tps.GetComponent<FootPrints>();
		prints.numberOfFootprints = 3;
		// The pebble is flung upward at 5, which the check treats as leaving the blood; it leaves
		// no prints.
		GameObject pebble = Rigs.Box("Pebble", new Vector3(5f, 0.1f, 3f), new Vector3(0.1f, 0.1f, 0.1f), false);
		pebble.AddComponent<Rigidbody>().velocity = new Vector3(0f, 5f, 0f); // leaves the blood: no prints
		root.position = new Vector3(5f, 0f, 3f);
		Driver.Step(2);
		Walk("Vertical", 1f, 100);
		// With numberOfFootprints set to 3, each foot leaves exactly 3 prints over a 100-frame
		// walk.
		Assert.Equal(3, Count("Blood print L(Clone)"));
		Assert.Equal(3, Count("Blood print R(Clone)"));
	}

	[Fact]
	public void WaterStatesRipplesAndASplashGoneAfterTwoSeconds()
	{
		Load();
		Aim(false);
		WaterInteractions water = root.GetComponentInChildren<WaterInteractions>();
		// The crate starts in the water, and its splash is gone after these 150 frames.
		Driver.Step(150); // the crate's splash is gone
		Driver.Press("Jump"); // on dry ground: no splash
		Driver.Step(60);
		Assert.Equal(0, Count("Splash(Clone)", -7f));
		root.position = new Vector3(-8f, 0f, 0.5f);
		Driver.Step(10);
		Assert.True(water.inWater);
		Assert.Equal(0.8f, water.waterLevel, 2);
		Assert.Equal(0.8f, water.waterDepth, 2);
		Assert.True(water.standingContainer.GetComponentInChildren<ParticleEmitter>().emit);
		Driver.SetAxis("Vertical", 1f);
		Driver.Step(10);
		Assert.True(water.movementContainer.GetComponentInChildren<ParticleEmitter>().emit);
		Assert.True(water.movementContainer.audio.isPlaying);
		Driver.SetAxis("Vertical", 0f);
		Driver.Step(20);
		// Jumping from standing water must spawn a splash at once and play the water jump clip.
		Driver.Press("Jump");
		Driver.Step(1);
		Assert.NotEqual(0, Count("Splash(Clone)", -7f));
		Assert.Contains("water jump", Driver.Played);
		int splashes = Count("Splash(Clone)", -7f);
		Driver.Step(95);
		// During the 95 frames the player lands back in the water, which adds exactly one splash.
		Assert.Equal(splashes + 1, Count("Splash(Clone)", -7f)); // and the landing's splash
		Driver.Step(10);
		// Ten frames later only one splash is left.
		Assert.Equal(1, Count("Splash(Clone)", -7f));
	}

	[Fact]
	public void AdvancedBodyFloats()
	{
		Load();
		Rigidbody crate = GameObject.Find("Crate").rigidbody;
		Driver.Step(300);
		Assert.InRange(crate.transform.position.y, 0.5f, 0.9f); // resting on the pool's floor would be 0.25
	}
}
