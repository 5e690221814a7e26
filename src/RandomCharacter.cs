/*
 * Gives a character a random outfit by picking one entry from each of the face, hair, top, pants
 * and shoes arrays and deactivating all the others along with their children. Start makes the
 * choice and stores the indices. OnEnable re-applies the same choice whenever the component is
 * enabled later, so the look stays fixed. The chosen entries are never activated here, so they
 * keep whatever state they already had.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Random Character")]
public class RandomCharacter : MonoBehaviour {

public GameObject[] faces;
public GameObject[] hairs;
public GameObject[] tops;
public GameObject[] pants;
public GameObject[] shoes;

private int face;
private int hair;
private int top;
private int pant;
private int shoe;
/// <summary>
/// Set at the end of Start, because OnEnable runs before Start on the first enable, when no indices
/// have been chosen yet.
/// </summary>
private bool started;

public void Start()
{
    var j = 0;
    // An empty array leaves that slot untouched.
    if (faces.Length != 0)
    {
        // Example: with three faces, face is 0, 1 or 2, and the other two are switched off.
        face = Random.Range(0, faces.Length);
        for (j = 0; j < faces.Length; ++j) if (j != face) faces[j].SetActiveRecursively(false);
    }

    if (hairs.Length != 0)
    {
        hair = Random.Range(0, hairs.Length);
        for (j = 0; j < hairs.Length; ++j) if (j != hair) hairs[j].SetActiveRecursively(false);
    }

    if (tops.Length != 0)
    {
        top = Random.Range(0, tops.Length);
        for (j = 0; j < tops.Length; ++j) if (j != top) tops[j].SetActiveRecursively(false);
    }

    if (pants.Length != 0)
    {
        pant = Random.Range(0, pants.Length);
        for (j = 0; j < pants.Length; ++j) if (j != pant) pants[j].SetActiveRecursively(false);
    }

    if (shoes.Length != 0) 
    {
        shoe = Random.Range(0, shoes.Length);
        for (j = 0; j < shoes.Length; ++j) if (j != shoe) shoes[j].SetActiveRecursively(false);
    }

    started = true;
}

public void OnEnable()
{
    var j = 0;
    // Before Start has run, nothing is re-applied.
    if (!started) return;

    if (faces.Length != 0)
    {
        for (j = 0; j < faces.Length; ++j) if (j != face) faces[j].SetActiveRecursively(false);
    }

    if (hairs.Length != 0)
    {
        for (j = 0; j < hairs.Length; ++j) if (j != hair) hairs[j].SetActiveRecursively(false);
    }

    if (tops.Length != 0)
    {
        for (j = 0; j < tops.Length; ++j) if (j != top) tops[j].SetActiveRecursively(false);
    }

    if (pants.Length != 0)
    {
        for (j = 0; j < pants.Length; ++j) if (j != pant) pants[j].SetActiveRecursively(false);
    }

    if (shoes.Length != 0) 
    {
        for (j = 0; j < shoes.Length; ++j) if (j != shoe) shoes[j].SetActiveRecursively(false);
    }
}

}
