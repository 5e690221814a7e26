using UnityEngine;

[AddComponentMenu("Shooter Engine/Weapon/Universal Bullet")]
[RequireComponent (typeof(Rigidbody))]
[System.Serializable]
public class UniversalBullet : MonoBehaviour {
	
	// Amount of seconds before the bullet gets destroyed
	public float life = 3;
	// Amount of seconds before the particle emitter stops emiting
	public float emitTime = 3;
	
	// Adds damage or additional force when the bullet hits a target
	public bool applyForceAndDamage = true;
	// Amount of force to be added to the target
	public float impactForce = 10f;
	// Amount of damage to be added to the target
	public float damage = 20f;
	
	// Determies it the bullet can ricohet and stops if the hit angle is 0
	public bool ricochets = true;
	// Determies if the bullet can go through glass
	public bool shootThroughGlass = true;
	// How many glass walls the bullet can go through
	public int glassWalls = 6;
	
	// Layermask for the different objects that can be hit
	public LayerMask bulletLayerMask = -1;
	// An explosion to be emitted when the bullet hits something
	public GameObject explosion;
	
	// Impact, hole and sound properties for various materials
	public GameObject[] bulletThingImpact;
	public GameObject[] bulletThingHole;
	public AudioClip[] bulletThingSound;
	
	public GameObject[] bulletDirtImpact;
	public GameObject[] bulletDirtHole;
	public AudioClip[] bulletDirtSound;
	
	public GameObject[] bulletConcreteImpact;
	public GameObject[] bulletConcreteHole;
	public AudioClip[] bulletConcreteSound;
	
	public GameObject[] bulletMetalImpact;
	public GameObject[] bulletMetalHole;
	public AudioClip[] bulletMetalSound;
	
	public GameObject[] bulletWoodImpact;
	public GameObject[] bulletWoodHole;
	public AudioClip[] bulletWoodSound;
	
	public GameObject[] bulletGlassImpact;
	public GameObject[] bulletGlassHole;
	public AudioClip[] bulletGlassSound;
	
	public GameObject[] bulletWaterImpact;
	public AudioClip[] bulletWaterSound;
	
	public GameObject[] bulletFleshImpact;
	public GameObject[] bulletFleshSplat;
	public AudioClip[] bulletFleshSound;
	
	// Controls the AudioSource min distance
	public float audioMinDistance = 1;
	// AudioSource pitch min range
	public float pitchMin = 0.9f;
	// AudioSource pitch max range
	public float pitchMax = 1.1f;
	
	// This allows to move the Bullet a little bit above the surface of a hit and removes visible artifact due to overlapping textures
	public float skinWidth = 0.1f;
	
	// If there is child object to the bullet then it can be detached
	public bool detachChildren = false;
	
	// Handles to the game objects
	private Rigidbody myRigidbody;
	private ParticleEmitter emitter;
	
	// The minimum radius of the bounding sphere used for continuous collision detection
	private float minimumExtent;
	// Extent scaled for continuous collision detection
	private float partialExtent;
	// Minimum radius of the bounding sphere needed to ensure 100% reliable collision detection
	private float sqrMinimumExtent;
	
	// Position in the previous frame
	private Vector3 previousPosition;
	
	// Flag to stop the bullet from hitting more than one object
	private bool hasHit;
	
	// Counter for ricochets
	private int ricochetCounter;
	
	// Counter for bullet to go through glass walls
	private int glassCounter;
	
	public virtual void  OnEnable () {
		emitter = this.GetComponentInChildren<ParticleEmitter>();
		
		// Set myRigidbody handle
		myRigidbody = this.rigidbody;
		
		// Set the target position to the Bullet's starting position
		previousPosition = myRigidbody.position;
		
		// Check the minimum radius of a bounding sphere
		minimumExtent = Mathf.Min(Mathf.Min(collider.bounds.extents.x, collider.bounds.extents.y), collider.bounds.extents.z);
		
		// Get the top and bottom points
		partialExtent = minimumExtent * (1 - skinWidth);
		
		// Square it for comparison purposes
		sqrMinimumExtent = minimumExtent * minimumExtent;
		
		// Reset the flag
		hasHit = false;
		
		// Reset the ricochet counter
		ricochetCounter = 0;
		
		// Reset glass counter
		glassCounter = 0;
		
		// Schedule to stop emitting particles
		Invoke("StopEmit", emitTime);
		
		// Schedule bullet destruction
		Invoke("Kill", life);
	}
	
