/*
 * Makes a spent casing remove itself through Spawner life seconds after each enable. Disabling it
 * cancels the pending timer, so a reused casing starts a fresh countdown. It plays its AudioSource
 * on impacts with a relative speed above 2.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Empty Hull")]
[RequireComponent(typeof(Rigidbody))]
public class EmptyHull : MonoBehaviour
{
	public float life = 20f;

	public virtual void OnEnable()
	{
		this.Invoke("Kill", this.life);
	}

	public virtual void OnDisable()
	{
		this.CancelInvoke();
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		if (this.audio != null)
		{
			if (collision.relativeVelocity.magnitude > 2f)
			{
				this.audio.Play();
			}
		}
	}

	public virtual void Kill()
	{
		Spawner.Destroy(this.gameObject);
	}
}
