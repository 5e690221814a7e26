/*
 * Turns the object to face the main camera every frame, but only while its renderer is visible.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Prop Effects Look At")]
public class PropEffectsLookAt : MonoBehaviour {

private Transform t;

public void Start()
{
    t = transform;
}

public void Update()
{
    t.LookAt(Camera.main.transform);
}

public void OnBecameVisible()
{
    enabled = true;
}

public void OnBecameInvisible()
{
    enabled = false;
}

}
