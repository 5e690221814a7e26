/*
 * Shows a message on the attached GUIText for liveTime seconds, then fades its material alpha over
 * fadeTime and clears it. Fade starts the cycle, Update moves one timer through the visible phase
 * and then the fading phase, and ResetText restores the starting alpha.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(GUIText))]
[AddComponentMenu("Shooter Engine/GUI/Timed Fade Text")]
public class TimedFadeText : MonoBehaviour 
{
	public float liveTime = 5, fadeTime = 2;

	private GUIText gui;
	private float time = 0, startAlpha = 1;
	private bool isFading, fade;
	
	public virtual void Awake ()
	{
		gui = GetComponent<GUIText>();
		
		// Update and ResetText write to the material colour, so without a material the component
		// turns itself off.
		if(!gui.material)
		{
			Debug.Log("TimedFadeText script requires a material assigned to GUIText component!");
			enabled = false;
		}
		else
			startAlpha = gui.material.color.a;
	}
	
	public virtual void Update ()
	{
		if(fade)	time += Time.deltaTime;
		
		if(isFading)
		{
			if(time >= fadeTime)	ResetText();
			float alpha = CalculateAlpha();
			Color c = gui.material.color;
			c.a = alpha;
			gui.material.color = c;
		}
		else
		{
			if(time >= liveTime)
			{
				isFading = true;
				time = 0;
			}
		}
	}
	
	public virtual void Fade (string textToDisplay)
	{
		ResetText();
		gui.text = textToDisplay;
		fade = true;
	}
	
	public virtual void ResetText ()
	{
		gui.text = string.Empty;
		Color c = gui.material.color;
		c.a = startAlpha;
		gui.material.color = c;
		fade = false;
		time = 0;
		isFading = false;
	}
	
	public virtual float CalculateAlpha ()
	{
		// For example, with fadeTime 2 and time 1, (2-1)/2 = 0.5, and SmoothStep returns half of
		// startAlpha.
		float alpha = Mathf.Clamp01((fadeTime - time) / fadeTime);
		
		return Mathf.SmoothStep(0, startAlpha, alpha);
	}
}
