/*
 * Watches this object's AudioSource. Whenever its max distance drops below the value captured in
 * Awake, it destroys the source and adds a new one with the volume and the min and max distance
 * recorded at Awake and the old source's clip and loop, playing again if the old one played.
 */
using UnityEngine;

[System.Serializable] // This allows the class to be saved when the scene is saved
[AddComponentMenu("Shooter Engine/Audio/Forced AudioSource Restart")]
//This script uses for period sound replacing for attenuation fixing or it used to sound field changing.
//For example for destructible corpse.
public class ForcedAudioSourceRestart : MonoBehaviour
{
	private AudioSource au; //Audio Source component
	private float vol; //Volume.
	private float minDistance; //Min distance.
	private float maxDistance; //Max distance.
	private int counter; //Sound replacing counter.
	
	void  Awake (){
		au = audio; //Get audio component.
		vol = au.volume; //Get volume.
		minDistance = au.minDistance; //Get minDistance.
		maxDistance = au.maxDistance; //Get maxDistance.
	}
	
	void  Update (){
		// Only a shrink triggers a replacement, and a raised max distance is left alone. The new
		// source has default settings apart from the three restored values and the carried clip.
		if (au.maxDistance < maxDistance){ //If sound feed as changed then change audio source on this gameobject.
			AudioSource old = au; //Its clip, loop and play state are carried over.
			Destroy(audio);
			au = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
			au.volume = vol;
			au.minDistance = minDistance;
			au.maxDistance = maxDistance;
			au.clip = old.clip;
			au.loop = old.loop;
			if (old.isPlaying) au.Play();
			counter ++; //Add counter for log print.
			Debug.LogWarning("Audio replaced on " + gameObject.name + " " + counter + " times");
		}
	}
}
