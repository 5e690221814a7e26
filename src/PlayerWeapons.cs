/*
 * Turns input into weapon selection for the player. The Reload button is broadcast to child
 * objects. The scroll wheel, or the static next/previous flags, step a local cursor through
 * player.weapons. Number keys pick child objects by position. Each selection messages the matching
 * children (SwitchWeapon or SwitchCurrentWeapon) and then broadcasts HideWeapons. After key
 * selection the cursor is read back from the Player.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Weapons")]
public class PlayerWeapons : MonoBehaviour
{
	public bool selectWeaponOnStart;

	/// <summary>
	/// Static flags let other code request one step on the next Update. They are consumed only
	/// while GameStatus.scrollSelectsWeapons is set.
	/// </summary>
	public static bool nextWeapon;

	public static bool previousWeapon;

	private Player player;

	private int currentWeapon;

	private int numWeapons;

	static PlayerWeapons()
	{
		nextWeapon = false;
		previousWeapon = false;
	}

	public PlayerWeapons()
	{
		selectWeaponOnStart = true;
	}

	public virtual void Start()
	{
		player = transform.root.GetComponentInChildren<Player>();
		currentWeapon = player.currentWeapon;
		numWeapons = player.weapons.Length;
		if (selectWeaponOnStart)
		{
			SelectCurrentWeapon(player.currentWeapon);
		}
	}

	public virtual void Update()
	{
		if (Input.GetButtonDown("Reload"))
		{
			BroadcastMessage("Reload");
		}
		if (GameStatus.scrollSelectsWeapons)
		{
			// Scrolling down, a negative axis, moves forward, and the cursor stops at the last
			// index. The Player's weapon changes only when the slot is owned and holds a different
			// weapon; otherwise only the cursor moves.
			if (Screen.lockCursor && Input.GetAxis("Mouse ScrollWheel") < 0 || nextWeapon)
			{
				if (currentWeapon + 1 < numWeapons)
				{
					currentWeapon = currentWeapon + 1;
				}
				if (player.weapons[currentWeapon].hasWeapon && !player.IsSameWeapon(currentWeapon, player.currentWeapon))
				{
					player.currentWeapon = player.FindPrimary(currentWeapon);
					SelectCurrentWeapon(player.currentWeapon);
				}
				nextWeapon = false;
			}
			else if (Screen.lockCursor && Input.GetAxis("Mouse ScrollWheel") > 0 || previousWeapon)
			{
				// Backward steps stop at 1, so scrolling never reaches index 0.
				if (currentWeapon - 1 >= 1)
				{
					currentWeapon = currentWeapon - 1;
				}
				if (player.weapons[currentWeapon].hasWeapon && !player.IsSameWeapon(currentWeapon, player.currentWeapon))
				{
					player.currentWeapon = player.FindPrimary(currentWeapon);
					SelectCurrentWeapon(player.currentWeapon);
				}
				previousWeapon = false;
			}
		}
		// Backquote maps to child 0, keys 1 to 9 to children 1 to 9, and key 0 to child 10.
		if (Input.GetKeyDown("`"))
		{
			SelectWeapon(0);
		}
		if (Input.GetKeyDown("1"))
		{
			SelectWeapon(1);
		}
		if (Input.GetKeyDown("2"))
		{
			SelectWeapon(2);
		}
		if (Input.GetKeyDown("3"))
		{
			SelectWeapon(3);
		}
		if (Input.GetKeyDown("4"))
		{
			SelectWeapon(4);
		}
		if (Input.GetKeyDown("5"))
		{
			SelectWeapon(5);
		}
		if (Input.GetKeyDown("6"))
		{
			SelectWeapon(6);
		}
		if (Input.GetKeyDown("7"))
		{
			SelectWeapon(7);
		}
		if (Input.GetKeyDown("8"))
		{
			SelectWeapon(8);
		}
		if (Input.GetKeyDown("9"))
		{
			SelectWeapon(9);
		}
		if (Input.GetKeyDown("0"))
		{
			SelectWeapon(10);
		}
	}

	/// <summary>
	/// The child at that position, if it exists, receives SwitchWeapon; an index past the last
	/// child only broadcasts HideWeapons. The cursor is read back from the Player afterwards.
	/// </summary>
	public virtual void SelectWeapon(int index)
	{
		for (int i = 0; i < transform.childCount; i = i + 1)
		{
			if (i == index)
			{
				transform.GetChild(i).SendMessage("SwitchWeapon");
			}
		}
		BroadcastMessage("HideWeapons");
		currentWeapon = player.currentWeapon;
	}

	/// <summary>
	/// Every SwitchWeapons child whose primary or secondary index matches the weapon receives
	/// SwitchCurrentWeapon.
	/// </summary>
	public virtual void SelectCurrentWeapon(int weapon)
	{
		SwitchWeapons[] switches = GetComponentsInChildren<SwitchWeapons>();
		int i = 0;
		for (int count = switches.Length; i < count; i = i + 1)
		{
			if (switches[i].primaryIndex == weapon || switches[i].secondaryIndex == weapon)
			{
				switches[i].transform.SendMessage("SwitchCurrentWeapon");
			}
		}
		BroadcastMessage("HideWeapons");
	}

	public static void NextWeapon()
	{
		nextWeapon = true;
	}

	public static void PreviousWeapon()
	{
		previousWeapon = true;
	}

	/// <summary>
	/// Disables every child renderer except those named laserSight; HideOptics enables the same set
	/// again.
	/// </summary>
	public virtual void ShowOptics()
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		int i = 0;
		for (int count = renderers.Length; i < count; i = i + 1)
		{
			if (renderers[i].name != "laserSight")
			{
				renderers[i].enabled = false;
			}
		}
	}

	public virtual void HideOptics()
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		int i = 0;
		for (int count = renderers.Length; i < count; i = i + 1)
		{
			if (renderers[i].name != "laserSight")
			{
				renderers[i].enabled = true;
			}
		}
	}
}
