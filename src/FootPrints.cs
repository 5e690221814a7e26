/*
 * Plays footstep and running sounds chosen by the tag of the ground below, and leaves a limited
 * trail of blood or water footprints after the character touches a tagged surface or a starter
 * zone. Sounds fire either on the OnFootStrike message or, when alternative is set, from Update
 * whenever the LegAnimator's step counter for a leg moves past the count stored here.
 * PrintsTrigger resynchronises those stored counters, arms the footprint countdown and picks blood
 * or water. FootPrint then spends one print per step until both feet run out. Start must run
 * before Update, since Update reads the CharacterController that Start caches.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/FootPrints")]
public class FootPrints : MonoBehaviour {

public AudioSource footAudioSource;
public AudioSource runAudioSource;
/// <summary>
/// When true, steps are detected from the leg step counters in Update instead of from the
/// OnFootStrike message.
/// </summary>
public bool alternative;
public AudioClip[] runSounds;
public float minRunSpeed = 2.0f;
public AudioClip[] dirtSteps;
public AudioClip[] concreteSteps;
public AudioClip[] woodSteps;
public AudioClip[] metalSteps;
public LayerMask soundLayers;

/// <summary>
/// How many prints each foot leaves per trigger; numberL and numberR are reset to this and count
/// down.
/// </summary>
public int numberOfFootprints = 6;
public GameObject bloodFootprintL;
public GameObject bloodFootprintR;
public GameObject waterFootprintL;
public GameObject waterFootprintR;
public Vector3 footprintLOffset = Vector3.zero;
public Vector3 footprintROffset = Vector3.zero;
public LayerMask footprintLayers;

[HideInInspector]
public Transform leftFoot;
[HideInInspector]
public Transform rightFoot;

private CharacterController controller;
private LegController lc;
private LegAnimator la;

private float velocityMagnitude;
/// <summary>
/// Downward reach of the footprint raycast, so a foot higher than this above the ground leaves no
/// print.
/// </summary>
private float distance = 0.5f;
private float footprintLTimer = -1f;
private float footprintRTimer = -1f;
private int numberL;
private int numberR;
private int stepNrL;
private int stepNrR;
private bool blood;
private bool water;
/// <summary>
/// Tag of the last ground hit by GetAudio; it is kept when the raycast misses, so the previous
/// surface sound is reused.
/// </summary>
private string groundTag;
private float footVol = 1.0f;

[HideInInspector]
public bool inWater;
[HideInInspector]
public bool underWater;

public void OnEnable()
{
    if (alternative) StartCoroutine(PrintsTrigger("sounds"));
}

public void Start()
{
    controller = GetComponent<CharacterController>();
    lc = GetComponent<LegController>();
    la = GetComponent<LegAnimator>();
    if (lc != null)
    {
        for (int i = 0; i < lc.legs.Length; i++)
        {
            // Leg 0 is taken as the left foot and leg 1 as the right; any other legs are ignored.
            if (i == 0) leftFoot = lc.legs[i].ankle;
            if (i == 1) rightFoot = lc.legs[i].ankle;
        }
    }
}

public void Update()
{
    velocityMagnitude = controller.velocity.magnitude;
    if (la == null) return;
    int i;
    for (i = 0; i < la.legs.Length; i++)
    {
        // Fires once each time the animator's step number runs one ahead of stepNrL, then the
        // stored count is caught up below.
        if ((i == 0) && (stepNrL == (la.legStates[i].stepNr - 1)))
        {
            if (alternative) PlaySounds();
            // At most one left print every 0.3 seconds, and only while moving faster than 0.3
            // units per second.
            if ((numberL > 0) && (velocityMagnitude > 0.3f) && !(Time.time <= footprintLTimer))
            {
                FootPrint(leftFoot);
                footprintLTimer = Time.time + 0.3f;
            }
            stepNrL = stepNrL + 1;
        }
        if ((i == 1) && (stepNrR == (la.legStates[i].stepNr - 1)))
        {
            if (alternative) PlaySounds();
            if ((numberR > 0) && (velocityMagnitude > 0.3f) && !(Time.time <= footprintRTimer))
            {
                FootPrint(rightFoot);
                footprintRTimer = Time.time + 0.3f;
            }
            stepNrR = stepNrR + 1;
        }
    }
}

public void OnFootStrike()
{
    if (alternative) return;
    PlaySounds();
}

public void PlaySounds()
{
    if (velocityMagnitude == 0) return;
    // Example: at 2 units per second the volume is 0.1 + 0.6 = 0.7; from about 3 units per second
    // it clamps to 1.
    footVol = Mathf.Clamp01(0.1f + (velocityMagnitude * 0.3f));
    if (footAudioSource != null && !inWater && !underWater) footAudioSource.PlayOneShot(GetAudio(), footVol);
    if ((runAudioSource != null) && (runSounds.Length != 0) && (velocityMagnitude >= minRunSpeed) && !underWater) runAudioSource.PlayOneShot(runSounds [Random.Range(0, runSounds.Length)]);
}

public AudioClip GetAudio()
{
    var hit = default(RaycastHit);
    // The cast starts half a unit above the pivot so that a pivot sitting at ground level still
    // hits the floor.
    if (Physics.Raycast(transform.position + (new Vector3(0, 0.5f, 0)), -Vector3.up, out hit, Mathf.Infinity, soundLayers)) groundTag = hit.collider.tag;
    // Metal, Wood and Concrete use their own clips when those arrays are filled; Sand, Dirt,
    // unknown tags and empty specific arrays all fall back to dirtSteps, and null is returned only
    // when dirtSteps is empty.
    return ((metalSteps.Length != 0) && (groundTag == "Metal")) ? metalSteps[Random.Range(0, metalSteps.Length)] : ((woodSteps.Length != 0) && (groundTag == "Wood")) ? woodSteps[Random.Range(0, woodSteps.Length)] : ((concreteSteps.Length != 0) && (groundTag == "Concrete")) ? concreteSteps[Random.Range(0, concreteSteps.Length)] : ((dirtSteps.Length != 0) && (groundTag == "Dirt")) ? dirtSteps[Random.Range(0, dirtSteps.Length)] : ((dirtSteps.Length != 0) && (groundTag == "Sand")) ? dirtSteps[Random.Range(0, dirtSteps.Length)] : (dirtSteps.Length == 0) ? null : dirtSteps[Random.Range(0, dirtSteps.Length)];
}

public void OnControllerColliderHit(ControllerColliderHit hit)
{
    if (hit.gameObject.tag == "Blood") StartCoroutine(PrintsTrigger("blood"));
    if(hit.gameObject.tag == "Water") StartCoroutine(PrintsTrigger("water"));
}

public IEnumerator PrintsTrigger(string com)
{
    if (com == "sounds")
    {
        // Yields once before reading the step counters; sound mode does not reset the footprint
        // counts.
        yield return (Time.timeSinceLevelLoad > 0);
    }
    else
    {
        numberL = numberOfFootprints;
        numberR = numberL;
    }
    // Aligning the stored step counts with the animator keeps Update from treating old steps as
    // new ones.
    if (la != null)
    {
        int leg = 0;
        while (leg < la.legs.Length)
        {
            if (leg == 0) stepNrL = la.legStates[leg].stepNr;
            if (leg == 1) stepNrR = la.legStates[leg].stepNr;
            leg++;
        }
    }
    // Any command other than blood or water, including sounds, turns both kinds of print off.
    blood = com == "blood";
    water = com == "water";
}

public void FootPrint(Transform from)
{
    if (!blood && !water) return;
    if (inWater || underWater) return;
    Vector3 pos = ((from == leftFoot) ? leftFoot.position : rightFoot.position) + ((from == leftFoot) ? footprintLOffset : footprintROffset);
    var hit = default(RaycastHit);
    if (Physics.Raycast(pos, -Vector3.up, out hit, distance, footprintLayers.value))
    {
        // The print is first tilted so it lies flat on the hit surface.
        Quaternion rot = Quaternion.FromToRotation(Vector3.up, hit.normal);
        Vector3 origForward = default(Vector3);
        if (from == leftFoot) origForward = leftFoot.TransformDirection(Vector3.up); else origForward = rightFoot.TransformDirection(Vector3.up);

        GameObject newFootprints = null;
        if (blood) newFootprints = Spawner.Spawn(((from == leftFoot) ? bloodFootprintL : bloodFootprintR), hit.point, rot);
        else if (water) newFootprints = Spawner.Spawn(((from == leftFoot) ? waterFootprintL : waterFootprintR), hit.point, rot);

        // It is then turned about its own up axis by the angle between its forward and the foot's
        // up direction, with the sign chosen by which side of the print that direction lies on.
        float rayAngle = Vector3.Angle(newFootprints.transform.forward, origForward);
        if (Vector3.Dot(newFootprints.transform.right.normalized, origForward.normalized) < 0)
        {
            newFootprints.transform.Rotate(0f, 180f - rayAngle, 0f);
        }
        else
        {
            newFootprints.transform.Rotate(0f, 180f + rayAngle, 0f);
        }
    }
    // The count is spent whether or not the raycast found a surface.
    if (from == leftFoot) numberL = numberL - 1; else numberR = numberR - 1;
    if ((numberL <= 0) && (numberR <= 0))
    {
        blood = false;
        water = false;
    }
}

}
