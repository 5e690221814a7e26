/*
 * When a collider carrying PlayerSpeech enters, waits delay seconds and asks it to play
 * triggeredSound[soundIndex]. Further entries are ignored until that clip's length has passed, and
 * with oneTimeUse the trigger never fires again.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Speech Trigger")]
public class PlayerSpeechTrigger : MonoBehaviour
{
	public int soundIndex;

	public float delay;

	public bool oneTimeUse;

	private bool busy;

	private bool used;

	public PlayerSpeechTrigger()
	{
		oneTimeUse = true;
	}

	public virtual IEnumerator OnTriggerEnter(Collider col)
	{
		if (busy || used)
		{
			yield break;
		}
		PlayerSpeech player = col.GetComponent<PlayerSpeech>();
		if (player == null)
		{
			yield break;
		}
		busy = true;
		yield return new WaitForSeconds(delay);
		player.TriggeredSound(soundIndex);
		// Waiting out the clip keeps a re-entry during playback from restarting it; the wait is
		// zero when the array is empty.
		yield return new WaitForSeconds(player.triggeredSound.Length != 0 ? player.triggeredSound[soundIndex].length : 0f);
		busy = false;
		if (oneTimeUse)
		{
			used = true;
		}
	}
}
