/*
 * Trigger that completes the level when a Player enters, but only once every goal enabled on the
 * player's level state machine is met; otherwise it shows a message and stays usable.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Level/Level Completed")]
public class LevelCompleted : MonoBehaviour
{
	public AudioClip sound;

	/// <summary>
	/// Set only after all checks pass, so a failed attempt lets the player re-enter and retry,
	/// while later entries after success are ignored.
	/// </summary>
	bool used = false;

	IEnumerator OnTriggerEnter( Collider col )
	{
		Player player = col.GetComponent<Player>();
		if( used || !player ) yield break;

		if( player.levelStateMachine.needToKillAllEnemies )
			if( GameStatus.enemiesOnLevel!=GameStatus.enemiesKilled || GameStatus.bossesOnLevel!=GameStatus.bossesKilled )
		{
			player.InfoText( "Not all enemies were killed yet" );
			yield break;
		}

		if( player.levelStateMachine.needToFindAllItems && GameStatus.itemsFound!=GameStatus.itemsOnLevel )
		{
			player.InfoText( "Not all items were found yet" );
			yield break;
		}

		if( player.levelStateMachine.needToOpenAllDoors )
			if( player.firstKeyUsed==false || player.secondKeyUsed==false || player.thirdKeyUsed==false )
		{
			player.InfoText( "Not all doors were opened yet" );
			yield break;
		}

		if( player.levelStateMachine.needToDestroyObjects && !player.levelStateMachine.CheckObjects() )
		{
			player.InfoText( "Not all required objects were destroyed yet" );
			yield break;
		}

		used = true;

		if( sound ) AudioSource.PlayClipAtPoint( sound, transform.position );

		// Waiting the clip's length delays the completion call until this object's animation has
		// finished playing.
		if( GetComponent<Animation>() && GetComponent<Animation>().clip ) {
			GetComponent<Animation>().Play();
			yield return new WaitForSeconds( GetComponent<Animation>().clip.length );
		}

		player.LevelCompleted();
	}
}
