/*
 * Lets the player toggle between two weapon slots, each a GameObject paired with an index into the
 * Player component on the same root object. The Player is looked up once in Awake, and every other
 * method reads and writes its currentWeapon, primary flag and weapons array. Update toggles only
 * while the current weapon is one of the two slots. Selecting a slot shows its object, hides the
 * other and updates Player.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Player/Switch Weapons")]
public class SwitchWeapons : MonoBehaviour 
{
	public GameObject primaryWeapon;
	public int primaryIndex;

	public GameObject secondaryWeapon;
	public int secondaryIndex;
	
	/// <summary>
	/// Found in Awake, so Update and the select methods must not run before Awake.
	/// </summary>
	Player player;
	
	public SwitchWeapons () 
	{
		
	}
	
	public void Awake ()	
	{
		player = transform.root.GetComponent<Player>();
	}
	
	public void Update ()
	{
		if (Input.GetButtonDown("SwitchWeapon"))
			if (player.currentWeapon == primaryIndex || player.currentWeapon == secondaryIndex)
				SwitchWeapon();
	}
	
	public void SwitchWeapon ()
	{
		// Any current weapon other than primaryIndex goes to primary; for example, if
		// currentWeapon is 1 and primaryIndex is 0, primary is selected.
		if (player.currentWeapon != primaryIndex)
			SelectPrimary();
		else if (player.currentWeapon != secondaryIndex)
			SelectSecondary();
	}
	
	public void SwitchCurrentWeapon ()
	{
		// Re-selects whichever slot is already current, which reactivates its object without
		// changing slots.
		if (player.currentWeapon == primaryIndex)
			SelectPrimary();
		else if (player.currentWeapon == secondaryIndex)
			SelectSecondary();
	}
	
	public void SelectPrimary ()
	{
		// A missing object or a slot the player does not own leaves everything unchanged.
		if (primaryWeapon == null)
			return;
		
		if (!player.weapons[primaryIndex].hasWeapon)
			return;
		
		if (secondaryWeapon != null)
			secondaryWeapon.SetActiveRecursively(false);
		
		primaryWeapon.SetActiveRecursively(true);
		
		player.currentWeapon = primaryIndex;
		player.primary = true;
		
		// Selections in the first 0.1 seconds after a level loads send no WeaponChanged message to
		// the root hierarchy.
		if (Time.timeSinceLevelLoad > 0.1f)
			transform.root.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
	}
	
	public void SelectSecondary ()
	{
		if (secondaryWeapon == null)
			return;
		
		if (!player.weapons[secondaryIndex].hasWeapon)
			return;
		
		if (primaryWeapon != null)
			primaryWeapon.SetActiveRecursively(false);
		
		secondaryWeapon.SetActiveRecursively(true);
		
		player.currentWeapon = secondaryIndex;
		player.primary = false;
		
		if (Time.timeSinceLevelLoad > 0.1f)
			transform.root.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
	}
	
	public void HideWeapons ()
	{
		// Hides only the slots that are not current, leaving the active weapon visible.
		if (primaryWeapon != null && player.currentWeapon != primaryIndex)
			primaryWeapon.SetActiveRecursively(false);
		
		if (secondaryWeapon != null && player.currentWeapon != secondaryIndex)
			secondaryWeapon.SetActiveRecursively(false);
	}
	
	public void HideCurrentWeapon ()
	{
		if (primaryWeapon != null && player.currentWeapon == primaryIndex)
			primaryWeapon.SetActiveRecursively(false);
		
		if (secondaryWeapon != null && player.currentWeapon == secondaryIndex)
			secondaryWeapon.SetActiveRecursively(false);
	}
}
