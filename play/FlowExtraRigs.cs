// Game-flow extras beside Rigs: a level's intro (camera shot or movie), the intro-only level, the background music,
// the player's voice, closets, a level gate and a radio.
using UnityEngine;

public static class FlowExtraRigs
{
	// A camera shot of the given length at the level's start; escape, return or Action skips it.
	public static GameObject IntroShot(LevelStatus level, Vector3 position, float time)
	{
		GameObject cam = new GameObject("Intro camera");
		cam.transform.position = position;
		cam.AddComponent<Camera>();
		level.intro.introType = IntroType.IntroCamera;
		level.intro.introCamera = cam;
		level.intro.introTime = time;
		return cam;
	}

	// A movie with its sound track at the level's start; it lasts as long as the movie.
	public static MovieTexture IntroMovie(LevelStatus level, float length)
	{
		level.intro.introType = IntroType.IntroMovie;
		level.intro.introMovie = new MovieTexture("Intro movie", length, new AudioClip("intro movie sound", length));
		return level.intro.introMovie;
	}

	// The intro-only level shown before the start menu: no GameStatus yet, a camera shot, then a progress label and
	// a fade into introNextLevel.
	public static LevelStatus IntroLevel(float time)
	{
		LevelStatus level = new GameObject("LevelStatus").AddComponent<LevelStatus>();
		level.intro.isIntroLevel = true;
		level.intro.introNextLevel = "StartMenu";
		IntroShot(level, new Vector3(0f, 10f, -20f), time);
		return level;
	}

	// Calm and fight music on two looping sources, cross-faded by BackgroundMusic.
	public static BackgroundMusic Music()
	{
		GameObject go = new GameObject("Music");
		BackgroundMusic music = go.AddComponent<BackgroundMusic>();
		music.backMusic = new AudioClip[] { new AudioClip("calm music", 60f) };
		music.fightMusic = new AudioClip[] { new AudioClip("fight music", 60f) };
		music.backMusicSource = Source(go.transform, "Calm music");
		music.fightMusicSource = Source(go.transform, "Fight music");
		return music;
	}

	static AudioSource Source(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		AudioSource source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		return source;
	}

	// The player's voice lines (spoken through the player's AudioSource).
	public static PlayerSpeech Speech(GameObject player)
	{
		PlayerSpeech speech = player.AddComponent<PlayerSpeech>();
		speech.atLevelStartSound = Voices("voice: let's go");
		speech.noKeySound = Voices("voice: need a key");
		speech.getHealthSound = Voices("voice: better");
		speech.getItemSound = Voices("voice: first item", "voice: second item");
		speech.enemyDetectionSound = Voices("voice: contact");
		speech.currEnemyDeadSound = Voices("voice: got him");
		speech.enemyDeadSound = Voices("voice: one down");
		speech.triggeredSound = Voices("voice: door ahead");
		speech.conversationSound = Voices("voice: ready?", "voice: all clear?");   // the friend answers the same index (AiRigs.Friend)
		speech.layerMask = Physics.DefaultRaycastLayers;
		return speech;
	}

	static AudioClip[] Voices(params string[] names)
	{
		AudioClip[] clips = new AudioClip[names.Length];
		for (int i = 0; i < names.Length; i++)
			clips[i] = new AudioClip(names[i], 1f);
		return clips;
	}

	// A trigger box that makes the player say triggeredSound[index] (once).
	public static PlayerSpeechTrigger SpeechTrigger(Vector3 center, Vector3 size, int index)
	{
		PlayerSpeechTrigger trigger = Rigs.Box("Speech trigger", center, size, true).AddComponent<PlayerSpeechTrigger>();
		trigger.soundIndex = index;
		return trigger;
	}

	// A closet 3 m wide and 3 m deep on the +z side of front, walled on three sides; its open side takes a door or a gate.
	public static void Closet(Vector3 front)
	{
		Rigs.Box("Closet wall", front + new Vector3(-1.65f, 1.5f, 1.5f), new Vector3(0.3f, 3f, 3f), false);
		Rigs.Box("Closet wall", front + new Vector3(1.65f, 1.5f, 1.5f), new Vector3(0.3f, 3f, 3f), false);
		Rigs.Box("Closet wall", front + new Vector3(0f, 1.5f, 3.15f), new Vector3(3.6f, 3f, 0.3f), false);
	}

	// The level's gate (LevelStatus.gate) at front: a 3 m box that hides, with a sound and a moment's camera shot from
	// cameraPosition, once its condition is met.
	public static GameObject Gate(LevelStatus level, GateType type, Vector3 front, Vector3 cameraPosition)
	{
		GameObject gate = Rigs.Box("Gate", front + new Vector3(0f, 1.5f, 0f), new Vector3(3f, 3f, 0.3f), false);
		GameObject cam = new GameObject("Gate camera");
		cam.transform.position = cameraPosition;
		cam.transform.LookAt(gate.transform.position);
		cam.AddComponent<Camera>();
		level.gate.gateType = type;
		level.gate.gateObject = gate;
		level.gate.gateCamera = cam;
		level.gate.gateSound = new AudioClip("gate open", 1f);
		return gate;
	}

	// A radio (a designer trigger): Action beside it plays its message once.
	public static Trigger Radio(Vector3 position)
	{
		Trigger trigger = Rigs.TriggerAt(position, new Vector3(0.5f, 0.5f, 0.5f), TriggerType.ActionKey, ActionType.PlayAudio, "");
		trigger.name = "Radio";
		Rigs.Audio(trigger.gameObject, new AudioClip("radio: message", 3f));
		return trigger;
	}
}
