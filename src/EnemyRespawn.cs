using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/Level/Enemy Respawn")]


public class EnemyRespawn : MonoBehaviour
{
	// Enemy Respawn component will spawn enemies if the player is within spawnZone area.
	// Respawn can be set to "conditional", so that enemies will be spawned only if the player satisfies certain conditions.
	// For example if you spawn certain enemies upon a key pickup, set the RespawnIf flag to one of the "Player had X key"
	// "Player used X key" conditions, and the enemies will be spawned only if the player found/used that key.

	public RespawnIf respawnType = RespawnIf.AllCases;
	public int foundItemNumber = 1;
	// If one time respawn is enabled, enemies will only spawn once.
	public bool oneTimeRespawn = true;

	// Spawn Range defines the distance from the player within which the group of enemies will spawn.
	public float spawnRange = 50;

	// Delete Range is used to save system resources. It defines the distance from the camera in which
	// the enemies in the group will disabled. They will stay alive but not updated, saving system resource
	// and making the game faster.
	// Setting deleteRange the same or a little bit higher than the camera far-clip plane, you virtually
	// kill the enemies off screen.
	public float deleteRange = 200;
	// This is the name of the gameObject the gizmo icon will be attached to in the Hierarchy view.
	public string gizmoName;

	// For each enemy entry, set the enemy prefab.
	public GameObject enemyPrefab;
	// Respawn (Spawn) effects and sounds are optional.
	public GameObject respawnEffect;
	public AudioClip respawnSound;

	public GameObject respawnPoint;
	public float respawnDelayMin;
    public float respawnDelayMax;

	// Number of enemies is only used when spawnInGrid is disabled.
	public int numberOfEnemies = 1;
	// Distance from the center of the spawn point to each newly spawned enemy.
	public float radius = 5;




	public bool spawnInGrid;
	public int gridX = 3;
	public int gridY = 2;
	public float spacing = 5;







	// Enemy AI script parameters.
	// All the enemy default parameters are set to default AI parameters.
	// If some of the options are disabled, the enemies will use their default parameters.
	// Actually, in this way you can assemble groups of enemies with different parameters,
	// for example sniper snipers wait in attack range, others prefer to approach player.
	// Or enable certain options only in your boss battle...

	// Set respawn enemies weapon at initialization.
	public bool selectEnemyWeapon = true;
	public int weaponIndex;

	public bool setSightRange;
	public float sightRange = 40;

	// Attack range is applied to all type of enemies.
	public bool setAttackRange;
	public float attackRange = 50;

	// Retreat - Only for animals.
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
	public string [] waypointsGroupName = {"Shared"};

	private Transform target;
	private Player player;
	private bool wasOutside = true;

	private float updateInterval = 1;




		private List<GameObject> spawned = new List<GameObject>();
		private int waypointsGroupIndex;



	public virtual void Start()
	{
		target = GameObject.FindWithTag("Player").transform;
		player = (Player)FindObjectOfType(typeof(Player));

		waypointsGroupIndex = UnityEngine.Random.Range(0, waypointsGroupName.Length);

		var interval = UnityEngine.Random.Range(0, updateInterval);
		InvokeRepeating("HideEnemies", interval, updateInterval);
	}
	
	public virtual void Update()
	{
		var enabled = true;

		// If player enters spawn range, spawn enemy group.
		var distance = Vector3.Distance(transform.position, target.position);
        if (distance < spawnRange)
        {
            if (wasOutside)
            {
				switch (respawnType)
				{
					case RespawnIf.AllCases:
						StartCoroutine( Respawn() );
						break;
					case RespawnIf.PlayerHasFirstKey:
						if (player.hasFirstKey == enabled)
							StartCoroutine( Respawn() );
						break;
					case RespawnIf.PlayerUsedFirstKey:
						if (player.firstKeyUsed == enabled)
							StartCoroutine( Respawn() );
						break;
					case RespawnIf.PlayerHasSecondKey:
						if (player.hasSecondKey == enabled)
							StartCoroutine( Respawn() );
						break;
					case RespawnIf.PlayerUsedSecondKey:
						if (player.secondKeyUsed == enabled)
							StartCoroutine( Respawn() );
						break;
					case RespawnIf.PlayerHasThirdKey:
						if (player.hasThirdKey == enabled)
							StartCoroutine( Respawn() );
						break;
					case RespawnIf.PlayerUsedThirdKey:
						if (player.thirdKeyUsed == enabled)
							StartCoroutine( Respawn() );
						break;
					case RespawnIf.ItemFound:
						if (GameStatus.itemsFound == foundItemNumber)
							StartCoroutine( Respawn() );
						break;
				}
			}
			// If one time respawn is disabled, check if all the enemies are dead, in order to respawn new set of enemies.
			else if (!oneTimeRespawn)
			{
				IsAnyoneAlive();
			}
		}
	}
	
	public virtual void IsAnyoneAlive()
	{
		var alive = new List<GameObject>();
		foreach (GameObject enemy in spawned)
		{
			if (enemy != null)
			{
				var characterDamage = enemy.GetComponent<CharacterDamage>();
				var damageReceiver = enemy.GetComponent<DamageReceiver>();
				if (characterDamage != null && characterDamage.hitPoints > 0 
				 || damageReceiver != null && damageReceiver.hitPoints > 0
				 || characterDamage == null && damageReceiver == null)
				{
					alive.Add(enemy);
				}
			}
		}
		if (alive.Count == 0 && spawned.Count != 0)
		{
			spawned.Clear();
			wasOutside = true;
		}
	}

