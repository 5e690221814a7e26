/*
 * Keeps game-wide settings, per-level and running totals, save data and menu state in static
 * fields on one object that persists across scene loads. OnGUI draws three things: the
 * streamed-loading progress, the main menu (only in the main-menu scene) and the pause menu.
 * Starting a level sets static fields that the next OnGUI pass acts on. On entering a level,
 * ResetScore clears level counters and reads the totals carried into it from PlayerPrefs. On
 * finishing a level, GetScore adds the level's results to the totals and writes them under the
 * next level's index, so the two must be called as a pair around each level.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Game Status")]
public class GameStatus : MonoBehaviour {
	
	public static GameType gameType = GameType.ThirdPerson;

	public static bool combinedControls = true;

	public static bool scrollSelectsWeapons = true;

	public static bool showRadar = true;

	public static float mouseSensitivityX = 4.0f;

	public static float mouseSensitivityY = 1.6f;
	
	/// <summary>
	/// The main menu is drawn only while the loaded scene's name equals this string.
	/// </summary>
	public string mainMenuLevel = "StartMenu";

	public string scoreLevel = "Score";

	public string gameOverLevel = "GameOver";
	
	/// <summary>
	/// Order matters: index 0 is the first level, and each level is unlocked in Load Levels only
	/// once the level before it has a nonzero completion count stored under its own name.
	/// </summary>
	public Levels[] levels = new Levels[1];
	
	public MainMenu mainMenu = new MainMenu();
	
	public IngameMenu ingameMenu = new IngameMenu();
	
	public bool autoselectWeapons;
	
	public bool showRadarMenu;
	
	[HideInInspector]
	public static string currentLevelName;
	
	[HideInInspector]
	public static string currLevel;
	
	[HideInInspector]
	public static Texture2D currTexture;
	
	[HideInInspector]
	public static string nextLevel;
	
	[HideInInspector]
	public static Texture2D nextTexture;
	
	[HideInInspector]
	public static int enemiesOnLevel;
	
	[HideInInspector]
	public static int enemiesKilled;
	
	[HideInInspector]
	public static int enemiesLeftAlive;
	
	[HideInInspector]
	public static int bossesOnLevel;
	
	[HideInInspector]
	public static int bossesKilled;
	
	[HideInInspector]
	public static int itemsOnLevel;
	
	[HideInInspector]
	public static int itemsFound;
	
	[HideInInspector]
	public static int playerDeaths;
	
	[HideInInspector]
	public static float timeOnLevelStart;
	
	[HideInInspector]
	public static float levelTime;
	
	[HideInInspector]
	public static int levelScore;
	
	[HideInInspector]
	public static int totalEnemies;
	
	[HideInInspector]
	public static int totalEnemiesKilled;
	
	[HideInInspector]
	public static int totalEnemiesLeftAlive;
	
	[HideInInspector]
	public static int totalBossesKilled;
	
	[HideInInspector]
	public static int totalItems;
	
	[HideInInspector]
	public static int totalItemsFound;
	
	[HideInInspector]
	public static int totalPlayerDeaths;
	
	[HideInInspector]
	public static float totalGameTime;
	
	[HideInInspector]
	public static int totalScore;
	
	[HideInInspector]
	public static bool fullscreenMode;
	
	[HideInInspector]
	public static Resolution savedRes;
	
	[HideInInspector]
	public static string pauseEffect;
	
	[HideInInspector]
	public static int projectors;
	
	[HideInInspector]
	public static bool autoselectWeapon;
	
	[HideInInspector]
	public int maxProjectors = 5;
			
	[HideInInspector]
	public static string levelToLoad;

	[HideInInspector]
	public static Texture2D loadTexture;

	[HideInInspector]
	public static bool isLoading;
	
	[HideInInspector]
	public static bool fade;
	
	/// <summary>
	/// The private hit points, lives, current weapon and the weapon arrays below hold player state
	/// carried through a level that has no Player, so GetScore can still pass it on to the next
	/// level.
	/// </summary>
	private float hitPoints;
	
	private int lives;
	
	private int currentWeapon;
	
	private int numberOfWeapons;
	
	private bool[] hasWeapon;
	
	private int[] clips;
	
	private int[] bulletsLeft;
	
	/// <summary>
	/// Current main menu page; None hides the menu once a level is being loaded.
	/// </summary>
	private Page page = Page.Main;
	
	private bool paused;
	
	public void Awake() {
		// The object must outlive scene changes, because the totals, the pause state and the
		// loading work in OnGUI all depend on this instance.
		DontDestroyOnLoad(this);
		if(mainMenu.progressBarPrefab != null) {
			// The progress bar is placed at viewport centre and also kept across loads; its
			// starting pixel inset is saved so OnGUI can scale the bar's width from it.
			mainMenu.progressBar = (GameObject)Instantiate(mainMenu.progressBarPrefab, new Vector3(0.5f, 0.5f, 0), Quaternion.identity);
			mainMenu.progressBarGUI = mainMenu.progressBar.GetComponent<GUITexture>();
			mainMenu.originalPixelRect = mainMenu.progressBarGUI.pixelInset;
			mainMenu.progressBarGUI.enabled = false;
			DontDestroyOnLoad(mainMenu.progressBar);
		}
		pauseEffect = mainMenu.pauseFilterEffect;
		autoselectWeapon = autoselectWeapons;
	}
	
	public void Update() {
		// Projectors are refused once the count reaches maxProjectors; with the default 5, the
		// sixth is not allowed.
		projectorsAllowed = (projectors >= maxProjectors) ? false : true;
		// currLevel equals the loaded scene only after ResetScore has run for it, so Escape does
		// nothing in menus, score scenes or during an intro.
		if(currLevel == Application.loadedLevelName && Input.GetKeyDown("escape") && !LevelStatus.introIsPlaying)
			InGameMenu();
	}
	
	public void InGameMenu() {
		paused = !paused;
		// A time scale of 0 freezes time-based gameplay while paused, and the cursor is unlocked
		// so the pause menu can be clicked.
		Time.timeScale = paused ? 0 : 1;
		Screen.lockCursor = !paused;
		// The pause effect is looked up on the main camera by the name taken from
		// mainMenu.pauseFilterEffect; with no camera or no such component nothing is toggled.
		MonoBehaviour effect = Camera.main ? Camera.main.GetComponent(pauseEffect) as MonoBehaviour : null;
		if(effect) effect.enabled = paused;
		// Sending DidPause from each root object reaches every object in the scene, because
		// BroadcastMessage also goes down to all children.
		foreach(GameObject go in FindObjectsOfType(typeof(GameObject)))
			if(go.transform.parent == null)
				go.BroadcastMessage("DidPause", paused, SendMessageOptions.DontRequireReceiver);
	}

	public static bool projectorsAllowed = true;
	
	public void OnGUI() {
		if(isLoading) {
			GUI.skin = mainMenu.guiSkin;
			GUI.color = mainMenu.guiColor;
			float progress = Application.GetStreamProgressForLevel(levelToLoad);
			if(mainMenu.progressBar != null) {
				mainMenu.progressBarGUI.enabled = true;
				Rect inset = mainMenu.progressBarGUI.pixelInset;
				// The bar grows from its original left edge; for example, xMin -100, width 200 and
				// progress 0.25 give xMax -50.
				inset.xMax = mainMenu.originalPixelRect.xMin + (progress * mainMenu.originalPixelRect.width);
				mainMenu.progressBarGUI.pixelInset = inset;
			}
			int perCent = Mathf.RoundToInt(progress * 100);
			GUI.Label(new Rect(0, Screen.height * 0.5f, Screen.width, 20), ((("Loaded " + perCent.ToString()) + "%")), mainMenu.textGuiStyle);
			// Once the level is fully streamed, the fade uses the level's own texture, then the
			// menu fade texture, then the plain fade colour. isLoading is cleared so the load
			// starts only once.
			if(progress == 1 && Application.CanStreamedLevelBeLoaded(levelToLoad)) {
				if(mainMenu.progressBar != null)
					mainMenu.progressBarGUI.enabled = false;
				if(loadTexture != null)
					LevelLoadFade.FadeAndLoadLevel(levelToLoad, loadTexture, mainMenu.fadeTime);
				else if(mainMenu.fadeTexture != null)
					LevelLoadFade.FadeAndLoadLevel(levelToLoad, mainMenu.fadeTexture, mainMenu.fadeTime);
				else
					LevelLoadFade.FadeAndLoadLevel(levelToLoad, mainMenu.fadeColor, mainMenu.fadeTime);
				isLoading = false;
			}
		}
		if(page != Page.None && Application.loadedLevelName == mainMenuLevel) {
			GUI.skin = mainMenu.guiSkin;
			GUI.color = mainMenu.guiColor;
			// Every page except Main gets a full-screen background, either the alternate texture
			// or a styled box.
			if(page != Page.Main && mainMenu.alternateBackground != null)
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mainMenu.alternateBackground);
			else if(page != Page.Main)
				GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "", mainMenu.backGuiStyle);
			GUILayout.BeginArea(new Rect((Screen.width - mainMenu.menuWidth) * 0.5f, (Screen.height - mainMenu.menuHeight) * 0.5f, mainMenu.menuWidth, mainMenu.menuHeight));
			GUILayout.Label(page == Page.Main ? mainMenu.gameTitle : page.ToString(), mainMenu.titlesGuiStyle);
			if(page == Page.Main) {
				if(GUILayout.Button("New Game")) {
					ResetTotalScore();
					// New Game clears the running totals and always starts from the first entry in
					// levels.
					LoadLevelWithProgress(levels[0].level, levels[0].loadFadeTexture);
					page = Page.None;
				}
				if(GUILayout.Button("Load Levels"))
					page = Page.LoadLevels;
				if(GUILayout.Button("Options"))
					page = Page.Options;
				if(GUILayout.Button("Credits"))
					page = Page.Credits;
				if(GUILayout.Button("Quit"))
					Application.Quit();
			} else if(page == Page.LoadLevels) {
				for(var i = 0; i < levels.Length; i++) {
					GUIContent entry = new GUIContent(levels[i].levelDescription, levels[i].levelThumbnail);
					// A level is shown as a plain label, not a button, while the level before it
					// has no stored completion count (0 or missing).
					if(i > 0 && PlayerPrefs.GetInt(levels[i - 1].level) == 0)
						GUILayout.Label(entry, mainMenu.textGuiStyle);
					else if(GUILayout.Button(entry, mainMenu.textGuiStyle)) {
						ResetTotalScore();
						LoadLevelWithProgress(levels[i].level, levels[i].loadFadeTexture);
						page = Page.None;
					}
				}
			} else if(page == Page.Options) {
				combinedControls = GUILayout.Toggle(combinedControls, "Combined Controls");
				scrollSelectsWeapons = GUILayout.Toggle(scrollSelectsWeapons, "Scroll Selects Weapons");
				if(showRadarMenu)
					showRadar = GUILayout.Toggle(showRadar, "Show Radar");
				GUILayout.Label("Mouse Sensitivity: " + mouseSensitivityX.ToString("0.0") + " x " + mouseSensitivityY.ToString("0.0"), mainMenu.textGuiStyle);
				// Sensitivity steps by 0.5 on X and 0.2 on Y, with lower limits; for example, X at
				// 0.8 minus one step gives max(0.5, 0.3) = 0.5.
				if(GUILayout.Button("Mouse X -")) mouseSensitivityX = Mathf.Max(0.5f, mouseSensitivityX - 0.5f);
				if(GUILayout.Button("Mouse X +")) mouseSensitivityX += 0.5f;
				if(GUILayout.Button("Mouse Y -")) mouseSensitivityY = Mathf.Max(0.2f, mouseSensitivityY - 0.2f);
				if(GUILayout.Button("Mouse Y +")) mouseSensitivityY += 0.2f;
				// A toggle that returns a value different from the stored one means it was
				// clicked. Before going fullscreen, the windowed size is saved so it can be
				// restored on leaving fullscreen.
				if(GUILayout.Toggle(fullscreenMode, "Fullscreen") != fullscreenMode) {
					fullscreenMode = !fullscreenMode;
					if(fullscreenMode) {
						savedRes.width = Screen.width;
						savedRes.height = Screen.height;
						Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
					} else
						Screen.SetResolution(savedRes.width, savedRes.height, false);
				}
				// Each Quality value is drawn as a toggle, but only a click changes
				// Shader.globalMaximumLOD, so the toggles act as one radio group.
				foreach(Quality quality in System.Enum.GetValues(typeof(Quality)))
					if(GUILayout.Toggle(Shader.globalMaximumLOD == (int)quality, quality.ToString()) != (Shader.globalMaximumLOD == (int)quality))
						Shader.globalMaximumLOD = (int)quality;
			} else if(page == Page.Credits) {
				for(var i = 0; i < mainMenu.credits.Length; i++)
					GUILayout.Label(new GUIContent(mainMenu.credits[i], i < mainMenu.creditIcons.Length ? mainMenu.creditIcons[i] : null), mainMenu.textGuiStyle);
			}
			if(page != Page.Main && GUILayout.Button("Back"))
				page = Page.Main;
			GUILayout.EndArea();
		}
		if(paused) {
			GUI.skin = mainMenu.guiSkin;
			GUI.color = mainMenu.guiColor;
			Rect box = new Rect((Screen.width - ingameMenu.ingameWidth) * 0.5f, (Screen.height - ingameMenu.ingameHeight) * 0.5f, ingameMenu.ingameWidth, ingameMenu.ingameHeight);
			GUI.Box(box, "", ingameMenu.backGuiStyle);
			Player player = (Player)FindObjectOfType(typeof(Player));
			if(player) {
				// Aim and crouch state come from the first-person animator if there is one,
				// otherwise from the third-person one.
				bool aim = player.fpsAnim ? player.fpsAnim.aim : player.tpsAnim.aim;
				bool crouch = player.fpsAnim ? player.fpsAnim.crouch : player.tpsAnim.crouch;
				UniversalGun gun = player.weapons[player.currentWeapon].weapon;
				if(player.tpsCam && IngameButton(box, 0, player.tpsCam.startThirdPerson ? ingameMenu.tpsView : ingameMenu.fpsView))
					player.BroadcastMessage("SwitchView", !player.tpsCam.startThirdPerson);
				if(IngameButton(box, 1, aim ? ingameMenu.inSight : ingameMenu.outOfSight)) {
					if(player.fpsAnim) player.fpsAnim.aim = !aim;
					else player.tpsAnim.aim = !aim;
				}
				if(IngameButton(box, 2, crouch ? ingameMenu.crouched : ingameMenu.standing)) {
					if(player.fpsAnim) player.fpsAnim.Crouch();
					else player.tpsAnim.Crouch();
				}
				// The button is drawn for any gun, but the fire mode changes only when the gun
				// allows switching. It cycles Single, Burst, Auto, then back to Single.
				if(gun && IngameButton(box, 3, gun.burstMode == BurstMode.Single ? ingameMenu.singleFireMode : gun.burstMode == BurstMode.Burst ? ingameMenu.burstFireMode : ingameMenu.autoFireMode) && gun.switchModes)
					gun.burstMode = gun.burstMode == BurstMode.Single ? BurstMode.Burst : gun.burstMode == BurstMode.Burst ? BurstMode.Auto : BurstMode.Single;
				if(IngameButton(box, 4, player.primary ? ingameMenu.privaryMode : ingameMenu.secondaryMode))
					foreach(SwitchWeapons switchWeapons in player.switchWeapons)
						if(player.currentWeapon == switchWeapons.primaryIndex || player.currentWeapon == switchWeapons.secondaryIndex)
							switchWeapons.SwitchWeapon();
				if(IngameButton(box, 5, ingameMenu.previousWeapon))
					PlayerWeapons.PreviousWeapon();
				if(IngameButton(box, 6, ingameMenu.nextWeapon))
					PlayerWeapons.NextWeapon();
				if(IngameButton(box, 7, ingameMenu.dropWeapon))
					player.Drop(player.currentWeapon, true);
			}
			if(IngameButton(box, 8, ingameMenu.pauseMenu))
				InGameMenu();
		}
	}
	
	/// <summary>
	/// Lays buttons out on a grid of 5 columns and 2 rows inside the box. For example, index 8 in a
	/// 500 by 200 box sits at column 3, row 1, that is 300 right and 100 down, in a 100 by 100
	/// cell.
	/// </summary>
	private bool IngameButton(Rect box, int index, Texture texture) {
		return GUI.Button(new Rect(box.x + (index % 5) * box.width / 5, box.y + (index / 5) * box.height / 2, box.width / 5, box.height / 2), new GUIContent(texture), ingameMenu.buttonsGuiStyle);
	}
	
	[ContextMenu("Delete All Saved Games")]
	public void DeleteSaved() {
		Player player = (Player)FindObjectOfType(typeof(Player));
		if(PlayerPrefs.HasKey("numberOfWeapons"))
			PlayerPrefs.DeleteKey("numberOfWeapons");
		for(var i = 0; i < levels.Length; i++) {
			if(PlayerPrefs.HasKey(levels[i].level))
				PlayerPrefs.DeleteKey(levels[i].level);
			if(PlayerPrefs.HasKey(((i + "totalEnemies"))))
				PlayerPrefs.DeleteKey(((i + "totalEnemies")));
			if(PlayerPrefs.HasKey(((i + "totalEnemiesKilled"))))
				PlayerPrefs.DeleteKey(((i + "totalEnemiesKilled")));
			if(PlayerPrefs.HasKey(((i + "totalEnemiesLeftAlive"))))
				PlayerPrefs.DeleteKey(((i + "totalEnemiesLeftAlive")));
			if(PlayerPrefs.HasKey(((i + "totalBossesKilled"))))
				PlayerPrefs.DeleteKey(((i + "totalBossesKilled")));
			if(PlayerPrefs.HasKey(((i + "totalItems"))))
				PlayerPrefs.DeleteKey(((i + "totalItems")));
			if(PlayerPrefs.HasKey(((i + "totalItemsFound"))))
				PlayerPrefs.DeleteKey(((i + "totalItemsFound")));
			if(PlayerPrefs.HasKey(((i + "totalPlayerDeaths"))))
				PlayerPrefs.DeleteKey(((i + "totalPlayerDeaths")));
			if(PlayerPrefs.HasKey(((i + "totalGameTime"))))
				PlayerPrefs.DeleteKey(((i + "totalGameTime")));
			if(PlayerPrefs.HasKey(((i + "totalScore"))))
				PlayerPrefs.DeleteKey(((i + "totalScore")));
			if(PlayerPrefs.HasKey(((i + "hitPoints"))))
				PlayerPrefs.DeleteKey(((i + "hitPoints")));
			if(PlayerPrefs.HasKey(((i + "lives"))))
				PlayerPrefs.DeleteKey(((i + "lives")));
			if(PlayerPrefs.HasKey(((i + "currentWeapon"))))
				PlayerPrefs.DeleteKey(((i + "currentWeapon")));
			for(var j = 0; j < ((!player) ? 11 : player.weapons.Length); j++) {
				if(PlayerPrefs.HasKey((((((i + "hasWeapon") + j)))) ))
					PlayerPrefs.DeleteKey((((((i + "hasWeapon") + j)))) );
				if(PlayerPrefs.HasKey((((((i + "clips") + j)))) ))
					PlayerPrefs.DeleteKey((((((i + "clips") + j)))) );
				if(PlayerPrefs.HasKey((((((i + "bulletsLeft") + j)))) ))
					PlayerPrefs.DeleteKey((((((i + "bulletsLeft") + j)))) );
			}
		}
	}
	
	/// <summary>
	/// Must run at the start of each level: it zeroes the level counters, records the start time
	/// used by GetScore and sets currLevel, which also enables Escape pausing.
	/// </summary>
	public void ResetScore(Player player) {
		enemiesKilled = 0;
		enemiesLeftAlive = 0;
		bossesKilled = 0;
		itemsFound = 0;
		playerDeaths = 0;
		timeOnLevelStart = Time.time;
		levelTime = 0;
		levelScore = 0;
		projectors = 0;
		currLevel = Application.loadedLevelName;
		Screen.lockCursor = true;
		// With no Player, the weapon count comes from the value GetScore saved after the previous
		// level.
		numberOfWeapons = !player ? PlayerPrefs.GetInt("numberOfWeapons") : player.weapons.Length;
		for(var i = 0; i < levels.Length; i++) {
			if(levels[i].level == currLevel) {
				currTexture = !levels[i].loadFadeTexture ? mainMenu.fadeTexture : levels[i].loadFadeTexture;
				// On the last level, the next level is the game-over scene with the menu fade
				// texture; for example, with 3 levels, index 2 leads to gameOverLevel.
				nextLevel = i >= levels.Length - 1 ? gameOverLevel : levels[i + 1].level;
				nextTexture = i >= levels.Length - 1 ? mainMenu.fadeTexture : levels[i + 1].loadFadeTexture;
				Debug.Log((("Current level - " + currLevel) + ", next level - " + nextLevel));
				// Level 0 starts a fresh run, so only later levels read back the totals and player
				// state that GetScore saved under their index.
				if(i != 0) {
					totalEnemies = PlayerPrefs.GetInt(((i + "totalEnemies")));
					totalEnemiesKilled = PlayerPrefs.GetInt(((i + "totalEnemiesKilled")));
					totalEnemiesLeftAlive = PlayerPrefs.GetInt(((i + "totalEnemiesLeftAlive")));
					totalBossesKilled = PlayerPrefs.GetInt(((i + "totalBossesKilled")));
					totalItems = PlayerPrefs.GetInt(((i + "totalItems")));
					totalItemsFound = PlayerPrefs.GetInt(((i + "totalItemsFound")));
					totalPlayerDeaths = PlayerPrefs.GetInt(((i + "totalPlayerDeaths")));
					totalGameTime = PlayerPrefs.GetFloat(((i + "totalGameTime")));
					totalScore = PlayerPrefs.GetInt(((i + "totalScore")));
					// Stored hit points of 0 mean no player state was saved, so nothing is
					// restored. With a Player present the state goes onto it; otherwise it is kept
					// in the private fields.
					if(player && PlayerPrefs.GetFloat(((i + "hitPoints"))) != 0) {
						player.playerHealth.hitPoints = PlayerPrefs.GetFloat(((i + "hitPoints")));
						player.playerHealth.lives = PlayerPrefs.GetInt(((i + "lives")));
						player.currentWeapon = PlayerPrefs.GetInt(((i + "currentWeapon")));
						if(player.weapons.Length != 0) {
							for(var j = 0; j < player.weapons.Length; j++) {
								player.weapons[j].hasWeapon = PlayerPrefs.GetInt((((i + "hasWeapon") + j)) ) == 0 ? false : true;
								if(player.weapons[j].weapon != null) {
									player.weapons[j].weapon.clips = PlayerPrefs.GetInt((((i + "clips") + j)) );
									player.weapons[j].weapon.bulletsLeft = PlayerPrefs.GetInt((((i + "bulletsLeft") + j)) );
								}
							}
						}
					} else if(PlayerPrefs.GetFloat(((i + "hitPoints"))) != 0) {
						hitPoints = PlayerPrefs.GetFloat(((i + "hitPoints")));
						lives = PlayerPrefs.GetInt(((i + "lives")));
						currentWeapon = PlayerPrefs.GetInt(((i + "currentWeapon")));
						hasWeapon = new bool[numberOfWeapons];
						clips = new int[numberOfWeapons];
						bulletsLeft = new int[numberOfWeapons];
						if(numberOfWeapons != 0) {
							for(var k = 0; k < numberOfWeapons; k++) {
								hasWeapon[k] = PlayerPrefs.GetInt((((i + "hasWeapon") + k)) ) == 0 ? false : true;
								clips[k] = PlayerPrefs.GetInt((((i + "clips") + k)) );
								bulletsLeft[k] = PlayerPrefs.GetInt((((i + "bulletsLeft") + k)) );
							}
						}
					}
				}
			}
		}
		// Selects the restored weapon on the player, except on the first level, where nothing was
		// restored.
		if(player && currLevel != levels[0].level) player.BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Must run when a level ends, after ResetScore. It adds the level's results to the totals only
	/// when a Player exists, then updates completion counts and saves carried-over state.
	/// </summary>
	public void GetScore(Player player) {
		if(player) {
			enemiesLeftAlive = enemiesOnLevel - enemiesKilled;
			levelTime = Time.time - timeOnLevelStart;
			// The division inside the brackets is integer division. For example, 10 killed, 2 left
			// alive and 1 death give (1000 - 100) / 2 = 450. Then 100000 * 450 / 300 seconds gives
			// 150000.
			levelScore = levelScore + Mathf.RoundToInt(100000 * ((100 * enemiesKilled - 50 * enemiesLeftAlive) / (1 + playerDeaths)) / levelTime);
			totalEnemies = totalEnemies + enemiesOnLevel;
			totalEnemiesKilled = totalEnemiesKilled + enemiesKilled;
			totalEnemiesLeftAlive = totalEnemiesLeftAlive + enemiesLeftAlive;
			totalBossesKilled = totalBossesKilled + bossesKilled;
			totalItems = totalItems + itemsOnLevel;
			totalItemsFound = totalItemsFound + itemsFound;
			totalPlayerDeaths = totalPlayerDeaths + playerDeaths;
			totalGameTime = totalGameTime + levelTime;
			totalScore = totalScore + levelScore;
			PlayerPrefs.SetInt("numberOfWeapons", numberOfWeapons);
		}
		for(var i = 0; i < levels.Length; i++) {
			if(levels[i].level == currLevel) {
				// Completing a level clears the done flag and stored count of any later level
				// marked done, which locks the levels after those in Load Levels again.
				for(var j = i + 1; j < levels.Length; j++) {
					if(levels[j].levelDone) {
						levels[j].levelDone = false;
						PlayerPrefs.SetInt(levels[j].level, 0);
					}
				}
				levels[i].levelDone = true;
				// The stored value counts completions of this level; a nonzero value unlocks the
				// next entry in levels.
				PlayerPrefs.SetInt(levels[i].level, PlayerPrefs.GetInt(levels[i].level) + 1);
			} else if(levels[i].level == nextLevel) {
				// Totals are saved under the next level's index, so finishing level 0 writes keys
				// such as "1totalScore", which ResetScore reads when level 1 starts.
				PlayerPrefs.SetInt(((i + "totalEnemies")), totalEnemies);
				PlayerPrefs.SetInt(((i + "totalEnemiesKilled")), totalEnemiesKilled);
				PlayerPrefs.SetInt(((i + "totalEnemiesLeftAlive")), totalEnemiesLeftAlive);
				PlayerPrefs.SetInt(((i + "totalBossesKilled")), totalBossesKilled);
				PlayerPrefs.SetInt(((i + "totalItems")), totalItems);
				PlayerPrefs.SetInt(((i + "totalItemsFound")), totalItemsFound);
				PlayerPrefs.SetInt(((i + "totalPlayerDeaths")), totalPlayerDeaths);
				PlayerPrefs.SetFloat(((i + "totalGameTime")), totalGameTime);
				PlayerPrefs.SetInt(((i + "totalScore")), totalScore);
				if(player) {
					PlayerPrefs.SetFloat(((i + "hitPoints")), player.playerHealth.hitPoints);
					PlayerPrefs.SetInt(((i + "lives")), player.playerHealth.lives);
					PlayerPrefs.SetInt(((i + "currentWeapon")), player.currentWeapon);
					if(player.weapons.Length != 0) {
						for(var k = 0; k < player.weapons.Length; k++) {
							PlayerPrefs.SetInt((((i + "hasWeapon") + k)), !player.weapons[k].hasWeapon ? 0 : 1);
							if(player.weapons[k].weapon != null) {
								PlayerPrefs.SetInt((((i + "clips") + k)), player.weapons[k].weapon.clips);
								PlayerPrefs.SetInt((((i + "bulletsLeft") + k)), player.weapons[k].weapon.GetBulletsLeft());
							}
						}
					}
				} else if(hitPoints != 0) {
					PlayerPrefs.SetFloat(((i + "hitPoints")), hitPoints);
					PlayerPrefs.SetInt(((i + "lives")), lives);
					PlayerPrefs.SetInt(((i + "currentWeapon")), currentWeapon);
					if(numberOfWeapons != 0) {
						for(var l = 0; l < numberOfWeapons; l++) {
							PlayerPrefs.SetInt((((i + "hasWeapon") + l)), !hasWeapon[l] ? 0 : 1);
							PlayerPrefs.SetInt((((i + "clips") + l)), clips[l]);
							PlayerPrefs.SetInt((((i + "bulletsLeft") + l)), bulletsLeft[l]);
						}
					}
				}
			}
		}
	}
	
	public void ResetTotalScore() {
		totalEnemies = 0;
		totalEnemiesKilled = 0;
		totalBossesKilled = 0;
		totalItems = 0;
		totalItemsFound = 0;
		totalEnemiesLeftAlive = 0;
		totalPlayerDeaths = 0;
		totalGameTime = 0;
		totalScore = 0;
	}
	
	/// <summary>
	/// Only records the request; the OnGUI of the persistent instance polls streaming progress and
	/// starts the fade-and-load when it is complete.
	/// </summary>
	public static void LoadLevelWithProgress(string level, Texture2D textureToFade) {
		levelToLoad = level;
		loadTexture = textureToFade;
		isLoading = true;
	}
	
	public void ResetGame() {
		// Both objects were kept across loads in Awake, so they must be destroyed explicitly.
		Destroy(mainMenu.progressBar);
		Destroy(gameObject);
	}
}
