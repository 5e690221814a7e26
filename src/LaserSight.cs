/*
 * Draws a laser line from this transform's forward to the first raycast hit, or to full range when
 * nothing is hit. The LaserSight button toggles it only when the root carries a Player. Drawing
 * happens in ThirdLateUpdate and is skipped while the line is off.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Laser Sight")]
[RequireComponent(typeof(LineRenderer))]
public class LaserSight : MonoBehaviour
{
	public float range = 50f;

	public LayerMask raycastMask = -1;

	private Transform t;

	private LineRenderer lr;

	private Player player;

	private Vector3 target;

	public virtual void Awake()
	{
		this.t = this.transform;
		this.lr = (LineRenderer)this.GetComponent(typeof(LineRenderer));
		this.player = (Player)this.t.root.GetComponent(typeof(Player));
		// One vertex sits at the emitter and one at the aim point.
		this.lr.SetVertexCount(2);
	}

	public virtual void Update()
	{
		if (this.player != null)
		{
			if (Input.GetButtonDown("LaserSight"))
			{
				this.lr.enabled = !this.lr.enabled;
			}
		}
	}

	public virtual void ThirdLateUpdate()
	{
		if (!this.lr.enabled)
		{
			return;
		}
		Vector3 direction = this.t.TransformDirection(Vector3.forward);
		RaycastHit hitInfo = default(RaycastHit);
		if (Physics.Raycast(this.t.position, direction, out hitInfo, this.range, this.raycastMask.value))
		{
			this.target = hitInfo.point;
		}
		else
		{
			// On a miss the beam ends exactly range units ahead.
			this.target = this.t.position + direction * this.range;
		}
		this.lr.SetPosition(0, this.t.position);
		this.lr.SetPosition(1, this.target);
	}
}
