/*
 * After fromStartDelay, the fog thickens to fogDensity over half a second, holds for a tenth of
 * fogTime, then eases back over fogTime. The coroutines set only desiredFogDensity, and Update
 * writes it into RenderSettings unless UnderwaterEffects reports being below water. When the
 * sequence ends, used stops Update from writing fog.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class OnStartFog : MonoBehaviour {
	public float fromStartDelay = 16.5f;
	public float fogDensity = 0.12f;
	public float fogTime = 60;
	
	private UnderwaterEffects underwaterScript;
	private float underwaterFogDensity;
	private float originalFogDensity;
	private float desiredFogDensity;
	private bool used;
	
	public void Start() {
		underwaterScript = (UnderwaterEffects)FindObjectOfType(typeof(UnderwaterEffects));
		RenderSettings.fog = true;
		originalFogDensity = RenderSettings.fogDensity;
		desiredFogDensity = originalFogDensity;
		if (underwaterScript!=null) underwaterFogDensity = underwaterScript.uDensity;
		StartCoroutine (Fog ());
	}
	
	public void Update () {
		if (!used) RenderSettings.fogDensity = underwaterScript!=null && underwaterScript.belowWater ? underwaterFogDensity : desiredFogDensity;
	}
	
	public IEnumerator Fog() {
		yield return new WaitForSeconds (fromStartDelay);
		yield return StartCoroutine (DownFog (originalFogDensity, fogDensity, 0.5f));
		yield return new WaitForSeconds (fogTime * 0.1f);
		yield return StartCoroutine (DownFog (fogDensity, originalFogDensity, fogTime));
		yield return null;
		used = true;
	}
	
	public IEnumerator DownFog(float startFog, float endFog, float time) {
		var endTime = Time.time + time;
		// Change per second: going from 0.12 back to 0.01 over 60 seconds gives about 0.00183 each
		// second, and the final assignment snaps to endFog even if the frame steps overshoot or
		// fall short.
		var secondStep = (startFog - endFog) / time;
		desiredFogDensity = startFog;
		
		while (endTime > Time.time) {
			desiredFogDensity -= secondStep * Time.deltaTime;
			yield return null;
		}
		desiredFogDensity = endFog;
	}
}
