/*
 * Opens a door object when the player uses the matching access card, either by pressing Action, on
 * entering the trigger or at start. The player must be within openDistance with a clear line to
 * it. Without the card, a message and a locked sound play. DoorActions plays the sounds and
 * animation, then can hide the door, while busy blocks repeat use.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Key Opens Door")]
public class KeyOpensDoor : MonoBehaviour {
	
	public KeyType keyType = KeyType.FirstKey;
	
	public GameObject doorObject;
	
	public AudioClip lockedSound;
	
	public AudioClip openSound;
	
	public float openDistance = 1.5f;
	
	public float actionDelay = 0.5f;
	
	public bool hideDoorOnAction;
	
	public bool openDoorOnStart;
	
	public bool oneTimeUse = true;
	
	private Player player;
	
	private Transform target;
	
	private bool busy;
	
	private bool used;
	
	public void Start() {
		player = (Player)FindObjectOfType(typeof(Player));
		// The distance and line checks aim at the object tagged Player, which is found separately
		// from the Player component.
		target = GameObject.FindWithTag("Player").transform;
		if(openDoorOnStart) OpenDoor();
	}
	
	public void Update() {
		if(Input.GetButtonDown("Action") && CanSeeTarget()) OpenDoor();
	}
	
	public void OnTriggerEnter(Collider col) {
		Player p = col.GetComponent<Player>();
		if(!p) return;
		if(CanSeeTarget()) OpenDoor();
	}
	
	public void OpenDoor() {
		// Ignored while DoorActions is running, and after a use when oneTimeUse is set.
		if(busy || used) return;
		switch(keyType) {
		case KeyType.FirstKey:
			if(player.hasFirstKey) {
				player.InfoText("Blue access card used");
				player.firstKeyUsed = true;
				StartCoroutine_Auto(DoorActions());
			} else {
				player.InfoText("Blue access card required");
				player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				if(lockedSound) audio.clip = lockedSound;
				audio.Play();
			}
			break;
		case KeyType.SecondKey:
			if(player.hasSecondKey) {
				player.InfoText("Yellow access card used");
				player.secondKeyUsed = true;
				StartCoroutine_Auto(DoorActions());
			} else {
				player.InfoText("Yellow access card required");
				player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				if(lockedSound) audio.clip = lockedSound;
				audio.Play();
			}
			break;
		case KeyType.ThirdKey:
			if(player.hasThirdKey) {
				player.InfoText("Red access card used");
				player.thirdKeyUsed = true;
				StartCoroutine_Auto(DoorActions());
			} else {
				player.InfoText("Red access card required");
				player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				if(lockedSound) audio.clip = lockedSound;
				audio.Play();
			}
			break;
		}
	}
	
	public IEnumerator DoorActions() {
		// used is set before any wait, so a one-time door cannot be triggered again during its own
		// animation.
		if(oneTimeUse) used = true;
		busy = true;
		if(openSound) {
			audio.PlayOneShot(openSound);
		}
		yield return new WaitForSeconds(actionDelay);
		if(doorObject.audio) {
			doorObject.audio.Play();
		}
		if(doorObject.animation && doorObject.animation.clip) {
			doorObject.animation.Play();
			// Waits for the full door animation before hiding the door and clearing busy.
			yield return new WaitForSeconds(doorObject.animation.clip.length);
		}
		if(hideDoorOnAction) doorObject.gameObject.SetActiveRecursively(false);
		busy = false;
	}
	
	public bool CanSeeTarget() {
		if(Vector3.Distance(transform.position, target.position) > openDistance) return false;
		var hit = new RaycastHit();
		// The line must hit the player's own transform first; any collider in between blocks
		// opening.
		return (Physics.Linecast(transform.position, target.position, out hit) && hit.transform == target);
	}
}
