/*
 * Guides a missile. On enable it picks the best-scoring tagged target and schedules Kill after
 * timeOut. FixedUpdate then pushes sideways toward that target, and the first collision spawns the
 * explosion and kills the missile.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
public class HomingMissile : MonoBehaviour
{
	public GameObject explosion;

	public float timeOut = 3f;

	public string enemyTag = "Enemy";

	public float maxEnemyDistance = 1000f;

	public float maxCorneringForce = 100f;

	public bool detachChildren;

	private Transform t;

	private Rigidbody rb;

	private Transform target;

	private float maxProximity = -1f;

	private float proximity = -1f;

	private float distance = 1000f;

	private Vector3 direction;

	private Vector3 difference;

	private Vector3 differencePerpendicular;

	public virtual void OnEnable()
	{
		this.t = this.transform;
		this.rb = this.rigidbody;
		this.Invoke("Kill", this.timeOut);
		// These are reset on every enable, so a reused missile chooses afresh.
		this.maxProximity = -1f;
		this.target = null;
		GameObject[] enemies = GameObject.FindGameObjectsWithTag(this.enemyTag);
		int i = 0;
		int length = enemies.Length;
		while (i < length)
		{
			GameObject enemy = enemies[i];
			this.difference = enemy.transform.position - this.t.position;
			this.distance = this.difference.magnitude;
			// Enemies within 5 units are skipped.
			if (this.distance > 5f)
			{
				// The score is the cosine of the angle off the nose minus distance over
				// maxEnemyDistance. One dead ahead at 100 scores 0.9, and one 45 degrees off at 10
				// scores about 0.70, so the first wins. Anything straight behind scores below −1
				// and is never chosen.
				this.proximity = Vector3.Dot(this.difference.normalized, this.t.forward) - this.distance / this.maxEnemyDistance;
				if (this.proximity > this.maxProximity)
				{
					this.target = enemy.transform;
					this.maxProximity = this.proximity;
				}
			}
			i = i + 1;
		}
	}

	public virtual void OnDisable()
	{
		this.CancelInvoke();
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		ContactPoint contactPoint = collision.contacts[0];
		Quaternion rotation = Quaternion.FromToRotation(Vector3.up, contactPoint.normal);
		// The explosion appears 0.5 units off the surface along the first contact's normal, with
		// its up axis aligned to that normal.
		Vector3 position = contactPoint.point + contactPoint.normal * 0.5f;
		Spawner.Spawn(this.explosion, position, rotation);
		this.Kill();
	}

	public virtual void Kill()
	{
		ParticleEmitter particleEmitter = (ParticleEmitter)this.GetComponentInChildren(typeof(ParticleEmitter));
		if (particleEmitter != null)
		{
			// Emission stops before despawn, and detachChildren lifts children off the missile
			// before Spawner.Destroy runs.
			particleEmitter.emit = false;
		}
		if (this.detachChildren)
		{
			this.t.DetachChildren();
		}
		Spawner.Destroy(this.gameObject);
	}

	public virtual void FixedUpdate()
	{
		if (this.target != null)
		{
			this.direction = this.rb.velocity.normalized;
			this.difference = this.target.position - this.t.position;
			// Removing the part of the offset along the velocity leaves only the sideways part, so
			// the force turns the missile without speeding it up. A sideways offset of 300 is
			// clamped to 100. At zero velocity the direction is zero and the whole offset is
			// applied.
			this.differencePerpendicular = this.difference - this.direction * Vector3.Dot(this.direction, this.difference);
			if (this.differencePerpendicular.magnitude > this.maxCorneringForce)
			{
				this.differencePerpendicular = this.differencePerpendicular.normalized * this.maxCorneringForce;
			}
			this.rb.AddForce(this.differencePerpendicular);
		}
	}
}
