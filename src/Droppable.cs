/*
 * Each time the object is enabled, waits delay seconds, then spawns dropPrefab just above the
 * object and bounces it outward in a random upward direction. Nothing happens without a prefab.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Droppable")]
public class Droppable : MonoBehaviour 
{
	public DroppableMover dropPrefab;
	public float delay = 3;
	
	public virtual void OnEnable ()
	{
		StartCoroutine(Drop());
	}
	
	public virtual IEnumerator Drop ()
	{
		if(!dropPrefab)	yield break;
		
		yield return new WaitForSeconds(delay);
		
		// Flipping a negative y keeps the direction in the upper hemisphere.
		Vector3 direction = Random.onUnitSphere;
		if(direction.y < 0)
			direction.y = -direction.y;
		
		Vector3 dropPosition = transform.TransformPoint(Vector3.up * 0.5f) + direction * 0.5f;
		DroppableMover dropped = Spawner.Spawn(dropPrefab.gameObject, dropPosition, Quaternion.identity).GetComponent<DroppableMover>();
		
		// Random.value lies in 0..1, so the bounce strength ranges from 0.2 to 1.2.
		dropped.Bounce(direction * (Random.value + 0.2f));
	}
}
