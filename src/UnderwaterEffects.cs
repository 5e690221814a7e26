/*
 * Switches fog, ambient audio, camera image effects and the visible water surface whenever the
 * tracked camera crosses a water level, which can follow a moving surface. Start records the
 * scene's fog as the above-water settings. It also sets belowWater to the opposite of the camera's
 * real state, so the first Update sees a crossing and applies the matching set. SwitchCamera moves
 * tracking to another camera the same way.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Underwater Effects")]
public class UnderwaterEffects : MonoBehaviour
{
	public float waterLevel;
	public string[] underwaterEffects = new string[]{"BlurEffect", "TwirlEffect"};
	public Renderer underwaterSurface;
	
	//sound under water
	public AudioClip uAudio;
	
	//fog under water
	public Color uColor = new Color(1,1,1,1);
	public float uDensity = .05f;
	
	public string[] disableEffects;
	public Renderer waterSurface;
	
	//sound above water
	public AudioClip aAudio;
	public GameObject aAudioObject;
	
	[HideInInspector]
	public bool belowWater = true;
	
	//fog above water
	private Color aColor = new Color(1,1,1,1);
	private float aDensity = .008f;
	
	/// <summary>
	/// Height of waterLevel relative to waterSurface, fixed in Start so the level moves with the
	/// surface.
	/// </summary>
	private float offset;
	private Transform waterTransform;
	private Transform currCamera;
	private AudioSource currAudio;
	private MonoBehaviour uEffect;
	private MonoBehaviour dEffect;
	
	public void Start () 
	{	
		//transform
		currCamera = Camera.main.transform;
		currAudio = currCamera.audio;	
				
		//waterlevel follows waterSurface
		if(waterSurface != null)
		{
			waterTransform = waterSurface.transform;
			// For example, waterLevel 10 with the surface at 8 gives offset 2, and if the surface
			// later rises to 9, Update sets the level to 11.
			offset = waterLevel - waterTransform.position.y;	
			waterLevel = waterTransform.position.y + offset;
		}
		
		belowWater = waterLevel < currCamera.position.y;
			
		// The scene's starting fog becomes the fog restored on surfacing.
		aDensity = RenderSettings.fogDensity;
		aColor = RenderSettings.fogColor;
	}
	
	public void Update () 
	{
		//water surface
		if(waterSurface != null) waterLevel = waterTransform.position.y + offset;
		
		if(belowWater) //currently under water
		{
			// The comparisons are strict, so a camera exactly at waterLevel triggers neither
			// branch and keeps its current state.
			if(waterLevel < currCamera.position.y)
			{
				//ambient sound above water
				if(currAudio != null && aAudio != null)
				{
					currAudio.clip = aAudio;
					currAudio.loop = true;
					currAudio.Play();
				}
				else if (currAudio != null)
					currAudio.Stop();
				
				//ambient sound object
				if(aAudioObject != null) 
					aAudioObject.SetActiveRecursively(true);
				
				//fog above water
				RenderSettings.fogDensity = aDensity;
				RenderSettings.fogColor = aColor;
				
				//disable focus effects
				if(underwaterEffects.Length != 0)
				{
					// Effects are looked up by component name on the current camera, and names
					// with no matching component are skipped.
					foreach (string effect in underwaterEffects) 
					{
						uEffect = currCamera.GetComponent(effect) as MonoBehaviour;
						if(uEffect != null)	uEffect.enabled = false;
					}
				}
				
				//enable effects
				if(disableEffects.Length !=0)
				{
					// DisableEffects is the reverse list: enabled above water and disabled below.
					foreach (string effect in disableEffects) 
					{
						dEffect = currCamera.GetComponent(effect) as MonoBehaviour;
						if(dEffect != null)	dEffect.enabled = true;
					}
				}
				
				if(waterSurface != null && underwaterSurface != null)
				{
					waterSurface.enabled = true;
					underwaterSurface.enabled = false;
				}
					
				//set bool
				belowWater = false;
			}
		 }
		
		
		if(!belowWater) //currently is above water
		{
			if(waterLevel > currCamera.position.y)
			{
				//ambient sound below water
				if(currAudio != null && uAudio != null)
				{
					currAudio.clip = uAudio;
					currAudio.loop = true;
					currAudio.Play();
				}
				else if (currAudio != null)
					currAudio.Stop();
					
				//ambient sound object
				if(aAudioObject != null) 
					aAudioObject.SetActiveRecursively(false);
					
				//fog under water
				RenderSettings.fogDensity = uDensity;
				RenderSettings.fogColor = uColor;
				
				//enable focus effects
				if(underwaterEffects.Length != 0)
				{
					foreach (string effect in underwaterEffects) 
					{
						uEffect = currCamera.GetComponent(effect) as MonoBehaviour;
						if(uEffect != null)	uEffect.enabled = true;
					}
				}
				
				//disable effects
				if(disableEffects.Length !=0)
				{
					foreach (string effect in disableEffects) 
					{
						dEffect = currCamera.GetComponent(effect) as MonoBehaviour;
						if(dEffect != null)	dEffect.enabled = false;
					}
				}
				
				if(waterSurface != null && underwaterSurface != null)
				{
					waterSurface.enabled = false;
					underwaterSurface.enabled = true;
				}
				
				//set bool
				belowWater = true;
			}	
		}
	}
	
	/// <summary>
	/// Stops the old camera's audio and re-inverts belowWater against the new camera, so the next
	/// Update reapplies fog, audio and effects for it.
	/// </summary>
	public void SwitchCamera (GameObject newCamera) 
	{
	    if (currAudio != null)
	    	currAudio.Stop ();
	    	
	    currAudio = newCamera.audio;
	    currCamera = newCamera.transform;
	    belowWater = waterLevel < currCamera.position.y;
	}
}
