/*
 * Drives the first-person player in Level01 through the Driver, pressing, holding and setting
 * named inputs and stepping fixed-length frames, then reads the player's components, the camera,
 * the HUD and the sounds played. Start must run first in each test: it sets the frame length,
 * clears the static FPSAnimation.busy and FPSCamera.downSight flags, which would otherwise carry
 * over from an earlier test, loads the level and stores the player root and its components in the
 * fields. Gun, Place and the test bodies read those fields, so they rely on Start having run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The first-person player in Level01, driven by the input names the start program types.
public class FpsTests : SceneTest
{
	/// <summary>
	/// Set by Start from the object tagged Player, and valid only for the scene that Start loaded.
	/// </summary>
	GameObject root;
	Player player;
	FPSAnimation anim;
	CharacterController controller;

	Player Start(float frameStep = 0.02f)
	{
		Driver.FrameStep = frameStep;
		FPSAnimation.busy = false;
		FPSCamera.downSight = false;
		Driver.LoadScene("Level01");
		Screen.lockCursor = true;
		root = GameObject.FindWithTag("Player");
		player = root.GetComponent<Player>();
		anim = root.GetComponent<FPSAnimation>();
		controller = root.GetComponent<CharacterController>();
		// Five frames run before the test begins, so the player's start-up is done before anything
		// is measured.
		Driver.Step(5);
		return player;
	}

	/// <summary>
	/// First throws if no weapon has that name, so a renamed weapon fails the test at once.
	/// </summary>
	UniversalGun Gun(string name) { return player.weapons.First(w => w.weaponName == name).weapon; }

	int Count(string name) { return Object.FindObjectsOfType(typeof(Transform)).Count(o => o.name == name); }

	/// <summary>
	/// Teleports the root, then steps one frame so that the new position takes effect.
	/// </summary>
	void Place(Vector3 position) { root.transform.position = position; Driver.Step(1); }

	[Fact]
	public void P1_moves_walks_with_shift_and_looks_within_the_pitch_limits()
	{
		Start();
		// 25 frames of 0.02 s make 0.5 s, so at 10 units per second the player covers about 5,
		// well past z 2.
		Driver.SetAxis("Vertical", 1f);
		Driver.Step(25);
		Assert.True(root.transform.position.z > 2f);
		Assert.Equal(10f, controller.velocity.magnitude, 1);
		// Holding left shift switches to walking, at 10 times walkMultiplier.
		Driver.Hold("left shift", 30);
		Driver.Step(30);
		Assert.Equal(10f * anim.fpsMovement.walkMultiplier, controller.velocity.magnitude, 1);
		Driver.SetAxis("Vertical", 0f);
		// Mouse X at 1 for five frames turns the player by 5 times the sensitivity, so each
		// frame's yaw is the axis value times mouseSensitivityX, and the idle frames show the turn
		// stops.
		Driver.SetAxis("Mouse X", 1f);
		Driver.Step(5);
		Driver.SetAxis("Mouse X", 0f);
		Driver.Step(5);
		Assert.Equal(5 * GameStatus.mouseSensitivityX, root.transform.eulerAngles.y, 1);
		// 60 frames of Mouse Y at 1 push the pitch to yMinLimit and hold it there; eulerAngles.x
		// reports a negative pitch as 360 plus it, so a limit of -60 reads 300.
		Driver.SetAxis("Mouse Y", 1f);
		Driver.Step(60);
		Assert.Equal(360f + root.GetComponentInChildren<FPSCamera>().yMinLimit, Camera.main.transform.localRotation.eulerAngles.x, 1);
	}

	[Fact]
	public void P2_jump_lifts_and_lands_and_a_second_press_in_the_air_does_nothing()
	{
		Start();
		Driver.Press("Jump");
		// The second press comes 20 frames (0.4 s) into the jump, while the player is still in the
		// air.
		Driver.Step(20);
		Driver.Press("Jump");
		float top = 0f;
		for (int i = 0; i < 60; i++) { Driver.Step(1); top = Mathf.Max(top, root.transform.position.y); }
		// A peak of at most 1.05 means only one jump's height was reached, and the player ends
		// back on the floor, grounded and unhurt.
		Assert.InRange(top, 0.5f, 1.05f);
		Assert.Equal(0f, root.transform.position.y, 1);
		Assert.True(anim.grounded);
		Assert.Equal(100f, player.playerHealth.hitPoints);
	}

	// Falls of 3 m (0.77 s: no damage), 8 m (1.26 s: injured, half the maximum health once) and 30 m (dead);
	// at 1/60 s a frame the falling timer lands exactly on the 0.2 s threshold and must go on growing.
	[Theory]
	[InlineData(3f, 0.02f, 100f)]
	[InlineData(8f, 0.02f, 50f)]
	[InlineData(8f, 1f / 60f, 50f)]
	[InlineData(30f, 0.02f, 0f)]
	public void P2_fall_damage_follows_the_thresholds(float height, float frameStep, float hitPoints)
	{
		Start(frameStep);
		player.playerHealth.regenerateHealth = false;
		root.transform.position = new Vector3(0f, height, 0f);
		// Three simulated seconds, 150 frames at 0.02 s or 180 at 1/60 s, are long enough for
		// every fall to land.
		Driver.Step((int)(3f / frameStep));
		Assert.Equal(hitPoints, player.playerHealth.hitPoints);
		// A deadly fall costs one of the five lives, and a lesser fall costs none.
		Assert.Equal(hitPoints == 0f ? 4 : 5, player.playerHealth.lives);
	}

	[Fact]
	public void P2_jump_pad_gives_a_super_jump_without_fall_damage()
	{
		Start();
		Jumppad pad = Object.FindObjectOfType(typeof(Jumppad)) as Jumppad;
		Place(pad.transform.position + Vector3.down * 0.25f);
		float top = 0f;
		// 200 frames (4 s) cover the rise and the landing, and the peak must be within 0.3 of the
		// pad's jumpHeight.
		for (int i = 0; i < 200; i++) { Driver.Step(1); top = Mathf.Max(top, root.transform.position.y); }
		Assert.InRange(top, pad.jumpHeight - 0.3f, pad.jumpHeight + 0.3f);
		Assert.Equal(100f, player.playerHealth.hitPoints);
	}

	[Fact]
	public void P3_crouch_changes_the_controller_and_back_but_not_in_the_air()
	{
		Start();
		Driver.Press("Crouch");
		Driver.Step(2);
		Assert.Equal(anim.crouchedControllerHeight, controller.height);
		Assert.Equal(anim.crouchedControllerCenterY, controller.center.y);
		Driver.Press("Crouch");
		Driver.Step(2);
		// Standing again restores the standing controller, height 2 with centre 1.
		Assert.Equal(2f, controller.height);
		Assert.Equal(1f, controller.center.y);
		// Five frames after Jump the player is in the air, so the crouch press is ignored.
		Driver.Press("Jump");
		Driver.Step(5);
		Driver.Press("Crouch");
		Driver.Step(2);
		Assert.Equal(2f, controller.height);
	}

	[Fact]
	public void P4_first_click_aims_holding_fires_at_the_rate_and_a_close_wall_stops_it()
	{
		Start();
		UniversalGun rifle = Gun("Rifle");
		// DownSight alone does not aim; the first Fire1 click aims without firing, so the clip
		// stays at 30.
		Driver.Press("DownSight");
		Driver.Step(2);
		Assert.False(anim.aim);
		Driver.Press("Fire1");
		Driver.Step(5);
		Assert.True(anim.aim);
		Assert.Equal(30, rifle.bulletsLeft);
		// 50 frames are 1 s of fire, and 19 to 21 bullets left allow about ten shots, give or take
		// one.
		Driver.Hold("Fire1", 50);
		Driver.Step(50);
		Assert.InRange(rifle.bulletsLeft, 19, 21);
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(UniversalBullet)));
		// At z 29.3 the player stands close to a wall, so CameraAimTargets.tooClose is set and
		// holding Fire1 spends no bullets.
		Place(new Vector3(0f, 0f, 29.3f));
		Driver.Step(5);
		Assert.True(CameraAimTargets.tooClose);
		int left = rifle.bulletsLeft;
		Driver.Hold("Fire1", 20);
		Driver.Step(20);
		Assert.Equal(left, rifle.bulletsLeft);
	}

	[Fact]
	public void P5_reload_keeps_the_player_busy_then_fills_the_clip()
	{
		Start();
		UniversalGun rifle = Gun("Rifle");
		rifle.bulletsLeft = 3;
		Driver.Press("Reload");
		Driver.Step(5);
		Assert.True(FPSAnimation.busy);
		// Stepping through reloadTime at 0.02 s a frame finishes the reload: the clips go from 4
		// to 3 and the clip fills to 30.
		Driver.Step((int)(rifle.reloadTime / 0.02f));
		Assert.False(FPSAnimation.busy);
		Assert.Equal(30, rifle.bulletsLeft);
		Assert.Equal(3, rifle.clips);
		// A reload with a full clip neither starts nor uses up a clip.
		Driver.Press("Reload");
		Driver.Step(5);
		Assert.False(FPSAnimation.busy);
		Assert.Equal(3, rifle.clips);
	}

	[Fact]
	public void P6_keys_select_owned_weapons_switch_flips_and_the_wheel_cycles()
	{
		Start();
		GameObject rifle = Gun("Rifle").gameObject, scope = Gun("Rifle scope").gameObject, pistol = Gun("Pistol").gameObject;
		Driver.Press("2");
		Driver.Step(2);
		Assert.Equal(2, player.currentWeapon);
		Assert.True(pistol.active && !rifle.active && !scope.active);
		Assert.Contains("weapon change", Driver.Played);
		Driver.Press("3");
		Driver.Step(2);
		// The 3 key leaves the pistol selected; weapon 3 is reached through SwitchWeapon.
		Assert.Equal(2, player.currentWeapon);
		Driver.Press("1");
		// 40 frames let the switch back to the rifle finish before the next input.
		Driver.Step(40);
		Driver.Press("SwitchWeapon");
		Driver.Step(2);
		Assert.Equal(3, player.currentWeapon);
		Assert.True(scope.active && !rifle.active);
		// One frame of a negative wheel value steps down one slot, from 3 to 2, and the wheel is
		// zeroed so it steps only once.
		Driver.SetAxis("Mouse ScrollWheel", -0.1f);
		Driver.Step(1);
		Driver.SetAxis("Mouse ScrollWheel", 0f);
		Driver.Step(1);
		Assert.Equal(2, player.currentWeapon);
		Driver.Press("1");   // the wheel steps on from the weapon a key selected
		Driver.Step(40);
		Driver.SetAxis("Mouse ScrollWheel", -0.1f);
		Driver.Step(1);
		Driver.SetAxis("Mouse ScrollWheel", 0f);
		Driver.Step(1);
		Assert.Equal(2, player.currentWeapon);
		// With weapon 2 no longer owned, its key is ignored and the rifle stays selected.
		player.weapons[2].hasWeapon = false;
		Driver.Press("1");
		Driver.Step(2);
		Driver.Press("2");
		Driver.Step(2);
		Assert.Equal(1, player.currentWeapon);
	}

	[Fact]
	public void P7_drop_throws_the_pickup_and_selects_the_next_weapon()
	{
		Start();
		Driver.Press("DropWeapon");
		Driver.Step(2);
		// The dropped rifle appears as a Rigidbody whose name starts with Rifle pickup, thrown
		// forward past z 1.
		Rigidbody thrown = Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().First(b => b.name.StartsWith("Rifle pickup"));
		Assert.True(thrown.transform.position.z > 1f);
		Assert.False(player.weapons[1].hasWeapon);
		Assert.Equal(2, player.currentWeapon);
		// A second drop leaves the pistol owned and still selected.
		Driver.Press("DropWeapon");
		Driver.Step(2);
		Assert.Equal(2, player.currentWeapon);
		Assert.True(player.weapons[2].hasWeapon);
	}

	[Fact]
	public void P8_down_sight_zooms_the_scope_shows_and_release_restores()
	{
		Start();
		Camera cam = Camera.main;
		float fov = cam.fieldOfView;
		FPSCamera fpsCam = cam.GetComponent<FPSCamera>();
		// Zoom held for 60 frames reaches zoomFOV, and 60 frames after release the starting field
		// of view is back.
		Driver.Hold("Zoom", 60);
		Driver.Step(60);
		Assert.Equal(fpsCam.zoomFOV, cam.fieldOfView, 0);
		Driver.Step(60);
		Assert.Equal(fov, cam.fieldOfView, 0);
		Driver.Press("SwitchWeapon");
		Driver.Step(40);
		// Fire2 held on the scoped rifle enters the scope, setting scopeFOV exactly and drawing
		// the Scope texture, and both are undone once it is released.
		Driver.Hold("Fire2", 120);
		Driver.Step(120);
		UniversalGun scope = Gun("Rifle scope");
		Assert.True(scope.inScope);
		Assert.Equal(scope.scopeFOV, cam.fieldOfView);
		Assert.Contains("guitexture <Scope>", Driver.ScreenDump());
		Driver.Step(60);
		Assert.False(scope.inScope);
		Assert.Equal(fov, cam.fieldOfView, 0);
		Assert.DoesNotContain("<Scope>", Driver.ScreenDump());
	}

	/// <summary>
	/// Counts the OnFootStrike and FootPrint messages that reach the player root, so the test can
	/// see footsteps.
	/// </summary>
	class Steps : MonoBehaviour
	{
		public int strikes, prints;
		void OnFootStrike() { strikes++; }
		void FootPrint(Transform foot) { prints++; }
	}

	[Fact]
	public void P9_walk_run_and_stand_clips_cross_fade_with_head_bob_and_steps()
	{
		Start();
		Steps steps = root.AddComponent<Steps>();
		Animation mesh = anim.animatedMesh;
		Transform head = root.GetComponentInChildren<FPSCamera>().headBobObject;
		Driver.Press("DownSight");
		Driver.SetAxis("Vertical", 1f);
		Driver.Step(30);
		Assert.True(mesh.IsPlaying("run1"));
		Assert.NotEqual(Vector3.zero, head.localPosition);
		Driver.Hold("left shift", 30);
		Driver.Step(30);
		Assert.True(mesh.IsPlaying("walk1"));
		// Each strike leaves one footprint, and the 60 frames of running and walking give at least
		// two strikes.
		Assert.True(steps.strikes >= 2 && steps.prints == steps.strikes);
		Assert.Contains("step concrete", Driver.Played);   // the rig's FootPrints, by the floor's tag
		Driver.SetAxis("Vertical", 0f);
		Driver.Step(30);
		Assert.True(mesh.IsPlaying("stand1"));
		// Standing still stops the head bob, and the head returns to its rest position.
		Assert.Equal(Vector3.zero, head.localPosition);
	}

	[Fact]
	public void P10_damage_pains_regenerates_and_drowning_follows_the_oxygen()
	{
		Start();
		player.ApplyDamage(10f);
		Assert.Equal(90f, player.playerHealth.hitPoints);
		Assert.Contains("pain little", Driver.Played);
		player.ApplyDamage(5f);
		// A second small hit right after the first does not play the little pain sound again.
		Assert.Single(Driver.Played, "pain little");
		// 80 frames are 1.6 s, and going from 85 to 88.2 is 2 points per second of regeneration.
		Driver.Step(80);
		Assert.Equal(88.2f, player.playerHealth.hitPoints, 1);
		player.ApplyDamage(30f);
		Assert.Contains("pain big", Driver.Played);
		// This spot is under water, and after 50 frames (1 s) the oxygen is down from 100 to 95.
		Place(new Vector3(15f, -6f, -16f));
		Driver.Step(50);
		Assert.True(anim.underWater);
		Assert.Equal(95f, player.playerHealth.oxigenAmount, 0);
		// With the oxygen almost gone, the next second costs oxigenSpeed hit points and plays a
		// gasp.
		player.playerHealth.oxigenAmount = 0.01f;
		float before = player.playerHealth.hitPoints;
		Driver.Step(50);
		Assert.Equal(before - player.playerHealth.oxigenSpeed, player.playerHealth.hitPoints, 0);
		Assert.Contains("gasp little", Driver.Played);
	}

	[Fact]
	public void P11_death_hides_counts_and_respawns_with_only_the_current_gun_active()
	{
		Start();
		int deaths = GameStatus.playerDeaths;
		root.transform.position = new Vector3(5f, 0f, 10f);
		player.ApplyDamage(150f);
		Driver.Step(2);
		Assert.True(player.isDead);
		Assert.Equal("Dead camera", Camera.main.name);
		// Dying costs one of the five lives, and damage taken while dead costs no more.
		Assert.Equal(4, player.playerHealth.lives);
		Assert.Equal(deaths + 1, GameStatus.playerDeaths);
		player.ApplyDamage(10f);
		Assert.Equal(4, player.playerHealth.lives);
		// deadTime / 0.02 / 0.25 frames plus 20 cover the wait before respawn; a deadTime of 2
		// gives 420 frames.
		Driver.Step((int)(player.playerHealth.deadTime / 0.02f / 0.25f) + 20);
		Assert.False(player.isDead);
		Assert.Equal(100f, player.playerHealth.hitPoints);
		// On respawn the player is at the current respawn point with full health, and only the
		// rifle is shown.
		Assert.Equal(Respawn.currentRespawn.transform.position, root.transform.position);
		Assert.True(Gun("Rifle").gameObject.active);
		Assert.False(Gun("Pistol").gameObject.active);
		Assert.False(Gun("Rifle scope").gameObject.active);
	}

	[Fact]
	public void P11_no_lives_left_loads_game_over()
	{
		Start();
		// With one life left, the fatal hit leads to the GameOver scene within 200 frames.
		player.playerHealth.lives = 1;
		player.ApplyDamage(200f);
		Driver.Step(200);
		Assert.Equal("GameOver", Application.loadedLevelName);
	}

	[Fact]
	public void P12_hud_shows_health_lives_ammo_counts_and_keys()
	{
		Start();
		GameStatus.enemiesOnLevel = 3;
		GameStatus.enemiesKilled = 1;
		GameStatus.itemsOnLevel = 2;
		GameStatus.itemsFound = 0;
		// Half the health is drawn as a bar 100 wide.
		player.ApplyDamage(50f);
		// The first Fire1 press only aims, and the one-frame hold fires a single shot, leaving 29
		// bullets and 4 clips.
		Driver.Press("Fire1");
		Driver.Step(3);
		Driver.Hold("Fire1", 1);
		Driver.Step(1);
		PlayerGUI gui = player.playerGUI;
		Assert.Equal(100f, gui.healthGUI.pixelInset.width, 0);
		Assert.Equal("5", gui.livesGUI.text);
		Assert.Equal("29", gui.bulletsLeftGUI.text);
		Assert.Equal("4", gui.clipsGUI.text);
		// Items and enemies read found*total and killed*total.
		Assert.Equal("0*2", gui.itemsGUI.text);
		Assert.Equal("Enemies: 1*3", gui.enemiesGUI.text);
	}

	[Fact]
	public void P13_ladder_climbs_and_leaves_at_the_top()
	{
		Start();
		Ladder ladder = Object.FindObjectOfType(typeof(Ladder)) as Ladder;
		Transform lad = GameObject.FindWithTag("Ladder").transform;
		// Stands the player on the ground at the ladder's x and z, 0.05 in front along z, which
		// starts the climb.
		Place(lad.position + new Vector3(0f, -lad.position.y, 0.05f));
		CharacterMotor cm = root.GetComponent<CharacterMotor>();
		Driver.Step(2);
		Assert.True(cm.ladderClimbing);
		// Crouch is ignored while climbing, and 30 frames of climbing reach the top, where
		// climbing ends and ladderTop is shown.
		Driver.Press("Crouch");
		Driver.SetAxis("Vertical", 1f);
		Driver.Step(30);
		Assert.Equal(2f, controller.height);
		Assert.False(cm.ladderClimbing);
		Assert.True(ladder.ladderTop.active);
		Driver.Step(12);
		// 12 more frames carry the player over the top, above 2.9 and past the ladder along z.
		Assert.True(root.transform.position.y > 2.9f && root.transform.position.z > lad.position.z);
		Driver.SetAxis("Vertical", 0f);
		Driver.Step(60);
		// Standing still for 60 frames hides ladderTop again.
		Assert.False(ladder.ladderTop.active);
	}

	[Fact]
	public void P14_move_player_walks_to_the_point_and_bomb_defuse_crouches()
	{
		Start();
		Vector3 to = new Vector3(6f, 0f, 4f);
		// MovePlayer runs as a coroutine on the FPSAnimation, and 100 frames (2 s) bring the
		// player within 2 of the point.
		anim.StartCoroutine(anim.MovePlayer(to, 0.5f));
		Driver.Step(100);
		Assert.True(Vector3.Distance(root.transform.position, to) < 2f);
		// During the 2 s defuse the player crouches, stays busy and hides the rifle, and 150
		// frames in all see it finish.
		anim.StartCoroutine(anim.DeactivateBomb(2f));
		Driver.Step(40);
		Assert.True(anim.crouch && FPSAnimation.busy);
		Assert.False(Gun("Rifle").gameObject.active);
		Driver.Step(110);
		Assert.False(anim.crouch || FPSAnimation.busy);
		Assert.True(Gun("Rifle").gameObject.active);
	}

	[Fact]
	public void P15_walking_into_a_crate_pushes_it_unless_it_is_kinematic()
	{
		Start();
		Rigidbody crate = GameObject.Find("Crate").rigidbody;
		Vector3 from = crate.position;
		crate.isKinematic = true;
		// The player starts 2 behind the crate and 0.5 lower, and a kinematic crate stays exactly
		// where it was.
		Place(from + new Vector3(0f, -0.5f, -2f));
		Driver.SetAxis("Vertical", 1f);
		Driver.Step(20);
		Assert.Equal(from, crate.position);
		crate.isKinematic = false;
		Place(from + new Vector3(0f, -0.5f, -2f));
		// Once the crate is no longer kinematic, 40 frames of walking push it more than 1 along z.
		Driver.Step(40);
		Assert.True(crate.position.z > from.z + 1f);
	}

	[Fact]
	public void P16_radar_shows_enemies_within_range()
	{
		Start();
		// With fading off and the radar on, the enemy about 7 away shows as an icon and the one 70
		// away does not.
		GameStatus.fade = false;
		GameStatus.showRadar = true;
		GameObject enemy = (GameObject)Object.Instantiate(Rigs.Enemy("Radar enemy"), new Vector3(5f, 0f, 5f), Quaternion.identity);
		Object.Instantiate(Rigs.Enemy("Far enemy"), new Vector3(0f, 0f, 70f), Quaternion.identity);
		Driver.Step(60);
		Assert.Equal(1, Driver.ScreenDump().Split('\n').Count(l => l.Contains("<Enemy icon>")));
	}

	[Fact]
	public void P17_crosshair_blooms_while_moving_and_shrinks_at_rest()
	{
		Start();
		GUITexture cross = player.playerGUI.crosshairGUI;
		CrosshairAnimator bloom = cross.GetComponent<CrosshairAnimator>();
		// The crosshair grows from minSize to maxSize within 50 frames of walking and shrinks back
		// within 50 frames at rest.
		Assert.Equal(bloom.minSize, cross.pixelInset.width, 0);
		Driver.SetAxis("Vertical", 1f);
		Driver.Step(50);
		Assert.Equal(bloom.maxSize, cross.pixelInset.width, 0);
		Driver.SetAxis("Vertical", 0f);
		Driver.Step(50);
		Assert.Equal(bloom.minSize, cross.pixelInset.width, 0);
	}
}
