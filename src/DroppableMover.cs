/*
 * Moves a dropped object after it is spawned. Bounce carries it along the given vector in a rising
 * arc and lets it fall from there, with gravity, onto the first solid ground a downward ray finds, or
 * back to its start height when there is none. busy stays true until it lies still, so a Pickup on
 * the same object waits for it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DroppableMover : MonoBehaviour
{
	[HideInInspector]
	public bool busy;

	public virtual void Bounce(Vector3 bounce)
	{
		StopAllCoroutines();
		StartCoroutine(Fly(bounce));
	}

	// Coroutines end when the object is deactivated (Spawner's cache), so nothing is left moving.
	public virtual void OnDisable()
	{
		busy = false;
	}

	public virtual IEnumerator Fly(Vector3 bounce)
	{
		busy = true;
		Transform t = transform;
		Vector3 start = t.position;
		float gravity = Mathf.Max(-Physics.gravity.y, 0.01f);
		float rise = Mathf.Max(bounce.y, 0f);
		Vector3 across = new Vector3(bounce.x, 0f, bounce.z);

		// Up along the vector, slowing as a thrown object does; the top is reached after riseTime.
		float riseTime = Mathf.Max(Mathf.Sqrt(2f * rise / gravity), 0.1f);
		float time = 0f;
		while (time < riseTime)
		{
			time = Mathf.Min(time + Time.deltaTime, riseTime);
			float k = time / riseTime;
			t.position = start + across * k + Vector3.up * (rise * (1f - (1f - k) * (1f - k)));
			yield return null;
		}

		// Then down to the ground below the top.
		float restY = Mathf.Min(RestHeight(t.position, start.y), t.position.y);
		float speed = 0f;
		while (t.position.y > restY)
		{
			speed += gravity * Time.deltaTime;
			Vector3 p = t.position;
			p.y = Mathf.Max(p.y - speed * Time.deltaTime, restY);
			t.position = p;
			yield return null;
		}
		busy = false;
	}

	// The height at which the object's collider rests on the nearest solid surface below from.
	float RestHeight(Vector3 from, float fallback)
	{
		float bottom = collider != null ? from.y - collider.bounds.min.y : 0f;
		float nearest = Mathf.Infinity;
		float height = fallback;
		foreach (RaycastHit hit in Physics.RaycastAll(from, Vector3.down))
		{
			Collider c = hit.collider;
			if (c.isTrigger || c is CharacterController || c.gameObject == gameObject)
				continue;
			if (hit.distance < nearest)
			{
				nearest = hit.distance;
				height = hit.point.y + bottom;
			}
		}
		return height;
	}
}
