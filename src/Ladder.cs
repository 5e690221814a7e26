/*
 * Keeps a ladder's top object hidden at start and flips its active state each time ToggleTop is
 * called.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Ladder")]
public class Ladder : MonoBehaviour {

public GameObject ladderTop;

public void Start()
{
    ladderTop.active = false;
}

public void ToggleTop()
{
    ladderTop.active = (ladderTop.active)?false:true;
}

}
