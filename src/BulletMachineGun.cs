/*
 * Runs one gun from trigger calls to visible shots. Each Fire call checks ammo, fire mode and
 * rate, then starts either the Reload or the FireOneShot coroutine, and stamps lastFireTime.
 * FireOneShot spawns the bullets with a random spread scaled by triggerTime, ejects a casing,
 * spends a round and stamps m_LastFrameShot. LateUpdate reads both stamps to show flashes, effects
 * and sound only in the frame a shot landed. It also grows or decays the spread and counts shots
 * for Single and Burst limits, while busy locks firing during a reload.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Bullet Machine Gun")]
public class BulletMachineGun : MonoBehaviour
{
	/// <summary>
	/// Every non-null entry spawns one projectile per shot, so several entries fire together as one
	/// volley; null entries are skipped.
	/// </summary>
	public GameObject[] bullet = new GameObject[1];

	public Light lightFlash;

	public Renderer muzzleFlash;

	public GameObject particleEffect;

	public AudioClip shotNearSound;

	public AudioClip shotFarSound;

	public float farSoundStartDist = 6f;

	public AudioClip emptySound;

	public AudioClip reloadSound;

	public FireMode fireMode = FireMode.Auto;

	public bool switchModes = true;

	public float fireRate = 0.1f;

	public int bulletsPerClip = 30;

	public int bulletsLeft = 0;

	public int clips = 20;

	public float shotTime = 0.1f;

	public float shotDelay = 0f;

	public float reloadTime = 2f;

	public Transform sightTarget;

	public Texture scopeTexture;

	public float scopeFOV = 7.5f;

	public Transform throwPos;

	public Rigidbody emptyHull;

	public float hullSpeed = 3f;

	public float hullTorque = 15f;

	public Transform leftArmPos;

	public float baseInaccuracy = 0.5f;

	public float inaccuracyIncreaseOverTime = 0.03f;

	public float maximumInaccuracy = 2f;

	/// <summary>
	/// Current spread multiplier, kept between baseInaccuracy and maximumInaccuracy by LateUpdate.
	/// </summary>
	public float triggerTime;

	[HideInInspector]
	public bool inScope = false;

	[HideInInspector]
	public bool shoot = false;

	private Transform t;

	private Rigidbody rb;

	private CharacterController controller;

	private ParticleEmitter[] childEmitters;

	/// <summary>
	/// Shots seen during the current trigger hold; LateUpdate zeroes it in any frame without a Fire
	/// call, and Fire uses it to stop Single after 1 and Burst after 3.
	/// </summary>
	private int count;

	private float nextFireTime;

	private float lastFireTime;

	/// <summary>
	/// Frame number of the last completed FireOneShot; -1 means no shot yet.
	/// </summary>
	private int m_LastFrameShot = -1;

	/// <summary>
	/// Starts true so that the SetSpecialEffectActive(false) call in Awake really switches the
	/// emitters off, since that method acts only on a change.
	/// </summary>
	private bool effectActive = true;

	/// <summary>
	/// Set for the whole reload wait; it blocks shooting and a second reload, and WeaponChanged
	/// clears it.
	/// </summary>
	private bool busy;

	private Quaternion currentRotation;

	private bool emptyAudio;

	private float vol;

	public virtual void Awake()
	{
		this.t = this.transform;
		this.rb = this.t.root.GetComponent<Rigidbody>();
		this.controller = this.t.root.GetComponent<CharacterController>();
		if (this.particleEffect != null)
		{
			this.childEmitters = this.particleEffect.GetComponentsInChildren<ParticleEmitter>();
			this.SetSpecialEffectActive(false);
		}
		// Rest rotation that FireOneShot restores after each spread tilt, so tilts never pile up.
		this.currentRotation = this.t.localRotation;
		this.triggerTime = this.baseInaccuracy;
		this.vol = this.audio.volume;
	}

	public virtual void LateUpdate()
	{
		// The mode button cycles Single, then Burst, then Auto, then back to Single.
		if (this.switchModes && Input.GetButtonDown("BurstMode"))
		{
			if (this.fireMode == FireMode.Single)
			{
				this.fireMode = FireMode.Burst;
			}
			else if (this.fireMode == FireMode.Burst)
			{
				this.fireMode = FireMode.Auto;
			}
			else if (this.fireMode == FireMode.Auto)
			{
				this.fireMode = FireMode.Single;
			}
		}
		// True only in the frame FireOneShot finished, so flash, effects and sound last exactly
		// one frame per shot.
		if (this.m_LastFrameShot == Time.frameCount)
		{
			this.count = this.count + 1;
			if (this.lightFlash != null)
			{
				this.lightFlash.enabled = true;
			}
			if (this.particleEffect != null)
			{
				this.SetSpecialEffectActive(true);
			}
			if (this.muzzleFlash != null)
			{
				this.muzzleFlash.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.forward);
				this.muzzleFlash.enabled = true;
			}
			// Camera distance picks the clip: with farSoundStartDist 6, a camera 8 units away
			// plays the far clip and one 4 away plays the near clip.
			if (Vector3.Distance(Camera.main.transform.position, this.t.position) >= this.farSoundStartDist)
			{
				if (this.shotFarSound != null)
				{
					this.audio.PlayOneShot(this.shotFarSound);
				}
			}
			else if (this.shotNearSound != null)
			{
				this.audio.PlayOneShot(this.shotNearSound);
			}
		}
		else
		{
			if (this.lightFlash != null)
			{
				this.lightFlash.enabled = false;
			}
			if (this.particleEffect != null)
			{
				this.SetSpecialEffectActive(false);
			}
			if (this.muzzleFlash != null)
			{
				this.muzzleFlash.enabled = false;
			}
			// nextFireTime is the shot time plus fireRate, so this measures the time since the
			// last shot: with fireRate 0.1, a shot at 5.0 and shotTime 0.1, the flag clears once
			// Time.time passes 5.1.
			if (Time.time + this.fireRate - this.nextFireTime > this.shotTime)
			{
				this.shoot = false;
			}
		}
		// Time.time holds one value for the whole frame, so this matches only in frames where Fire
		// was called.
		if (Time.time == this.lastFireTime)
		{
			// With the defaults, spread climbs 0.03 per held frame from 0.5 to the cap of 2 in 50
			// frames, and decays 0.09 per frame back down in about 17.
			this.triggerTime += this.inaccuracyIncreaseOverTime;
			if (this.triggerTime >= this.maximumInaccuracy)
			{
				this.triggerTime = this.maximumInaccuracy;
			}
			// emptyAudio limits the dry click to once per hold; frames without Fire reset it.
			if (!this.emptyAudio && this.bulletsLeft == 0 && !this.busy)
			{
				if (this.emptySound != null)
				{
					this.audio.PlayOneShot(this.emptySound, 0.3f);
				}
				this.emptyAudio = true;
			}
		}
		else
		{
			this.count = 0;
			this.emptyAudio = false;
			this.triggerTime -= this.inaccuracyIncreaseOverTime * 3f;
			if (this.triggerTime <= this.baseInaccuracy)
			{
				this.triggerTime = this.baseInaccuracy;
			}
		}
	}

	public virtual IEnumerator Fire()
	{
		// With no rounds and no clips, Fire only reports GunIsEmpty. An empty clip with spares
		// reloads, and otherwise Fire tries to shoot.
		if (this.bulletsLeft == 0 && this.clips == 0)
		{
			this.SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
		}
		else if (this.bulletsLeft == 0 && this.clips > 0)
		{
			// A call within shotTime of nextFireTime waits shotTime plus 0.3 seconds before
			// reloading.
			if (Time.time < this.nextFireTime + this.shotTime)
			{
				yield return new WaitForSeconds(this.shotTime + 0.3f);
			}
			this.StartCoroutine_Auto(this.Reload());
		}
		else if (!this.busy)
		{
			// Once a hold reaches the mode's shot limit, further calls only report GunIsEmpty
			// until count is reset.
			if (this.fireMode == FireMode.Single && this.count >= 1)
			{
				this.SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
			}
			else if (this.fireMode == FireMode.Burst && this.count >= 3)
			{
				this.SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
			}
			else if (Time.time > this.nextFireTime && this.bulletsLeft > 0)
			{
				this.StartCoroutine_Auto(this.FireOneShot());
				// The next shot is allowed only strictly after this time, which caps the rate at
				// one shot per fireRate.
				this.nextFireTime = Time.time + this.fireRate;
			}
		}
		// This is reached by every branch, so holding the trigger on an empty gun still counts as
		// firing for spread and the empty click.
		this.lastFireTime = Time.time;
	}

	public virtual IEnumerator FireOneShot()
	{
		this.shoot = true;
		if (this.shotDelay > 0f)
		{
			yield return new WaitForSeconds(this.shotDelay);
		}
		for (int i = 0; i < this.bullet.Length; i = i + 1)
		{
			if (this.bullet[i] != null)
			{
				// Each axis tilts by up to ±0.5 × triggerTime degrees: at triggerTime 2 that is ±1
				// degree. The rest pose comes back before the next bullet.
				this.t.Rotate(UnityEngine.Random.Range(-0.5f, 0.5f) * this.triggerTime, UnityEngine.Random.Range(-0.5f, 0.5f) * this.triggerTime, 0f);
				Spawner.Spawn(this.bullet[i], this.t.position, this.t.rotation);
				this.t.localRotation = this.currentRotation;
			}
		}
		if (this.emptyHull != null)
		{
			Rigidbody instantiatedHull = Spawner.Spawn(this.emptyHull.gameObject, this.throwPos.position, this.throwPos.rotation).GetComponent<Rigidbody>();
			if (this.rb != null)
			{
				// The casing inherits the carrier's motion: the rigidbody's point velocity if
				// there is one, else the CharacterController velocity, else none. A throw along
				// throwPos z of 0.8 to 1.25 × hullSpeed is added.
				instantiatedHull.velocity = this.rb.GetPointVelocity(this.throwPos.position) + this.throwPos.TransformDirection(0f, 0f, UnityEngine.Random.Range(0.8f, 1.25f) * this.hullSpeed);
			}
			else if (this.controller != null)
			{
				instantiatedHull.velocity = this.controller.velocity + this.throwPos.TransformDirection(0f, 0f, UnityEngine.Random.Range(0.8f, 1.25f) * this.hullSpeed);
			}
			else
			{
				instantiatedHull.velocity = this.throwPos.TransformDirection(0f, 0f, UnityEngine.Random.Range(0.8f, 1.25f) * this.hullSpeed);
			}
			instantiatedHull.maxAngularVelocity = this.hullTorque * 2f;
			instantiatedHull.AddRelativeTorque(0f, -UnityEngine.Random.Range(0.5f, 2f) * this.hullTorque, 0f);
			// This keeps the casing from colliding with the shooter's own root collider.
			Physics.IgnoreCollision(instantiatedHull.collider, this.t.root.collider);
		}
		this.bulletsLeft = this.bulletsLeft - 1;
		// This is stamped last, so LateUpdate shows the flash only once the shot delay has passed
		// and the bullets exist.
		this.m_LastFrameShot = Time.frameCount;
	}

	public virtual void SetSpecialEffectActive(bool on)
	{
		// This uses childEmitters, which Awake fills only when particleEffect is set, and every
		// caller checks that first.
		if (on != this.effectActive)
		{
			int i = 0;
			ParticleEmitter[] emitters = this.childEmitters;
			for (int length = emitters.Length; i < length; i = i + 1)
			{
				emitters[i].emit = on;
			}
			this.effectActive = on;
		}
	}

	public virtual IEnumerator Reload()
	{
		// A reload needs a partly empty clip, a spare clip and no reload running; the clip is
		// spent and refilled only after the wait.
		if (this.bulletsLeft < this.bulletsPerClip && this.clips > 0 && !this.busy)
		{
			this.busy = true;
			this.SendMessageUpwards("Reloading", this.reloadTime, SendMessageOptions.DontRequireReceiver);
			if (this.reloadSound != null)
			{
				this.audio.PlayOneShot(this.reloadSound, 0.4f);
			}
			yield return new WaitForSeconds(this.reloadTime);
			this.clips = this.clips - 1;
			this.bulletsLeft = this.bulletsPerClip;
			this.busy = false;
		}
	}

	public virtual void WeaponChanged()
	{
		this.busy = false;
	}

	/// <summary>
	/// inScope changes only when a scope texture is assigned.
	/// </summary>
	public virtual void ShowOptics()
	{
		if (this.scopeTexture != null)
		{
			this.inScope = true;
		}
	}

	public virtual void HideOptics()
	{
		if (this.scopeTexture != null)
		{
			this.inScope = false;
		}
	}

	public virtual int GetBulletsLeft()
	{
		return this.bulletsLeft;
	}

	public virtual int GetClips()
	{
		return this.clips;
	}
}
