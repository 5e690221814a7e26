/*
 * Launches a Player that touches the pad by sending it SuperJump with jumpHeight, playing the
 * attached audio if there is any.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Jump Pad")]
public class Jumppad : MonoBehaviour {

public float jumpHeight = 5;
/// <summary>
/// When true the jump is sent on every physics step the player stays inside; when false it is sent
/// only once on entry.
/// </summary>
public bool trampoline = true;

public void OnTriggerEnter(Collider col)
{
        if (trampoline) return;
        // Only a Player on the collider's own object is launched.
        var player = col.GetComponent<Player>();
        if(player != null)
        {
            if(audio) audio.Play();
            player.SendMessage("SuperJump", jumpHeight);
        }
}

public void OnTriggerStay(Collider col)
{
        if (!trampoline) return;
        var player = col.GetComponent<Player>();
        if(player != null)
        {
            if(audio) audio.Play();
            player.SendMessage("SuperJump", jumpHeight);
        }
}

}
