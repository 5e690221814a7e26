/*
 * Trigger zone that, when a character carrying FootPrints leaves it, starts that character's blood
 * or water footprint trail as set by footprintsType.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/FootPrints Starter")]
public class FootPrintsStarter : MonoBehaviour {

public FootprintsType footprintsType = FootprintsType.Blood;

public bool StartFootPrints(FootPrints character)
{
    FootprintsType type = footprintsType;
    if (type == FootprintsType.Blood)
        character.StartCoroutine(character.PrintsTrigger("blood"));
    else if (type == FootprintsType.Water)
        character.StartCoroutine(character.PrintsTrigger("water"));

    // Always reports success; any other type value starts nothing.
    return true;
}

public void OnTriggerExit(Collider col)
{
    var footprints = col.GetComponent<FootPrints>();
    if (footprints == null)
        return;
    StartFootPrints(footprints);
}

}
