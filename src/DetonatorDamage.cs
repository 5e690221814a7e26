/*
 * Applies an explosion once, on Start. Every collider inside explosionRadius on explosionLayerMask
 * gets an ApplyDamage message, falling off linearly with the distance to its nearest bounds point.
 * If addForce is set, a second overlap pass then pushes each rigidbody found with an explosion
 * force.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Detonator Damage")]
public class DetonatorDamage : MonoBehaviour
{
	public float explosionRadius = 5f;

	public float explosionDamage = 250f;

	public bool addForce = true;

	public float explosionForce = 3500f;

	public LayerMask explosionLayerMask = -1;

	public virtual void Start()
	{
		Vector3 position = this.transform.position;
		Collider[] colliders = Physics.OverlapSphere(position, this.explosionRadius, this.explosionLayerMask.value);
		int i = 0;
		int length = colliders.Length;
		while (i < length)
		{
			Collider collider = colliders[i];
			Vector3 closestPoint = collider.ClosestPointOnBounds(position);
			float distance = Vector3.Distance(closestPoint, position);
			// With radius 5 and a closest point 2 units away, damage is (1 − 0.4) × 250 = 150.
			// Bounds that contain the centre take the full 250, and points at or past the radius
			// take 0.
			float damage = 1f - Mathf.Clamp01(distance / this.explosionRadius);
			damage *= this.explosionDamage;
			collider.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
			i = i + 1;
		}
		if (this.addForce)
		{
			colliders = Physics.OverlapSphere(position, this.explosionRadius, this.explosionLayerMask.value);
			int j = 0;
			int length2 = colliders.Length;
			while (j < length2)
			{
				Collider collider = colliders[j];
				if ((bool)collider.rigidbody)
				{
					// The explosion force falls off over the same radius, and the last argument
					// adds an upward lift of 3 to the push.
					collider.rigidbody.AddExplosionForce(this.explosionForce, position, this.explosionRadius, 3f);
				}
				j = j + 1;
			}
		}
	}
}
