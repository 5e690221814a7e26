/*
 * Fires projectiles from this transform and tracks ammo, fire mode and spread for one weapon. A
 * caller runs Fire in each frame the trigger is held. Fire checks ammo, reloading, fire mode and
 * fire rate, then starts FireOneShot, which spawns bullets and an ejected hull, spends one round
 * and stamps the frame. LateUpdate must run after that call in the same frame: it reads the stamp
 * to show flash, effects and sound and to count shots, and it reads lastFireTime to widen spread
 * while the trigger is held. Reload sets busy, which stops Fire from shooting until the clip is
 * refilled.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Weapon/Universal Gun")]
[System.Serializable]
public class UniversalGun : MonoBehaviour {
	
	public Rigidbody[] bullet = new Rigidbody[1];
	public Light lightFlash;
	public Renderer muzzleFlash;
	public GameObject particleEffect;
	public AudioClip shotNearSound;
	public AudioClip shotFarSound;
	public float farSoundStartDist = 6;
	public AudioClip emptySound;
	public AudioClip reloadSound;
	public BurstMode burstMode = BurstMode.Auto;
	public bool switchModes = true;
	public float fireRate = 0.1f;
	public float bulletSpeed = 20;
	public int bulletsPerClip = 30;
	public int bulletsLeft;
	public int clips = 20;
	public float shotTime = 0.1f;
	public float shotDelay;
	public float reloadTime = 2.0f;
	public Transform sightTarget;  // world position that the gun should point at when using sights
	public Texture scopeTexture;
	public float scopeFOV = 7.5f;
	public Transform throwPos;
	public Rigidbody emptyHull;
	public float hullSpeed = 3;
	public float hullTorque = 15;
	public Transform leftArmPos;
	
	public float baseInaccuracy = 0.5f;
	public float inaccuracyIncreaseOverTime = 0.03f;
	public float maximumInaccuracy = 2;
	public float triggerTime;
	
	[HideInInspector]
	public bool inScope;
	[HideInInspector]
	public bool shoot;

	private Transform t;
	private Rigidbody rb;
	private CharacterController controller;
	private ParticleEmitter[] childEmitters;
	
	private int count;
	private float nextFireTime;
	private float lastFireTime;
	/// <summary>
	/// Starts at -1 so it matches no frame count before the first shot.
	/// </summary>
	private int m_LastFrameShot = -1;
	/// <summary>
	/// Starts true so that the call with false in Awake really turns the emitters off.
	/// </summary>
	private bool effectActive = true;
	private bool busy;
	
	private Quaternion currentRotation;
	
	private bool emptyAudio;
	private float vol;
	
	public virtual void  Awake (){
		t = this.transform;
		rb = t.root.GetComponent<Rigidbody>();
		controller = t.root.GetComponent<CharacterController>();
		
		if (particleEffect != null) {
			childEmitters = particleEffect.GetComponentsInChildren<ParticleEmitter>();
			SetSpecialEffectActive(false);
		}
		
		currentRotation = t.localRotation;
		
		// Spread starts at its base value; LateUpdate keeps it between baseInaccuracy and
		// maximumInaccuracy.
		triggerTime = baseInaccuracy;
		
		vol = audio.volume;
	}
	
	public virtual void  LateUpdate (){
		// if user should be allowed to switch global burstmode (bool)
		if(switchModes == true)
		{
			if (Input.GetButtonDown("BurstMode"))
			{
				// Each press steps Single to Burst, Burst to Auto and Auto back to Single.
				if (burstMode == BurstMode.Single)
			    	burstMode = BurstMode.Burst;
				else
				if (burstMode == BurstMode.Burst)
			    	burstMode = BurstMode.Auto;
				else
				if (burstMode == BurstMode.Auto)
			    	burstMode = BurstMode.Single;
			}
		}
		
		// True only in the frame where FireOneShot finished a shot. count then tallies those shot
		// frames during one trigger hold, for the Single and Burst limits in Fire.
		if (m_LastFrameShot == Time.frameCount) {
			count++;
			
			if (lightFlash != null)
				lightFlash.enabled = true;
			
			if (particleEffect != null) 
				SetSpecialEffectActive(true);
				
			if (muzzleFlash != null) {
				muzzleFlash.transform.localRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.forward);
				muzzleFlash.enabled = true;
			}
			
			// Picks the far clip once the main camera is at least farSoundStartDist away, which is
			// 6 units by default.
			if (Vector3.Distance(Camera.main.transform.position, t.position) >= farSoundStartDist) {
				
				if (shotFarSound != null)
					audio.PlayOneShot(shotFarSound);
				
			} else {
				
				if (shotNearSound != null)
					audio.PlayOneShot(shotNearSound);
			}
			
			
		} else {
			if (lightFlash != null)
				lightFlash.enabled = false;

			if (particleEffect != null)
				SetSpecialEffectActive(false);
			
			if (muzzleFlash != null)
				muzzleFlash.enabled = false;

			
			// nextFireTime minus fireRate is when the last shot started, so shoot clears once
			// shotTime has passed since then. For example, with a shot at 1.0, fireRate 0.1 and
			// shotTime 0.1, it clears after 1.1.
			if (Time.time + fireRate - nextFireTime > shotTime)
				shoot = false;
		}

		// Time.time is fixed within a frame, so this is true only if Fire ran earlier in this
		// frame, that is, while the trigger is held.
		if (Time.time == lastFireTime) {
			// With the default values, spread climbs 0.03 per held frame from 0.5 to the cap of 2
			// in 50 frames. Once the trigger is released it falls 0.09 per frame back to 0.5.
			triggerTime += inaccuracyIncreaseOverTime;
			if (triggerTime >= maximumInaccuracy)
				triggerTime = maximumInaccuracy;
				
			// emptyAudio limits the empty click to once per trigger hold; it resets in any frame
			// without a Fire call.
			if (bulletsLeft == 0 && !busy && !emptyAudio)
			{
				if (emptySound != null)
					audio.PlayOneShot(emptySound, 0.3f);
				
				emptyAudio = true;
			}
			
		} else {
			count = 0;
			
			emptyAudio = false;
			
			triggerTime -= inaccuracyIncreaseOverTime * 3;
			if (triggerTime <= baseInaccuracy)
				triggerTime = baseInaccuracy;
		}
		
	}

	public virtual IEnumerator Fire (){

		// With no ammo at all this sends GunIsEmpty. An empty clip with spare clips waits for the
		// last shot to finish and then reloads. Otherwise a shot starts only when not reloading,
		// within the mode limit and after nextFireTime.
		if(bulletsLeft == 0 && clips == 0) {
			SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
		} else if (bulletsLeft == 0 && clips > 0) {
			// Wait until the last shot audio clip finnishes before reloading
			if (Time.time < nextFireTime + shotTime)
				yield return new WaitForSeconds(shotTime + 0.3f);
			
			// Auto reload
			StartCoroutine(Reload());
		} else {
			if (!busy) {
				// Single allows one shot frame and Burst allows three per trigger hold, because
				// count resets once Fire stops being called.
				if (burstMode == BurstMode.Single && count >= 1) {
					SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
				} else if (burstMode == BurstMode.Burst && count >= 3) {
					SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
				} else {
					if (Time.time > nextFireTime) {
						if (bulletsLeft > 0) {
							StartCoroutine(FireOneShot());
							nextFireTime = Time.time + fireRate;
						}
					}
				}
			}
		}
		
		// Stamped on every call, even when nothing fires, so LateUpdate can tell that the trigger
		// is held.
		lastFireTime = Time.time;
	}

	public virtual IEnumerator FireOneShot () {
		shoot = true;
		
		// Wait with shooting bullet
		if (shotDelay > 0)
			yield return new WaitForSeconds(shotDelay);
		
		// An earlier delayed shot may have used the last bullet meanwhile
		if (bulletsLeft == 0)
			yield break;
		
		// Instantiate multibullets with spread based on the current inaccuracy
		for(int i = 0; i < bullet.Length; i++) {
			if (bullet[i] != null) {
				// Each pellet gets its own random tilt of up to half of triggerTime in degrees on
				// x and y, for example ±1 degree at a spread of 2. The rotation is reset to the
				// Awake pose after each spawn.
				t.Rotate(Random.Range(-0.5f, 0.5f) * triggerTime, Random.Range(-0.5f, 0.5f) * triggerTime, 0);
				Rigidbody instantiatedProjectile = Spawner.Spawn(
					bullet[i].gameObject, 
					t.position,
					t.rotation).GetComponent<Rigidbody>();
				
				// Bullets inherit the shooter's motion from the root Rigidbody or, failing that,
				// its CharacterController, plus bulletSpeed along the gun's forward axis.
				if(rb != null) {
					instantiatedProjectile.velocity = 
						rb.GetPointVelocity(t.position) +
							t.TransformDirection(0, 0, bulletSpeed);
				} else if (controller != null) {
					instantiatedProjectile.velocity =
						controller.velocity +
							t.TransformDirection(0, 0, bulletSpeed);
				} else {
					instantiatedProjectile.velocity = 
							t.TransformDirection(0, 0, bulletSpeed);
				}
				
				// Keeps the bullet from hitting the shooter's own root collider.
				Physics.IgnoreCollision(instantiatedProjectile.collider, t.root.collider);
				
			    t.localRotation = currentRotation;
			}
		}
		
				
		if (emptyHull != null) {
			Rigidbody instantiatedHull = Spawner.Spawn(
				emptyHull.gameObject, 
				throwPos.position, 
				throwPos.rotation).GetComponent<Rigidbody>();
					
			if(rb != null) {
				instantiatedHull.velocity = 
						rb.GetPointVelocity(throwPos.position) + 
						throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);
			} else if (controller != null) {
				instantiatedHull.velocity =
						controller.velocity +
						throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);
			} else {
				instantiatedHull.velocity =
						throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);
			}
			
			// Raises the spin cap to twice hullTorque so the torque applied below is not clamped.
			instantiatedHull.maxAngularVelocity = hullTorque * 2;
			
			instantiatedHull.AddRelativeTorque(0, -Random.Range(0.5f, 2f) * hullTorque, 0);
			
			Physics.IgnoreCollision(instantiatedHull.collider, t.root.collider);
		}
				
		// One round is spent per shot however many pellets are spawned. The frame stamp lets
		// LateUpdate show the muzzle effects; with a shotDelay it lands in a later frame than the
		// Fire call.
		bulletsLeft--;
		m_LastFrameShot = Time.frameCount;
	}

	public virtual void  SetSpecialEffectActive (bool on){
		// Emitters are changed only when the requested state differs from the current one.
		if (on != effectActive) {
			foreach (ParticleEmitter pe in childEmitters)
				pe.emit = on;
			
			effectActive = on;
		}
	}
	
	public virtual IEnumerator Reload () {
		// busy keeps reloads from overlapping and stops Fire from shooting during the wait.
		if (bulletsLeft < bulletsPerClip && clips > 0 && (!busy)) {
			busy = true;
			SendMessageUpwards("Reloading", reloadTime, SendMessageOptions.DontRequireReceiver);
			if (reloadSound != null)
				audio.PlayOneShot(reloadSound, 0.4f);
			yield return new WaitForSeconds(reloadTime);
			clips--;
			// The clip is refilled to full and one spare clip is used even if rounds were left in
			// it.
			bulletsLeft = bulletsPerClip;
			busy = false;
		}
	}

	public virtual void  WeaponChanged (){
		busy = false;
	}
	
	/// <summary>
	/// inScope changes only for weapons that have a scope texture.
	/// </summary>
	public virtual void  ShowOptics (){
		if (scopeTexture != null)
			inScope = true;
	}
	
	public virtual void  HideOptics (){
		if (scopeTexture != null)
			inScope = false;
	}

	public virtual int  GetBulletsLeft (){
		return bulletsLeft;
	}

	public virtual int  GetClips (){
		return clips;
	}
}
