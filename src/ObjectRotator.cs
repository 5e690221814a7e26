/*
 * Spins the object at a fixed rate in degrees per second around each chosen local axis, and stops
 * updating while no camera sees its renderer.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Object Rotator")]
public class ObjectRotator : MonoBehaviour {
    public bool  rotateAroundX    =  false;
    public float speedX           =  45.0F;
    public bool  rotateAroundY    =  true;
    public float speedY           =  45.0F;
    public bool  rotateAroundZ    =  false;
    public float speedZ           =  45.0F;

    /// <summary>
    /// Cached transform, set in Start and used every frame.
    /// </summary>
    private Transform t           = null;

    public void Start()
    {
        t = transform;
    }

    public void Update()
    {
        if (rotateAroundX) t.Rotate(speedX * Time.deltaTime, 0, 0);
        if (rotateAroundY) t.Rotate(0, speedY * Time.deltaTime, 0);
        if (rotateAroundZ) t.Rotate(0, 0, speedZ * Time.deltaTime);
    }

    /// <summary>
    /// These visibility callbacks need a renderer on this object; turning resumes as soon as the
    /// object is seen again.
    /// </summary>
    public void OnBecameVisible()
    {
        enabled = true;
    }

    public void OnBecameInvisible()
    {
        enabled = false;
    }

}
