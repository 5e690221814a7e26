/*
 * Serializable set of AI animation clips, shown in the Unity inspector.
 */
using UnityEngine;

[System.Serializable]
public class AIAnims
{
    public AnimationClip aimingAnim;
    public AnimationClip shootAnim;
    public AnimationClip reloadAnim;
    /// <summary>
    /// A name, not a clip reference.
    /// </summary>
    public string locomotionAnim;
    public AnimationClip noLocomotionStand;
    public AnimationClip noLocomotionWalk;
    public AnimationClip noLocomotionRun;
}