	public virtual void  OnDisable () {
		// Cancel pending invokes when disabled
		CancelInvoke();
	}
	
	
	public virtual void  FixedUpdate (){
		// Has the bullet hit anything?
		if (hasHit)
			return;
		
		// Get vector from current position to position in last frame
		if ((previousPosition - myRigidbody.position).sqrMagnitude > sqrMinimumExtent) {
			Vector3 movementThisStep = myRigidbody.position - previousPosition;
			float movementMagnitude = movementThisStep.magnitude;
			RaycastHit hitInfo;
			
			// Check if there was any collision
			if (Physics.Raycast(previousPosition, movementThisStep, out hitInfo, movementMagnitude, bulletLayerMask.value)) {
				Quaternion hitRotation = Quaternion.FromToRotation(Vector3.up, hitInfo.normal);
				Vector3 explosionPosition = hitInfo.point + hitInfo.normal * 0.5f;
				
				
				// Hit transparent stuff
				if (hitInfo.transform.tag == "Glass" || hitInfo.transform.tag == "Water") {
					
					// Create hit prefab on hit
					if (hitInfo.transform.tag == "Glass") {
						if (bulletGlassImpact.Length != 0)
							Spawner.Spawn(bulletGlassImpact[Random.Range(0, bulletGlassImpact.Length)], hitInfo.point, hitRotation);
						
						if (bulletGlassHole.Length != 0) {
							GameObject hole = Spawner.Spawn(bulletGlassHole[Random.Range(0, bulletGlassHole.Length)], hitInfo.point, hitRotation);
							hole.transform.parent = hitInfo.transform;
						}
						
						// Play random hit sound
						if (bulletGlassSound.Length != 0)
							PlayAudioClip(bulletGlassSound[Random.Range(0, bulletGlassSound.Length)], hitInfo.point);							

					} else {
						if (bulletWaterImpact.Length != 0)
							Spawner.Spawn(bulletWaterImpact[Random.Range(0, bulletWaterImpact.Length)], hitInfo.point, hitRotation);
						
						if (bulletWaterSound.Length != 0)
							PlayAudioClip(bulletWaterSound[Random.Range(0, bulletWaterSound.Length)], hitInfo.point);
					}

					// Do not kill on Glass if shootThroughGlass is true and glassWalls is bigger than the counter
					if (shootThroughGlass && glassCounter < glassWalls) {
						// Shooting through glass / water
						
						// Set the Bullet's position to the transparent surface
						myRigidbody.position = hitInfo.point + ((movementThisStep / movementMagnitude) * partialExtent);
						
						glassCounter++;
					} else {
						// Set the Bullet's position to just before impact
						myRigidbody.position = hitInfo.point - ((movementThisStep / movementMagnitude) * partialExtent);
						
						// Create explosion on hit
						if(explosion) Spawner.Spawn(explosion, explosionPosition, hitRotation);
						
						Kill();
					}
					
				} else {
				
					// Set the Bullet's position to just before impact
					myRigidbody.position = hitInfo.point - ((movementThisStep / movementMagnitude) * partialExtent);
					
					Quaternion hitBurstRotation = Quaternion.FromToRotation(Vector3.forward, movementThisStep);
					
					// Create explosion on hit
					if(explosion) Spawner.Spawn(explosion, explosionPosition, hitRotation);
					
					
					// Thing tag
					if (hitInfo.transform.tag == "Thing") {
						
						// Create hit prefab on hit
						if (bulletThingImpact.Length != 0)
							Spawner.Spawn(bulletThingImpact[Random.Range(0, bulletThingImpact.Length)], hitInfo.point, hitRotation);
						
						if (bulletThingHole.Length != 0) {
							GameObject hole = Spawner.Spawn(bulletThingHole[Random.Range(0, bulletThingHole.Length)], hitInfo.point, hitRotation);
							hole.transform.parent = hitInfo.transform;
						}
						
						// Play random hit sound
						if (bulletThingSound.Length != 0)
							PlayAudioClip(bulletThingSound[Random.Range(0, bulletThingSound.Length)], hitInfo.point);
					}
					
					// Dirt tag
					if (hitInfo.transform.tag == "Dirt") {
						
						// Create hit prefab on hit
						if (bulletDirtImpact.Length != 0)
							Spawner.Spawn(bulletDirtImpact[Random.Range(0, bulletDirtImpact.Length)], hitInfo.point, hitRotation);
						
						if (bulletDirtHole.Length != 0) {
							GameObject hole = Spawner.Spawn(bulletDirtHole[Random.Range(0, bulletDirtHole.Length)], hitInfo.point, hitRotation);
							hole.transform.parent = hitInfo.transform;
						}
						
						// Play random hit sound
						if (bulletDirtSound.Length != 0)
							PlayAudioClip(bulletDirtSound[Random.Range(0, bulletDirtSound.Length)], hitInfo.point);
					}
					
					// Concrete tag
					if (hitInfo.transform.tag == "Concrete") {
						
						// Create hit prefab on hit
						if (bulletConcreteImpact.Length != 0)
							Spawner.Spawn(bulletConcreteImpact[Random.Range(0, bulletConcreteImpact.Length)], hitInfo.point, hitRotation);
						
						if (bulletConcreteHole.Length != 0) {
							GameObject hole = Spawner.Spawn(bulletConcreteHole[Random.Range(0, bulletConcreteHole.Length)], hitInfo.point, hitRotation);
							hole.transform.parent = hitInfo.transform;
						}
						
						// Play random hit sound
						if (bulletConcreteSound.Length != 0)
							PlayAudioClip(bulletConcreteSound[Random.Range(0, bulletConcreteSound.Length)], hitInfo.point);
					}
					
					// Metal tag
					if (hitInfo.transform.tag == "Metal") {
						// Create hit prefab on hit
						if (bulletMetalImpact.Length != 0)
							Spawner.Spawn(bulletMetalImpact[Random.Range(0, bulletMetalImpact.Length)], hitInfo.point, hitRotation);
						
						if (bulletMetalHole.Length != 0) {
							GameObject hole = Spawner.Spawn(bulletMetalHole[Random.Range(0, bulletMetalHole.Length)], hitInfo.point, hitRotation);
							hole.transform.parent = hitInfo.transform;
						}
						
						// Play random hit sound
						if (bulletMetalSound.Length != 0)
							PlayAudioClip(bulletMetalSound[Random.Range(0, bulletMetalSound.Length)], hitInfo.point);
						
						// Deflect bullet
						// Ricochet angle check and ricochet chance (50%)
						if (ricochets == true && ricochetCounter <= 3 && Vector3.Angle(myRigidbody.velocity, -hitInfo.normal) > 45 && Random.value < 0.5f) {
							// Deflect the bullet
							myRigidbody.velocity = Vector3.Reflect(myRigidbody.velocity, -hitInfo.normal);
							
							// Slowdown the bullet (and remove some up & down jitteryness!)
							float newZ = myRigidbody.velocity.z * Random.Range(0.1f, 0.3f);
							myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, myRigidbody.velocity.y, newZ);
							damage *= 0.5f;
							
							//Can use this to play special sound for deflected bullet
							SendMessage("PlayAudio", SendMessageOptions.DontRequireReceiver);
							ricochetCounter++;
						} else {
							Kill();
						}
					}
					
					// Wood tag
					if (hitInfo.transform.tag == "Wood") {
						// Create hit prefab on hit
						if (bulletWoodImpact.Length != 0)
							Spawner.Spawn(bulletWoodImpact[Random.Range(0, bulletWoodImpact.Length)], hitInfo.point, hitRotation);
						
						if (bulletWoodHole.Length != 0) {
							GameObject hole = Spawner.Spawn(bulletWoodHole[Random.Range(0, bulletWoodHole.Length)], hitInfo.point, hitRotation);
							hole.transform.parent = hitInfo.transform;
						}
						
						// Play random hit sound
						if (bulletWoodSound.Length != 0)
							PlayAudioClip(bulletWoodSound[Random.Range(0, bulletWoodSound.Length)], hitInfo.point);
					}		
					
					// Flesh/Player/Friend/Enemy tag
					if (hitInfo.transform.tag == "Flesh" || hitInfo.transform.tag == "Player" || hitInfo.transform.tag == "Friend" || hitInfo.transform.tag == "Enemy") {
						// Create hit prefab on hit
						if (bulletFleshImpact.Length != 0)
							Spawner.Spawn(bulletFleshImpact[Random.Range(0, bulletFleshImpact.Length)], hitInfo.point, hitBurstRotation);
						
						// Spawn a blood splat if projectors are allowed
						if (bulletFleshSplat.Length != 0 && GameStatus.projectorsAllowed == true) {
							Spawner.Spawn(bulletFleshSplat[Random.Range(0, bulletFleshSplat.Length)], hitInfo.point, hitBurstRotation);
							GameStatus.projectors++;
						}
						
						// Play random hit sound
						if (bulletFleshSound.Length != 0)
							PlayAudioClip(bulletFleshSound[Random.Range(0, bulletFleshSound.Length)], hitInfo.point);
					}
					
				}
				
				
				
				if (applyForceAndDamage) {
					// Apply damage
					hitInfo.transform.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
					
					// Add force to whatever we hit
					if(hitInfo.rigidbody) hitInfo.rigidbody.AddForce(this.transform.forward * impactForce, ForceMode.Impulse);
				}
				
				// Don't kill bullet here if the bullet grazes water since we want bullets to go through the water
				if (hitInfo.transform.tag != "Glass" && hitInfo.transform.tag != "Water" && hitInfo.transform.tag != "Metal") {
					Kill();
				}
			}
		}
		
		// Keep track of position for next frame
		previousPosition = myRigidbody.position;
	}

	
	// Play one-shot clip at point in worldspace.
	public virtual AudioSource PlayAudioClip (AudioClip clip, Vector3 position) {
		
		// Create object
		GameObject go = new GameObject ("One shot audio");
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();  
		
		// Set source parameters
		source.clip = clip;			
		source.volume = 1;
		source.minDistance = audioMinDistance;
		source.pitch = Random.Range(pitchMin, pitchMax);
		
		// Play sound
		source.Play ();
		Destroy(go, clip.length / source.pitch);
		
		return source;
	}
	
	public virtual void  StopEmit (){
		// Stop any emmitting particles
		if (emitter != null)
			emitter.emit = false;
	}
	
	public virtual void  Kill (){
		// We don't want to kill more than once due to Raycast
		if (hasHit)
			return;
			
		hasHit = true;
		
		// Stop emmitting particles
		if (emitter != null)
			emitter.emit = false;
		
		// Detach children before disappearing
		if (detachChildren == true)
			transform.DetachChildren();
		
		// Destroy the projectile
		Spawner.Destroy(gameObject);
	}

}
