/*
 * Routes object creation and removal through a pooled cache when one holds the prefab, and through
 * plain instantiate and destroy otherwise. Awake registers the static instance and initializes
 * every cache. Until Awake has run, Spawn and Destroy fall back to normal instantiation and
 * destruction.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Spawner : MonoBehaviour
{
	public  static Spawner spawner;
	public  ObjectCache[] caches;
	
	// You should not edit this
	public  Hashtable activeCachedObjects;
	
	public void Awake () {
		spawner = this;
		int cacheArraySize = 0;
		// Sums the cache sizes so the tracking table starts with room for every pooled object.
		for(int i = 0; i < caches.Length; i++)
		{
			caches[i].Initialize();
			cacheArraySize += caches[i].cacheSize;
		}
		//does not use more memory than needed
		activeCachedObjects = new Hashtable(cacheArraySize);
	}
	
	public static GameObject Spawn (GameObject prefab, Vector3 position, Quaternion rotation){

		ObjectCache cache = null;
		if(spawner) //look for the cache
		{
			// There is no break, so if several caches share a prefab the last match is used.
			for (int i = 0; i < spawner.caches.Length; i++) {
				if(spawner.caches[i].prefab == prefab) 
					cache = spawner.caches[i];
			}
		}
		
		if(cache == null)
		// no cache, so spawn prefab normally
		{
			return Instantiate(prefab, position, rotation) as GameObject;
		}
		else 
		{
			GameObject newGo = cache.GetNextObjectInCache();
			newGo.transform.position = position;
			newGo.transform.rotation = rotation;
			newGo.SetActiveRecursively(true);
			// Recording the object here is what makes Destroy deactivate it instead of destroying
			// it.
			spawner.activeCachedObjects[newGo] = true;
			return newGo;
		}
		
	}
	
	public static void Destroy (GameObject objectToDestroy)
	{
		// A pooled object is only deactivated and flagged false, and its key stays in the table,
		// so it is deactivated again on any later call. Object.Destroy must be qualified because
		// the bare name here means this static method.
		if(spawner && spawner.activeCachedObjects.ContainsKey(objectToDestroy))
		{
			objectToDestroy.SetActiveRecursively(false);
			spawner.activeCachedObjects[objectToDestroy] = false;
		}
		else
			Object.Destroy(objectToDestroy);
	}
	
}
