/*
 * Eases the global time scale toward timeMultiplier and sets the pitch of every AudioSource to
 * match. The keypad plus and minus keys double or halve the target. Adjustment starts on the frame
 * after the target leaves 1 and stops once the scale is back near 1.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Slow Motion")]
public class SlowMo : MonoBehaviour {
    public float timeMultiplier = 1.0f;
    public float smoothTime = 0.8f;

    private bool adjusted = false;
    private float tVelocity = 0.0f;

    public void Update()
    {
        if (adjusted)
        {
            Time.timeScale = Mathf.SmoothDamp(Time.timeScale, timeMultiplier, ref tVelocity, smoothTime);
            // All audio sources are looked up on every adjusting frame, so newly spawned ones
            // follow too.
            var allAudioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
            int i = 0;
            for(i = 0; i < allAudioSources.Length; i++)
            {
                allAudioSources[i].pitch = Time.timeScale;
            }

            // Within 0.05 of normal speed with a target of 1, time and pitch snap to exactly 1 and
            // adjusting stops.
            if (Time.timeScale > 0.95f && Time.timeScale < 1.05f && timeMultiplier == 1.0f)
            {
                Time.timeScale = 1.0f;
                for(i = 0; i < allAudioSources.Length; i++)
                {
                    allAudioSources[i].pitch = 1.0f;
                }
                adjusted = false;
            }
        }
        else if (timeMultiplier != 1.0f)
        {
            adjusted = true;
        }
        if (Input.GetKeyDown("[+]")) 
        {
            timeMultiplier *= 2;
            // Steps run 0.125, 0.25, 0.5 and 1, capped at 1 here and floored at 0.125 below.
            if(timeMultiplier > 1.0) timeMultiplier = 1.0f;
        }
        if (Input.GetKeyDown("[-]")) 
        {
            timeMultiplier /= 2;
            if(timeMultiplier < 0.125f) timeMultiplier = 0.125f;
        }
    }

}
