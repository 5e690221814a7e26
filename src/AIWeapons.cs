/*
 * Lets an enemy choose one of several weapon objects. Awake caches each weapon's BulletMachineGun
 * or UniversalGun child in arrays that share the weapons indices, and can broadcast SelectWeapon
 * from the root at start. SelectWeapon keeps the chosen weapon and removes the others, then points
 * the ArmIK left arm at that weapon's leftArmPos.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AI Weapons")]
public class AIWeapons : MonoBehaviour
{
	public GameObject[] weapons;
	public bool detachWeapon;
	public bool selectWeaponOnStart;
	public int weaponIndex;
	[HideInInspector]
	public BulletMachineGun[] bulletWeapons;
	[HideInInspector]
	public UniversalGun[] rigidbodyWeapons;
	private ArmIK armIK;

	public virtual void Awake ()
	{
		armIK = GetComponent<ArmIK>();

		// A slot stays null when its weapon lacks that component; if a weapon has both, only
		// bulletWeapons is filled.
		bulletWeapons = new BulletMachineGun[weapons.Length];
		rigidbodyWeapons = new UniversalGun[weapons.Length];

		for (int i = 0; i < weapons.Length; i++)
		{
			if (weapons[i].GetComponentInChildren<BulletMachineGun>() != null)
				bulletWeapons[i] = weapons[i].GetComponentInChildren<BulletMachineGun>();
			else if (weapons[i].GetComponentInChildren<UniversalGun>() != null)
				rigidbodyWeapons[i] = weapons[i].GetComponentInChildren<UniversalGun>();
		}

		if (selectWeaponOnStart)
			transform.root.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void SelectWeapon (int index)
	{
		for (int i = 0; i < weapons.Length; i++)
		{
			if (i == index)
			{
				// Detach mode unparents the chosen weapon and destroys all others, so only that
				// one survives.
				if (detachWeapon)
					weapons[i].transform.parent = null;
				else
					weapons[i].SetActiveRecursively(true);
			}
			else
			{
				if (detachWeapon)
					DestroyObject(weapons[i]);
				else
					weapons[i].SetActiveRecursively(false);
			}
		}

		weaponIndex = index;

		if (armIK != null)
		{
			// Index must be valid for weapons; if neither type has a leftArmPos, the arm keeps its
			// previous aim target.
			if (bulletWeapons[index] != null && bulletWeapons[index].leftArmPos != null)
				armIK.arms[0].aimWeapon = bulletWeapons[index].leftArmPos;
			else if (rigidbodyWeapons[index] != null && rigidbodyWeapons[index].leftArmPos != null)
				armIK.arms[0].aimWeapon = rigidbodyWeapons[index].leftArmPos;
		}
	}
}
