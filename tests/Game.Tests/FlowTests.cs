// Game flow and menus (F1–F12): start menu, loading, level goals and completion, score, game over, pause,
// saved progress, key-card doors and triggers, in the start program's scenes or small scenes built from its rigs.
using UnityEngine;
using Xunit;

public class FlowTests : SceneTest
{
	/// <summary>
	/// The lookup runs on each use, so after a scene load it returns that scene's instance, or null
	/// if the scene has none.
	/// </summary>
	static Player Player { get { return (Player)Object.FindObjectOfType(typeof(Player)); } }
	static GameStatus Game { get { return (GameStatus)Object.FindObjectOfType(typeof(GameStatus)); } }

	/// <summary>
	/// Steps two frames after the click so that assertions see the click's result.
	/// </summary>
	static void Click(string text) { Driver.Click(text); Driver.Step(2); }

	/// <summary>
	/// Teleports the player instead of walking it, then steps three frames so that pickups,
	/// triggers and doors at the new spot take effect.
	/// </summary>
	static void Walk(Vector3 to) { Player.transform.position = to; Driver.Step(3); }

	// A floor, the first-person player at the origin, what the test adds, an exit gateway and the level's goal.
	static LevelStatus Mini(bool killAll, bool findAll, System.Action more)
	{
		// Set inside the build callback, so it only has a value once BuildScene has run the
		// lambda.
		LevelStatus level = null;
		Driver.BuildScene(() => {
			Rigs.Game();
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(80f, 1f, 80f), false);
			Rigs.FpsPlayer(Vector3.zero);
			// The test's own objects are built after the player and before the gateway and goal,
			// so they already exist when Rigs.Level runs.
			more();
			GameObject gateway = Rigs.Box("Exit gateway", new Vector3(0f, 1.5f, 20f), new Vector3(10f, 3f, 0.3f), false);
			// The goal at z 25 lies beyond the gateway at z 20, and the gateway is the object the
			// level removes once its requirements are met.
			level = Rigs.Level("Mini", killAll, findAll, Rigs.Goal(new Vector3(0f, 0f, 25f)), gateway);
		});
		// Two frames let the level's start-up run, so counts such as enemiesOnLevel are set before
		// the caller asserts.
		Driver.Step(2);
		return level;
	}

	[Fact]
	public void F1_F2_F7_F8_load_levels_unlocks_by_progress_and_the_flow_returns_to_the_start_menu()
	{
		Driver.LoadScene("StartMenu");
		Driver.Step(1);
		Assert.Contains("label \"Shooter\"", Driver.ScreenDump());
		Click("Load Levels");
		// The Level02 entry is listed with its thumbnail even while it is still locked.
		Assert.Contains("label \"Level 02 - Exit\" <Level02 thumbnail>", Driver.ScreenDump());
		Click("Level 02 - Exit");   // locked: Level01 not done yet
		Assert.Equal("StartMenu", Application.loadedLevelName);
		// Marking Level01 done in PlayerPrefs unlocks Level02, and the total score of 999 shows
		// that starting a level from the list resets it to 0.
		PlayerPrefs.SetInt("Level01", 1);
		GameStatus.totalScore = 999;
		Driver.Step(1);
		Click("Level 02 - Exit");
		Assert.Contains("Loaded 100%", Driver.ScreenDump());
		Assert.Equal(0, GameStatus.totalScore);
		Driver.Step(80);
		Assert.Equal("Level02", Application.loadedLevelName);
		Assert.True(Screen.lockCursor);
		// Level02's goal is reached at z 10, and the 200 frames cover the wait before the Score
		// scene loads.
		Walk(new Vector3(0f, 0f, 10f));
		Driver.Step(200);
		Assert.Equal("Score", Application.loadedLevelName);
		Assert.Contains("Level Time:", Driver.ScreenDump());
		Assert.Equal(1, PlayerPrefs.GetInt("Level02"));
		Driver.Press("space");
		Driver.Step(100);
		Assert.Equal("GameOver", Application.loadedLevelName);
		Assert.Contains("label \"Game Over\"", Driver.ScreenDump());
		GameStatus before = Game;
		Driver.Press("space");
		Driver.Step(3);
		Assert.Equal("StartMenu", Application.loadedLevelName);
		// A destroyed Unity object converts to false, so the finished run's GameStatus did not
		// survive the return to the menu.
		Assert.False(before);
		Assert.Contains("button \"New Game\"", Driver.ScreenDump());
	}

	[Fact]
	public void F1_options_and_credits_set_the_statics_and_back_returns()
	{
		Driver.LoadScene("StartMenu");
		Driver.Step(1);
		// Known starting values for statics that the options change, with combinedControls true so
		// the click can be seen to clear it.
		GameStatus.combinedControls = true;
		GameStatus.mouseSensitivityX = 4f;
		Click("Options");
		Assert.DoesNotContain("Show Radar", Driver.ScreenDump());   // showRadarMenu is off
		Click("Show Radar");
		Click("Combined Controls");
		Click("Mouse X +");
		Click("Fullscreen");
		Click("High");
		Assert.False(GameStatus.combinedControls);
		// One click on Mouse X + raises the sensitivity from 4 to 4.5.
		Assert.Equal(4.5f, GameStatus.mouseSensitivityX);
		Assert.True(Screen.fullScreen && GameStatus.fullscreenMode);
		// Going fullscreen records the current resolution, 1024 wide here, in savedRes.
		Assert.Equal(1024, GameStatus.savedRes.width);
		Assert.Equal((int)Quality.High, Shader.globalMaximumLOD);
		GameStatus.combinedControls = true;   // statics outlive the test
		GameStatus.mouseSensitivityX = 4f;
		// A second Fullscreen click is expected to bring the screen back to the saved 1024 width.
		Click("Fullscreen");
		Assert.Equal(1024, Screen.width);
		Click("Back");
		Click("Credits");
		Assert.Contains("label \"Controls:\" <Credit icon 2>", Driver.ScreenDump());
		Click("Back");
		// Quit is checked through Driver.QuitRequested, not by the process ending.
		Click("Quit");
		Assert.True(Driver.QuitRequested);
	}

	[Fact]
	public void F3_level_start_counts_enemies_bosses_and_items_in_spawns_and_pickups()
	{
		Mini(true, true, () => {
			// Two soldiers from one spawn point give enemiesOnLevel 2.
			Rigs.EnemySpawn(new Vector3(0f, 0f, 60f), Rigs.Enemy("Soldier"), 2, 1f);
			GameObject boss = Rigs.Enemy("Boss");
			// With isEnemy cleared and isBoss set, the boss counts in bossesOnLevel only.
			boss.GetComponent<CharacterDamage>().isEnemy = false;
			boss.GetComponent<CharacterDamage>().isBoss = true;
			Rigs.EnemySpawn(new Vector3(10f, 0f, 60f), boss, 1, 1f);
			GameObject crate = new GameObject("Crate");   // no damage script: not counted
			Driver.MarkPrefab(crate);
			Rigs.EnemySpawn(new Vector3(-10f, 0f, 60f), crate, 5, 1f);
			Rigs.PickupAt(PickupType.Item, new Vector3(5f, 0.5f, 5f), 1);
			// A health pickup is not an item, so itemsOnLevel stays 1.
			Rigs.PickupAt(PickupType.Health, new Vector3(-5f, 0.5f, 5f), 10);
		});
		Assert.Equal(2, GameStatus.enemiesOnLevel);
		Assert.Equal(1, GameStatus.bossesOnLevel);
		Assert.Equal(1, GameStatus.itemsOnLevel);
		// The HUD reads killed*total, here 0 of 2 enemies.
		Assert.Contains("guitext \"Enemies: 0*2\"", Driver.ScreenDump());
	}

	[Fact]
	public void F4_F5_items_unlock_the_exit_then_the_goal_completes_the_level()
	{
		// killAll is off and findAll is on, so only the two items stand between the player and the
		// exit.
		LevelStatus level = Mini(false, true, () => {
			Rigs.PickupAt(PickupType.Item, new Vector3(5f, 0.5f, 5f), 1);
			Rigs.PickupAt(PickupType.Item, new Vector3(-5f, 0.5f, 5f), 1);
			Rigs.Goal(new Vector3(10f, 0f, 10f));   // a second goal that LevelStatus does not hide
		});
		// The level's goal starts hidden while items are still missing.
		Assert.False(level.levelGoal.active);
		Walk(new Vector3(10f, 0f, 10f));
		Assert.Contains("guitext \"Not all items were found yet\"", Driver.ScreenDump());
		new GameObject("Stray ball").AddComponent<SphereCollider>();   // not the player: nothing
		Walk(new Vector3(5f, 0f, 5f));
		Assert.Equal(1, GameStatus.itemsFound);
		// After one of the two items the gateway is still in place.
		Assert.True(GameObject.Find("Exit gateway").active);
		Walk(new Vector3(-5f, 0f, 5f));
		// GameObject.Find skips inactive objects, so null means the gateway was removed or
		// deactivated once the second item was found.
		Assert.Null(GameObject.Find("Exit gateway"));
		Assert.True(level.levelGoal.active);
		Assert.Contains("exit unlocked", Driver.Played);
		Assert.Contains("guitext \"Exit Unlocked\"", Driver.ScreenDump());
		Walk(new Vector3(0f, 0f, 25f));
		Assert.Contains("guitext \"Level Completed\"", Driver.ScreenDump());
		// 150 frames cover the wait between completion and loading the Score scene.
		Driver.Step(150);
		Assert.Equal("Score", Application.loadedLevelName);
	}

	[Fact]
	public void F4_a_level_without_requirements_shows_its_goal_at_once()
	{
		LevelStatus level = Mini(false, false, () => { });
		Assert.True(level.levelGoal.active);
		Walk(new Vector3(0f, 0f, 25f));
		Assert.Contains("guitext \"Level Completed\"", Driver.ScreenDump());
	}

	[Theory]
	[InlineData(GateType.AllItemsFound)]
	[InlineData(GateType.AllDoorsOpened)]
	[InlineData(GateType.GateOff)]
	public void F4_a_gate_opens_when_its_condition_is_met(GateType type)
	{
		GameObject gate = null;
		LevelStatus level = Mini(true, false, () => {
			// The soldier is never killed, so no gate type here can depend on killing.
			Rigs.EnemySpawn(new Vector3(0f, 0f, 60f), Rigs.Enemy("Soldier"), 1, 1f);
			Rigs.PickupAt(PickupType.Item, new Vector3(5f, 0.5f, 5f), 1);
			gate = Rigs.Box("Gate", new Vector3(0f, 1.5f, 10f), new Vector3(4f, 3f, 0.3f), false);
		});
		// The gate is set up after the build and given two frames, so it starts closed (active)
		// whatever its type.
		level.gate.gateType = type;
		level.gate.gateObject = gate;
		Driver.Step(2);
		Assert.True(gate.active);
		// Picking up the only item meets AllItemsFound, and two of the three keys do not yet meet
		// AllDoorsOpened.
		Walk(new Vector3(5f, 0f, 5f));
		Player.firstKeyUsed = Player.secondKeyUsed = true;   // one key short
		Driver.Step(2);
		// AllItemsFound has opened by now, while AllDoorsOpened and GateOff stay active.
		Assert.Equal(type != GateType.AllItemsFound, gate.active);
		Player.thirdKeyUsed = true;
		Driver.Step(2);
		// With all three keys AllDoorsOpened opens as well, and only GateOff is still closed.
		Assert.Equal(type == GateType.GateOff, gate.active);
	}

	[Fact]
	public void F3_F5_score_totals_and_the_player_are_saved_for_the_next_level_and_restored()
	{
		Driver.LoadScene("Level02");
		Driver.Step(2);
		Assert.Equal(100f, Player.playerHealth.hitPoints);   // nothing saved yet: defaults stay
		Driver.LoadScene("Level01");
		Driver.Step(2);
		// The total score starts from zero, so the totals checked below come only from this level.
		Game.ResetTotalScore();
		Player.playerHealth.hitPoints = 42f;
		Player.weapons[1].weapon.clips = 1;
		GameStatus.playerDeaths = 2;
		GameStatus.enemiesKilled = GameStatus.enemiesOnLevel;   // all 4 killed: 400, divided by 1 + 2 deaths
		Game.GetScore(Player);
		// 400 / 3 is about 133.3; multiplying by levelTime and dividing by 100000 takes the
		// elapsed time out of the check, and the range allows for rounding.
		Assert.InRange(GameStatus.levelScore * GameStatus.levelTime / 100000f, 132.5f, 134f);
		Assert.Equal(1, PlayerPrefs.GetInt("Level01"));
		// GetScore writes the completion flag and the player's state to PlayerPrefs, and the next
		// level reads them back.
		Assert.Equal(2, PlayerPrefs.GetInt("1totalPlayerDeaths"));
		Assert.Equal(1, PlayerPrefs.GetInt("1clips1"));
		Driver.LoadScene("Level02");
		Driver.Step(2);
		Assert.InRange(Player.playerHealth.hitPoints, 42f, 43f);   // then it regenerates
		// Deaths carry over into totalPlayerDeaths, while the per-level count starts again at 0.
		Assert.Equal(2, GameStatus.totalPlayerDeaths);
		Assert.Equal(0, GameStatus.playerDeaths);
		Assert.Equal(1, Driver.Menu("Delete All Saved Games"));   // F10, from the inspector's context menu
		Assert.False(PlayerPrefs.HasKey("Level01") || PlayerPrefs.HasKey("1hitPoints") || PlayerPrefs.HasKey("1clips1"));
	}

	[Fact]
	public void F9_pause_button_and_escape_toggle_the_in_game_menu()
	{
		Driver.LoadScene("Level01");
		Driver.Step(2);
		Assert.True(Screen.lockCursor);
		// A disabled component with EnableWhenPaused aimed at it shows whether pausing enables
		// such targets and resuming disables them again.
		FramesPerSecond effect = new GameObject("Pause effect").AddComponent<FramesPerSecond>();
		effect.enabled = false;
		effect.gameObject.AddComponent<EnableWhenPaused>().target = effect;
		Click("Pause menu");
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Screen.lockCursor);
		Assert.True(effect.enabled);
		Assert.True(Camera.main.GetComponent<PauseMenuEffect>().enabled);   // the camera's pause filter
		string screen = Driver.ScreenDump();
		// The in-game menu is a background box at (332,324), 360 by 120, and the HUD's enemy
		// counter is hidden while paused.
		Assert.Contains("box \"\" (332,324,360,120) style=background", screen);
		Assert.Contains("button <Standing>", screen);
		Assert.DoesNotContain("guitext \"Enemies", screen);
		// The stance button toggles crouch, Auto fire sets weapon 1 to single shots and Primary
		// selects weapon 3.
		Click("Standing");
		Assert.True(Player.fpsAnim.crouch);
		Click("Auto fire");
		Assert.Equal(BurstMode.Single, Player.weapons[1].weapon.burstMode);
		Click("Primary");
		Assert.Equal(3, Player.currentWeapon);
		// Escape resumes the game: time scale back to 1, cursor locked, pause effects off and the
		// HUD shown again.
		Driver.Press("escape");
		Driver.Step(2);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Screen.lockCursor);
		Assert.False(effect.enabled);
		Assert.False(Camera.main.GetComponent<PauseMenuEffect>().enabled);
		Assert.Contains("guitext \"Enemies", Driver.ScreenDump());
		Driver.LoadScene("Score");   // not a level: escape does not pause
		Driver.Press("escape");
		Driver.Step(2);
		Assert.Equal(1f, Time.timeScale);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void F12_a_key_card_door_opens_only_with_its_card(bool withCard)
	{
		KeyOpensDoor door = null;
		Mini(false, false, () => {
			// The door takes FirstKey, which the messages call the blue access card; the card, if
			// placed, lies at z 4 on the way to the door at z 10.
			door = Rigs.KeyDoor(new Vector3(0f, 0f, 10f), KeyType.FirstKey);
			if (withCard)
				Rigs.PickupAt(PickupType.FirstKey, new Vector3(0f, 0.5f, 4f), 1);
		});
		Rigidbody stray = new GameObject("Stray crate").AddComponent<Rigidbody>();   // not the player: nothing
		stray.gameObject.AddComponent<BoxCollider>();
		// The crate rests just in front of the door, so a body that is not the player is seen not
		// to open it.
		stray.transform.position = new Vector3(0f, 1f, 9f);
		Driver.Step(3);
		Walk(new Vector3(0f, 0f, 4f));
		// From z 8.5 the door at z 10 is in reach, and the 40 frames let it respond.
		Walk(new Vector3(0f, 0f, 8.5f));
		Driver.Step(40);
		Assert.Equal(withCard, Player.firstKeyUsed);
		Assert.Equal(!withCard, door.doorObject.active);
		Assert.Contains(withCard ? "Blue access card used" : "Blue access card required", Driver.ScreenDump());
		Assert.Contains(withCard ? "card used" : "door locked", Driver.Played);
	}

	// Level01: the yellow card opens the west closet with the red card, which opens the east closet; with the blue door
	// open too, the gate opens, shown by its camera for a moment; the radio plays on Action beside it.
	[Fact]
	public void F4_F11_F12_Level01_gate_opens_after_the_three_doors_and_the_radio_plays_on_action()
	{
		Driver.LoadScene("Level01");
		Driver.Step(2);
		// The stops are visited in order, and each Walk's three frames let the card or door there
		// take effect before the next stop.
		foreach (Vector3 at in new[] { new Vector3(-13f, 0f, 15f), new Vector3(-13f, 0f, 25.5f), new Vector3(12.5f, 0f, 14f),
			new Vector3(-13f, 0f, 22.5f), new Vector3(0f, 0f, 15f) })
			Walk(at);
		Assert.True(Player.secondKeyUsed && Player.thirdKeyUsed && GameObject.Find("Gate").active);
		// Coming to the gate at z 27.5 opens it and switches the main camera to the gate camera.
		Walk(new Vector3(0f, 0f, 27.5f));
		Assert.Equal("Gate camera", Camera.main.name);
		Assert.Null(GameObject.Find("Gate"));
		Assert.Contains("gate open", Driver.Played);
		// After 110 frames the view is back on the player's own camera.
		Driver.Step(110);
		Assert.Equal("Camera", Camera.main.name);
		Walk(new Vector3(-11f, 0f, 12f));
		Driver.Press("Action");
		Driver.Step(2);
		Assert.Contains("radio: message", Driver.Played);
	}

	[Theory]
	[InlineData(TriggerType.OnCollide)]
	[InlineData(TriggerType.ActionKey)]
	[InlineData(TriggerType.ItemFound)]
	[InlineData(TriggerType.PlayerHasFirstKey)]
	public void F11_a_trigger_acts_once_in_its_activation_mode(TriggerType type)
	{
		Trigger trigger = null;
		Mini(false, false, () => {
			// The trigger box is 4 by 2 by 1 around (0,1,5), spanning z 4.5 to 5.5; the item at x
			// -8 and the first key at x 8 lie away from it.
			trigger = Rigs.TriggerAt(new Vector3(0f, 1f, 5f), new Vector3(4f, 2f, 1f), type, ActionType.InfoText, "Triggered");
			Rigs.PickupAt(PickupType.Item, new Vector3(-8f, 0.5f, 0f), 1);
			Rigs.PickupAt(PickupType.FirstKey, new Vector3(8f, 0.5f, 0f), 1);
		});
		Driver.Press("Action");   // too far from an action-key trigger: nothing
		Driver.Step(3);
		Assert.DoesNotContain("Triggered", Driver.ScreenDump());
		if (type == TriggerType.OnCollide) Walk(new Vector3(0f, 0f, 5f));
		// At z 4 the player is just outside the box but within reach of it, so only the Action
		// press sets off this trigger.
		if (type == TriggerType.ActionKey) { Walk(new Vector3(0f, 0f, 4f)); Driver.Press("Action"); Driver.Step(2); }
		if (type == TriggerType.ItemFound) Walk(new Vector3(-8f, 0f, 0f));
		if (type == TriggerType.PlayerHasFirstKey) Walk(new Vector3(8f, 0f, 0f));
		// Each mode shows the same InfoText once its own condition is met.
		Assert.Contains("guitext \"Triggered\"", Driver.ScreenDump());
	}
}
