/*
 * Every frame, multiplies the light's original colour by a factor from EvalWave. The factor is 1
 * on most frames. With flickeringProbability it is a random value within base plus or minus
 * amplitude.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Flickering Light")]
[RequireComponent(typeof(Light))]
public class FlickeringLight : MonoBehaviour
 {
	public  float @base ;
	public  float amplitude  = 1.0f;
	public  float phase ;
	public  float frequency  = 0.5f;
	public  float flickeringProbability  = 0.05f;
	public  float soundProbability  = 0.5f;
	public AudioClip [] sounds ;
	
	private Light  l ;
	private AudioSource  au ;
	private Color  originalColor ;
	private float  originalVolume ;
    public FlickeringLight(){
    }
    public virtual void Start (){
		l = light;
		au = audio;
		originalColor = l.color;
		if (  au  )
			originalVolume = au.volume;
	}
	
	public virtual void Update (){
		l.color = originalColor * EvalWave ();
	}
	
	public virtual float EvalWave (  ){
		float v ;
		if (  Random.value <= flickeringProbability  ) {
			// During a flicker, soundProbability decides between playing a random clip at full
			// volume and muting the source, which silences a clip that is still playing.
			if (  au && sounds.Length != 0 && Random.value <= soundProbability  ) {
				au.volume = originalVolume;
				if (  !au.isPlaying  )
					au.PlayOneShot ( sounds[ Random.Range ( 0, sounds.Length ) ], 1.0f );
			} else if (  au && sounds.Length != 0  )
				au.volume = 0 ;
			float x = ( Time.time + phase ) * frequency;
			float i ;
			x = x - Mathf.Floor ( x );
			// i is uniform in [-1, 1]. With base 0 and amplitude 1 the colour factor ranges from
			// -1 to 1.
			i = ( 1 - Random.value * 2 );
			v = i * amplitude + @base;
	}
		else
			v = 1.0f;
		return v;
	}
	
	public virtual void Main (){
	}
	
}
