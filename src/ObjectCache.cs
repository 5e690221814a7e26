/*
 * One pool of Spawner: cacheSize inactive copies of prefab, made by Initialize when the Spawner
 * wakes. GetNextObjectInCache hands out the copies in turn, skipping those still in use; when all
 * are in use it takes back the next one anyway (deactivated first, so Spawner's activation
 * enables it afresh). A copy destroyed outright is replaced by a new one.
 */
using UnityEngine;

[System.Serializable]
public class ObjectCache
{
	public GameObject prefab;
	public int cacheSize = 10;
	
	private GameObject[] objects;
	private int next;
	
	public void Initialize()
	{
		objects = new GameObject[(prefab != null && cacheSize > 0) ? cacheSize : 0];
		for (int i = 0; i < objects.Length; i++)
			objects[i] = MakeCopy();
		next = 0;
	}
	
	public GameObject GetNextObjectInCache()
	{
		if (objects == null || objects.Length == 0)
			return MakeCopy(); //Nothing to pool: a plain copy, inactive like the others.
		int found = -1;
		for (int n = 0; n < objects.Length && found < 0; n++)
		{
			int i = (next + n) % objects.Length;
			if (objects[i] == null)
				objects[i] = MakeCopy();
			if (!objects[i].active)
				found = i;
		}
		if (found < 0)
		{
			//All in use: reuse the oldest handed out.
			found = next;
			Spawner.Destroy(objects[found]);
		}
		next = (found + 1) % objects.Length;
		return objects[found];
	}
	
	GameObject MakeCopy()
	{
		GameObject copy = Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation) as GameObject;
		copy.SetActiveRecursively(false);
		return copy;
	}
}
