/*
 * Removes its object timeOut seconds after each enable, through Spawner, so pooled objects are
 * deactivated and other objects are destroyed.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Timed Object Destructor")]
public class TimedObjectDestructor : MonoBehaviour
{
	public float timeOut = 60;
	public bool detachChildren = false;
	public bool isProjector = false;

	public void OnEnable () 
	{
		Invoke("DestroyNow", timeOut);
	}
	
	public void OnDisable () 
	{
		// Cancelling on disable means a reused pooled object starts a fresh countdown in OnEnable.
		CancelInvoke();
	}
	
	public void DestroyNow () 
	{
		if (detachChildren)
			transform.DetachChildren ();
			
		if (isProjector)
			GameStatus.projectors--;
			
		Spawner.Destroy(gameObject);
	}
}
