/*
 * Serializable idle animations and sounds with a threshold; NonSerialized fields hold runtime
 * state that Unity does not save.
 */
using UnityEngine;

[System.Serializable]
public class AIIdle
{
    public AnimationClip[] idleAnimations;
    public AudioClip[] idleSounds;
    public float idleTimeThreshold = 5f;
    public bool idleOnlyUpperBody = true;
    [System.NonSerialized]
    public bool doWaiting;
    [System.NonSerialized]
    public float idleTimer;
    [System.NonSerialized]
    public string waitingAnimation;
}