	// Hide outside camera view enemies to save processor time.
	public virtual void HideEnemies()
	{
		if (spawned.Count > 0)
		{
			for (var i = 0; i < spawned.Count; ++i)
			{
				if (spawned[i] != null)
				{
					var characterDamage = spawned[i].GetComponent<CharacterDamage>();
					var damageReceiver = spawned[i].GetComponent<DamageReceiver>();
					// Disable enemies outside a certain distance from the Main Camera.
					if (Vector3.Distance(spawned[i].transform.position, Camera.main.transform.position) > deleteRange)
					{
						if (spawned[i].active)
						{
							spawned[i].SetActiveRecursively(false);
						}
					}
					else if (!spawned[i].active)
					{
						if (characterDamage != null)
						{
							if (characterDamage.hitPoints > 0)
							{
								spawned[i].SetActiveRecursively(true);
								spawned[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
							}
							else
								spawned.RemoveAt(i--);
						}
						else if (damageReceiver != null)
						{
							if (damageReceiver.hitPoints > 0)
							{
								spawned[i].SetActiveRecursively(true);
								spawned[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
							}
							else
								spawned.RemoveAt(i--);
						}
						else
						{
							spawned[i].SetActiveRecursively(true);
						}
					}	
				}
			}
		}
	}

	public virtual IEnumerator Respawn()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(respawnDelayMin, respawnDelayMax));

		if (!wasOutside) yield break;

		if (!spawnInGrid)
		{
			for (var i = 0; i < numberOfEnemies; ++i)
			{
				var angle = i * Mathf.PI * 2 / numberOfEnemies;
				var pos = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * radius;
				var newpos = pos + respawnPoint.transform.position;
				var radiusEnemy = Spawner.Spawn(enemyPrefab, newpos, respawnPoint.transform.rotation);
				spawned.Add(radiusEnemy);
				SetParams(radiusEnemy);

				if (respawnEffect != null)
					Spawner.Spawn(respawnEffect, newpos, respawnPoint.transform.rotation);
				if (respawnSound != null)
					AudioSource.PlayClipAtPoint(respawnSound, newpos);
			}
		}



		else
		{
			for (var z = 0; z < gridY; ++z)
			{
				for (var x = 0; x < gridX; ++x)
				{
					var gridpos = new Vector3(x, 0, z) * spacing;
					var newgridpos = gridpos + respawnPoint.transform.position;
					var gridEnemy = Spawner.Spawn(enemyPrefab, newgridpos, Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.up));
					spawned.Add(gridEnemy);
					SetParams(gridEnemy);

					if (respawnEffect != null)
						Spawner.Spawn(respawnEffect, newgridpos, respawnPoint.transform.rotation);
					if (respawnSound != null)
						AudioSource.PlayClipAtPoint(respawnSound, newgridpos);
				}
			}
		}


		wasOutside = false;
	}

	public virtual void SetParams(GameObject enemy)
	{
		if (selectEnemyWeapon)
			enemy.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);

		// Since all the enemies are different we've to find and distinguish AI types here.
		var friendlyAI = enemy.GetComponent<FriendlyAI>();
		var enemyAI = enemy.GetComponent<EnemyAI>();
		var animalAI = enemy.GetComponent<AnimalAI>();
		var sentryGun = enemy.GetComponent<SentryGun>();

		// Set values different for each enemy AI.
		if (friendlyAI != null)
		{
			if (setAttackRange) friendlyAI.attackRange = attackRange;
			if (setShootRange) friendlyAI.shootRange = shootRange;
			if (setBurstIntervalMin) friendlyAI.burstIntervalMin = burstIntervalMin;
			if (setBurstIntervalMax) friendlyAI.burstIntervalMax = burstIntervalMax;
			if (setBurstTimeMin) friendlyAI.burstTimeMin = burstTimeMin;
			if (setBurstTimeMax) friendlyAI.burstTimeMax = burstTimeMax;
			if (setShoot) friendlyAI.shootEnemies = shootEnemies;
			if (setMove) friendlyAI.moveTowardsEnemies = moveTowardsEnemies;
			if (setSearch) friendlyAI.searchForEnemies = searchForEnemies;
			friendlyAI.waypointsGroupName = waypointsGroupName[waypointsGroupIndex];
			
			return;
		}
		if (enemyAI != null)
		{
			if (setAttackRange) enemyAI.attackRange = attackRange;
			if (setShootRange) enemyAI.shootRange = shootRange;
			if (setBurstIntervalMin) enemyAI.burstIntervalMin = burstIntervalMin;
			if (setBurstIntervalMax) enemyAI.burstIntervalMax = burstIntervalMax;
			if (setBurstTimeMin) enemyAI.burstTimeMin = burstTimeMin;
			if (setBurstTimeMax) enemyAI.burstTimeMax = burstTimeMax;
			if (setShoot) enemyAI.shootEnemies = shootEnemies;
			if (setMove) enemyAI.moveTowardsEnemies = moveTowardsEnemies;
			if (setSearch) enemyAI.searchForEnemies = searchForEnemies;
			enemyAI.waypointsGroupName = waypointsGroupName[waypointsGroupIndex];

			return;
		}
		if (animalAI != null)
		{
			if (setSightRange) animalAI.sightRange = sightRange;
			if (setAttackRange) animalAI.attackRange = attackRange;
			if (setRetreat) animalAI.retreatProbability = retreatProbability;
			animalAI.waypointsGroupName = waypointsGroupName[waypointsGroupIndex];

			return;
		}
		if (sentryGun != null)
		{
			if (setAttackRange) sentryGun.attackRange = attackRange;

			return;
		}
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 1, 1, 1);
		Gizmos.DrawIcon(transform.position, gizmoName + ".psd");
	}

	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0, 1, 1, 1);
		Gizmos.DrawWireSphere(transform.position, spawnRange);
	}
}
