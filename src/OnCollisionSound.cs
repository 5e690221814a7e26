/*
 * Plays impact clips when this rigidbody collides, and a looping slide clip while contact
 * continues, both keyed to the collision's relative speed. OnEnable caches the source and its base
 * volume, and the collision callbacks pick random clips from the three arrays. StopSound fully
 * stops a paused slide sound ten seconds later, and the stop flag keeps only one such coroutine
 * running.
 */
using UnityEngine;
using System.Collections;

//THIS SCRIPT USES ONLY FOR TESTING GAME. WE ADVISE YOU TO USE THIS.COLLIDER INSTEAD OF THIS.RIGIDBODY.
[System.Serializable] // This allows the class to be saved when the scene is saved
[AddComponentMenu("Shooter Engine/Audio/On Collision Triggered Sound")]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody))]

public class OnCollisionSound : MonoBehaviour
{
	public AudioClip[] weakHitSound; //AudioClips played on impact with small things.
	public AudioClip[] hitSound; //AudioClips played on impact with other objects.
	public AudioClip[] moveSound; //AudioClip attached to this gameObject. This sound object plays while gameObject moving.
	private AudioSource au; //Audio source component.
	private bool stop; //Bool for stopping sound if it nesessary.
	private float vol; //float for player volume.
	
	public virtual void  OnEnable (){
		au = audio;
		au.loop = true;
		au.playOnAwake = false;
		vol = au.volume;
	}

	public virtual void OnCollisionEnter (Collision collision){
		if (weakHitSound.Length == 0 && hitSound.Length == 0) return;
		if (collision.transform.tag == "SmallThing"){ //If it is weak things play some collision sound on enter.
			// Relative speeds of 2 or less make no sound. For example, hitting a SmallThing at 3
			// plays a weak clip and returns before the heavy-hit check.
			if (!(collision.relativeVelocity.magnitude <= 2)){
				if (weakHitSound.Length != 0) //If it is weak impact sound, then play it.
					au.PlayOneShot(weakHitSound[Random.Range(0,weakHitSound.Length)],(au.volume != vol) ? vol : 0.5f); //Play sound.
				return; //End script.
			}
		}
		if (collision.transform.tag != "SmallThing"){	
			if (!(collision.relativeVelocity.magnitude <= 2) && hitSound.Length != 0){ //If it is heavy impact sound, then play it.
				// The scale is 1 while the source is at its base volume. After a slide has set the
				// source to half volume, the scale becomes vol / 0.5, e.g. 1.6 for a base volume
				// of 0.8.
				au.PlayOneShot(hitSound[Random.Range(0,hitSound.Length)],(au.volume != vol) ? vol/0.5f : 1); //Play sound.
			}
		}
	}

	public virtual void OnCollisionStay (Collision collision){
		if (moveSound.Length == 0) return;
		// A paused source counts as not playing, so renewed motion above 0.15 picks a new random
		// slide clip. The clip loops because OnEnable set loop.
		if (!au.isPlaying)
			if (!(collision.relativeVelocity.magnitude <= 0.15f)){ //If velocity more than 0.15, play moving sound ans change volume.
				au.clip = moveSound[Random.Range(0,moveSound.Length)];
				au.volume = vol*0.5f; //Set volume.
				au.Play(); //Play sound.
				return;
			}

		if (au.isPlaying)
		if (!(collision.relativeVelocity.magnitude > 0.15f)){ //If velocity less then 0.15, pause and stop it.
			au.Pause(); //Pause sound.
			if (!stop) StartCoroutine (StopSound());
		}
	}

	public virtual void  OnCollisionExit (){
		if (moveSound.Length == 0) return;
		au.Pause(); //Pause sound.
		if (!stop) StartCoroutine (StopSound());
	}

	public virtual IEnumerator  StopSound (){
		stop = true;
		yield return new WaitForSeconds(10); //Stop sound after 10 sec.
		if (!au.isPlaying) au.Stop();
		stop = false;
	}
}
