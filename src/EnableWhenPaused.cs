/*
 * Enables target while DidPause reports a pause and disables it otherwise.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Enable When Paused")]
public class EnableWhenPaused : MonoBehaviour {
	public MonoBehaviour target;

	void DidPause(bool pause) {
		target.enabled = pause;
	}
}
