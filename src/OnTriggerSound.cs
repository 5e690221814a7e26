/*
 * Trigger counterpart of OnCollisionSound, where impact and slide clips depend on this object's
 * own rigidbody speed rather than a relative velocity. OnEnable caches the rigidbody, the source
 * and the base volume. The collision flag, set in OnCollisionStay and cleared in OnCollisionExit,
 * gates the start of the slide sound, so it starts only while the body also touches a solid
 * collider. Pausing and the delayed StopSound work as in the collision script.
 */
using UnityEngine;
using System.Collections;

[System.Serializable] // This allows the class to be saved when the scene is saved
[AddComponentMenu("Shooter Engine/Audio/On Trigger Collision Sound")]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody))]

public class OnTriggerSound : MonoBehaviour
{
	public AudioClip[] weakHitSound; //AudioClips played on impact with small things.
	public AudioClip[] hitSound; //AudioClips played on impact with other objects.
	public AudioClip[] moveSound; //AudioClip attached to this gameObject. This sound object plays while gameObject moving.
	private Rigidbody rb; //Root rigidbody component.
	private AudioSource au; //AudioSource component.
	/// <summary>
	/// Starts false, so a body that never touches a solid collider never starts its slide sound.
	/// </summary>
	private bool collision; //If there is not collider on gameObject. It works to avoid issues in this case.
	private bool stop; //Bool for stopping sound if it nesessary.
	private float vol; //float for player volume.
	
	public virtual void  OnEnable (){
		rb = rigidbody;
		au = audio;
		au.loop = true;
		au.playOnAwake = false;
		vol = au.volume;
	}

	public virtual void OnTriggerEnter (Collider col){
		if (weakHitSound.Length == 0 && hitSound.Length == 0) return;
		if (col.gameObject.tag == "SmallThing"){ //If it is weak things play some collision sound on enter.
			// This checks the whole body's speed, so a resting rigidbody entered by a fast object
			// plays nothing.
			if (!(rb.velocity.magnitude <= 2)){
				if (weakHitSound.Length != 0) //If it is weak impact sound, then play it.
					au.PlayOneShot(weakHitSound[Random.Range(0,weakHitSound.Length)],(au.volume != vol) ? vol : 0.5f); //Play sound.
				return; //End script.
			}
		}
		if (col.gameObject.tag != "SmallThing"){
			if (!(rb.velocity.magnitude <= 2) && hitSound.Length != 0){ //If it is heavy impact sound, then play it.
				au.PlayOneShot(hitSound[Random.Range(0,hitSound.Length)],(au.volume != vol) ? vol/0.5f : 1); //Play sound.
			}
		}
	}

	public virtual void OnTriggerStay (){
		if (moveSound.Length == 0) return;
		if (collision && !au.isPlaying)
			if (!(rb.velocity.magnitude <= 0.15f)){ //If velocity more than 0.15, play moving sound ans change volume.
				au.clip = moveSound[Random.Range(0,moveSound.Length)];
				au.volume = vol*0.5f; //Set volume.
				au.Play(); //Play sound.
				return;
			}

		if (au.isPlaying)
		if (!(rb.velocity.magnitude > 0.15f)){ //If velocity less then 0.15, pause and stop it.
			au.Pause(); //Pause sound.
			if (!stop) StartCoroutine (StopSound());
		}
	}

	public virtual void  OnTriggerExit (){
		if (moveSound.Length == 0) return;
		au.Pause(); //Pause sound.
		if (!stop) StartCoroutine (StopSound());
	}
	
	public virtual void  OnCollisionStay (){ //Just trigger if there is a collider on object
		collision = true;
	}
	
	public virtual void  OnCollisionExit (){ //Disable bool if we're not colliding.
		collision = false;
	}
	
	public virtual IEnumerator  StopSound (){
		stop = true;
		yield return new WaitForSeconds(10.0f); //Stop sound after 10 sec.
		if (!au.isPlaying) au.Stop();
		stop = false;
	}
}
