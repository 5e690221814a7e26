/*
 * After delay seconds, lowers the Light's intensity linearly to zero over fadeTime and then
 * disables the light. OnDisable restores the original intensity.
 */
using UnityEngine;

[System.Serializable]
public class FadeLight : MonoBehaviour
 {
	public  float delay  = 0.3f;
	public  float fadeTime  = 0.5f;
	
	private Light  l ;
	private float  fadeSpeed ;
	private float  originalIntensity ;
	private float  delayLeft ;
    public FadeLight(){
    }
    public virtual void OnEnable (){
		l = light;
		if (  l == null  )
			Destroy ( this);
		else {
			l.enabled = true;
			delayLeft = delay;
			originalIntensity = l.intensity;
			fadeTime = Mathf.Abs ( fadeTime );
			if (  fadeTime > 0  )
				fadeSpeed = originalIntensity / fadeTime;
			else
				fadeSpeed = originalIntensity;
		}
	}
	
	public virtual void OnDisable (){
		if (  l  )
			l.intensity = originalIntensity;
	}
	
	public virtual void Update (){
		if (  delayLeft > 0  )
			delayLeft -= Time.deltaTime;
		else if (  l.intensity > 0  ) {
			l.intensity -= fadeSpeed * Time.deltaTime;
			if (  !( l.intensity > 0 )  )
				l.enabled = false;
		}
	}
	
	public virtual void Main (){
	}
	
}
