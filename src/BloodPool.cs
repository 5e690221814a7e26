/*
 * Spawns a blood stain under a body once its origin rigidbody has nearly stopped. After delay, it
 * raycasts down, spawns the prefab at the hit point facing the surface, and records the child
 * Projector. It then grows the projector toward finalSize, but only until the origin moves again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Blood Pool")]
public class BloodPool : MonoBehaviour
 {
	public Transform  bloodPoolPrefab ;
	public  Rigidbody  bloodPoolOrigin ;
	public  float delay  = 2.0f;
	public  float bleedingTime  = 10.0f;
	public  float finalSize  = 1.0f;
	public  float raycastDistance  = 50.0f;
	public  LayerMask  raycastLayerMask ;
	
	private Projector  projector ;
	private bool  used ;
	private bool  moved ;
	private float  sizeVelocity ;
    public BloodPool(){
    }
    public virtual void Update (){
		if (  bloodPoolOrigin != null  ) {
			// Below 0.14 units per second the body counts as at rest.
			if (  bloodPoolOrigin.velocity.magnitude <= 0.14f  ) {
				// Drop can start on every resting frame during the delay. used is set only at the
				// end, so the first coroutine to finish spawns the stain and the later ones exit
				// at their check.
				if (  !used  ) 
					StartCoroutine ( Drop () ); 
				else if (  projector != null && !moved  ) {
					// Grows smoothly toward finalSize, with bleedingTime as the SmoothDamp
					// smoothing time.
					float size = Mathf.SmoothDamp ( projector.orthographicSize, finalSize, ref sizeVelocity, bleedingTime );
					projector.orthographicSize = size;
				}
				return;
			}
		}
		// Reached when the origin moves or is gone; once a stain exists this freezes its growth
		// for good.
		if (  used  )
			moved = true;
	}
	
	public virtual IEnumerator Drop (  ){
		yield return new WaitForSeconds ( delay) ;
		if (  used || !GameStatus.projectorsAllowed  )
			yield break;
		Vector3 dropPosition = bloodPoolOrigin.transform.position;
		Quaternion dropRotation = Quaternion.FromToRotation ( Vector3.forward, -Vector3.up );
		Transform droppedPool = null;
		RaycastHit hit = new RaycastHit();
		// A surface hit aligns the stain with the surface normal. A miss places it at the body,
		// facing straight down.
		if (  Physics.Raycast ( dropPosition, -Vector3.up, out hit, raycastDistance, raycastLayerMask.value )  ) {
			Quaternion rotation = Quaternion.FromToRotation ( Vector3.forward, -hit.normal );
			droppedPool = Spawner.Spawn ( bloodPoolPrefab.gameObject, hit.point, rotation ).GetComponent < Transform > ();
		}
		else 
			droppedPool = Spawner.Spawn ( bloodPoolPrefab.gameObject, dropPosition, dropRotation ).GetComponent < Transform > ();
		// A random spin around the projection axis keeps the stains from looking identical.
		droppedPool.Rotate ( Vector3.forward, Random.Range ( 0, 360 ) );
		projector = (Projector) droppedPool.gameObject.GetComponentInChildren ( typeof(Projector) );
		GameStatus.projectors++;
		used = true;
	}
	
	public virtual void Main (){
	}
	
}
