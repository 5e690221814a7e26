/*
 * Trigger volume that kills or removes whatever enters it. It checks the entering collider's root
 * for a Player, then CharacterDamage, then DamageReceiver, then TimedObjectDestructor, and acts
 * only on the first one found.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Instant Death Collider")]
public class InstantDeathCollider : MonoBehaviour {

public IEnumerator OnTriggerEnter(Collider col)
{
    var player = col.transform.root.GetComponent<Player>();
    var character = col.transform.root.GetComponent<CharacterDamage>();
    var mech = col.transform.root.GetComponent<DamageReceiver>();
    var destructed = col.transform.root.GetComponent<TimedObjectDestructor>();

    if (player != null)
    {
        // Waits one frame before the player's Die coroutine starts.
        yield return null;
        player.StartCoroutine(player.Die());
    }
    else if (character != null)
    {
        character.StartCoroutine(character.Detonate());
    }
    else if (mech != null)
    {
        mech.Detonate();
    }
    else if (destructed != null)
    {
        var destructors = destructed.gameObject.GetComponentsInChildren<TimedObjectDestructor>();
        // Every destructor in the hierarchy gets a three second timeout.
        for(int i=0; i<destructors.Length; i++) { destructors[i].timeOut = 3f; destructors[i].OnDisable(); destructors[i].OnEnable(); }
    }
    else if (col.transform.root == col.transform)
    {
        Spawner.Destroy(col.gameObject);
    }
}

/// <summary>
/// Editor reset: adds a box collider if none exists and makes the collider a trigger.
/// </summary>
public void Reset()
{
    if (collider == null) gameObject.AddComponent<BoxCollider>();
    collider.isTrigger = true;
}

}
