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
		Collider[] array = Physics.OverlapSphere(position, this.explosionRadius, this.explosionLayerMask.value);
		Collider[] array2 = array;
		int i = 0;
		int length = array2.Length;
		while (i < length)
		{
			Collider collider = array2[i];
			Vector3 vector = collider.ClosestPointOnBounds(position);
			float num = Vector3.Distance(vector, position);
			float num2 = 1f - Mathf.Clamp01(num / this.explosionRadius);
			num2 *= this.explosionDamage;
			collider.SendMessageUpwards("ApplyDamage", num2, SendMessageOptions.DontRequireReceiver);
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
				if ((bool)collider2.rigidbody)
				{
					collider2.rigidbody.AddExplosionForce(this.explosionForce, position, this.explosionRadius, 3f);
				}
				j = checked(j + 1);
			}
		}
	}
}
