/*
 * Tracks a level's objectives and runs its scripted camera sequences. Awake gathers scene objects,
 * hides the sequence cameras, and writes enemy, boss and item totals into GameStatus's static
 * counters, taking them from spawners and pickups when the inspector values are zero. Update then
 * checks the objectives in a fixed order (enemies, items, doors, objects) and starts
 * UnlockLevelExit once all are met; separately, it opens a gate when that gate's own condition is
 * met. The intro, gate, unlock and completion coroutines all count down the one static
 * introDuration, which Update sets to zero when skip input arrives. ChangeCamera swaps the active
 * camera for each sequence, and OnGUI draws the intro movie and the streaming progress.
 */
using System;
using System.Collections;

[Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Level/Level Status")]
public class LevelStatus : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every LevelStatus; true only while an intro countdown runs, and
	/// Update blocks player input while it is set.
	/// </summary>
	public static bool introIsPlaying;
	/// <summary>
	/// Seconds left in whichever timed sequence is running. Intro, gate, unlock and completion
	/// sequences all count this one static down, so a skip press that zeroes it ends whichever loop
	/// is active.
	/// </summary>
	public static float introDuration;
	public string levelNameToShow;
	/// <summary>
	/// If left at 0 in the inspector, Awake replaces it with the spawner tally when that tally is
	/// positive; after Awake it holds the value written to GameStatus.
	/// </summary>
	public int enemiesOnLevel;
	public int bossesOnLevel;
	public int itemsNeeded;
	/// <summary>
	/// When all four need flags are false, Awake marks the level unlocked and shows the level goal
	/// at once.
	/// </summary>
	public bool needToKillAllEnemies;
	public bool needToFindAllItems;
	public bool needToOpenAllDoors;
	public bool needToDestroyObjects;
	/// <summary>
	/// An entry counts as destroyed once its reference compares equal to null, which is what Unity
	/// reports for a destroyed object.
	/// </summary>
	public UnityEngine.GameObject[] objectsToDestroy;
	public Intro intro;
	public Gate gate;
	public UnityEngine.GameObject exitGateway;
	public UnityEngine.GameObject unlockedGateCamera;
	public UnityEngine.AudioClip unlockedGateSound;
	public string unlockedGateText;
	/// <summary>
	/// Seconds the unlock camera is held; 0 or less falls back to that camera's animation clip
	/// length, when it has one.
	/// </summary>
	public float unlockedGateTime;
	/// <summary>
	/// When false, UnlockLevelExit goes straight on to LevelCompleted once the exit is unlocked.
	/// </summary>
	public bool useLevelGoal;
	public UnityEngine.GameObject levelGoal;
	public UnityEngine.GameObject levelCompleteCamera;
	public UnityEngine.AudioClip levelCompleteSound;
	public string levelCompleteText;
	public float levelCompleteTime;
	public bool hidePlayer;
	[NonSerialized]
	public GameStatus gameStatus;
	[NonSerialized]
	public UnderwaterEffects underwaterScript;
	[NonSerialized]
	public Player player;
	/// <summary>
	/// Scene components cached by Awake and read only there to build the spawner and pickup
	/// tallies.
	/// </summary>
	EnemyRespawn[] enemySpawns;
	EnemyMassRespawn[] enemyMassSpawns;
	Pickup[] pickups;
	/// <summary>
	/// Tallies built in Awake; they start at 0 each time the component is created.
	/// </summary>
	int enemiesInSpawns;
	int bossesInSpawns;
	int itemsInPickups;
	/// <summary>
	/// mainCamera is where sequences return after ending; currCamera is whichever camera
	/// ChangeCamera last activated.
	/// </summary>
	UnityEngine.GameObject mainCamera;
	UnityEngine.GameObject currCamera;
	UnityEngine.MonoBehaviour pauseEffect;
	UnityEngine.Animation exitGatewayAnim;
	UnityEngine.Animation levelGoalAnim;
	/// <summary>
	/// Set once the objectives are met or none exist. It stops Update from re-checking objectives
	/// and stops any gate from opening afterwards.
	/// </summary>
	bool unlocked;
	/// <summary>
	/// True while a gate, unlock or completion camera counts down; Update treats it like an intro
	/// and blocks input.
	/// </summary>
	bool busy;
	/// <summary>
	/// Set when an intro level ends without a GameStatus; OnGUI then streams introNextLevel and
	/// clears it once loading starts.
	/// </summary>
	bool isLoading;
	
	/// <summary>
	/// Default values only; Unity overwrites serialized fields with inspector values after
	/// construction.
	/// </summary>
	public LevelStatus()
	{
		this.intro = new Intro();
		this.gate = new Gate();
		this.unlockedGateText = "Exit Unlocked";
		this.unlockedGateTime = 2f;
		this.useLevelGoal = true;
		this.levelCompleteText = "Level Completed";
		this.levelCompleteTime = 2f;
	}
	
	public virtual void Awake ()
	{
		// Always true, so each == yes test below is the same as testing the flag itself.
		bool yes = true;
		this.gameStatus = ((GameStatus)(UnityEngine.Object.FindObjectOfType(typeof(GameStatus))));
		this.underwaterScript = ((UnderwaterEffects)(UnityEngine.Object.FindObjectOfType(typeof(UnderwaterEffects))));
		this.player = ((Player)(UnityEngine.Object.FindObjectOfType(typeof(Player))));
		this.enemySpawns = (UnityEngine.Object.FindObjectsOfType(typeof(EnemyRespawn)) as EnemyRespawn[]);
		this.enemyMassSpawns = (UnityEngine.Object.FindObjectsOfType(typeof(EnemyMassRespawn)) as EnemyMassRespawn[]);
		this.pickups = (UnityEngine.Object.FindObjectsOfType(typeof(Pickup)) as Pickup[]);
		// Cached so ChangeCamera can return to it after any sequence.
		if ((UnityEngine.Camera.main != null) && (UnityEngine.Camera.main.gameObject != null))
		{
			this.mainCamera = UnityEngine.Camera.main.gameObject;
			this.currCamera = this.mainCamera;
		}
		// Every sequence camera starts disabled, so only the main camera renders until
		// ChangeCamera enables one.
		if ((this.intro.introCamera != null))
		{
			this.intro.introCamera.SetActiveRecursively(false);
		}
		if ((this.gate.gateCamera != null))
		{
			this.gate.gateCamera.SetActiveRecursively(false);
		}
		if ((this.unlockedGateCamera != null))
		{
			this.unlockedGateCamera.SetActiveRecursively(false);
		}
		if ((this.levelCompleteCamera != null))
		{
			this.levelCompleteCamera.SetActiveRecursively(false);
		}
		if ((this.gate.gateObject != null))
		{
			// Automatic play is turned off so the gate animation waits for OpenGate to call Play.
			this.gate.gateAnim = this.gate.gateObject.GetComponentInChildren<UnityEngine.Animation>();
			if ((this.gate.gateAnim != null))
			{
				this.gate.gateAnim.playAutomatically = false;
			}
		}
		if ((this.exitGateway != null))
		{
			this.exitGatewayAnim = this.exitGateway.GetComponentInChildren<UnityEngine.Animation>();
			if ((this.exitGatewayAnim != null))
			{
				this.exitGatewayAnim.playAutomatically = false;
			}
		}
		if ((this.levelGoal != null))
		{
			this.levelGoalAnim = this.levelGoal.GetComponentInChildren<UnityEngine.Animation>();
			if ((this.levelGoalAnim != null))
			{
				this.levelGoalAnim.playAutomatically = false;
			}
			// The goal is visible only when the level has no objectives; otherwise UnlockLevelExit
			// reveals it later.
			this.levelGoal.gameObject.SetActiveRecursively(!(this.needToKillAllEnemies || this.needToFindAllItems || this.needToOpenAllDoors || this.needToDestroyObjects));
		}
		if ((!this.needToKillAllEnemies && !this.needToFindAllItems && !this.needToOpenAllDoors && !this.needToDestroyObjects))
		{
			this.unlocked = true;
		}
		// Without a GameStatus in the scene, no totals are computed; only the intro progress bar
		// is prepared.
		if ((this.gameStatus == null))
		{
			if ((this.intro.isIntroLevel && (this.intro.introProgressBarPrefab != null)))
			{
				// Placed at (0.5, 0.5), the viewport centre used by GUITexture. The full-width
				// inset is saved so OnGUI can grow the bar from its left edge.
				this.intro.progressBar = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.intro.introProgressBarPrefab, new UnityEngine.Vector3(0.5f, 0.5f, 0), UnityEngine.Quaternion.identity));
				this.intro.progressBarGUI = this.intro.progressBar.GetComponent<UnityEngine.GUITexture>();
				this.intro.originalPixelRect = this.intro.progressBarGUI.pixelInset;
				this.intro.progressBarGUI.enabled = false;
			}
		}
		else
		{
			// A prefab's CharacterDamage decides its counts; DamageReceiver is read only when
			// CharacterDamage is absent. A prefab flagged both enemy and boss adds to both
			// tallies. Example: two spawners of enemy prefabs with numberOfEnemies 3 and 5 give
			// enemiesInSpawns 8.
			if ((this.enemySpawns.Length > 0))
			{
				{
					int i = 0;
					EnemyRespawn[] spawns = this.enemySpawns;
					int count = spawns.Length;
					for (; (i < count); i++)
					{
						if ((spawns[i].enemyPrefab != null))
						{
							CharacterDamage characterDamage = spawns[i].enemyPrefab.GetComponent<CharacterDamage>();
							DamageReceiver damageReceiver = spawns[i].enemyPrefab.GetComponent<DamageReceiver>();
							if ((characterDamage != null))
							{
								if ((characterDamage.isEnemy == yes))
								{
									this.enemiesInSpawns += spawns[i].numberOfEnemies;
								}
								if ((characterDamage.isBoss == yes))
								{
									this.bossesInSpawns += spawns[i].numberOfEnemies;
								}
							}
							else
							{
								if ((damageReceiver != null))
								{
									if ((damageReceiver.isEnemy == yes))
									{
										this.enemiesInSpawns += spawns[i].numberOfEnemies;
									}
									if ((damageReceiver.isBoss == yes))
									{
										this.bossesInSpawns += spawns[i].numberOfEnemies;
									}
								}
							}
						}
					}
				}
			}
			// Mass spawners are tallied into the same counters by the same rules, so a level using
			// both kinds gets their sum.
			if ((this.enemyMassSpawns.Length > 0))
			{
				{
					int j = 0;
					EnemyMassRespawn[] massSpawns = this.enemyMassSpawns;
					int massCount = massSpawns.Length;
					for (; (j < massCount); j++)
					{
						if ((massSpawns[j].enemyPrefab != null))
						{
							CharacterDamage characterDamage = massSpawns[j].enemyPrefab.GetComponent<CharacterDamage>();
							DamageReceiver damageReceiver = massSpawns[j].enemyPrefab.GetComponent<DamageReceiver>();
							if ((characterDamage != null))
							{
								if ((characterDamage.isEnemy == yes))
								{
									this.enemiesInSpawns += massSpawns[j].numberOfEnemies;
								}
								if ((characterDamage.isBoss == yes))
								{
									this.bossesInSpawns += massSpawns[j].numberOfEnemies;
								}
							}
							else
							{
								if ((damageReceiver != null))
								{
									if ((damageReceiver.isEnemy == yes))
									{
										this.enemiesInSpawns += massSpawns[j].numberOfEnemies;
									}
									if ((damageReceiver.isBoss == yes))
									{
										this.bossesInSpawns += massSpawns[j].numberOfEnemies;
									}
								}
							}
						}
					}
				}
			}
			// Only Item-type pickups count, one per pickup object.
			if ((this.pickups.Length > 0))
			{
				{
					int k = 0;
					Pickup[] allPickups = this.pickups;
					int pickupCount = allPickups.Length;
					for (; (k < pickupCount); k++)
					{
						if ((allPickups[k].pickupType == PickupType.Item))
						{
							this.itemsInPickups += 1;
						}
					}
				}
			}
			GameStatus.currentLevelName = this.levelNameToShow;
			// The inspector value wins unless it is 0 and the tally is positive. Example:
			// enemiesOnLevel 0 with enemiesInSpawns 8 gives 8; enemiesOnLevel 4 gives 4 whatever
			// the tally.
			GameStatus.enemiesOnLevel = ((this.enemiesOnLevel != 0 || this.enemiesInSpawns <= 0) ? this.enemiesOnLevel : this.enemiesInSpawns);
			GameStatus.bossesOnLevel = ((this.bossesOnLevel != 0 || this.bossesInSpawns <= 0) ? this.bossesOnLevel : this.bossesInSpawns);
			GameStatus.itemsOnLevel = ((this.itemsNeeded != 0 || this.itemsInPickups <= 0) ? this.itemsNeeded : this.itemsInPickups);
			// Called only after the totals are stored in GameStatus.
			this.gameStatus.ResetScore(this.player);
			// Copies the chosen totals back so these fields match what GameStatus holds.
			this.bossesOnLevel = GameStatus.bossesOnLevel;
			this.enemiesOnLevel = GameStatus.enemiesOnLevel;
			this.itemsNeeded = GameStatus.itemsOnLevel;
		}
		if (this.intro.introOnLevelStart)
		{
			this.StartCoroutine_Auto(this.PlayIntro());
		}
	}
	
	public virtual void Update ()
	{
		// During an intro, on an intro-only level, or while busy, any skip input zeroes
		// introDuration, and the running countdown ends on its next frame. ResetInputAxes clears
		// input each frame so the player does not act meanwhile.
		if ((LevelStatus.introIsPlaying || this.intro.isIntroLevel || this.busy))
		{
			if ((UnityEngine.Input.GetKeyDown("escape") || UnityEngine.Input.GetKeyDown("return") || UnityEngine.Input.GetButtonDown("Action") || (UnityEngine.Input.touchCount > 0)))
			{
				LevelStatus.introDuration = 0;
			}
			UnityEngine.Input.ResetInputAxes();
		}
		else
		{
			// Each objective is tested only after the previous one passes, and an objective whose
			// flag is off counts as done. When all pass, UnlockLevelExit starts and unlocked is
			// set in the same frame, so it starts only once.
			if ((!this.unlocked))
			{
				bool enemiesDone;
				if ((this.needToKillAllEnemies))
				{
					// Uses equality, so a kill count that overshoots the total never satisfies it;
					// bosses must match too.
					enemiesDone = (GameStatus.enemiesOnLevel == GameStatus.enemiesKilled);
					if ((enemiesDone))
					{
						enemiesDone = (GameStatus.bossesOnLevel == GameStatus.bossesKilled);
					}
				}
				else
				{
					enemiesDone = !this.needToKillAllEnemies;
				}
				if (enemiesDone)
				{
					bool itemsDone;
					if ((this.needToFindAllItems))
					{
						itemsDone = (GameStatus.itemsFound == GameStatus.itemsOnLevel);
					}
					else
					{
						itemsDone = !this.needToFindAllItems;
					}
					if (itemsDone)
					{
						bool doorsDone;
						if ((this.needToOpenAllDoors))
						{
							// All three key flags on the player must be set.
							doorsDone = this.player.firstKeyUsed;
							if ((doorsDone))
							{
								doorsDone = this.player.secondKeyUsed;
							}
							if ((doorsDone))
							{
								doorsDone = this.player.thirdKeyUsed;
							}
						}
						else
						{
							doorsDone = !this.needToOpenAllDoors;
						}
						if (doorsDone)
						{
							bool objectsDone;
							if ((this.needToDestroyObjects))
							{
								objectsDone = this.CheckObjects();
							}
							else
							{
								objectsDone = !this.needToDestroyObjects;
							}
							if (objectsDone)
							{
								this.StartCoroutine_Auto(this.UnlockLevelExit());
								this.unlocked = true;
							}
						}
					}
				}
			}
			{
				// Gate checks run every frame, separately from the objective chain. OpenGate sets
				// gateUsed first, which stops a restart on later frames, and no gate opens once
				// the level is unlocked.
				GateType gateType = this.gate.gateType;
				if (gateType == GateType.AllEnemiesKilled)
				{
					if (((this.gate.gateObject != null) && !this.gate.gateUsed && !this.unlocked && (GameStatus.enemiesOnLevel == GameStatus.enemiesKilled) && (GameStatus.bossesOnLevel == GameStatus.bossesKilled)))
					{
						this.StartCoroutine_Auto(this.OpenGate());
					}
				}
				else
				{
					if (gateType == GateType.AllItemsFound)
					{
						if (((this.gate.gateObject != null) && !this.gate.gateUsed && !this.unlocked && (GameStatus.itemsFound == GameStatus.itemsOnLevel)))
						{
							this.StartCoroutine_Auto(this.OpenGate());
						}
					}
					else
					{
						if (gateType == GateType.AllDoorsOpened)
						{
							if (((this.gate.gateObject != null) && !this.gate.gateUsed && !this.unlocked && this.player.firstKeyUsed && this.player.secondKeyUsed && this.player.thirdKeyUsed))
							{
								this.StartCoroutine_Auto(this.OpenGate());
							}
						}
						else
						{
							if (gateType == GateType.AllObjectsDestroyed)
							{
								if (((this.gate.gateObject != null) && !this.gate.gateUsed && !this.unlocked && this.CheckObjects()))
								{
									this.StartCoroutine_Auto(this.OpenGate());
								}
							}
						}
					}
				}
			}
		}
	}
	
	public virtual void OnGUI ()
	{
		// The one-pixel backdrop made by PlayIntroMovie is stretched over the screen, and the
		// movie is drawn on top scaled to fit; playback is restarted if it has stopped.
		if ((LevelStatus.introIsPlaying && (this.intro.backdropTexture != null) && (this.intro.introMovie != null)))
		{
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), this.intro.backdropTexture, UnityEngine.ScaleMode.StretchToFill, false, 0);
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), this.intro.introMovie, UnityEngine.ScaleMode.ScaleToFit, true, 0);
			if ((!this.intro.introMovie.isPlaying))
			{
				this.intro.introMovie.Play();
			}
		}
		if ((this.isLoading))
		{
			UnityEngine.GUI.skin = this.intro.introGuiSkin;
			UnityEngine.GUI.color = this.intro.introGuiColor;
			// A fraction from 0 to 1 of the next level's streamed data.
			float progress = UnityEngine.Application.GetStreamProgressForLevel(this.intro.introNextLevel);
			if ((this.intro.progressBar != null))
			{
				this.intro.progressBarGUI.enabled = true;
				// Example: saved inset xMin 10 and width 200 with progress 0.5 give xMax 110, a
				// bar half its full width.
				float amount = (this.intro.originalPixelRect.xMin + (progress * this.intro.originalPixelRect.width));
				UnityEngine.Rect pixelRect = this.intro.progressBarGUI.pixelInset;
				pixelRect.xMax = amount;
				this.intro.progressBarGUI.pixelInset = pixelRect;
			}
			int percentage = UnityEngine.Mathf.RoundToInt((progress * 100));
			UnityEngine.GUI.Label(new UnityEngine.Rect(0, (UnityEngine.Screen.height * 0.5f), UnityEngine.Screen.width, 20), "Loaded " + percentage.ToString() + "%", "menuText");
			// Loading begins only once streaming is complete; isLoading is cleared so the fade
			// starts just once.
			if (((progress == 1) && UnityEngine.Application.CanStreamedLevelBeLoaded(this.intro.introNextLevel)))
			{
				if ((this.intro.progressBar != null))
				{
					this.intro.progressBarGUI.enabled = false;
				}
				if ((this.intro.introFadeTexture != null))
				{
					LevelLoadFade.FadeAndLoadLevel(this.intro.introNextLevel, this.intro.introFadeTexture, this.intro.introFadeTime);
				}
				else
				{
					LevelLoadFade.FadeAndLoadLevel(this.intro.introNextLevel, this.intro.introFadeColor, this.intro.introFadeTime);
				}
				this.isLoading = false;
			}
		}
	}
	
	public virtual IEnumerator PlayIntro()
	{
		// A plain value yielded from a coroutine makes Unity wait one frame, so the intro starts
		// on the next frame at the earliest.
		yield return (UnityEngine.Time.timeSinceLevelLoad > 0);
		IntroType introType = this.intro.introType;
		if (introType == IntroType.IntroMovie)
		{
			this.StartCoroutine_Auto(this.PlayIntroMovie());
		}
		else
		{
			if (introType == IntroType.IntroCamera)
			{
				this.StartCoroutine_Auto(this.PlayIntroCamera());
			}
		}
	}
	
	public virtual IEnumerator PlayIntroMovie()
	{
		// One-pixel texture filled with the fade colour, used as the full-screen backdrop in
		// OnGUI.
		this.intro.backdropTexture = new UnityEngine.Texture2D(1, 1);
		this.intro.backdropTexture.SetPixel(0, 0, this.intro.introFadeColor);
		this.intro.backdropTexture.Apply();
		if ((this.intro.introMovie.audioClip != null))
		{
			this.intro.movieAudioObj = new UnityEngine.GameObject("MovieAudioObject");
			this.intro.movieAudioObj.transform.position = UnityEngine.Vector3.zero;
			UnityEngine.AudioSource movieAudio = this.intro.movieAudioObj.AddComponent<UnityEngine.AudioSource>();
			movieAudio.rolloffMode = UnityEngine.AudioRolloffMode.Linear;
			// With linear rolloff and a huge minimum distance, the movie sound stays at full
			// volume wherever the listener is.
			movieAudio.minDistance = 10000;
			movieAudio.playOnAwake = false;
			movieAudio.clip = this.intro.introMovie.audioClip;
			movieAudio.Play();
		}
		// A positive introTime overrides the movie's own duration.
		LevelStatus.introDuration = ((this.intro.introTime > 0) ? this.intro.introTime : this.intro.introMovie.duration);
		LevelStatus.introIsPlaying = true;
		while (LevelStatus.introDuration > 0)
		{
			LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
			yield return null;
		}
		LevelStatus.introIsPlaying = false;
		if (this.intro.introMovie.isPlaying)
		{
			this.intro.introMovie.Stop();
		}
		if ((this.intro.backdropTexture != null))
		{
			UnityEngine.Object.Destroy(this.intro.backdropTexture);
		}
		if ((this.intro.movieAudioObj != null))
		{
			UnityEngine.Object.Destroy(this.intro.movieAudioObj);
		}
		// On an intro level, the next level loads through GameStatus; without GameStatus,
		// isLoading hands the job to OnGUI.
		if (this.intro.isIntroLevel)
		{
			if ((this.gameStatus != null))
			{
				this.gameStatus.GetScore(this.player);
				GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
			}
			else
			{
				this.isLoading = true;
			}
		}
	}
	
	public virtual IEnumerator PlayIntroCamera()
	{
		this.ChangeCamera(this.intro.introCamera);
		if ((this.player != null))
		{
			this.player.HideGUI(true);
		}
		// introTime if positive; otherwise the camera clip length if there is one; otherwise
		// introTime itself, 0 or less, so the loop below does not run.
		LevelStatus.introDuration = ((!(this.intro.introTime > 0) && (this.intro.introCamera.animation != null) && (this.intro.introCamera.animation.clip != null)) ? this.intro.introCamera.animation.clip.length : this.intro.introTime);
		LevelStatus.introIsPlaying = true;
		while (LevelStatus.introDuration > 0)
		{
			LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
			yield return null;
		}
		LevelStatus.introIsPlaying = false;
		if ((!this.intro.isIntroLevel))
		{
			if ((this.player != null))
			{
				this.player.HideGUI(false);
			}
			// Switches back only if no other sequence has already changed the camera.
			if ((this.currCamera == this.intro.introCamera))
			{
				this.ChangeCamera(this.mainCamera);
			}
		}
		else
		{
			if ((this.gameStatus != null))
			{
				this.gameStatus.GetScore(this.player);
				GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
			}
			else
			{
				this.isLoading = true;
			}
		}
	}
	
	public virtual IEnumerator OpenGate()
	{
		// Set before anything else so Update does not start this coroutine again on the next
		// frame.
		this.gate.gateUsed = true;
		if ((this.gate.gateObject.GetComponentInChildren<UnityEngine.AudioSource>() != null))
		{
			this.gate.gateObject.GetComponentInChildren<UnityEngine.AudioSource>().Stop();
		}
		if ((this.gate.gateSound != null))
		{
			UnityEngine.AudioSource.PlayClipAtPoint(this.gate.gateSound, this.gate.gateObject.transform.position);
		}
		if (((this.gate.gateAnim != null) && (this.gate.gateAnim.clip != null)))
		{
			this.gate.gateAnim.Play();
		}
		else
		{
			// With no playable animation, the gate is opened by deactivating it.
			this.gate.gateObject.gameObject.SetActiveRecursively(false);
		}
		this.player.InfoText(this.gate.gateText);
		if ((this.gate.gateCamera != null))
		{
			this.ChangeCamera(this.gate.gateCamera);
			this.player.HideGUI(true);
			// Same timing rule as the intro: gateTime if positive, else the gate camera's clip
			// length.
			LevelStatus.introDuration = ((!(this.gate.gateTime > 0) && (this.gate.gateCamera.animation != null) && (this.gate.gateCamera.animation.clip != null)) ? this.gate.gateCamera.animation.clip.length : this.gate.gateTime);
			this.busy = true;
			while (LevelStatus.introDuration > 0)
			{
				LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
				yield return null;
			}
			this.busy = false;
			// If the player died during the sequence, the camera and GUI are left as they are.
			if (!this.player.isDead)
			{
				this.player.HideGUI(false);
				this.ChangeCamera(this.mainCamera);
			}
		}
	}
	
	public virtual IEnumerator UnlockLevelExit()
	{
		if ((this.exitGateway != null))
		{
			if ((this.exitGateway.GetComponentInChildren<UnityEngine.AudioSource>() != null))
			{
				this.exitGateway.GetComponentInChildren<UnityEngine.AudioSource>().Stop();
			}
			if ((this.unlockedGateSound != null))
			{
				UnityEngine.AudioSource.PlayClipAtPoint(this.unlockedGateSound, this.exitGateway.transform.position);
			}
			if (((this.exitGatewayAnim != null) && (this.exitGatewayAnim.clip != null)))
			{
				this.exitGatewayAnim.Play();
			}
			else
			{
				// With no playable animation, the exit gateway is deactivated instead.
				this.exitGateway.gameObject.SetActiveRecursively(false);
			}
		}
		if ((this.levelGoal != null))
		{
			// Reveals the goal that Awake hid while objectives were pending.
			this.levelGoal.gameObject.SetActiveRecursively(true);
		}
		this.player.InfoText(this.unlockedGateText);
		if ((this.unlockedGateCamera != null))
		{
			this.ChangeCamera(this.unlockedGateCamera);
			this.player.HideGUI(true);
			LevelStatus.introDuration = ((!(this.unlockedGateTime > 0) && (this.unlockedGateCamera.animation != null) && (this.unlockedGateCamera.animation.clip != null)) ? this.unlockedGateCamera.animation.clip.length : this.unlockedGateTime);
			this.busy = true;
			while (LevelStatus.introDuration > 0)
			{
				LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
				// Yielding false also waits one frame, like yielding null.
				yield return false;
			}
			this.busy = false;
			if (!this.player.isDead)
			{
				this.player.HideGUI(false);
				this.ChangeCamera(this.mainCamera);
			}
		}
		// One more frame passes before deciding whether to finish the level.
		yield return !this.player.isDead;
		if ((!this.useLevelGoal))
		{
			this.StartCoroutine_Auto(this.LevelCompleted());
		}
	}
	
	public virtual IEnumerator LevelCompleted()
	{
		// Sound and animation are used only when a goal exists and useLevelGoal is true.
		if ((this.levelGoal != null) && this.useLevelGoal)
		{
			if ((this.levelCompleteSound != null))
			{
				UnityEngine.AudioSource.PlayClipAtPoint(this.levelCompleteSound, this.levelGoal.transform.position);
			}
			if (((this.levelGoalAnim != null) && (this.levelGoalAnim.clip != null)))
			{
				this.levelGoalAnim.Play();
			}
		}
		this.player.InfoText(this.levelCompleteText);
		if ((this.levelCompleteCamera != null))
		{
			this.player.HideGUI(true);
			if (this.hidePlayer)
			{
				this.player.HidePlayer(true);
			}
			else
			{
				if (GameStatus.gameType == GameType.ThirdPerson)
				{
					// When the player stays visible in third-person games, "HideHead" is sent with
					// false to the player's hierarchy.
					this.player.BroadcastMessage("HideHead", false);
				}
			}
			this.ChangeCamera(this.levelCompleteCamera);
			LevelStatus.introDuration = ((!(this.levelCompleteTime > 0) && (this.levelCompleteCamera.animation != null) && (this.levelCompleteCamera.animation.clip != null)) ? this.levelCompleteCamera.animation.clip.length : this.levelCompleteTime);
			this.busy = true;
			while (LevelStatus.introDuration > 0)
			{
				LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
				yield return null;
			}
		}
		else
		{
			// With no completion camera, only levelCompleteTime seconds pass.
			yield return new UnityEngine.WaitForSeconds(this.levelCompleteTime);
		}
		// Needs a GameStatus; the score level loads with a texture fade if the main menu has one,
		// otherwise with a colour fade.
		this.gameStatus.GetScore(this.player);
		if ((this.gameStatus.mainMenu.fadeTexture != null))
		{
			LevelLoadFade.FadeAndLoadLevel(this.gameStatus.scoreLevel, this.gameStatus.mainMenu.fadeTexture, this.gameStatus.mainMenu.fadeTime);
		}
		else
		{
			LevelLoadFade.FadeAndLoadLevel(this.gameStatus.scoreLevel, this.gameStatus.mainMenu.fadeColor, this.gameStatus.mainMenu.fadeTime);
		}
	}
	
	/// <summary>
	/// The old camera is untagged and deactivated before the new one is tagged "MainCamera", so
	/// Camera.main resolves to the new camera. The pause effect named by GameStatus.pauseEffect is
	/// disabled on it, and currCamera is updated last.
	/// </summary>
	public virtual void ChangeCamera(UnityEngine.GameObject newCamera)
	{
		if ((this.currCamera != null))
		{
			this.currCamera.tag = "";
			this.currCamera.SetActiveRecursively(false);
		}
		newCamera.SetActiveRecursively(true);
		newCamera.tag = "MainCamera";
		this.pauseEffect = newCamera.GetComponent(GameStatus.pauseEffect) as UnityEngine.MonoBehaviour;
		if ((this.pauseEffect != null))
		{
			this.pauseEffect.enabled = false;
		}
		if ((this.underwaterScript != null))
		{
			this.underwaterScript.SwitchCamera(newCamera);
		}
		if (((newCamera.animation != null) && (newCamera.animation.clip != null)))
		{
			newCamera.animation.Play();
		}
		this.currCamera = newCamera;
	}
	
	/// <summary>
	/// True only when every entry is null; an empty array also returns true, so that objective
	/// passes at once.
	/// </summary>
	public virtual bool CheckObjects()
	{
		{
			int i = 0;
			UnityEngine.GameObject[] objects = this.objectsToDestroy;
			int count = objects.Length;
			for (; (i < count); i++)
			{
				if ((objects[i] != null))
				{
					return false;
				}
			}
		}
		return true;
	}
}
