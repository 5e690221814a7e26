/*
 * Serializable jump and fall settings, with NonSerialized runtime flags and a fall timer that
 * Unity does not save.
 */
using UnityEngine;

[System.Serializable]
public class AIJumping
{
	public AnimationClip jumpingAnimation;
	public float jumpTimeStart;
    public AudioClip jumpingSound;
    public float fallTimeThreshold = 0.2f;
    public bool fallingDamage = true;
    /// <summary>
    /// Defaults put the injured threshold (0.9) below the dead threshold (1.2).
    /// </summary>
    public float injuredTimeThreshold = 0.9f;
    public float deadTimeThreshold = 1.2f;
    [System.NonSerialized]
    public bool doJumping;
    [System.NonSerialized]
    public float fallingTimer;
    [System.NonSerialized]
    public bool jumpSound;
    [System.NonSerialized]
    public bool jump;
    [System.NonSerialized]
    public bool injured;
    [System.NonSerialized]
    public bool dead;
}
