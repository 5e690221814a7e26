/*
 * Cross-fades two looping music sources between a calm track and a combat track. Start picks a
 * random clip for each source, sets its volume to zero and schedules Fight on a repeating timer.
 * Fight sets the shared fight flag whenever any object tagged Player or Friend has a root that
 * reports a detection. Update reads that flag every frame to set target volumes, and SmoothDamp
 * eases each source toward its target. The changed flag and the two mix timers make each switch
 * wait mixInterval and pick a fresh clip once per transition.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable] // This allows the class to be saved when the scene is saved
[AddComponentMenu("Shooter Engine/Audio/Background Music")]
public class BackgroundMusic : MonoBehaviour
{
	public AudioClip[] fightMusic; //Audioclips for fight music.
	public AudioSource fightMusicSource; //Audio component for fight music
	public AudioClip[] backMusic; //Audioclips for normal music.
	public AudioSource backMusicSource; //Audio component for normal music.
	public float mixTime = 2.0f; //Duration of music cross fading.
	public float mixInterval = 1.0f; //Minimum interval between track changes.
	private int counter; //Fight counter.
	private bool fight; //Is there a fight? If there, than it will be true.
	/// <summary>
	/// Set true once calm music has taken over and false once combat music has, so each side draws
	/// a new clip only on the first frame after the other side held the music.
	/// </summary>
	private bool changed; //If mix has ended, bool for play appropriate clip.
	private float origFightVolume = 1.0f; //Original fight music volume.
	private float origBackVolume = 1.0f; //Original back music volume.
	private float currFightVolume; //Current fight music volume.
	private float currBackVolume; //Current back music volume.
	private float fVelocity; //Fight volume velocity.
	private float bVelocity; //Back Volume velocity.
	/// <summary>
	/// Pushed mixInterval ahead on every calm frame, so combat music fades in only that long after
	/// a fight is first seen.
	/// </summary>
	private float mixFightTimer = -1.0f; //Minimum interval between to fight.
	/// <summary>
	/// Pushed ahead on every fight frame, so calm music returns mixInterval after the last fight
	/// frame.
	/// </summary>
	private float mixBackTimer = -1.0f; //Minimum interval between back fights.
	
	
	void  Start () {
		// Either source alone is enough, because every later use checks the source for null.
		if (!fightMusicSource && !backMusicSource){ //If not set music AudioSources then script disable itself.
			Debug.Log("No AudioSource was assigned for BackgroundMusic script!");
			enabled = false;
			return;
		}
		if (fightMusic.Length != 0 && fightMusicSource){
			origFightVolume = fightMusicSource.volume; //Get original volume from Inspector.
			// Starting at zero makes the first Updates fade the music in instead of starting it
			// loud.
			fightMusicSource.volume = 0;
			fightMusicSource.loop = true;
			fightMusicSource.playOnAwake = false;
			fightMusicSource.clip = fightMusic[Random.Range(0,fightMusic.Length)];
		}
		if (backMusic.Length != 0 && backMusicSource){
			origBackVolume = backMusicSource.volume; //Get original volume from Inspector.
			backMusicSource.volume = 0;
			backMusicSource.loop = true;
			backMusicSource.playOnAwake = false;
			backMusicSource.clip = backMusic[Random.Range(0,backMusic.Length)];
		}
		
		// The repeat interval is drawn only once here, so it stays fixed while the component
		// lives. The first check runs 0.2 s after Start.
		InvokeRepeating("Fight",0.2f,Random.Range(0.2f,0.6f)); //Invoke fight detector code with random delay to optimize a bit.	
	}
	
	void  Update () {
		// Returning before the SmoothDamp calls freezes the fade velocities. When play resumes,
		// the volumes climb again from zero.
		if (Time.timeScale != 1.0f || LevelStatus.introIsPlaying){ //Stop all sounds if game is paused.
			if (fightMusicSource && fightMusicSource.isPlaying){
				fightMusicSource.volume = 0;
				fightMusicSource.Pause();
			}
			if (backMusicSource && backMusicSource.isPlaying){
				backMusicSource.volume = 0;
				backMusicSource.Pause();
			}
			return; //Return from this script.
		}
		if (fightMusicSource){
			// Using mixTime as the smooth time reaches the target in roughly that many seconds.
			// fVelocity carries the fade speed from frame to frame.
			fightMusicSource.volume = Mathf.SmoothDamp(fightMusicSource.volume,currFightVolume,ref fVelocity,mixTime);
		}
		if (backMusicSource){
			backMusicSource.volume = Mathf.SmoothDamp(backMusicSource.volume,currBackVolume,ref bVelocity,mixTime);
		}
		// With mixInterval 1, a fight first seen at t = 10 drops the calm target to zero at once,
		// but combat music rises only after t = 11.
		if (fight){ //If there is a fight then create music mix.
			currBackVolume = 0;
			if (Time.time > mixFightTimer){
				currFightVolume = origFightVolume;
				if (fightMusic.Length != 0 && fightMusicSource){ //If there is fightMusic array, start fight music from the list.
					if (changed) fightMusicSource.clip = fightMusic[Random.Range(0,fightMusic.Length)];
					if (!fightMusicSource.isPlaying) fightMusicSource.Play();
				}
				changed = false;
			}
			mixBackTimer = Time.time + mixInterval;
		}else{
			currFightVolume = 0;
			if (Time.time > mixBackTimer){
				currBackVolume = origBackVolume;
				if (backMusic.Length != 0 && backMusicSource){ //If there is backMusic array, start background music from the list.
					if (!changed) backMusicSource.clip = backMusic[Random.Range(0,backMusic.Length)];
					if (!backMusicSource.isPlaying) backMusicSource.Play();
				}
				changed = true;
				mixFightTimer = Time.time + mixInterval;
			}
		}
	}
	
	void  Fight () {
		List<GameObject> allies = new List<GameObject>(); //Create list for containing allies.
		GameObject[] player = GameObject.FindGameObjectsWithTag("Player");
		foreach (GameObject playerObject in player){ //Get all players and add it to list.
			allies.Add(playerObject); //Add player to list.
		}
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		foreach (GameObject friendObject in friends){ //Get all friends and add it to list.
			allies.Add(friendObject); //Add friend to list.
		}
		counter = 0; //Reset counter.
		foreach (GameObject alMember in allies){ //Check all allies if they spot some character.
			PlayerSpeech playerSpeech = alMember.transform.root.GetComponent<PlayerSpeech>(); //Get PlayerSpeech script instance from player object.
			FriendlyAI friend = alMember.transform.root.GetComponent<FriendlyAI>(); //Get FriendlyAI script instance from friend object.
			AnimalAI animal = alMember.transform.root.GetComponent<AnimalAI>(); //Get AnimalAI script instance from animal object.
			if ((playerSpeech && playerSpeech.wasDetected) || (friend && friend.wasDetected) || (animal && animal.wasDetected)){ //If playerSpeech or NPC has some detected enemies, then fight.
				counter++;
			}
		}
		// Only a nonzero count matters. Several allies under one root may be counted more than
		// once without changing the result.
		fight = (counter > 0); //Fight conditional.
	}
}
