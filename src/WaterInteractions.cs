/*
 * Adds water effects to a character or physics object by casting vertical rays against waterLayers
 * and treating hits on colliders tagged "Water" as water. The resulting states (inWater,
 * underWater, waterLevel, waterDepth), together with whether the object is grounded or jumping,
 * switch the ripple emitters, spawn splashes and fade the movement audio. In advanced mode, used
 * only for a collider-and-rigidbody object without a CharacterController, it also changes gravity,
 * drag and force on every rigidbody under the root so the object sinks, floats or leaves the
 * water. Start must run first.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Water Interactions")]
public class WaterInteractions : MonoBehaviour
{
	/// <summary>
	/// Must carry an AudioSource, because Start and Update set its volume directly.
	/// </summary>
	public Transform movementContainer;
	public Transform standingContainer;
	public GameObject jumpParticle;
	/// <summary>
	/// A character's waterDepth must be greater than this before a landing splash is made.
	/// </summary>
	public float jumpImpactDepth = 0.4f;
	/// <summary>
	/// A rigidbody slower than this counts as grounded, and a faster one counts as jumping.
	/// </summary>
	public float jumpImpactSpeed = 0.4f;
	public AudioClip waterImpactSound;
	public AudioClip waterJumpingSound;
	public float fadeSpeed = 0.6f;
	public LayerMask waterLayers;
	public float charWaterlineOffset = -0.2f;
	public bool advanced = false;
	/// <summary>
	/// Fraction of the collider height above the downward ray's start. It is clamped to 0..1 and
	/// set to 0 whenever waterGravity is positive.
	/// </summary>
	public float objAboveWaterPart = 0.2f;
	/// <summary>
	/// Force per unit mass applied while submerged: downward when positive, upward when negative.
	/// </summary>
	public float waterGravity = 0.2f;
	public float waterDrag = 0.6f;
	public float waterAngularDrag = 0.15f;
	/// <summary>
	/// When set, a surfacing object keeps its water drag and loses vertical speed while within 0.02
	/// of the surface, if waterGravity is not positive. Otherwise it is released at once.
	/// </summary>
	public bool noWaves = true;
	[HideInInspector]
	public Vector3 raycastPos = Vector3.zero;
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public bool underWater;
	[HideInInspector]
	public float waterLevel;
	[HideInInspector]
	public float waterDepth;
	private ParticleEmitter[] movementEmitters;
	private ParticleEmitter[] standingEmitters;
	private bool emitMovement;
	private bool emitStand;
	private RaycastHit hitAbove = default(RaycastHit);
	private RaycastHit hitBelow = default(RaycastHit);
	private CharacterController controller;
	private CharacterMotor cm;
	private Player player;
	private Transform tr;
	private Rigidbody[] rbs;
	private bool grounded;
	private bool jumped;
	private bool emittedHit;
	private float jumpTimer;
	/// <summary>
	/// Decides whether Interactions runs in Update or, for rigidbody forces, in FixedUpdate.
	/// </summary>
	private bool adv;
	private Vector3 lastPosition;
	private Vector3 currentPosition;

	public virtual void Start()
	{
		tr = transform.root;
		controller = tr.GetComponent<CharacterController>();
		cm = tr.GetComponent<CharacterMotor>();
		player = tr.GetComponent<Player>();
		if (advanced && controller == null)
		{
			rbs = tr.GetComponentsInChildren<Rigidbody>();
		}
		movementEmitters = movementContainer.GetComponentsInChildren<ParticleEmitter>();
		standingEmitters = standingContainer.GetComponentsInChildren<ParticleEmitter>();
		movementContainer.audio.volume = 0;
		for (int i = 0; i < movementEmitters.Length; i++)
		{
			movementEmitters[i].emit = false;
		}
		for (int i = 0; i < standingEmitters.Length; i++)
		{
			standingEmitters[i].emit = false;
		}
		// rbs.Length is only read when rbs was filled above, because the earlier conditions
		// short-circuit otherwise.
		if (!advanced || controller != null || collider == null || rbs.Length == 0)
		{
			adv = false;
		}
		else if (advanced && collider != null && rbs.Length != 0)
		{
			adv = true;
		}
	}

	public virtual void Update()
	{
		if (!adv)
		{
			Interactions();
		}
		// Audio fades in at fadeSpeed per second up to 0.65 and fades out twice as fast, pausing
		// at zero. With a fadeSpeed of 0.6 that is about 1.1 s in and 0.55 s out.
		if (emitMovement)
		{
			if (movementContainer.audio.volume < 0.65f)
			{
				if (!movementContainer.audio.isPlaying)
				{
					movementContainer.audio.Play();
				}
				movementContainer.audio.volume = movementContainer.audio.volume + Time.deltaTime * fadeSpeed;
			}
			else
			{
				movementContainer.audio.volume = 0.65f;
			}
		}
		else if (movementContainer.audio.isPlaying)
		{
			if (movementContainer.audio.volume > 0)
			{
				movementContainer.audio.volume = movementContainer.audio.volume - Time.deltaTime * fadeSpeed * 2;
			}
			else
			{
				movementContainer.audio.Pause();
			}
		}
	}

	public virtual void FixedUpdate()
	{
		if (adv)
		{
			Interactions();
		}
	}

	/// <summary>
	/// Sets up the ray, decides grounded and jumped, then tests for water above (submerged) before
	/// water below (at the surface), and applies states and effects from the result.
	/// </summary>
	public virtual void Interactions()
	{
		if (Time.deltaTime == 0 || Time.timeScale == 0)
		{
			return;
		}
		if (!tr.gameObject.active)
		{
			return;
		}
		lastPosition = currentPosition;
		currentPosition = new Vector3(tr.position.x, 0, tr.position.z);
		// The y values are zeroed, so only horizontal movement counts. Normalizing makes the
		// length either 1 or 0, so the 0.2 test below only separates moving from still.
		Vector3 routeDirection = (currentPosition - lastPosition).normalized;
		float rayDistance = 0;
		float raycastOffset = 0;
		if (controller != null)
		{
			// Example: a height of 2, a center.y of 1 and an offset of -0.2 give a ray that starts
			// 1.8 above the root and reaches down to it.
			rayDistance = controller.height + charWaterlineOffset;
			raycastOffset = controller.height * 0.5f + controller.center.y + charWaterlineOffset;
			raycastPos = tr.position + new Vector3(0, raycastOffset, 0);
			Debug.DrawRay(raycastPos, -Vector3.up * rayDistance, Color.red);
		}
		else if (collider != null)
		{
			if (waterGravity > 0)
			{
				objAboveWaterPart = 0;
			}
			// Example: a bounds height of 1 and an objAboveWaterPart of 0.2 give a ray from 0.3
			// above the center, 0.8 long, reaching the bottom. A length of 0.02 or less becomes a
			// 0.02 ray ending at the bottom.
			if (collider.bounds.size.y - collider.bounds.size.y * Mathf.Clamp01(objAboveWaterPart) > 0.02f)
			{
				rayDistance = collider.bounds.size.y - collider.bounds.size.y * Mathf.Clamp01(objAboveWaterPart);
				raycastOffset = collider.bounds.size.y * 0.5f - collider.bounds.size.y * Mathf.Clamp01(objAboveWaterPart);
			}
			else
			{
				rayDistance = 0.02f;
				raycastOffset = collider.bounds.size.y * 0.5f - (collider.bounds.size.y - 0.02f);
			}
			raycastPos = collider.bounds.center + new Vector3(0, raycastOffset, 0);
			Debug.DrawRay(raycastPos, -Vector3.up * rayDistance, Color.red);
		}
		if (Time.timeScale != 0)
		{
			if (controller != null)
			{
				grounded = cm.grounded;
				jumped = (player != null ? Input.GetButtonDown("Jump") : false);
			}
			else if (collider != null && collider.attachedRigidbody != null)
			{
				grounded = collider.attachedRigidbody.velocity.magnitude < jumpImpactSpeed;
				jumped = !grounded;
			}
		}
		// jumpTimer counts airborne time, and emittedHit allows one landing splash per airborne
		// spell.
		if (grounded)
		{
			jumpTimer = 0;
			emittedHit = false;
		}
		else
		{
			jumpTimer = jumpTimer + Time.deltaTime;
		}
		// The upward ray has no length limit, so water at any height above the ray start counts as
		// submerged.
		if (adv && Physics.Raycast(raycastPos, Vector3.up, out hitAbove, System.Single.PositiveInfinity, waterLayers) && hitAbove.collider.tag == "Water")
		{
			underWater = true;
			waterLevel = hitAbove.point.y;
			for (int i = 0, j = rbs.Length; i < j; i++)
			{
				if (rbs[i] != null)
				{
					rbs[i].useGravity = false;
					rbs[i].drag = waterDrag;
					rbs[i].angularDrag = waterAngularDrag;
					rbs[i].AddForce(new Vector3(0, -waterGravity * rbs[i].mass, 0));
				}
			}
			ChangeMovementState(false);
			ChangeStandingState(false);
			Debug.DrawRay(raycastPos, Vector3.up * hitAbove.distance, Color.blue);
		}
		else if (Physics.Raycast(raycastPos, -Vector3.up, out hitBelow, rayDistance, waterLayers))
		{
			if (hitBelow.collider.tag == "Water")
			{
				inWater = true;
				waterLevel = hitBelow.point.y;
				// Example: a 1.8 ray that meets the surface 1.3 down gives a depth of 0.5.
				waterDepth = rayDistance - hitBelow.distance;
				// A submerged object whose ray start has just come up to the surface.
				if (adv && underWater)
				{
					if (noWaves)
					{
						if (waterGravity <= 0 && hitBelow.distance < 0.02f)
						{
							for (int i = 0, j = rbs.Length; i < j; i++)
							{
								if (rbs[i] != null)
								{
									rbs[i].useGravity = false;
									rbs[i].drag = waterDrag;
									rbs[i].angularDrag = waterAngularDrag;
									Vector3 velocity = rbs[i].velocity;
									velocity.y = 0;
									rbs[i].velocity = velocity;
								}
							}
						}
						else if (hitBelow.distance > 0.02f)
						{
							for (int i = 0, j = rbs.Length; i < j; i++)
							{
								if (rbs[i] != null)
								{
									rbs[i].useGravity = true;
									rbs[i].drag = 0;
									rbs[i].angularDrag = 0.05f;
								}
							}
							underWater = false;
						}
					}
					else
					{
						for (int i = 0, j = rbs.Length; i < j; i++)
						{
							if (rbs[i] != null)
							{
								rbs[i].useGravity = true;
								rbs[i].drag = 0;
								rbs[i].angularDrag = 0.05f;
							}
						}
						underWater = false;
					}
				}
				Debug.DrawRay(raycastPos, -Vector3.up * hitBelow.distance, Color.cyan);
				if (!grounded)
				{
					// A character needs water deeper than jumpImpactDepth, while a physics object
					// only needs a collider. Both must have been airborne for over 0.5 s.
					if (((controller != null ? waterDepth > jumpImpactDepth : collider != null)) && !emittedHit && jumpTimer > 0.5f)
					{
						emittedHit = true;
						EmitJumpParticles(true , hitBelow);
						ChangeMovementState(false);
						ChangeStandingState(false);
					}
				}
				else if (jumped)
				{
					EmitJumpParticles(false , hitBelow);
					ChangeMovementState(false);
					ChangeStandingState(false);
				}
				else if (grounded)
				{
					if (routeDirection.magnitude > 0.2f)
					{
						movementContainer.position = hitBelow.point;
						ChangeMovementState(true);
						ChangeStandingState(false);
					}
					else
					{
						standingContainer.position = hitBelow.point;
						ChangeMovementState(false);
						ChangeStandingState(true);
					}
				}
			}
			else
			{
				// The hit was on waterLayers but not tagged Water, so effects stop and any water
				// state is undone.
				ChangeMovementState(false);
				ChangeStandingState(false);
				if (underWater || inWater)
				{
					if (adv)
					{
						for (int i = 0, j = rbs.Length; i < j; i++)
						{
							if (rbs[i] != null)
							{
								rbs[i].useGravity = true;
								rbs[i].drag = 0;
								rbs[i].angularDrag = 0.05f;
							}
						}
					}
					waterDepth = 0;
					inWater = false;
					underWater = false;
				}
			}
		}
		else
		{
			ChangeMovementState(false);
			ChangeStandingState(false);
			if (underWater || inWater)
			{
				if (adv)
				{
					for (int i = 0, j = rbs.Length; i < j; i++)
					{
						if (rbs[i] != null)
						{
							rbs[i].useGravity = true;
							rbs[i].drag = 0;
							rbs[i].angularDrag = 0.05f;
						}
					}
				}
				waterDepth = 0;
				inWater = false;
				underWater = false;
			}
		}
	}

	/// <summary>
	/// Spawns jumpParticle at the surface point. If impact is true it plays the impact sound at half
	/// volume, otherwise the jumping sound. Each child emitter fires one burst, and the clone gets
	/// a TimedObjectDestructor with timeOut 2.
	/// </summary>
	public virtual void EmitJumpParticles(bool impact , RaycastHit hitBelow)
	{
		GameObject jumpParticleClone = Spawner.Spawn(jumpParticle , hitBelow.point , Quaternion.identity);
		if (jumpParticleClone.audio != null)
		{
			if (impact)
			{
				jumpParticleClone.audio.PlayOneShot(waterImpactSound, 0.5f);
			}
			else
			{
				jumpParticleClone.audio.PlayOneShot(waterJumpingSound);
			}
		}
		ParticleEmitter particle = null;
		for (int i = 0; i < jumpParticleClone.transform.childCount; i++)
		{
			particle = jumpParticleClone.transform.GetChild(i).GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
			if (particle == null)
			{
				continue;
			}
			particle.emit = false;
			particle.Emit();
		}
		TimedObjectDestructor timedObjectDestructor = jumpParticleClone.AddComponent("TimedObjectDestructor") as TimedObjectDestructor;
		timedObjectDestructor.timeOut = 2;
		timedObjectDestructor.OnEnable();
	}

	/// <summary>
	/// Emitters are written only when the state changes; emitMovement also drives the audio fade in
	/// Update.
	/// </summary>
	public virtual void ChangeMovementState(bool emit)
	{
		if (emit == emitMovement)
		{
			return;
		}
		emitMovement = emit;
		for (int i = 0; i < movementEmitters.Length; i++)
		{
			movementEmitters[i].emit = emit;
		}
	}

	public virtual void ChangeStandingState(bool emit)
	{
		if (emit == emitStand)
		{
			return;
		}
		emitStand = emit;
		for (int i = 0; i < standingEmitters.Length; i++)
		{
			standingEmitters[i].emit = emit;
		}
	}

	public virtual void OnDisable()
	{
		// Both arrays are null only if Start never ran.
		if (ReferenceEquals(movementEmitters, null) && ReferenceEquals(standingEmitters, null))
		{
			return;
		}
		for (int i = 0; i < movementEmitters.Length; i++)
		{
			if (movementEmitters[i] != null)
			{
				movementEmitters[i].emit = false;
			}
		}
		for (int i = 0; i < standingEmitters.Length; i++)
		{
			if (standingEmitters[i] != null)
			{
				standingEmitters[i].emit = false;
			}
		}
	}

	public virtual void OnDestroy()
	{
		if (ReferenceEquals(movementEmitters, null) && ReferenceEquals(standingEmitters, null))
		{
			return;
		}
		for (int i = 0; i < movementEmitters.Length; i++)
		{
			if (movementEmitters[i] != null)
			{
				movementEmitters[i].emit = false;
			}
		}
		for (int i = 0; i < standingEmitters.Length; i++)
		{
			if (standingEmitters[i] != null)
			{
				standingEmitters[i].emit = false;
			}
		}
		// The containers also get a TimedObjectDestructor with timeOut 2.
		if (movementContainer != null)
		{
			TimedObjectDestructor timedObjectDestructor = movementContainer.gameObject.AddComponent("TimedObjectDestructor") as TimedObjectDestructor;
			timedObjectDestructor.timeOut = 2;
			timedObjectDestructor.OnEnable();
		}
		if (standingContainer != null)
		{
			TimedObjectDestructor timedObjectDestructor = standingContainer.gameObject.AddComponent("TimedObjectDestructor") as TimedObjectDestructor;
			timedObjectDestructor.timeOut = 2;
			timedObjectDestructor.OnEnable();
		}
	}
}
