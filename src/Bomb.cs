/*
 * Runs a bomb that the player arms or disarms, depending on bombType, by pressing Action or
 * walking into its trigger while the bomb can see them. Start caches the player's components and
 * hides an unarmed bomb's mesh and beam. Update shows the ghost mesh while the player is near and
 * visible; once the bomb is activated, Update either counts down or casts a forward tripwire ray.
 * The Deactivate coroutine walks the player to the bomb, waits, then flips bombType, so a reusable
 * bomb alternates between armed and unarmed. The busy flag stops two interactions from
 * overlapping.
 */
using System;

[Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Enemy/Bomb")]
[UnityEngine.RequireComponent(typeof(DamageReceiver))]
public class Bomb : UnityEngine.MonoBehaviour
{
	public BombType bombType = BombType.DeactivateBomb;
	public UnityEngine.Material[] ghostMaterial;
	public float ghostDistance = 4f;
	public float actionDistance = 1.5f;
	public float activateTime = 2f;
	public UnityEngine.AudioClip activatedSound;
	public float deactivateTime = 5f;
	public float detonatorLength = 10f;
	public UnityEngine.LayerMask detonatorLayerMask;
	public bool isTimedBomb = false;
	public float timeToDetonate = 15f;
	public UnityEngine.AudioClip counterSound;
	public bool oneTimeUse = true;
	private UnityEngine.Transform t;
	private UnityEngine.MeshRenderer r;
	private UnityEngine.LineRenderer lr;
	private UnityEngine.Transform target;
	private UnityEngine.Transform currTarget;
	private Player player;
	private FPSAnimation fpsAnim;
	private TPSAnimation tpsAnim;
	private HeadLookController headLookControl;
	private UnityEngine.Material[] originalMat;
	private UnityEngine.RaycastHit hit;
	private bool busy = false;
	private bool activated = false;
	private float detonateTimer;
	
	public virtual void Start()
	{
		t = this.transform;
		r = this.GetComponentInChildren<UnityEngine.MeshRenderer>();
		lr = this.GetComponentInChildren<UnityEngine.LineRenderer>();
		target = UnityEngine.GameObject.FindWithTag("Player").transform;
		player = ((Player)UnityEngine.Object.FindObjectOfType(typeof(Player)));
		fpsAnim = player.GetComponent<FPSAnimation>();
		tpsAnim = player.GetComponent<TPSAnimation>();
		headLookControl = player.GetComponent<HeadLookController>();
		// Saved before any ghost swap so arming can restore the real look.
		originalMat = r.sharedMaterials;
		if (lr != null)
		{
			// Puts the beam's far point detonatorLength along forward, the same length the
			// tripwire raycast in Update uses.
			lr.SetPosition(1, UnityEngine.Vector3.forward * detonatorLength);
		}
		if (bombType == BombType.ActivateBomb)
		{
			if (ghostMaterial.Length != 0)
			{
				r.sharedMaterials = ghostMaterial;
			}
			r.enabled = false;
			if (lr != null)
			{
				lr.enabled = false;
			}
		}
		else
		{
			// A bomb that starts unarmed-to-disarm is live at once, and a timed one counts from
			// scene start.
			activated = true;
			detonateTimer = UnityEngine.Time.time + timeToDetonate;
		}
	}
	
	public virtual void Update()
	{
		// Fires whatever the distance; Deactivate itself exits unless CanSeeTarget passes.
		if (UnityEngine.Input.GetButtonDown("Action") && !(busy))
		{
			StartCoroutine_Auto(Deactivate());
		}
		if (bombType == BombType.ActivateBomb)
		{
			if (!(busy))
			{
				// Without ghost materials the renderer stays hidden as Start left it.
				if (ghostMaterial.Length != 0)
				{
					if (CanSeeTarget())
					{
						r.enabled = true;
					}
					else
					{
						r.enabled = false;
					}
				}
			}
		}
		else if (activated && isTimedBomb)
		{
			if (player != null)
			{
				// Shows remaining seconds to two places, e.g. detonateTimer 20 at time 12.3 gives
				// "7.70".
				player.InfoText("Time to detonate: " + (detonateTimer - UnityEngine.Time.time).ToString("f2"));
			}
			if (UnityEngine.Time.time >= detonateTimer)
			{
				if (player != null)
				{
					player.InfoText(string.Empty);
				}
				if (lr != null)
				{
					lr.enabled = false;
				}
				// If the player is mid-interaction, the head-look target saved in Deactivate is
				// put back.
				if (busy && headLookControl != null)
				{
					headLookControl.targetTransform = currTarget;
				}
				this.SendMessageUpwards("DelayedDetonate");
				// Clearing activated makes the detonation message go out once.
				activated = false;
			}
		}
		else if (activated && !isTimedBomb)
		{
			// Anything on detonatorLayerMask within detonatorLength straight ahead sets it off.
			if (UnityEngine.Physics.Raycast(t.position, t.forward, out hit, detonatorLength, detonatorLayerMask.value))
			{
				if (lr != null)
				{
					lr.enabled = false;
				}
				if (busy && headLookControl != null)
				{
					headLookControl.targetTransform = currTarget;
				}
				this.SendMessageUpwards("DelayedDetonate");
				activated = false;
			}
		}
	}
	
	public virtual void OnTriggerEnter(UnityEngine.Collider col)
	{
		Player p = col.GetComponent<Player>();
		// Only colliders carrying a Player start an interaction, and never while one runs.
		if (busy || p == null)
		{
			return;
		}
		StartCoroutine_Auto(Deactivate());
	}
	
	public virtual System.Collections.IEnumerator Deactivate()
	{
		// Leaving before busy is set means an out-of-range or blocked attempt changes nothing.
		if (!(CanSeeTarget()))
		{
			yield break;
		}
		busy = true;
		if (headLookControl != null)
		{
			currTarget = headLookControl.targetTransform;
			// The head turns to the bomb; the old target is kept in currTarget for restoring.
			headLookControl.targetTransform = t;
		}
		if (fpsAnim != null)
		{
			// Waits until the walk finishes; tpsAnim is used whenever fpsAnim is absent.
			yield return StartCoroutine(fpsAnim.MovePlayer(t.position, actionDistance));
		}
		else
		{
			yield return StartCoroutine(tpsAnim.MovePlayer(t.position, actionDistance));
		}
		if (player != null)
		{
			if (bombType == BombType.ActivateBomb)
			{
				player.SendMessage("DeactivateBomb", activateTime);
				player.InfoText("Activating bomb...");
			}
			else
			{
				player.SendMessage("DeactivateBomb", deactivateTime);
				player.InfoText("Deactivating bomb...");
			}
		}
		// Waits the same duration that was just sent to the player.
		yield return new UnityEngine.WaitForSeconds((bombType != BombType.ActivateBomb) ? deactivateTime : activateTime);
		if (headLookControl != null)
		{
			headLookControl.targetTransform = currTarget;
		}
		if (bombType == BombType.ActivateBomb)
		{
			if ((bool)this.audio && (bool)activatedSound)
			{
				this.audio.PlayOneShot(activatedSound);
			}
			r.sharedMaterials = originalMat;
			if (player != null)
			{
				player.InfoText("Bomb activated");
			}
			if (isTimedBomb)
			{
				if ((bool)this.audio && (bool)counterSound)
				{
					this.audio.clip = counterSound;
					this.audio.loop = true;
					this.audio.Play();
				}
				// The countdown restarts from the moment of arming.
				detonateTimer = UnityEngine.Time.time + timeToDetonate;
			}
			else
			{
				// A tripwire bomb gets a 1.5 second pause before its beam and raycast go live.
				yield return new UnityEngine.WaitForSeconds(1.5f);
			}
			if (lr != null)
			{
				lr.enabled = true;
			}
			activated = true;
			// Switching type makes the next interaction a disarm.
			bombType = BombType.DeactivateBomb;
		}
		else
		{
			if ((bool)this.audio)
			{
				// Stops the looping counter sound started on arming.
				this.audio.Stop();
			}
			activated = false;
			if (player != null)
			{
				player.InfoText("Bomb deactivated");
			}
			if (oneTimeUse)
			{
				Spawner.Destroy(this.gameObject);
			}
			else
			{
				if (ghostMaterial.Length != 0)
				{
					r.sharedMaterials = ghostMaterial;
				}
				r.enabled = false;
				if (lr != null)
				{
					lr.enabled = false;
				}
				// Back to the hidden ghost state, so the bomb can be armed again.
				bombType = BombType.ActivateBomb;
			}
		}
		busy = false;
	}
	
	public virtual bool CanSeeTarget()
	{
		UnityEngine.RaycastHit raycastHit = default(UnityEngine.RaycastHit);
		// Needs all three in order: within ghostDistance, a linecast hit, and that first hit being
		// the player's root, so a wall in between fails it.
		return UnityEngine.Vector3.Distance(t.position, target.position) <= ghostDistance && UnityEngine.Physics.Linecast(t.position, target.position, out raycastHit) && raycastHit.transform == target.root;
	}
	
	public virtual void OnDrawGizmosSelected()
	{
		UnityEngine.Gizmos.color = UnityEngine.Color.red;
		// Draws the tripwire ray in the editor for placing the bomb.
		UnityEngine.Vector3 direction = this.transform.TransformDirection(UnityEngine.Vector3.forward) * detonatorLength;
		UnityEngine.Gizmos.DrawRay(this.transform.position, direction);
	}
}
