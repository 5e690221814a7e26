using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Detonator Damage Check Visibility")]
public class DetonatorDamageCheckVisibility : MonoBehaviour
{
	public float explosionRadius = 5f;

	public float explosionDamage = 250f;

	public float invisibleDamage = 15f;

	public bool addForce = true;

	public float explosionForce = 3500f;

	public float invisibleForce = 350f;

	public LayerMask explosionLayerMask = -1;

	public LayerMask obstacleLayerMask = 1;

	public virtual void Start()
	{
		Vector3 position = this.transform.position;
		Collider[] array = Physics.OverlapSphere(position, this.explosionRadius, this.explosionLayerMask.value);
		Collider[] array2 = array;
		int i = 0;
		int length = array2.Length;
		while (i < length)
		{
			Collider collider = array2[i];
			if (Physics.Linecast(position, collider.transform.position, this.obstacleLayerMask.value))
			{
				Vector3 vector = collider.ClosestPointOnBounds(position);
				float num = Vector3.Distance(vector, position);
				float num2 = 1f - Mathf.Clamp01(num / this.explosionRadius);
				num2 *= this.invisibleDamage;
				collider.SendMessageUpwards("ApplyDamage", num2, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Vector3 vector2 = collider.ClosestPointOnBounds(position);
				float num3 = Vector3.Distance(vector2, position);
				float num4 = 1f - Mathf.Clamp01(num3 / this.explosionRadius);
				num4 *= this.explosionDamage;
				collider.SendMessageUpwards("ApplyDamage", num4, SendMessageOptions.DontRequireReceiver);
			}
			i = checked(i + 1);
		}
		if (this.addForce)
		{
			array = Physics.OverlapSphere(position, this.explosionRadius, this.explosionLayerMask.value);
			Collider[] array3 = array;
			int j = 0;
			int length2 = array3.Length;
			while (j < length2)
			{
				Collider collider2 = array3[j];
				if (Physics.Linecast(position, collider2.transform.position, this.obstacleLayerMask.value))
				{
					if ((bool)collider2.rigidbody)
					{
						collider2.rigidbody.AddExplosionForce(this.invisibleForce, position, this.explosionRadius, 3f);
					}
				}
				else if ((bool)collider2.rigidbody)
				{
					collider2.rigidbody.AddExplosionForce(this.explosionForce, position, this.explosionRadius, 3f);
				}
				j = checked(j + 1);
			}
		}
	}
}
