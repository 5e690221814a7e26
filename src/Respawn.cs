/*
 * A checkpoint. The first one to wake in a level becomes currentRespawn if no live one is set;
 * after that the one whose trigger the player enters becomes current and fires its effect. Player.Die
 * and CharacterDamage move the dead to currentRespawn and fire its effect when they come back.
 * FireEffect shows the effect object for effectTime and plays respawnSound.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Respawn : MonoBehaviour
{
	public static Respawn currentRespawn;
	
	public GameObject effect; //Shown while the effect plays (e.g. a child with a ParticleEmitter).
	public float effectTime = 1.0f;
	public AudioClip respawnSound;
	
	private float effectEndTime;
	
	public virtual void Awake()
	{
		if (currentRespawn == null) currentRespawn = this; //A respawn left from another level counts as none.
		if (effect != null) effect.SetActiveRecursively(false);
	}
	
	public virtual void OnTriggerEnter(Collider col)
	{
		if (currentRespawn == this || (col.tag != "Player" && col.GetComponent<Player>() == null))
			return;
		currentRespawn = this;
		StartCoroutine(FireEffect());
	}
	
	public virtual IEnumerator FireEffect()
	{
		if (respawnSound != null)
		{
			if (audio != null) audio.PlayOneShot(respawnSound);
			else AudioSource.PlayClipAtPoint(respawnSound, transform.position);
		}
		if (effect == null)
			yield break;
		bool running = Time.time < effectEndTime; //An earlier call is still showing it: just extend it.
		effectEndTime = Time.time + effectTime;
		if (running)
			yield break;
		effect.SetActiveRecursively(true);
		while (Time.time < effectEndTime)
			yield return null;
		effect.SetActiveRecursively(false);
	}
}
