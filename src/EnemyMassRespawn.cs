/*
 * Spawns a wave of enemies at random respawn points while the player is within spawnRange and the
 * chosen unlock condition holds, and applies optional combat overrides to each one. Update starts
 * Respawn, which spawns one enemy per pass and paces the rest. Each spawn is recorded in a list
 * that HideEnemies scans every second to deactivate enemies far from the main camera and to
 * reactivate living ones that come back within range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Enemy Mass Respawn")]
public class EnemyMassRespawn : MonoBehaviour 
{
	/// <summary>
	/// Selects which player progress condition Update checks before spawning; ItemFound compares
	/// GameStatus.itemsFound against foundItemNumber.
	/// </summary>
	public SpawnIf respawnType = SpawnIf.AllCases;
	public int foundItemNumber = 1;
	public float spawnRange = 50, deleteRange = 200;
	public string gizmoName;
	public GameObject enemyPrefab, respawnEffect;
	public AudioClip respawnSound;
	public GameObject[] respawnPoint;
	
	public float respawnDelayMin, respawnDelayMax;
	/// <summary>
	/// numberOfEnemies caps the total spawned over this object's life, and startRateEnemies sets
	/// how long the early waits stretch (see Respawn).
	/// </summary>
	public int numberOfEnemies = 12, startRateEnemies = 6;
	public float respawnRate = 3;
	
	public bool selectEnemyWeapon = true;
	public int weaponIndex;
	
	/// <summary>
	/// Each setX flag decides whether the value after it overrides the spawned AI's own setting.
	/// </summary>
	public bool setSightRange;
	public float sightRange = 40;
	public bool setAttackRange;
	public float attackRange = 50;
	public bool setRetreat;
	public float retreatProbability = 0.2f;
	public bool setShootRange;
	public float shootRange = 30;
	
	public bool setBurstIntervalMin;
	public float burstIntervalMin = 0.5f;
	public bool setBurstIntervalMax;
	public float burstIntervalMax = 1;
	public bool setBurstTimeMin;
	public float burstTimeMin = 0.05f;
	public bool setBurstTimeMax;
	public float burstTimeMax = 0.3f;
	public bool setShoot;
	public bool shootEnemies = true;
	public bool setMove;
	public bool moveTowardsEnemies = true;
	public bool setSearch;
	public bool searchForEnemies = true;
	public string[] waypointsGroupName = new string[]{"Shared"};
	
	private Transform target;
	private Player player;
	/// <summary>
	/// doRespawn is false while a Respawn coroutine waits between spawns. resume turns on once the
	/// player has come within spawnRange and lets HideEnemies act.
	/// </summary>
	private bool doRespawn = true, resume;
	private float updateInterval = 1;
	private int respawnedEnemies;
	private List<GameObject> spawned = new List<GameObject>();
	private int waypointsGroupIndex;
	
	public virtual void Start ()
	{
		target = GameObject.FindWithTag("Player").transform;
		player = (Player) FindObjectOfType(typeof(Player));
		
		// One waypoint group is picked per spawner, so all of its enemies share that group.
		waypointsGroupIndex = Random.Range(0, waypointsGroupName.Length);
		// A random first delay spreads the scans of several spawners across the interval.
		float dt = Random.Range(0, updateInterval);
		InvokeRepeating("HideEnemies", dt, updateInterval);
	}
	
	public virtual void Update ()
	{
		bool cond = true;
		
		float distance = Vector3.Distance(transform.position, target.position);
		// This check runs every frame while the player is in range, so a new Respawn coroutine may
		// start each frame; doRespawn and the enemy cap bound what those coroutines spawn.
		if(distance < spawnRange)
		{
			switch(respawnType)
			{
				case SpawnIf.AllCases:
				StartCoroutine(Respawn());
				break;
			
				case SpawnIf.PlayerHasFirstKey:
				if(player.hasFirstKey == cond)	StartCoroutine(Respawn());
				break;
				
				case SpawnIf.PlayerUsedFirstKey:
				if(player.firstKeyUsed == cond)	StartCoroutine(Respawn());
				break;
				
				case SpawnIf.PlayerHasSecondKey:
				if(player.hasSecondKey == cond)	StartCoroutine(Respawn());
				break;
				
				case SpawnIf.PlayerUsedSecondKey:
				if(player.secondKeyUsed == cond)	StartCoroutine(Respawn());
				break;
				
				case SpawnIf.PlayerHasThirdKey:
				if(player.hasThirdKey == cond)	StartCoroutine(Respawn());
				break;
				
				case SpawnIf.PlayerUsedThirdKey:
				if(player.thirdKeyUsed == cond)	StartCoroutine(Respawn());
				break;
				
				case SpawnIf.ItemFound:
				if(GameStatus.itemsFound == foundItemNumber)	StartCoroutine(Respawn());
				break;
			}
			
			// Set even when the condition fails, so hiding begins as soon as the player has been
			// near.
			resume = true;
		}
	}
	
	public virtual void HideEnemies ()
	{
		if(resume)
			for(int i = 0; i < spawned.Count; i++)
				if(spawned[i] != null)
				{
					CharacterDamage cd = spawned[i].GetComponent<CharacterDamage>();
					DamageReceiver dr = spawned[i].GetComponent<DamageReceiver>();
					
					// Distance is measured from the main camera, not from this spawner.
					if(Vector3.Distance(spawned[i].transform.position, Camera.main.transform.position) > deleteRange)
					{
						if(spawned[i].active)
							spawned[i].SetActiveRecursively(false);
					}
					else if(!spawned[i].active)
					{
						// Enemies are reactivated only while they have hit points left, and dead
						// ones are dropped from the list. Weapon selection is broadcast again
						// after reactivation.
						if(cd != null)
							if(cd.hitPoints > 0)
							{
								spawned[i].SetActiveRecursively(true);
								spawned[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
							}
							else
								spawned.RemoveAt(i--);
						else if(dr != null)
							if(dr.hitPoints > 0)
							{
								spawned[i].SetActiveRecursively(true);
								spawned[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
							}
							else
								spawned.RemoveAt(i--);
						else
							spawned[i].SetActiveRecursively(true);
					}
				}
	}
	
	public virtual IEnumerator Respawn ()
	{
		// The random start delay applies only before the first enemy.
		if(respawnedEnemies ==  0)
			yield return new WaitForSeconds(Random.Range(respawnDelayMin, respawnDelayMax));
		
		// A coroutine that reaches this loop while doRespawn is false skips it and ends.
		while(doRespawn)
		{
			if(numberOfEnemies <= respawnedEnemies)
			{
				break;
			}
			
			// Each spawn picks any respawn point at random, and repeats are allowed.
			GameObject point = respawnPoint[Random.Range(0, respawnPoint.Length)];
			GameObject enemy = Spawner.Spawn(enemyPrefab, point.transform.position, point.transform.rotation);
			spawned.Add(enemy);
			respawnedEnemies++;
			
			SetParams(enemy);
			
			if(respawnEffect != null)
				Spawner.Spawn(respawnEffect, point.transform.position, point.transform.rotation);
			if(respawnSound != null)
				AudioSource.PlayClipAtPoint(respawnSound, point.transform.position);
			
			doRespawn = false;
			
			// Early waits grow with how far the count is below startRateEnemies. With respawnRate
			// 3 and startRateEnemies 6, the wait after the first enemy is 3×5 = 15 s, the wait
			// after the fifth is 3 s, and from the sixth on the wait is a flat 3 s.
			if(respawnedEnemies < startRateEnemies)
				yield return new WaitForSeconds(respawnRate*(startRateEnemies - respawnedEnemies));
			else
				yield return new WaitForSeconds(respawnRate);
			
			doRespawn = true;
	    }
	}
	
	/// <summary>
	/// Only the first AI component found receives the settings, checked in the order FriendlyAI,
	/// EnemyAI, AnimalAI, SentryGun. The waypoint group is always assigned except for sentry guns,
	/// which take only the attack range.
	/// </summary>
	public virtual void SetParams (GameObject enemy)
	{
		// The message goes to every child with DontRequireReceiver, so objects without
		// SelectWeapon are skipped.
		if(selectEnemyWeapon)
			enemy.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
				
		FriendlyAI fAI = enemy.GetComponent<FriendlyAI>();
		EnemyAI eAI = enemy.GetComponent<EnemyAI>();
		AnimalAI aAI = enemy.GetComponent<AnimalAI>();
		SentryGun sG = enemy.GetComponent<SentryGun>();
		
		if(fAI != null)
		{
			if(setAttackRange)	fAI.attackRange = attackRange;
			if(setShootRange)	fAI.shootRange = shootRange;
			if(setBurstIntervalMin)	fAI.burstIntervalMin = burstIntervalMin;
			if(setBurstIntervalMax)	fAI.burstIntervalMax = burstIntervalMax;
			if(setBurstTimeMin)	fAI.burstTimeMin = burstTimeMin;
			if(setBurstTimeMax)	fAI.burstTimeMax = burstTimeMax;
			if(setShoot)	fAI.shootEnemies = shootEnemies;
			if(setMove)	fAI.moveTowardsEnemies = moveTowardsEnemies;
			if(setSearch)	fAI.searchForEnemies = searchForEnemies;
			fAI.waypointsGroupName = waypointsGroupName[waypointsGroupIndex];
		}
		else if(eAI != null)
		{
			if(setAttackRange)	eAI.attackRange = attackRange;
			if(setShootRange)	eAI.shootRange = shootRange;
			if(setBurstIntervalMin)	eAI.burstIntervalMin = burstIntervalMin;
			if(setBurstIntervalMax)	eAI.burstIntervalMax = burstIntervalMax;
			if(setBurstTimeMin)	eAI.burstTimeMin = burstTimeMin;
			if(setBurstTimeMax)	eAI.burstTimeMax = burstTimeMax;
			if(setShoot)	eAI.shootEnemies = shootEnemies;
			if(setMove)	eAI.moveTowardsEnemies = moveTowardsEnemies;
			if(setSearch)	eAI.searchForEnemies = searchForEnemies;
			eAI.waypointsGroupName = waypointsGroupName[waypointsGroupIndex];
		}
		else if(aAI != null)
		{	
			if(setSightRange)	aAI.sightRange = sightRange;
			if(setAttackRange)	aAI.attackRange = attackRange;
			if(setRetreat)	aAI.retreatProbability = retreatProbability;
			aAI.waypointsGroupName = waypointsGroupName[waypointsGroupIndex];
		}
		else if(sG != null)
			if(setAttackRange)	sG.attackRange = attackRange;
	}
	
	/// <summary>
	/// Draws an icon named gizmoName with a .psd extension at the spawner, and selecting the
	/// spawner also shows the spawnRange sphere.
	/// </summary>
	public virtual void OnDrawGizmos ()
	{
		Gizmos.color = new Color(1, 1, 1, 1);
		Gizmos.DrawIcon(transform.position, gizmoName + ".psd");
	}
	
	public virtual void OnDrawGizmosSelected ()
	{
		Gizmos.color = new Color(0, 1, 1);
		Gizmos.DrawWireSphere (transform.position, spawnRange);
	}
}
