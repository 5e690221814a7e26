/*
 * Holds serializable in-game menu settings: panel width and height, two GUI style names, and
 * textures for view, sight, stance, fire mode, weapon and pause controls.
 */
using System;
using UnityEngine;

[Serializable]
public class IngameMenu
{
	public float ingameWidth = 360;
	public float ingameHeight = 120;
	public string buttonsGuiStyle = "ingameMenu";
	public string backGuiStyle = "background";

	public Texture fpsView;
	public Texture tpsView;
	public Texture inSight;
	public Texture outOfSight;
	public Texture crouched;
	public Texture standing;
	public Texture singleFireMode;
	public Texture burstFireMode;
	public Texture autoFireMode;
	public Texture privaryMode;
	public Texture secondaryMode;
	public Texture previousWeapon;
	public Texture nextWeapon;
	public Texture dropWeapon;
	public Texture pauseMenu;
}
