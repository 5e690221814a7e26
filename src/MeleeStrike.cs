/*
 * Deals melee damage through a trigger collider. Non-continuous strikes fire once on entry, while
 * continuous ones repeat during stay at a randomized interval. Strike gates each hit: characters
 * hit only other roots, and only while their Player holds Fire1 or their AnimalAI is attacking.
 * Non-characters always hit, their own root included. Damage and sound need the target's layer in
 * damageLayers, but the push does not.
 */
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

	/// <summary>
	/// A start value of −1 lets the first stay strike at once.
	/// </summary>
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
			if (!(Time.time <= this.strikeTimer))
			{
				this.Strike(coll);
				// The next strike comes 0.75 to 1.25 × strikeInterval later, so 1 gives a gap
				// between 0.75 and 1.25 seconds.
				this.strikeTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * this.strikeInterval;
			}
		}
	}

	public virtual void Strike(Collider col)
	{
		bool canStrike;
		if (col.transform.root != this.transform.root && this.isCharacter)
		{
			canStrike = this.player != null;
			if (canStrike)
			{
				// When no Player holds Fire1, the AnimalAI attack flag decides, and with no
				// AnimalAI the strike is refused.
				canStrike = Input.GetButton("Fire1");
			}
			if (!canStrike)
			{
				if (this.animalAI != null)
				{
					canStrike = this.animalAI.attack;
				}
				else
				{
					canStrike = false;
				}
			}
		}
		else
		{
			canStrike = !this.isCharacter;
		}
		if (canStrike)
		{
			// Layer 8 gives bit 256, which must be set in damageLayers.
			int layerBit = 1 << col.gameObject.layer;
			if ((layerBit & this.damageLayers.value) != 0)
			{
				col.transform.SendMessageUpwards("ApplyDamage", this.damage, SendMessageOptions.DontRequireReceiver);
				if ((bool)this.au)
				{
					if (this.sounds.Length != 0)
					{
						this.au.clip = this.sounds[UnityEngine.Random.Range(0, this.sounds.Length)];
						this.au.Play();
					}
				}
			}
			// The impulse along this object's forward applies to any rigidbody, whatever its
			// layer.
			if ((bool)col.attachedRigidbody)
			{
				col.attachedRigidbody.AddForce(this.transform.forward * this.force, ForceMode.Impulse);
			}
		}
	}
}
