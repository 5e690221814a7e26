// Game flow extras (F6, F13, F15, F16): level intros and the intro-only level, a text GUIButton, the background
// music's calm/fight cross-fade and the player's voice, in the start program's scenes or small scenes built from its rigs.
using UnityEngine;
using Xunit;

public class FlowExtraTests : SceneTest
{
	static Player Player { get { return (Player)Object.FindObjectOfType(typeof(Player)); } }

	static void Walk(Vector3 to) { Player.transform.position = to; Driver.Step(3); }

	// A floor, the first-person player at the origin (with its voice), what the test adds and an open level.
	static LevelStatus Mini(System.Action<LevelStatus> more)
	{
		LevelStatus level = null;
		Driver.BuildScene(() => {
			Rigs.Game();
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(80f, 1f, 80f), false);
			FlowExtraRigs.Speech(Rigs.FpsPlayer(Vector3.zero));
			level = Rigs.Level("Mini", false, false, Rigs.Goal(new Vector3(0f, 0f, 30f)), null);
			more(level);
		});
		Driver.Step(2);
		return level;
	}

	[Fact]
	public void F6_the_intro_level_plays_its_shot_until_skipped_then_loads_the_start_menu()
	{
		Driver.LoadScene("Intro");
		Driver.Step(5);
		Assert.True(LevelStatus.introIsPlaying);
		Assert.Equal("Intro camera", Camera.main.name);
		Driver.Press("space");   // not a skip key: the shot goes on
		Driver.Step(2);
		Assert.True(LevelStatus.introIsPlaying);
		Driver.Press("return");
		Driver.Step(1);
		Assert.False(LevelStatus.introIsPlaying);
		Assert.Contains("label \"Loaded 100%\"", Driver.ScreenDump());
		Driver.Step(60);
		Assert.Equal("StartMenu", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(IntroType.IntroCamera)]
	[InlineData(IntroType.IntroMovie)]
	public void F6_a_level_intro_hides_the_game_until_skipped_or_over(IntroType type)
	{
		MovieTexture movie = null;
		Mini(level => {
			if (type == IntroType.IntroCamera) FlowExtraRigs.IntroShot(level, new Vector3(0f, 10f, -10f), 2f);
			else movie = FlowExtraRigs.IntroMovie(level, 1f);
		});
		Driver.Step(2);
		Assert.True(LevelStatus.introIsPlaying);
		string screen = Driver.ScreenDump();
		if (type == IntroType.IntroCamera)
		{
			Assert.Equal("Intro camera", Camera.main.name);
			Assert.DoesNotContain("<Health bar>", screen);
			Driver.Press("escape");   // skips the shot and does not pause the game
			Driver.Step(2);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal("Camera", Camera.main.name);
			Assert.Contains("<Health bar>", Driver.ScreenDump());
		}
		else
		{
			Assert.Contains("texture <Intro movie>", screen);
			Assert.Contains("intro movie sound", Driver.Played);
			Driver.Step(50);
			Assert.False(movie.isPlaying);
			Assert.Null(GameObject.Find("MovieAudioObject"));
		}
		Assert.False(LevelStatus.introIsPlaying);
	}

	[Fact]
	public void F13_a_text_button_shown_while_paused_sends_its_message_to_its_target()
	{
		Mini(level => {
			GUIButton resume = new GameObject("Resume button").AddComponent<GUIButton>();
			resume.text = "Resume";
			resume.showWhenPaused = true;
			resume.target = Object.FindObjectOfType(typeof(GameStatus)) is GameStatus g ? g.gameObject : null;
			GUIButton stray = new GameObject("Stray button").AddComponent<GUIButton>();
			stray.text = "Nowhere";   // no target: a click does nothing
		});
		Assert.DoesNotContain("\"Resume\"", Driver.ScreenDump());
		Driver.Click("Nowhere");
		Driver.Step(2);
		Assert.Equal(1f, Time.timeScale);
		Driver.Click("Pause menu");
		Driver.Step(2);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("button \"Resume\"", Driver.ScreenDump());
		Driver.Click("Resume");
		Driver.Step(2);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void F15_music_fades_to_fight_while_an_enemy_is_seen_and_back_to_calm_after()
	{
		BackgroundMusic music = null, silent = null;
		Mini(level => {
			music = FlowExtraRigs.Music();
			silent = new GameObject("Silent music").AddComponent<BackgroundMusic>();   // no sources: it turns itself off
		});
		AudioSource calm = music.backMusicSource, fight = music.fightMusicSource;
		Assert.False(silent.enabled);
		Assert.Contains(Driver.Log, line => line.Contains("No AudioSource was assigned for BackgroundMusic"));
		Driver.Step(110);   // after the level-start line, which the contact line would not interrupt
		Assert.True(calm.isPlaying && calm.volume > 0.05f);
		Assert.False(fight.isPlaying);
		GameObject enemy = Rigs.Box("Enemy", new Vector3(0f, 1f, 10f), Vector3.one, false);
		enemy.tag = "Enemy";
		Driver.Step(100);
		Assert.Contains("voice: contact", Driver.Played);
		Assert.True(fight.isPlaying && fight.volume > 0.05f);
		Assert.True(calm.volume < 0.5f);
		Time.timeScale = 0f;   // paused: the music pauses
		Driver.Step(1);
		Assert.False(fight.isPlaying);
		Time.timeScale = 1f;
		Object.Destroy(enemy);
		Driver.Step(150);
		Assert.Contains("voice: got him", Driver.Played);
		Assert.True(calm.isPlaying && calm.volume > 0.05f);
		Assert.True(fight.volume < 0.5f);
	}

	[Fact]
	public void F16_the_player_speaks_at_level_start_on_items_health_a_locked_door_and_a_speech_trigger_once()
	{
		Driver.LoadScene("Level01");
		Driver.Step(60);
		Assert.Contains("voice: let's go", Driver.Played);
		Walk(new Vector3(-4f, 0f, 10f));
		Driver.Step(60);
		Assert.Contains("voice: first item", Driver.Played);
		Player.playerHealth.hitPoints = 40f;
		Walk(new Vector3(3f, 0f, 6f));
		Driver.Step(60);
		Assert.Contains("voice: better", Driver.Played);
		Rigidbody stray = new GameObject("Stray crate").AddComponent<Rigidbody>();   // not the player: no voice
		stray.gameObject.AddComponent<BoxCollider>();
		stray.useGravity = false;
		stray.transform.position = new Vector3(5f, 1f, 26f);
		Driver.Step(5);
		Assert.DoesNotContain("voice: door ahead", Driver.Played);
		Walk(new Vector3(0f, 0f, 26f));
		Walk(new Vector3(0f, 0f, 23f));
		Driver.Step(60);
		Walk(new Vector3(0f, 0f, 26f));   // one use only
		Driver.Step(5);
		Assert.Single(Driver.Played.FindAll(s => s == "voice: door ahead"));
		Walk(new Vector3(0f, 0f, 28.5f));   // no card
		Driver.Step(60);
		Assert.Contains("voice: need a key", Driver.Played);
	}
}
