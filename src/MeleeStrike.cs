using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Strike")]
public class MeleeStrike : MonoBehaviour
{
	public bool isCharacter = true;

	public AudioClip[] sounds;

	public float damage = 10f;

	public float force = 5f;

	public bool continuous;

	public float strikeInterval = 1f;

	public LayerMask damageLayers;

	private AudioSource au;

	private Player player;

	private AnimalAI animalAI;

	private float strikeTimer = -1f;

	public virtual void Awake()
	{
		if (this.audio)
		{
			this.au = this.audio;
			this.au.loop = false;
			this.au.playOnAwake = false;
		}
		this.player = (Player)this.transform.root.GetComponent(typeof(Player));
		this.animalAI = (AnimalAI)this.transform.root.GetComponent(typeof(AnimalAI));
	}

	public virtual void OnTriggerEnter(Collider coll)
	{
		if (!this.continuous)
		{
			this.Strike(coll);
		}
	}

	public virtual void OnTriggerStay(Collider coll)
	{
		if (this.continuous)
		{
			float num = Time.time;
			if (!(num <= this.strikeTimer))
			{
				this.Strike(coll);
				this.strikeTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.strikeInterval;
			}
		}
	}

	public virtual void Strike(Collider col)
	{
		bool flag;
		if (col.transform.root != this.transform.root && this.isCharacter)
		{
			flag = this.player != null;
			if (flag)
			{
				flag = Input.GetButton("Fire1");
			}
			if (!flag)
			{
				if (this.animalAI != null)
				{
					flag = this.animalAI.attack;
				}
				else
				{
					flag = false;
				}
			}
		}
		else
		{
			flag = !this.isCharacter;
		}
		if (flag)
		{
			int num = 1 << (col.gameObject.layer & 31);
			if ((num & this.damageLayers.value) != 0)
			{
				col.transform.SendMessageUpwards("ApplyDamage", this.damage, SendMessageOptions.DontRequireReceiver);
				if ((bool)this.au)
				{
					if (Extensions.get_length(this.sounds) != 0)
					{
						this.au.clip = this.sounds[UnityEngine.Random.Range(0, Extensions.get_length(this.sounds))];
						this.au.Play();
					}
				}
			}
			if ((bool)col.attachedRigidbody)
			{
				Vector3 vector = this.transform.forward;
				col.attachedRigidbody.AddForce(vector * this.force, ForceMode.Impulse);
			}
		}
	}
}
