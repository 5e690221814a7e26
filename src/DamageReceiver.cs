/*
 * Damage for objects that are not characters (bombs, barrels, machines, sentry guns). ApplyDamage
 * takes hit points and detonates at 0; DelayedDetonate (sent by Bomb) detonates after
 * detonationDelay; Detonate counts the kill into GameStatus as CharacterDamage does, spawns the
 * explosion and the dead replacement and removes the object through Spawner.Destroy. hitPoints ends
 * at 0 or less, which the respawners read as dead. OnEnable restores full hit points.
 */
using System;

[Serializable]
public class DamageReceiver : UnityEngine.MonoBehaviour
{
	public float maximumHitPoints = 100f;
	public float hitPoints = 100f;
	public float detonationDelay = 0f;
	public UnityEngine.Transform explosion;
	public UnityEngine.Transform deadReplacement;
	public bool isEnemy = false;
	public bool isBoss = false;
	private bool isDead;
	
	public virtual void OnEnable()
	{
		hitPoints = maximumHitPoints;
		isDead = false;
	}
	
	public virtual void ApplyDamage(float damage)
	{
		if (hitPoints <= 0 || isDead)
		{
			return;
		}
		hitPoints -= damage;
		if (!(hitPoints > 0))
		{
			Detonate();
		}
	}
	
	public virtual System.Collections.IEnumerator DelayedDetonate()
	{
		if (detonationDelay > 0)
		{
			yield return new UnityEngine.WaitForSeconds(detonationDelay);
		}
		Detonate();
	}
	
	public virtual void Detonate()
	{
		if (isDead)
		{
			return;
		}
		isDead = true;
		if (hitPoints > 0)
		{
			hitPoints = 0;
		}
		if (isEnemy)
		{
			GameStatus.enemiesKilled = GameStatus.enemiesKilled + 1;
		}
		if (isBoss)
		{
			GameStatus.bossesKilled = GameStatus.bossesKilled + 1;
		}
		UnityEngine.Transform t = this.transform;
		if (explosion != null)
		{
			Spawner.Spawn(explosion.gameObject, t.position, t.rotation);
		}
		if (deadReplacement != null)
		{
			Spawner.Spawn(deadReplacement.gameObject, t.position, t.rotation);
		}
		Spawner.Destroy(this.gameObject);
	}
}
