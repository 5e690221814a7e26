/*
 * An end-of-level statistics screen. Start unlocks the cursor and finds the GameStatus instance,
 * whose mainMenu supplies the GUI skin, colour and styles. OnGUI draws the level and total figures
 * read from GameStatus statics. Update starts loading the next level on any key or touch.
 * isLoading makes that load happen once and hides the screen from then on.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Score")]
public class Score : MonoBehaviour
 {
	private GameStatus  gameStatus ;
	/// <summary>
	/// Set once loading starts; it blocks repeat load calls on later frames and stops OnGUI from
	/// drawing.
	/// </summary>
	private bool  isLoading ;
    public Score(){
    }
    public virtual void Start (){
		Screen.lockCursor = false;
		// The styles are read from this instance on every OnGUI call, so a GameStatus must exist
		// in the scene.
		gameStatus = (GameStatus) FindObjectOfType ( typeof(GameStatus) );
	}
	
	public virtual void Update (){
		if (  Input.anyKeyDown || Input.touchCount > 0  )
			if (  !isLoading  ) {
				GameStatus.LoadLevelWithProgress ( GameStatus.nextLevel, GameStatus.nextTexture );
				isLoading = true;
			}
	}
	
	public virtual void OnGUI (){
		if (  !isLoading  ) {
			GUI.skin = gameStatus.mainMenu.guiSkin;
			GUI.color = gameStatus.mainMenu.guiColor;
			// The area starts 5% down the screen and fills the rest of the height; the flexible
			// spaces centre the statistics block below the title.
			GUILayout.BeginArea ( new Rect ( 0, Screen.height * 0.05f, Screen.width, Screen.height - Screen.height * 0.05f ) );
				GUILayout.BeginVertical ();
				GUILayout.Label ( GameStatus.currentLevelName, gameStatus.mainMenu.titlesGuiStyle );
				GUILayout.FlexibleSpace ();
				GUILayout.Label ( "Level score:", gameStatus.mainMenu.textGuiStyle );
				GUILayout.Space ( 20 );
				// Boss, enemy and item lines appear only when the level or game counts any of
				// them; deaths, time and score always appear.
				if (  GameStatus.bossesOnLevel > 0  )
					GUILayout.Label ( "Bosses Killed: " + GameStatus.bossesKilled, gameStatus.mainMenu.textGuiStyle );
				if (  GameStatus.enemiesOnLevel > 0  )
					GUILayout.Label ( "Enemies Killed: " + GameStatus.enemiesKilled + " from " + GameStatus.enemiesOnLevel, gameStatus.mainMenu.textGuiStyle );
				if (  GameStatus.itemsOnLevel > 0  )
					GUILayout.Label ( "Items Found: " + GameStatus.itemsFound + " from " + GameStatus.itemsOnLevel, gameStatus.mainMenu.textGuiStyle );
				GUILayout.Label ( "Player Deaths: " + GameStatus.playerDeaths, gameStatus.mainMenu.textGuiStyle );
				GUILayout.Label ( "Level Time: " + TimeConverter ( GameStatus.levelTime ), gameStatus.mainMenu.textGuiStyle );
				GUILayout.Label ( "Level Score: " + GameStatus.levelScore, gameStatus.mainMenu.textGuiStyle );
				GUILayout.Space ( 40 );
				GUILayout.Label ( "Totals:", gameStatus.mainMenu.textGuiStyle );
				GUILayout.Space ( 20 );
				if (  GameStatus.totalBossesKilled > 0  )
					GUILayout.Label ( "Total Bosses Killed: " + GameStatus.totalBossesKilled, gameStatus.mainMenu.textGuiStyle );
				if (  GameStatus.totalEnemies > 0  )
					GUILayout.Label ( "Total Enemies Killed: " + GameStatus.totalEnemiesKilled + " from " + GameStatus.totalEnemies, gameStatus.mainMenu.textGuiStyle );
				if (  GameStatus.totalItems > 0  )
					GUILayout.Label ( "Total Items Found: " + GameStatus.totalItemsFound + " from " + GameStatus.totalItems, gameStatus.mainMenu.textGuiStyle );
				GUILayout.Label ( "Total Player Deaths: " + GameStatus.totalPlayerDeaths, gameStatus.mainMenu.textGuiStyle );
				GUILayout.Label ( "Total Game Time: " + TimeConverter ( GameStatus.totalGameTime ), gameStatus.mainMenu.textGuiStyle );
				GUILayout.Label ( "Total Score: " + GameStatus.totalScore, gameStatus.mainMenu.textGuiStyle );
				GUILayout.FlexibleSpace ();
				GUILayout.EndVertical ();
			GUILayout.EndArea ();
		}
	}
	
	public virtual string TimeConverter ( float sec  ){
		// Example: 3725 s gives 1 h, 2 min, 5 s, shown as "01:02:05". 65 s shows "01:05" because a
		// zero hour is left out. Hours of 10 or more are not zero-padded. Fractions of a second
		// are floored away.
		float hours = Mathf.Floor ( sec / 3600);
		float minutes = Mathf.Floor ( sec % 3600 / 60 );
		float seconds = Mathf.Floor ( sec % 3600 % 60 );
		string time = (hours == 0 ? string.Empty  : (hours >= 10 ? hours.ToString () + ":" : "0" + hours.ToString () + ":") )+ (minutes >= 10 ? minutes.ToString () : "0" + minutes.ToString () ) + ":" + (seconds >= 10 ? seconds.ToString () : "0" + seconds.ToString () );
		return time;
	}
	
	public virtual void Main (){
	}
	
}
