/*
 * A collectible that acts while a Player stays inside its trigger. The effect depends on
 * pickupType: health, lives, items, access cards, score, or ammunition and weapons for a given
 * weapon slot. OnEnable rolls the amount once. ApplyPickup or PickupAmmo then consumes it and
 * marks the pickup used. PickupActions adds score, plays the sound and animation, and destroys the
 * object through Spawner when deleteAfterUse is set. A pickup that refuses is left unused, so it
 * is tried again on the next trigger step.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Pickup")]
public class Pickup : MonoBehaviour
 {
	public PickupType pickupType = PickupType.Health;
	public  bool isWeapon ;
	public  int amountMin = 10;
	public  int amountMax = 30;
	public  int score ;
	public AudioClip  sound ;
	public  bool deleteAfterUse ;
	private int  amount ;
	private int  currScore ;
	private bool  used ;
	private DroppableMover  mover ;
    public Pickup(){
    }
    public virtual void OnEnable (){
		// mover may be absent; OnTriggerStay only consults it when present.
		mover = (DroppableMover) GetComponent ( typeof(DroppableMover) );
		// The int overload of Random.Range excludes the maximum, so the defaults give 10 to 29.
		// Equal bounds give exactly amountMin.
		amount = Random.Range ( amountMin, amountMax );
		// currScore only gates the score award in PickupActions; PickupAmmo can zero it to
		// suppress scoring.
		currScore = score;
		used = false;
		// Weapon pickups start non-deleting; PickupAmmo turns deletion on only when the weapon
		// itself is actually taken.
		if ( isWeapon )
			deleteAfterUse = false;
	}
	
	public virtual void ApplyPickup ( Player player  ){
		// Each Ammo case maps directly to the weapon slot with the same number; slot 0 is treated
		// as having no clips.
		switch (  pickupType  ) {
			case PickupType.Ammo0 :
				{
					PickupAmmo ( player, 0 );
					break;
				}
			case PickupType.Ammo1 :
				{
					PickupAmmo ( player, 1 );
					break;
				}
			case PickupType.Ammo2 :
				{
					PickupAmmo ( player, 2 );
					break;
				}
			case PickupType.Ammo3 :
				{
					PickupAmmo ( player, 3 );
					break;
				}
			case PickupType.Ammo4 :
				{
					PickupAmmo ( player, 4 );
					break;
				}
			case PickupType.Ammo5 :
				{
					PickupAmmo ( player, 5 );
					break;
				}
			case PickupType.Ammo6 :
				{
					PickupAmmo ( player, 6 );
					break;
				}
			case PickupType.Ammo7 :
				{
					PickupAmmo ( player, 7 );
					break;
				}
			case PickupType.Ammo8 :
				{
					PickupAmmo ( player, 8 );
					break;
				}
			case PickupType.Ammo9 :
				{
					PickupAmmo ( player, 9 );
					break;
				}
			case PickupType.Ammo10 :
				{
					PickupAmmo ( player, 10 );
					break;
				}
			case PickupType.Health :
				{
					// Example: max 100, hp 40, amount 25 shows "Health + 25". The 60 missing
					// points are at least 50 and 25 is at least 10, so GetHealth is sent, and hp
					// becomes 65.
					if (  player.playerHealth.hitPoints < player.playerHealth.maximumHitPoints  ) {
						player.InfoText ( "Health + " + Mathf.Min ( amount, Mathf.Round ( player.playerHealth.maximumHitPoints - player.playerHealth.hitPoints ) ) );
						// GetHealth is sent only when the player is missing at least half of max
						// health and the amount is at least a tenth of max.
						if (  !( player.playerHealth.maximumHitPoints - player.playerHealth.hitPoints < player.playerHealth.maximumHitPoints * 0.5f )  &&  !( amount < player.playerHealth.maximumHitPoints * 0.1f )  )
							player.transform.SendMessage ( "GetHealth", SendMessageOptions.DontRequireReceiver );
						player.playerHealth.hitPoints += amount;
						player.playerHealth.hitPoints = Mathf.Min ( player.playerHealth.hitPoints, player.playerHealth.maximumHitPoints );
						used = true;
						StartCoroutine ( PickupActions () );
					}
					break;
				}
			case PickupType.Life :
				{
					// GetLife is sent only when the player had one life or fewer before the
					// addition.
					if (  player.playerHealth.lives <= 1  )
						player.transform.SendMessage ( "GetLife", SendMessageOptions.DontRequireReceiver );
					player.playerHealth.lives += amount;
					player.playerHealth.hitPoints = player.playerHealth.maximumHitPoints;
					player.InfoText ( "Lives + " + amount );
					used = true;
					StartCoroutine ( PickupActions () );
					break;
				}
			case PickupType.Item :
				{
					player.FoundItem ( amount );
					player.InfoText ( "Item found" );
					player.transform.SendMessage ( "GetItem", SendMessageOptions.DontRequireReceiver );
					used = true;
					StartCoroutine ( PickupActions () );
					break;
				}
			case PickupType.FirstKey :
				{
					// An already held card returns without setting used, so the card stays in the
					// level.
					if (  player.hasFirstKey  )
						return;
					player.InfoText ( "You\'ve got blue access card" );
					player.hasFirstKey = true;
					used = true;
					StartCoroutine ( PickupActions () );
					break;
				}
			case PickupType.SecondKey :
				{
					if (  player.hasSecondKey  )
						return;
					player.InfoText ( "You\'ve got yellow access card" );
					player.hasSecondKey = true;
					used = true;
					StartCoroutine ( PickupActions () );
					break;
				}
			case PickupType.ThirdKey :
				{
					if (  player.hasThirdKey  )
						return;
					player.InfoText ( "You\'ve got red access card" );
					player.hasThirdKey = true;
					used = true;
					StartCoroutine ( PickupActions () );
					break;
				}
			case PickupType.Score :
				{
					// The points themselves are added by PickupActions, which adds score whenever
					// currScore is positive.
					player.InfoText ( "Score + " + score );
					used = true;
					StartCoroutine ( PickupActions () );
					break;
				}
		}
	}
	
	public virtual void PickupAmmo ( Player player , int index  ){
		int localAmount = 0;
		bool isWeaponCurrentMax = false;
		// A slot other than 0 with no weapon object makes the pickup do nothing.
		if (  !( index == 0 )  &&  player.weapons[ index ].weapon == null  )
			return;
		// In single-weapon autoselect mode, a new weapon replaces the carried one instead of being
		// refused.
		bool isPickupablePrimary = player.maxCarriedWeapons == 1 && GameStatus.autoselectWeapon;
		bool isWeaponCarrying = player.GetWeaponsCount () >= player.maxCarriedWeapons;
		if (  index != 0  ) {
			// Example: 5 max clips and 3 held leaves room for 2, so amount 10 gives localAmount 2.
			localAmount = Mathf.Min ( amount, player.weapons[ index ].weaponMaxClips - player.weapons[ index ].weapon.clips );
			isWeaponCurrentMax = player.weapons[ index ].weapon.clips >= player.weapons[ index ].weaponMaxClips || localAmount == 0;
		}
		// Slot 0 has no ammo, so it is refused whenever the weapon can't be taken: already owned
		// in swap mode, or the carry limit is reached otherwise.
		if (  index == 0  &&  ( isPickupablePrimary ? player.weapons[ index ].hasWeapon : isWeaponCarrying )  ) {
			if (  isWeapon && !player.weapons[ index ].hasWeapon  )
				player.InfoText ( "Can\'t carry more weapons" );
			return;
		}
		// For other slots, a weapon pickup is refused only if it can neither give the weapon nor
		// add clips; an ammo pickup is refused when the clips are full.
		if (  index != 0  &&  ( isWeapon ? ( isPickupablePrimary ? player.weapons[ index ].hasWeapon : isWeaponCarrying ) && isWeaponCurrentMax : isWeaponCurrentMax )  ) {
			if (  isWeapon && !player.weapons[ index ].hasWeapon  )
				player.InfoText ( "Can\'t carry more weapons" );
			return;
		}
		if (  isWeapon && ( isPickupablePrimary ? !player.weapons[ index ].hasWeapon : !isWeaponCarrying && !player.weapons[ index ].hasWeapon )  ) {
			// When there is no ammo to report, currScore is zeroed, so taking the bare weapon
			// gives no score.
			if (  index == 0 || localAmount == 0  ) {
				currScore = 0;
				player.InfoText ( player.weapons[ index ].weaponName );
			}
			else {
				player.InfoText ( player.weapons[ index ].weaponName + " and " + localAmount + " " + player.weapons[ index ].ammoName );
			}
			if (  isPickupablePrimary  ) {
				// Swap mode at the carry limit drops a weapon first. If slot 0 is active and not
				// droppable, the downward loop ends on the lowest held slot from 1 up. Otherwise
				// the current weapon is dropped.
				if (  isWeaponCarrying  )
					if (  player.currentWeapon == 0 && player.weapons[ 0 ].droppableWeapon == null  ) {
						int dropIndex = player.weapons.Length - 1 ;
						int j = player.weapons.Length - 1 ;
						for (; j >= 1 ; j -= 1) if (  player.weapons[ j ].hasWeapon  ) {
							dropIndex = j;
						}
						player.Drop ( dropIndex, false );
					}
					else
						player.Drop ( player.currentWeapon, false );
			}
			player.ActivateWeapon ( index, true, false );
			if (  GameStatus.autoselectWeapon  ) {
				player.currentWeapon = player.FindPrimary ( index );
				player.BroadcastMessage ( "SelectCurrentWeapon", player.currentWeapon );
			}
			// Taking the weapon always removes the pickup, whatever isWeapon set in OnEnable.
			deleteAfterUse = true;
			StartCoroutine ( PickupActions () );
		}
		else if (  index != 0 && !isWeaponCurrentMax  ) {
			player.InfoText ( localAmount + " " + player.weapons[ index ].ammoName );
			// A weapon pickup stays unused after its ammo is taken, so its weapon can still be
			// collected later; its amount is zeroed below.
			if (  !isWeapon  )
				used = true;
			StartCoroutine ( PickupActions () );
		}
		if (  index != 0 && !isWeaponCurrentMax  ) {
			// Adding amount and then clamping gives the same result as adding localAmount. Zeroing
			// amount stops this pickup from adding clips again.
			player.weapons[ index ].weapon.clips += amount;
			player.weapons[ index ].weapon.clips = Mathf.Min ( player.weapons[ index ].weapon.clips, player.weapons[ index ].weaponMaxClips );
			amount = 0;
		}
	}
	
	/// <summary>
	/// OnEnable rolls amount again, so a value set before enabling is overwritten.
	/// </summary>
	public virtual void SetAmount ( int newAmount  ){
		amount = newAmount;
	}
	
	/// <summary>
	/// OnTriggerStay runs on every physics step while the colliders overlap. The busy and used
	/// checks are what stop the effect from repeating.
	/// </summary>
	public virtual void OnTriggerStay ( Collider col  ){
		if (  mover && mover.busy  )
			return;
		Player player = (Player) col.GetComponent ( typeof(Player) );
		if (  used || player == null  )
			return;
		ApplyPickup ( player );
	}
	
	public virtual IEnumerator PickupActions (  ){
		// The award is score, not currScore; currScore only decides whether there is one.
		if (  currScore > 0  )
			GameStatus.levelScore += score;
		if (  sound  )
			AudioSource.PlayClipAtPoint ( sound, transform.position );
		if (  animation && animation.clip  ) {
			animation.Play ();
			// Destruction waits for the full animation clip length, so the animation finishes
			// before the object goes.
			yield return new WaitForSeconds ( animation.clip.length) ;
		}
		if (  deleteAfterUse  )
			Spawner.Destroy ( gameObject );
	}
	
	public virtual void Main (){
	}
	
}
