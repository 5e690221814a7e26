/*
 * Plays randomly chosen clips from the list one after another on this object's AudioSource,
 * starting after a delay.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Audio/Ambience Random Sound"), RequireComponent(typeof(AudioSource))]
public class AmbienceRandomSound : MonoBehaviour {
	public AudioClip[] clips = new AudioClip[1];
	public float fromStartDelay = 0f;
	public float nextClipDelayMin = 0f;
	public float nextClipDelayMax = 0f;
    private AudioSource au;

	public void OnEnable () {
		au = audio;
		au.loop = false;
		au.playOnAwake = false;
		StopAllCoroutines();
		StartCoroutine(PlayAudio());
	}

	public IEnumerator PlayAudio() {
		yield return new WaitForSeconds(fromStartDelay);
		while (true) {
			// Integer Random.Range excludes its maximum, so any index from 0 to Length-1 can be
			// picked.
			au.clip = clips[Random.Range(0,clips.Length)];
			au.Play();
			// An empty slot waits one frame, then picks again.
			if (au.clip)
				yield return new WaitForSeconds(au.clip.length + Random.Range(nextClipDelayMin, nextClipDelayMax));
			else
				yield return null;
		}
	}
}
