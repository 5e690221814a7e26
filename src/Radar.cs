/*
 * Draws a top-down radar: a camera above the player renders the map, icons for nearby objects
 * tagged Friend and Enemy are drawn over it, and an arrow turns toward a chosen target. Start
 * caches the player and cameras and schedules Find, which refreshes the icon position lists that
 * OnGUI draws. Update shows or hides the radar camera, and the other methods return early whenever
 * that camera is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Radar")]
public class Radar : MonoBehaviour 
{	
	public Texture2D friendsTexture, enemiesTexture;
	public float updateInterval = 0.5F, radarRadius = 20;
	public Transform radarCamera, target, arrow;
	public string materialProperty = "_Color";
	private Transform t, playerObject, playerCamera;
	private Player player;
	private Camera radarCam;
	private List<Vector3> friendPositions = new List<Vector3>(), enemyPositions = new List<Vector3>();
	private Material mat;
	private Color color;
	private float alpha = 1.0f;

	public virtual void Start ()
	{
		t = transform;
		playerObject = GameObject.FindWithTag("Player").transform;
		player = (Player) playerObject.root.GetComponent(typeof(Player));
		radarCam = (Camera) radarCamera.GetComponent(typeof(Camera));
		playerCamera = playerObject.root.GetComponentInChildren(typeof(Camera)).transform;
		
		if(arrow != null)
		{
			mat = arrow.renderer.material;
			// Without that colour property the name is cleared, and LateUpdate takes the empty
			// name as a sign to leave the arrow's alpha alone.
			if(mat.HasProperty(materialProperty))
				color = mat.GetColor(materialProperty);
			else
				materialProperty = string.Empty;
		}
		
		// The first scan comes after one second, then one every updateInterval seconds, so icons
		// can lag behind object movement by up to that interval.
		InvokeRepeating("Find", 1F, updateInterval);
	}
	
	public virtual void Update ()
	{	
		// The radar is hidden when switched off, when the game is paused, when the player is dead
		// and death hides the GUI, when the player is alive but the player camera is inactive, or
		// during a fade.
		if(GameStatus.showRadar == false || Time.timeScale == 0 || (player.isDead ? player.playerHealth.deathHidesGUI : !playerCamera.gameObject.active) || GameStatus.fade)
		{
			radarCam.enabled = false;
			return;
		}
		
		radarCam.enabled = true;
		
		if(!player.isDead)
			t.position = playerObject.position;
		
		// Pitch 90 makes the camera look straight down, and copying only the player camera's yaw
		// turns the radar with the player's view.
		radarCamera.rotation = Quaternion.Euler(90, playerCamera.eulerAngles.y, 0);
	}
	
	public virtual void LateUpdate ()
	{
		if(!radarCam.enabled || arrow == null || target == null)	return;
		
		// The target is flattened to the arrow's height so the arrow turns only in the horizontal
		// plane, and its -forward axis is the side that points at the target.
		arrow.rotation = Quaternion.FromToRotation(-Vector3.forward, (new Vector3(target.position.x, arrow.position.y, target.position.z) - arrow.position).normalized);
		
		Vector3 pos = target.position;
		pos.y = playerObject.position.y;
		
		// Inside radarRadius the target shows on the radar itself, so the arrow fades out; outside
		// it the arrow fades in. Each frame closes about 2×deltaTime of the gap, for example about
		// 3% at 60 fps.
		if(Vector3.Distance(pos, playerObject.position) < radarRadius)
			alpha = Mathf.Lerp (alpha, 0, Time.deltaTime * 2);
		else
			alpha = Mathf.Lerp (alpha, 1, Time.deltaTime * 2);
			
		if(!string.IsNullOrEmpty(materialProperty))
		{
			color.a = Mathf.Clamp(alpha, 0.0F, 1.0F);
			mat.SetColor(materialProperty, color);
		}
	}
	
	public virtual void OnGUI ()
	{
		if(!radarCam.enabled)	return;
		
		// WorldToScreenPoint measures y from the bottom while GUI measures from the top, hence
		// Screen.height - y, and half the texture size is subtracted to centre the icon. For
		// example, pos (100,50) with a 16px icon and height 600 gives a rect at (92,542).
		foreach(Vector3 pos in friendPositions)
			GUI.DrawTexture(new Rect(pos.x - friendsTexture.width * 0.5f, Screen.height - pos.y - friendsTexture.height * 0.5f, friendsTexture.width, friendsTexture.height), friendsTexture);
		
		foreach(Vector3 pos in enemyPositions)
			GUI.DrawTexture(new Rect(pos.x - enemiesTexture.width * 0.5f, Screen.height - pos.y - enemiesTexture.height * 0.5f, enemiesTexture.width, enemiesTexture.height), enemiesTexture);
	}
	
	public virtual void Find ()
	{	
		if(!radarCam.enabled)	return;
		
		// New lists are built rather than cleared. The distance test is 3D, so height differences
		// count toward radarRadius.
		friendPositions = new List<Vector3>();
		foreach(GameObject friend in GameObject.FindGameObjectsWithTag("Friend"))
			if(Vector3.Distance(friend.transform.position, playerObject.position) < radarRadius)
			{
				Vector3 pos = radarCam.WorldToScreenPoint(friend.transform.position);
				friendPositions.Add(pos);
			}
		
		enemyPositions = new List<Vector3>();
		foreach(GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
			if(Vector3.Distance(enemy.transform.position, playerObject.position) < radarRadius)
			{
				Vector3 pos = radarCam.WorldToScreenPoint(enemy.transform.position);
				enemyPositions.Add(pos);
			}
	}
}
