/*
 * Moves a projectile by hand each frame and raycasts over the stretch it covered, so a hit is
 * found even when one frame's step is long. The surface's tag picks the impact effects, holes and
 * pitched sound, and then damage and an impulse are sent to the object that was hit. Glass and
 * water let the bullet pass a limited number of times and metal may ricochet. Every other tag ends
 * the bullet through Kill, which also runs from a timer set in OnEnable.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Bullet")]
public class Bullet : MonoBehaviour {
	/// <summary>
	/// Units per second along the forward axis at enable; at 500 and 60 frames per second, one step
	/// covers about 8.3 units.
	/// </summary>
	public float speed = 500;
	public float life = 3;
	/// <summary>
	/// Seconds until the child particle emitter stops emitting, separate from life, which removes
	/// the bullet.
	/// </summary>
	public float emitTime = 3;
	public bool applyForceAndDamage = true;
	public float impactForce = 10;
	public float damage = 20;
	public bool ricochets = true;
	public bool shootThroughGlass = true;
	/// <summary>
	/// Number of glass or water surfaces the bullet may pass while shootThroughGlass is on; the
	/// count resets on each enable.
	/// </summary>
	public int glassWalls = 6;
	/// <summary>
	/// The default of -1 sets every bit, so the raycast tests all layers.
	/// </summary>
	public LayerMask bulletLayerMask = -1;
	public GameObject explosion;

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
	public float audioMinDistance = 1;
	public float pitchMin = 0.9f;
	public float pitchMax = 1.1f;

	public bool detachChildren = false;

	private Transform t;
	private ParticleEmitter emitter;

	/// <summary>
	/// Simulated motion state; the segment from oldPos to newPos is what each frame's raycast
	/// covers.
	/// </summary>
	private Vector3 velocity;
	private Vector3 newPos;
	private Vector3 oldPos;
	/// <summary>
	/// Set by Kill; it stops Update and turns any later Kill call into a no-op.
	/// </summary>
	private bool hasHit;
	private int ricochetCounter;
	private int glassCounter;

	/// <summary>
	/// Resets all per-shot state so an instance that is enabled again starts fresh, then schedules
	/// StopEmit and Kill; OnDisable cancels both, so a disabled instance keeps no pending call.
	/// </summary>
	public void OnEnable () {
		t = transform;
		emitter = GetComponentInChildren<ParticleEmitter>();
		newPos = t.position;
		oldPos = newPos;
		velocity = speed * t.forward;
		hasHit = false;
		ricochetCounter = 0;
		glassCounter = 0;
		Invoke("StopEmit", emitTime);
		Invoke("Kill", life);
	}

	public void OnDisable () {
		CancelInvoke();
	}

	public void Update () {
		if (hasHit) return;
		
		newPos += velocity * Time.deltaTime;
		
		Vector3 displacement = newPos - oldPos;
		float dist = displacement.magnitude;
		
		if (dist > 0) {
			RaycastHit hit;
			
			// Casting only over this frame's segment finds any surface between the old and new
			// position, however far the bullet moved.
			if (Physics.Raycast(oldPos, displacement, out hit, dist, bulletLayerMask)) {
				Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
				// Explosion point, half a unit out from the surface along its normal.
				Vector3 explosionPosition = hit.point + hit.normal * 0.5f;
				
				if (hit.transform.tag == "Glass" || hit.transform.tag == "Water") {
					if (hit.transform.tag == "Glass") {
						if (bulletGlassImpact.Length > 0) Spawner.Spawn(bulletGlassImpact[Random.Range(0, bulletGlassImpact.Length)], hit.point, rotation);
						if (bulletGlassHole.Length > 0) {
							GameObject hole = Spawner.Spawn(bulletGlassHole[Random.Range(0, bulletGlassHole.Length)], hit.point, rotation);
							hole.transform.parent = hit.transform;
						}
						if (bulletGlassSound.Length > 0) PlayAudioClip(bulletGlassSound[Random.Range(0, bulletGlassSound.Length)], hit.point);
					}
					else {
						if (bulletWaterImpact.Length > 0) Spawner.Spawn(bulletWaterImpact[Random.Range(0, bulletWaterImpact.Length)], hit.point, rotation);
						if (bulletWaterSound.Length > 0) PlayAudioClip(bulletWaterSound[Random.Range(0, bulletWaterSound.Length)], hit.point);
					}
					
					// Passing through starts the next ray 0.1 units behind the surface, so the
					// same face is not hit again next frame; with glassWalls at 6, the seventh
					// glass or water surface stops the bullet.
					if (shootThroughGlass && glassCounter < glassWalls) {
						newPos = hit.point - (hit.normal * 0.1f);
						++glassCounter;
					}
					else {
						newPos = hit.point;
						if (explosion) Spawner.Spawn(explosion, explosionPosition, rotation);
						Kill();
					}
				}
				else {
					newPos = hit.point;
					
					// Flesh effects face along the travel direction rather than the surface
					// normal.
					Quaternion decalRotation = Quaternion.FromToRotation(Vector3.forward, displacement);
					
					if (explosion) Spawner.Spawn(explosion, explosionPosition, rotation);

					if (hit.transform.tag == "Thing") {
						if (bulletThingImpact.Length > 0) Spawner.Spawn(bulletThingImpact[Random.Range(0, bulletThingImpact.Length)], hit.point, rotation);
						if (bulletThingHole.Length > 0) {
							GameObject hole = Spawner.Spawn(bulletThingHole[Random.Range(0, bulletThingHole.Length)], hit.point, rotation);
							hole.transform.parent = hit.transform;
						}
						if (bulletThingSound.Length > 0) PlayAudioClip(bulletThingSound[Random.Range(0, bulletThingSound.Length)], hit.point);
					}
					
					if (hit.transform.tag == "Dirt") {
						if (bulletDirtImpact.Length > 0) Spawner.Spawn(bulletDirtImpact[Random.Range(0, bulletDirtImpact.Length)], hit.point, rotation);
						if (bulletDirtHole.Length > 0) {
							GameObject hole = Spawner.Spawn(bulletDirtHole[Random.Range(0, bulletDirtHole.Length)], hit.point, rotation);
							hole.transform.parent = hit.transform;
						}
						if (bulletDirtSound.Length > 0) PlayAudioClip(bulletDirtSound[Random.Range(0, bulletDirtSound.Length)], hit.point);
					}
					
					if (hit.transform.tag == "Concrete") {
						if (bulletConcreteImpact.Length > 0) Spawner.Spawn(bulletConcreteImpact[Random.Range(0, bulletConcreteImpact.Length)], hit.point, rotation);
						if (bulletConcreteHole.Length > 0) {
							GameObject hole = Spawner.Spawn(bulletConcreteHole[Random.Range(0, bulletConcreteHole.Length)], hit.point, rotation);
							hole.transform.parent = hit.transform;
						}
						if (bulletConcreteSound.Length > 0) PlayAudioClip(bulletConcreteSound[Random.Range(0, bulletConcreteSound.Length)], hit.point);
					}
					
					if (hit.transform.tag == "Metal") {
						if (bulletMetalImpact.Length > 0) Spawner.Spawn(bulletMetalImpact[Random.Range(0, bulletMetalImpact.Length)], hit.point, rotation);
						if (bulletMetalHole.Length > 0) {
							GameObject hole = Spawner.Spawn(bulletMetalHole[Random.Range(0, bulletMetalHole.Length)], hit.point, rotation);
							hole.transform.parent = hit.transform;
						}
						if (bulletMetalSound.Length > 0) PlayAudioClip(bulletMetalSound[Random.Range(0, bulletMetalSound.Length)], hit.point);

						// A ricochet needs a glancing hit, with the path more than 45 degrees from
						// the inward normal, plus a coin flip; the counter is checked with <= 3,
						// so up to four ricochets can happen before metal stops the bullet.
						if (ricochets && ricochetCounter <= 3 && Vector3.Angle(displacement, -hit.normal) > 45 && Random.value < 0.5f) {
							// After reflecting about the surface, the z part is scaled to 10 to 30
							// percent and damage is halved, and this hit already sends the halved
							// value below.
							velocity = Vector3.Reflect(velocity, -hit.normal);
							velocity.z *= Random.Range(0.1f, 0.3f);
							damage *= 0.5f;
							SendMessage("PlayAudio", SendMessageOptions.DontRequireReceiver);
							++ricochetCounter;
						}
						else {
							Kill();
						}
					}
					
					if (hit.transform.tag == "Wood") {
						if (bulletWoodImpact.Length > 0) Spawner.Spawn(bulletWoodImpact[Random.Range(0, bulletWoodImpact.Length)], hit.point, rotation);
						if (bulletWoodHole.Length > 0) {
							GameObject hole = Spawner.Spawn(bulletWoodHole[Random.Range(0, bulletWoodHole.Length)], hit.point, rotation);
							hole.transform.parent = hit.transform;
						}
						if (bulletWoodSound.Length > 0) PlayAudioClip(bulletWoodSound[Random.Range(0, bulletWoodSound.Length)], hit.point);
					}
					
					if (hit.transform.tag == "Flesh" || hit.transform.tag == "Player" || hit.transform.tag == "Friend" || hit.transform.tag == "Enemy") {
						if (bulletFleshImpact.Length > 0) Spawner.Spawn(bulletFleshImpact[Random.Range(0, bulletFleshImpact.Length)], hit.point, decalRotation);
						if (bulletFleshSplat.Length > 0 && GameStatus.projectorsAllowed == true) {
							Spawner.Spawn(bulletFleshSplat[Random.Range(0, bulletFleshSplat.Length)], hit.point, decalRotation);
							// Counts spawned splats in the shared GameStatus.projectors.
							++GameStatus.projectors;
						}
						if (bulletFleshSound.Length > 0) PlayAudioClip(bulletFleshSound[Random.Range(0, bulletFleshSound.Length)], hit.point);
					}
				}
				
				// Runs for every hit, including glass, water and ricochets; the damage goes up the
				// hierarchy so a parent can receive it, and the impulse follows the transform's
				// forward, which Update never rotates.
				if (applyForceAndDamage) {
					hit.transform.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
					if (hit.rigidbody) hit.rigidbody.AddForce((t.forward * impactForce), ForceMode.Impulse);
				}
				
				// Glass and water have already chosen to stop or pass, and metal has chosen to
				// ricochet or Kill, so only the remaining tags end here.
				if (hit.transform.tag != "Glass" && hit.transform.tag != "Water" && hit.transform.tag != "Metal") Kill();
			}
		}
		
		// The transform follows the simulated point, which after a stop is the hit point.
		oldPos = newPos;
		t.position = newPos;
	}

	/// <summary>
	/// Plays the clip from a temporary object at the hit point and destroys that object when
	/// playback ends; dividing by pitch allows for the faster or slower play, so a 2 second clip at
	/// pitch 1.1 is removed after about 1.82 seconds.
	/// </summary>
	public AudioSource PlayAudioClip (AudioClip clip, Vector3 position) {
		var go = new GameObject("One shot audio");
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = 1;
		source.minDistance = audioMinDistance;
		source.pitch = Random.Range(pitchMin, pitchMax);
		source.Play();
		Destroy (go, clip.length / source.pitch);
		return source;
	}

	public void StopEmit () {
		if (emitter != null) emitter.emit = false;
	}

	/// <summary>
	/// Stops emission, can free children so they outlive the bullet, and passes the object to
	/// Spawner.Destroy; the hasHit guard turns a second call, from the life timer or a later hit,
	/// into a no-op.
	/// </summary>
	public void Kill () {
		if (hasHit) return;
		hasHit = true;
		
		if (emitter != null) emitter.emit = false;
		
		if (detachChildren) t.DetachChildren();
		
		Spawner.Destroy(gameObject);
	}
}
