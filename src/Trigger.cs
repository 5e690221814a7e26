/*
 * Runs one configured action on a target object when a chosen condition occurs. The condition can
 * be the action key pressed near the player and in sight of it, the player entering the collider,
 * a delay after start, a Damage-tagged object disappearing, a Detonate message, or a key or item
 * state polled each frame. Start turns the trigger type into flags or coroutines, and every path
 * ends in the Action coroutine. Action's used and busy flags block repeats and overlaps. The
 * timeout field is shared by Action's camera wait and Update, which lets the player skip that
 * wait.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Trigger")]
public class Trigger : MonoBehaviour
{
	public TriggerType triggerType = TriggerType.ActionKey;
	public int foundItemNumber = 1;
	
	//action
	public ActionType actionType = ActionType.PlayAudio;
	public float actionDelay = 0;
	public GameObject actionObject;
	public AudioClip triggerSound;
	public float actionKeyDistance = 1.5f;
	public float fromStartDelay = 15;

	//audio amd text settings
	public float audioNewVolume;
	public string infoText = "MISSION FAILED";
	
	//trigger is only for one use only
	public bool oneTimeUse = false;
	
	//target
	private Transform t; 
	private Transform target;
	
	//bools
	private bool actionkey = false;
	private bool oncollide = false;
	private bool ondetonate = false;
	private bool used = false;
	private bool busy = false;
	
	//other
	private float currentvolume;
	private int getDamageFrom = 0;
	private float timeout = 0;
	
	//cached references
	private GameStatus gameStatus;
	private Player player;

	/// <summary>
	/// Start is a coroutine so the FromStart case can wait before acting. The other cases only set
	/// a flag or start a coroutine.
	/// </summary>
	public IEnumerator Start ()
	{
		//set target
		t = transform;
		target = GameObject.FindWithTag("Player").transform;
		player = (Player)FindObjectOfType(typeof(Player));
		
		//action object = if not set, get this object
		if(actionObject == null) actionObject = gameObject;
		
		//get audio volume
		if(actionObject.audio) currentvolume = actionObject.audio.volume;
		
		//set the trigger 
		switch (triggerType) 
		{
			case TriggerType.ActionKey:
				actionkey = true;
				break;
				
			case TriggerType.OnCollide:
				oncollide = true;
				break;
				
			case TriggerType.FromStart:
				yield return new WaitForSeconds(fromStartDelay);
				StartCoroutine(Action());
				break;
				
			case TriggerType.OnDamage:
				StartCoroutine(OnDamage());
				break;
				
			case TriggerType.OnDetonate:
				ondetonate = true;
				break;
		}
	}
		
	public void Update () 
	{
		//variabe for if bool is true
		bool yes = true;
		
		//if player uses the action key and is looking at the trigger
		if(Input.GetButtonDown("Action") && actionkey && CanSeeTarget())
			StartCoroutine(Action());

		//do the action if the trigger is out of the ordinary :)
		switch (triggerType) 
		{
			// These states are polled every frame while they stay true, so Action is started each
			// frame. Busy makes the overlapping calls exit at once, and the action runs again
			// after finishing unless oneTimeUse is set or the action sets used.
			case TriggerType.PlayerHasFirstKey:
				if(player.hasFirstKey == yes)
					StartCoroutine(Action());
				break;
				
			case TriggerType.PlayerUsedFirstKey:
				if(player.firstKeyUsed == yes)
					StartCoroutine(Action());
				break;
				
			case TriggerType.PlayerHasSecondKey:
				if(player.hasSecondKey == yes)
					StartCoroutine(Action());
				break;
				
			case TriggerType.PlayerUsedSecondKey:
				if(player.secondKeyUsed == yes)
					StartCoroutine(Action());
				break;
				
			case TriggerType.PlayerHasThirdKey:
				if(player.hasThirdKey == yes)
					StartCoroutine(Action());
				break;
				
			case TriggerType.PlayerUsedThirdKey:
				if(player.thirdKeyUsed == yes)
					StartCoroutine(Action());
				break;
				
			case TriggerType.ItemFound:
				// Fires only while the count equals foundItemNumber exactly.
				if(GameStatus.itemsFound == foundItemNumber)
					StartCoroutine(Action());
				break;				
		}
		
		//reset timeout cutscene
		if(timeout > 0) 
		{
			// While the camera wait is counting down, any of these inputs zeroes timeout, which
			// ends the loop in Action early. ResetInputAxes runs on every frame of the countdown,
			// so other input checks see no input until it ends.
			if(Input.GetKeyDown(KeyCode.Escape)  || Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Action") || Input.touchCount > 0)
				timeout = 0;
				
			Input.ResetInputAxes();
		}	
	}
	
	public void OnTriggerEnter (Collider col) 
	{
		if(!oncollide)
			return;
		
		//only player can collide
		if(col.GetComponent<Player>() == null)
			return;

		StartCoroutine(Action());

	}
	
	/// <summary>
	/// Polls the count of Damage-tagged objects every 0.2 to 0.5 seconds and keeps the highest
	/// count seen. It fires once the count falls below that mark: counts 2, 3, 3, 2 raise the mark
	/// to 3 and fire on the drop to 2. If the count never drops, it polls indefinitely.
	/// </summary>
	public IEnumerator OnDamage ()
	{
		//get how many damage objects are in the scene
		GameObject[] damageObjects;
		while(true)
		{
			damageObjects = GameObject.FindGameObjectsWithTag("Damage");
			if(getDamageFrom < damageObjects.Length)
				getDamageFrom = damageObjects.Length;
				
			else if(getDamageFrom > damageObjects.Length)
			{
				StartCoroutine(Action());
				used = true;
				break;
			}
	       
			yield return new WaitForSeconds(Random.Range(0.2f, 0.5f));
		}
	}
	
	/// <summary>
	/// Acts only for the OnDetonate type. Used is set after Action has passed its entry check, so
	/// only later calls are blocked.
	/// </summary>
	public void Detonate ()
	{
		if(ondetonate)
		{
			StartCoroutine(Action());
			used = true;
		}
	}
	
	/// <summary>
	/// Plays triggerSound on this object's own AudioSource, waits actionDelay, and then applies
	/// actionType to actionObject. Some actions set used themselves, so they run once even without
	/// oneTimeUse.
	/// </summary>
	public IEnumerator Action ()
	{
		bool yes = true;
		
		//the action can only be done once if false
		if(used || busy)
			yield break;
		
		// Busy stays set through every yield below, including the camera wait, so a trigger
		// arriving meanwhile is dropped rather than queued.
		busy = true;
		
		//play trigger sound
		if(audio && triggerSound)
		{
			audio.clip = triggerSound;
			audio.Play();
		}
		
		//action delay
		if(actionDelay > 0)
			yield return new WaitForSeconds(actionDelay);

		switch (actionType) 
		{
			case ActionType.PlayAudio:
				if(actionObject.audio && !actionObject.audio.isPlaying)
					actionObject.audio.Play();	
				break;

			case ActionType.StopAudio:
				if(actionObject.audio && actionObject.audio.isPlaying) 
					actionObject.audio.Stop();	
				break;
					
			case ActionType.AudioPlayStopTrigger:
				if(actionObject.audio && !actionObject.audio.isPlaying)
					actionObject.audio.Play();
				else if(actionObject.audio)
					actionObject.audio.Stop();
				break;
				
			case ActionType.AudioPlayPauseTrigger:
				if(actionObject.audio && !actionObject.audio.isPlaying)
					actionObject.audio.Play();
				else if(actionObject.audio)
					actionObject.audio.Pause();
				break;
				
			// If the clip is stopped it just starts. If it is playing, the volume swaps by exact
			// equality between the value captured in Start and audioNewVolume, so 1 becomes 0.3
			// and the next call restores 1.
			case ActionType.AudioChangeVolTrigger:
				if(actionObject.audio)
					if(!actionObject.audio.isPlaying)
						actionObject.audio.Play();	
					else 
						if(actionObject.audio.volume == currentvolume)
							actionObject.audio.volume = audioNewVolume;
						else
							actionObject.audio.volume = currentvolume;
				break;
			
			case ActionType.PlayAnimation:
				if(actionObject.animation && !actionObject.animation.isPlaying) 
					actionObject.animation.Play();
				break;
		
			case ActionType.StopAnimation:
				if(actionObject.animation && actionObject.animation.isPlaying)
					actionObject.animation.Stop();
				break;
						
			case ActionType.AnimationPlayStopTrigger:
				if(actionObject.animation && !actionObject.animation.isPlaying) 
					actionObject.animation.Play();
				else if(actionObject.animation)
					actionObject.animation.Stop();
				break;
				
			case ActionType.SetActive:
				actionObject.gameObject.SetActiveRecursively(true);
				break;
		
			case ActionType.SetInactive:
				actionObject.gameObject.SetActiveRecursively(false);
				break;
			
			case ActionType.ActiveInactiveTrigger:
				if(actionObject.gameObject.active == yes)
					actionObject.gameObject.SetActiveRecursively(false);
				else 
					actionObject.gameObject.SetActiveRecursively(true);
				break;
				
			case ActionType.BroadcastMsgDetonate:
				actionObject.BroadcastMessage("Detonate");
				used = true;
				break;
			
			case ActionType.DestroyObject:
				Spawner.Destroy(actionObject.gameObject);
				used = true;
				break;
				
			case ActionType.InfoText:
				player.InfoText(infoText);
				break;
	
			// Shows the text, waits three seconds, then loads gameOverLevel with the main menu's
			// fade texture if one is set, otherwise with its fade colour.
			case ActionType.GameOver:	
				gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus)); 
				player.InfoText(infoText);
				yield return new WaitForSeconds(3);
				
				if(gameStatus.mainMenu.fadeTexture != null) 
					LevelLoadFade.FadeAndLoadLevel(gameStatus.gameOverLevel, gameStatus.mainMenu.fadeTexture, gameStatus.mainMenu.fadeTime);
				else
					LevelLoadFade.FadeAndLoadLevel(gameStatus.gameOverLevel, gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime);
								
				break;
			
			case ActionType.PlayIntroMovie:
				player.levelStateMachine.StartCoroutine(player.levelStateMachine.PlayIntroMovie());
				break; 
				
			case ActionType.PlayIntroCamera:
				player.levelStateMachine.StartCoroutine(player.levelStateMachine.PlayIntroCamera());
				break; 
			
			case ActionType.OpenLevelStatusGate:
				player.levelStateMachine.StartCoroutine(player.levelStateMachine.OpenGate());
				break; 
				
			// Waits for the animation clip's length, or two seconds if there is no clip, and
			// Update may cut this short. The player's camera and GUI are restored only if the
			// player is still alive.
			case ActionType.AnimatedCamera:
				player.InfoText(infoText);
				if(actionObject.camera)
				{
					//we need to reset the cam to the current one when were done
					GameObject currCamera = player.GetComponentInChildren(typeof(Camera)).gameObject;
					
					//change to animated camera
					player.levelStateMachine.ChangeCamera(actionObject);
					
					//hide gui
					player.HideGUI(true);
					
					//wait until animation is done
					timeout = actionObject.animation && actionObject.animation.clip ? actionObject.animation.clip.length : 2;
				
					while (timeout > 0) 
					{
						timeout -= Time.deltaTime;
						yield return null;
					}
						
					if(!player.isDead) 
					{
						//unhide gui
						player.HideGUI(false);
						
						//move back to current camera
						player.levelStateMachine.ChangeCamera(currCamera);
					}
				}
				break;
			
			case ActionType.LevelCompleted:
				player.LevelCompleted();
				used = true;
				break;
		}
		busy = false;
		
		if(oneTimeUse)
			used = true;
	}
	
	/// <summary>
	/// Returns true only when the player is within actionKeyDistance and the first collider on the
	/// line to it belongs to the player's own transform. A blocking object or a hit on a child
	/// collider gives false.
	/// </summary>
	public bool CanSeeTarget ()
	{
		if(Vector3.Distance(t.position, target.position) <= actionKeyDistance)
		{
		  	RaycastHit hit;
		  	if(Physics.Linecast(t.position, target.position, out hit))
		 		if(hit.transform == target)
					return true;
		}
		   
		return false;
	}
}
