using System;
using System.Collections;

[Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Level/Level Status")]
public class LevelStatus : UnityEngine.MonoBehaviour
{
	public static bool introIsPlaying;
	public static float introDuration;
	public string levelNameToShow;
	public int enemiesOnLevel;
	public int bossesOnLevel;
	public int itemsNeeded;
	public bool needToKillAllEnemies;
	public bool needToFindAllItems;
	public bool needToOpenAllDoors;
	public bool needToDestroyObjects;
	public UnityEngine.GameObject[] objectsToDestroy;
	public Intro intro;
	public Gate gate;
	public UnityEngine.GameObject exitGateway;
	public UnityEngine.GameObject unlockedGateCamera;
	public UnityEngine.AudioClip unlockedGateSound;
	public string unlockedGateText;
	public float unlockedGateTime;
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
	EnemyRespawn[] enemySpawns;
	EnemyMassRespawn[] enemyMassSpawns;
	Pickup[] pickups;
	int enemiesInSpawns;
	int bossesInSpawns;
	int itemsInPickups;
	UnityEngine.GameObject mainCamera;
	UnityEngine.GameObject currCamera;
	UnityEngine.MonoBehaviour pauseEffect;
	UnityEngine.Animation exitGatewayAnim;
	UnityEngine.Animation levelGoalAnim;
	bool unlocked;
	bool busy;
	bool isLoading;
	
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
		bool ct = true;
		this.gameStatus = ((GameStatus)(UnityEngine.Object.FindObjectOfType(typeof(GameStatus))));
		this.underwaterScript = ((UnderwaterEffects)(UnityEngine.Object.FindObjectOfType(typeof(UnderwaterEffects))));
		this.player = ((Player)(UnityEngine.Object.FindObjectOfType(typeof(Player))));
		this.enemySpawns = ((object)UnityEngine.Object.FindObjectsOfType(typeof(EnemyRespawn)) as EnemyRespawn[]);
		this.enemyMassSpawns = ((object)UnityEngine.Object.FindObjectsOfType(typeof(EnemyMassRespawn)) as EnemyMassRespawn[]);
		this.pickups = ((object)UnityEngine.Object.FindObjectsOfType(typeof(Pickup)) as Pickup[]);
		if (((UnityEngine.Object)UnityEngine.Camera.main != (UnityEngine.Object)null) && ((UnityEngine.Object)(((UnityEngine.Component)UnityEngine.Camera.main).gameObject) != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.mainCamera = ((UnityEngine.Component)UnityEngine.Camera.main).gameObject;
			this.currCamera = this.mainCamera;
		}
		if (((UnityEngine.Object)this.intro.introCamera != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.intro.introCamera.SetActiveRecursively(false);
		}
		if (((UnityEngine.Object)this.gate.gateCamera != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.gate.gateCamera.SetActiveRecursively(false);
		}
		if (((UnityEngine.Object)this.unlockedGateCamera != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.unlockedGateCamera.SetActiveRecursively(false);
		}
		if (((UnityEngine.Object)this.levelCompleteCamera != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.levelCompleteCamera.SetActiveRecursively(false);
		}
		if (((UnityEngine.Object)this.gate.gateObject != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.gate.gateAnim = ((UnityEngine.Animation)this.gate.gateObject.GetComponentInChildren<UnityEngine.Animation>());
			if (((UnityEngine.Object)this.gate.gateAnim != (UnityEngine.Object)((UnityEngine.Object)null)))
			{
				this.gate.gateAnim.playAutomatically = false;
			}
		}
		if (((UnityEngine.Object)this.exitGateway != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.exitGatewayAnim = ((UnityEngine.Animation)this.exitGateway.GetComponentInChildren<UnityEngine.Animation>());
			if (((UnityEngine.Object)this.exitGatewayAnim != (UnityEngine.Object)((UnityEngine.Object)null)))
			{
				this.exitGatewayAnim.playAutomatically = false;
			}
		}
		if (((UnityEngine.Object)this.levelGoal != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.levelGoalAnim = ((UnityEngine.Animation)this.levelGoal.GetComponentInChildren<UnityEngine.Animation>());
			if (((UnityEngine.Object)this.levelGoalAnim != (UnityEngine.Object)((UnityEngine.Object)null)))
			{
				this.levelGoalAnim.playAutomatically = false;
			}
			this.levelGoal.gameObject.SetActiveRecursively(!(this.needToKillAllEnemies || this.needToFindAllItems || this.needToOpenAllDoors || this.needToDestroyObjects));
		}
		if ((!this.needToKillAllEnemies && !this.needToFindAllItems && !this.needToOpenAllDoors && !this.needToDestroyObjects))
		{
			this.unlocked = true;
		}
		if (((UnityEngine.Object)this.gameStatus == (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			if ((this.intro.isIntroLevel && ((UnityEngine.Object)this.intro.introProgressBarPrefab != (UnityEngine.Object)((UnityEngine.Object)null))))
			{
				this.intro.progressBar = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.intro.introProgressBarPrefab, new UnityEngine.Vector3(0.5f, 0.5f, (float)0), UnityEngine.Quaternion.identity));
				this.intro.progressBarGUI = ((UnityEngine.GUITexture)this.intro.progressBar.GetComponent<UnityEngine.GUITexture>());
				this.intro.originalPixelRect = ((UnityEngine.Rect)this.intro.progressBarGUI.pixelInset);
				this.intro.progressBarGUI.enabled = false;
			}
		}
		else
		{
			if ((UnityScript.Lang.Extensions.get_length((Array)this.enemySpawns) > 0))
			{
				{
					int i = 0;
					global::EnemyRespawn[] spawns = this.enemySpawns;
					int count = ((System.Array)spawns).Length;
					for (; (i < count); i++)
					{
						if (((UnityEngine.Object)((EnemyRespawn)spawns[i]).enemyPrefab != (UnityEngine.Object)((UnityEngine.Object)null)))
						{
							CharacterDamage damage = ((CharacterDamage)((EnemyRespawn)spawns[i]).enemyPrefab.GetComponent<CharacterDamage>());
							DamageReceiver damage2 = ((DamageReceiver)((EnemyRespawn)spawns[i]).enemyPrefab.GetComponent<DamageReceiver>());
							if (((UnityEngine.Object)damage != (UnityEngine.Object)((UnityEngine.Object)null)))
							{
								if ((damage.isEnemy == (bool)ct))
								{
									this.enemiesInSpawns += ((EnemyRespawn)spawns[i]).numberOfEnemies;
								}
								if ((damage.isBoss == (bool)ct))
								{
									this.bossesInSpawns += ((EnemyRespawn)spawns[i]).numberOfEnemies;
								}
							}
							else
							{
								if (((UnityEngine.Object)damage2 != (UnityEngine.Object)((UnityEngine.Object)null)))
								{
									if ((damage2.isEnemy == (bool)ct))
									{
										this.enemiesInSpawns += ((EnemyRespawn)spawns[i]).numberOfEnemies;
									}
									if ((damage2.isBoss == (bool)ct))
									{
										this.bossesInSpawns += ((EnemyRespawn)spawns[i]).numberOfEnemies;
									}
								}
							}
						}
					}
				}
			}
			if ((UnityScript.Lang.Extensions.get_length((Array)this.enemyMassSpawns) > 0))
			{
				{
					int j = 0;
					global::EnemyMassRespawn[] massSpawns = this.enemyMassSpawns;
					int massCount = ((System.Array)massSpawns).Length;
					for (; (j < massCount); j++)
					{
						if (((UnityEngine.Object)((EnemyMassRespawn)massSpawns[j]).enemyPrefab != (UnityEngine.Object)((UnityEngine.Object)null)))
						{
							CharacterDamage damage3 = ((CharacterDamage)((EnemyMassRespawn)massSpawns[j]).enemyPrefab.GetComponent<CharacterDamage>());
							DamageReceiver damage4 = ((DamageReceiver)((EnemyMassRespawn)massSpawns[j]).enemyPrefab.GetComponent<DamageReceiver>());
							if (((UnityEngine.Object)damage3 != (UnityEngine.Object)((UnityEngine.Object)null)))
							{
								if ((damage3.isEnemy == (bool)ct))
								{
									this.enemiesInSpawns += ((EnemyMassRespawn)massSpawns[j]).numberOfEnemies;
								}
								if ((damage3.isBoss == (bool)ct))
								{
									this.bossesInSpawns += ((EnemyMassRespawn)massSpawns[j]).numberOfEnemies;
								}
							}
							else
							{
								if (((UnityEngine.Object)damage4 != (UnityEngine.Object)((UnityEngine.Object)null)))
								{
									if ((damage4.isEnemy == (bool)ct))
									{
										this.enemiesInSpawns += ((EnemyMassRespawn)massSpawns[j]).numberOfEnemies;
									}
									if ((damage4.isBoss == (bool)ct))
									{
										this.bossesInSpawns += ((EnemyMassRespawn)massSpawns[j]).numberOfEnemies;
									}
								}
							}
						}
					}
				}
			}
			if ((UnityScript.Lang.Extensions.get_length((Array)this.pickups) > 0))
			{
				{
					int k = 0;
					global::Pickup[] allPickups = this.pickups;
					int pickupCount = ((System.Array)allPickups).Length;
					for (; (k < pickupCount); k++)
					{
						if ((((Pickup)allPickups[k]).pickupType == PickupType.Item))
						{
							this.itemsInPickups += 1;
						}
					}
				}
			}
			GameStatus.currentLevelName = this.levelNameToShow;
			GameStatus.enemiesOnLevel = ((this.enemiesOnLevel != 0 || this.enemiesInSpawns <= 0) ? this.enemiesOnLevel : this.enemiesInSpawns);
			GameStatus.bossesOnLevel = ((this.bossesOnLevel != 0 || this.bossesInSpawns <= 0) ? this.bossesOnLevel : this.bossesInSpawns);
			GameStatus.itemsOnLevel = ((this.itemsNeeded != 0 || this.itemsInPickups <= 0) ? this.itemsNeeded : this.itemsInPickups);
			this.gameStatus.ResetScore(this.player);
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
		if ((global::LevelStatus.introIsPlaying || this.intro.isIntroLevel || this.busy))
		{
			if ((UnityEngine.Input.GetKeyDown("escape") || UnityEngine.Input.GetKeyDown("return") || UnityEngine.Input.GetButtonDown("Action") || (UnityEngine.Input.touchCount > 0)))
			{
				global::LevelStatus.introDuration = 0;
			}
			UnityEngine.Input.ResetInputAxes();
		}
		else
		{
			if ((!this.unlocked))
			{
				bool enemiesDone;
				if ((this.needToKillAllEnemies))
				{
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
						itemsDone = (global::GameStatus.itemsFound == global::GameStatus.itemsOnLevel);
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
				GateType gateType = this.gate.gateType;
				if (gateType == GateType.AllEnemiesKilled)
				{
					if ((((UnityEngine.Object)this.gate.gateObject != (UnityEngine.Object)((UnityEngine.Object)null)) && !this.gate.gateUsed && !this.unlocked && (GameStatus.enemiesOnLevel == GameStatus.enemiesKilled) && (GameStatus.bossesOnLevel == GameStatus.bossesKilled)))
					{
						this.StartCoroutine_Auto(this.OpenGate());
					}
				}
				else
				{
					if (gateType == GateType.AllItemsFound)
					{
						if ((((UnityEngine.Object)this.gate.gateObject != (UnityEngine.Object)((UnityEngine.Object)null)) && !this.gate.gateUsed && !this.unlocked && (GameStatus.itemsFound == GameStatus.itemsOnLevel)))
						{
							this.StartCoroutine_Auto(this.OpenGate());
						}
					}
					else
					{
						if (gateType == GateType.AllDoorsOpened)
						{
							if ((((UnityEngine.Object)this.gate.gateObject != (UnityEngine.Object)((UnityEngine.Object)null)) && !this.gate.gateUsed && !this.unlocked && this.player.firstKeyUsed && this.player.secondKeyUsed && this.player.thirdKeyUsed))
							{
								this.StartCoroutine_Auto(this.OpenGate());
							}
						}
						else
						{
							if (gateType == GateType.AllObjectsDestroyed)
							{
								if ((((UnityEngine.Object)this.gate.gateObject != (UnityEngine.Object)((UnityEngine.Object)null)) && !this.gate.gateUsed && !this.unlocked && this.CheckObjects()))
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
		if ((global::LevelStatus.introIsPlaying && ((UnityEngine.Object)this.intro.backdropTexture != (UnityEngine.Object)((UnityEngine.Object)null)) && ((UnityEngine.Object)this.intro.introMovie != (UnityEngine.Object)((UnityEngine.Object)null))))
		{
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect((float)0, (float)0, (System.Single)UnityEngine.Screen.width, (System.Single)UnityEngine.Screen.height), this.intro.backdropTexture, UnityEngine.ScaleMode.StretchToFill, false, (float)0);
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect((float)0, (float)0, (System.Single)UnityEngine.Screen.width, (System.Single)UnityEngine.Screen.height), this.intro.introMovie, UnityEngine.ScaleMode.ScaleToFit, (bool)true, (float)0);
			if ((!((bool)this.intro.introMovie.isPlaying)))
			{
				this.intro.introMovie.Play();
			}
		}
		if ((this.isLoading))
		{
			UnityEngine.GUI.skin = this.intro.introGuiSkin;
			UnityEngine.GUI.color = this.intro.introGuiColor;
			float progress = UnityEngine.Application.GetStreamProgressForLevel(this.intro.introNextLevel);
			if (((UnityEngine.Object)this.intro.progressBar != (UnityEngine.Object)((UnityEngine.Object)null)))
			{
				this.intro.progressBarGUI.enabled = true;
				float amount = (this.intro.originalPixelRect.xMin + (progress * this.intro.originalPixelRect.width));
				UnityEngine.Rect pixelRect = this.intro.progressBarGUI.pixelInset;
				pixelRect.xMax = amount;
				this.intro.progressBarGUI.pixelInset = pixelRect;
			}
			int percentage = UnityEngine.Mathf.RoundToInt((progress * 100));
			UnityEngine.GUI.Label(new UnityEngine.Rect((float)0, (UnityEngine.Screen.height * 0.5f), (float)UnityEngine.Screen.width, (float)20), "Loaded " + percentage.ToString() + "%", "menuText");
			if (((progress == 1) && UnityEngine.Application.CanStreamedLevelBeLoaded(this.intro.introNextLevel)))
			{
				if (((UnityEngine.Object)this.intro.progressBar != (UnityEngine.Object)((UnityEngine.Object)null)))
				{
					this.intro.progressBarGUI.enabled = false;
				}
				if (((UnityEngine.Object)this.intro.introFadeTexture != (UnityEngine.Object)((UnityEngine.Object)null)))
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
		this.intro.backdropTexture = new UnityEngine.Texture2D(1, 1);
		this.intro.backdropTexture.SetPixel(0, 0, this.intro.introFadeColor);
		this.intro.backdropTexture.Apply();
		if (((UnityEngine.Object)this.intro.introMovie.audioClip != (UnityEngine.Object)null))
		{
			this.intro.movieAudioObj = new UnityEngine.GameObject("MovieAudioObject");
			this.intro.movieAudioObj.transform.position = UnityEngine.Vector3.zero;
			UnityEngine.AudioSource movieAudio = this.intro.movieAudioObj.AddComponent<UnityEngine.AudioSource>();
			movieAudio.rolloffMode = UnityEngine.AudioRolloffMode.Linear;
			movieAudio.minDistance = (float)10000;
			movieAudio.playOnAwake = false;
			movieAudio.clip = this.intro.introMovie.audioClip;
			movieAudio.Play();
		}
		global::LevelStatus.introDuration = ((this.intro.introTime > 0) ? this.intro.introTime : ((float)this.intro.introMovie.duration));
		global::LevelStatus.introIsPlaying = true;
		while (global::LevelStatus.introDuration > 0)
		{
			global::LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
			yield return null;
		}
		global::LevelStatus.introIsPlaying = false;
		if (this.intro.introMovie.isPlaying)
		{
			this.intro.introMovie.Stop();
		}
		if (((UnityEngine.Object)this.intro.backdropTexture != (UnityEngine.Object)null))
		{
			UnityEngine.Object.Destroy(this.intro.backdropTexture);
		}
		if (((UnityEngine.Object)this.intro.movieAudioObj != (UnityEngine.Object)null))
		{
			UnityEngine.Object.Destroy(this.intro.movieAudioObj);
		}
		if (this.intro.isIntroLevel)
		{
			if (((UnityEngine.Object)this.gameStatus != (UnityEngine.Object)null))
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
		if (((UnityEngine.Object)this.player != (UnityEngine.Object)null))
		{
			this.player.HideGUI(true);
		}
		global::LevelStatus.introDuration = ((!(this.intro.introTime > 0) && ((UnityEngine.Object)this.intro.introCamera.animation != (UnityEngine.Object)null) && ((UnityEngine.Object)this.intro.introCamera.animation.clip != (UnityEngine.Object)null)) ? ((float)this.intro.introCamera.animation.clip.length) : this.intro.introTime);
		global::LevelStatus.introIsPlaying = true;
		while (global::LevelStatus.introDuration > 0)
		{
			global::LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
			yield return null;
		}
		global::LevelStatus.introIsPlaying = false;
		if ((!this.intro.isIntroLevel))
		{
			if (((UnityEngine.Object)this.player != (UnityEngine.Object)null))
			{
				this.player.HideGUI(false);
			}
			if (((UnityEngine.Object)this.currCamera == (UnityEngine.Object)this.intro.introCamera))
			{
				this.ChangeCamera(this.mainCamera);
			}
		}
		else
		{
			if (((UnityEngine.Object)this.gameStatus != (UnityEngine.Object)null))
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
		this.gate.gateUsed = true;
		if (((UnityEngine.Object)this.gate.gateObject.GetComponentInChildren<UnityEngine.AudioSource>() != (UnityEngine.Object)null))
		{
			this.gate.gateObject.GetComponentInChildren<UnityEngine.AudioSource>().Stop();
		}
		if (((UnityEngine.Object)this.gate.gateSound != (UnityEngine.Object)null))
		{
			UnityEngine.AudioSource.PlayClipAtPoint(this.gate.gateSound, this.gate.gateObject.transform.position);
		}
		if ((((UnityEngine.Object)this.gate.gateAnim != (UnityEngine.Object)null) && ((UnityEngine.Object)this.gate.gateAnim.clip != (UnityEngine.Object)null)))
		{
			this.gate.gateAnim.Play();
		}
		else
		{
			this.gate.gateObject.gameObject.SetActiveRecursively(false);
		}
		this.player.InfoText(this.gate.gateText);
		if (((UnityEngine.Object)this.gate.gateCamera != (UnityEngine.Object)null))
		{
			this.ChangeCamera(this.gate.gateCamera);
			this.player.HideGUI(true);
			global::LevelStatus.introDuration = ((!(this.gate.gateTime > 0) && ((UnityEngine.Object)this.gate.gateCamera.animation != (UnityEngine.Object)null) && ((UnityEngine.Object)this.gate.gateCamera.animation.clip != (UnityEngine.Object)null)) ? ((float)this.gate.gateCamera.animation.clip.length) : this.gate.gateTime);
			this.busy = true;
			while (global::LevelStatus.introDuration > 0)
			{
				global::LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
				yield return null;
			}
			this.busy = false;
			if (!this.player.isDead)
			{
				this.player.HideGUI(false);
				this.ChangeCamera(this.mainCamera);
			}
		}
	}
	
	public virtual IEnumerator UnlockLevelExit()
	{
		if (((UnityEngine.Object)this.exitGateway != (UnityEngine.Object)null))
		{
			if (((UnityEngine.Object)this.exitGateway.GetComponentInChildren<UnityEngine.AudioSource>() != (UnityEngine.Object)null))
			{
				this.exitGateway.GetComponentInChildren<UnityEngine.AudioSource>().Stop();
			}
			if (((UnityEngine.Object)this.unlockedGateSound != (UnityEngine.Object)null))
			{
				UnityEngine.AudioSource.PlayClipAtPoint(this.unlockedGateSound, this.exitGateway.transform.position);
			}
			if ((((UnityEngine.Object)this.exitGatewayAnim != (UnityEngine.Object)null) && ((UnityEngine.Object)this.exitGatewayAnim.clip != (UnityEngine.Object)null)))
			{
				this.exitGatewayAnim.Play();
			}
			else
			{
				this.exitGateway.gameObject.SetActiveRecursively(false);
			}
		}
		if (((UnityEngine.Object)this.levelGoal != (UnityEngine.Object)null))
		{
			this.levelGoal.gameObject.SetActiveRecursively(true);
		}
		this.player.InfoText(this.unlockedGateText);
		if (((UnityEngine.Object)this.unlockedGateCamera != (UnityEngine.Object)null))
		{
			this.ChangeCamera(this.unlockedGateCamera);
			this.player.HideGUI(true);
			global::LevelStatus.introDuration = ((!(this.unlockedGateTime > 0) && ((UnityEngine.Object)this.unlockedGateCamera.animation != (UnityEngine.Object)null) && ((UnityEngine.Object)this.unlockedGateCamera.animation.clip != (UnityEngine.Object)null)) ? ((float)this.unlockedGateCamera.animation.clip.length) : this.unlockedGateTime);
			this.busy = true;
			while (global::LevelStatus.introDuration > 0)
			{
				global::LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
				yield return false;
			}
			this.busy = false;
			if (!this.player.isDead)
			{
				this.player.HideGUI(false);
				this.ChangeCamera(this.mainCamera);
			}
		}
		yield return !this.player.isDead;
		if ((!this.useLevelGoal))
		{
			this.StartCoroutine_Auto(this.LevelCompleted());
		}
	}
	
	public virtual IEnumerator LevelCompleted()
	{
		if (((UnityEngine.Object)this.levelGoal != (UnityEngine.Object)null) && this.useLevelGoal)
		{
			if (((UnityEngine.Object)this.levelCompleteSound != (UnityEngine.Object)null))
			{
				UnityEngine.AudioSource.PlayClipAtPoint(this.levelCompleteSound, this.levelGoal.transform.position);
			}
			if ((((UnityEngine.Object)this.levelGoalAnim != (UnityEngine.Object)null) && ((UnityEngine.Object)this.levelGoalAnim.clip != (UnityEngine.Object)null)))
			{
				this.levelGoalAnim.Play();
			}
		}
		this.player.InfoText(this.levelCompleteText);
		if (((UnityEngine.Object)this.levelCompleteCamera != (UnityEngine.Object)null))
		{
			this.player.HideGUI(true);
			if (this.hidePlayer)
			{
				this.player.HidePlayer(true);
			}
			else
			{
				if (global::GameStatus.gameType == global::GameType.ThirdPerson)
				{
					this.player.BroadcastMessage("HideHead", false);
				}
			}
			this.ChangeCamera(this.levelCompleteCamera);
			global::LevelStatus.introDuration = ((!(this.levelCompleteTime > 0) && ((UnityEngine.Object)this.levelCompleteCamera.animation != (UnityEngine.Object)null) && ((UnityEngine.Object)this.levelCompleteCamera.animation.clip != (UnityEngine.Object)null)) ? ((float)this.levelCompleteCamera.animation.clip.length) : this.levelCompleteTime);
			this.busy = true;
			while (global::LevelStatus.introDuration > 0)
			{
				global::LevelStatus.introDuration -= UnityEngine.Time.deltaTime;
				yield return null;
			}
		}
		else
		{
			yield return new UnityEngine.WaitForSeconds(this.levelCompleteTime);
		}
		this.gameStatus.GetScore(this.player);
		if (((UnityEngine.Object)this.gameStatus.mainMenu.fadeTexture != (UnityEngine.Object)null))
		{
			LevelLoadFade.FadeAndLoadLevel(this.gameStatus.scoreLevel, this.gameStatus.mainMenu.fadeTexture, this.gameStatus.mainMenu.fadeTime);
		}
		else
		{
			LevelLoadFade.FadeAndLoadLevel(this.gameStatus.scoreLevel, this.gameStatus.mainMenu.fadeColor, this.gameStatus.mainMenu.fadeTime);
		}
	}
	
	public virtual void ChangeCamera(UnityEngine.GameObject newCamera)
	{
		if (((UnityEngine.Object)this.currCamera != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.currCamera.tag = ((String)(""));
			this.currCamera.SetActiveRecursively(false);
		}
		newCamera.SetActiveRecursively(true);
		newCamera.tag = "MainCamera";
		this.pauseEffect = newCamera.GetComponent(GameStatus.pauseEffect) as UnityEngine.MonoBehaviour;
		if (((UnityEngine.Object)this.pauseEffect != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.pauseEffect.enabled = false;
		}
		if (((UnityEngine.Object)this.underwaterScript != (UnityEngine.Object)((UnityEngine.Object)null)))
		{
			this.underwaterScript.SwitchCamera(newCamera);
		}
		if ((((UnityEngine.Object)newCamera.animation != (UnityEngine.Object)((UnityEngine.Object)null)) && ((UnityEngine.Object)newCamera.animation.clip != (UnityEngine.Object)((UnityEngine.Object)null))))
		{
			newCamera.animation.Play();
		}
		this.currCamera = newCamera;
	}
	
	public virtual bool CheckObjects()
	{
		{
			int i = 0;
			UnityEngine.GameObject[] objects = this.objectsToDestroy;
			int count = ((System.Array)objects).Length;
			for (; (i < count); i++)
			{
				if (((UnityEngine.Object)((UnityEngine.GameObject)objects[i]) != (UnityEngine.Object)((UnityEngine.Object)null)))
				{
					return false;
				}
			}
		}
		return true;
	}
}
