// First-person level pieces beside Rigs: jump pad, ladder, water level, radar and a crate to push.
using UnityEngine;

public static class FpsRigs
{
	const int IgnoreRaycast = 2;

	// A pad (trigger) that sends the player standing on it up to height.
	public static Jumppad JumpPad(Vector3 position, float height)
	{
		GameObject go = Rigs.Box("Jump pad", position + new Vector3(0f, 0.25f, 0f), new Vector3(2f, 0.5f, 2f), true);
		go.AddComponent<AudioSource>().clip = new AudioClip("jump pad", 0.5f);
		go.GetComponent<AudioSource>().playOnAwake = false;
		Jumppad pad = go.AddComponent<Jumppad>();
		pad.jumpHeight = height;
		return pad;
	}

	// A tower of the given height with a ladder on its -z face: the "Ladder" trigger up to just below the top,
	// the "TopLadder" trigger above it (carrying Ladder), and the plate it shows at the top to step off onto. The Ladder
	// trigger is half as deep as the others, so a climber starts over the plate: the step down after the climb lands on
	// it rather than dipping out of TopLadder and entering it a second time.
	public static Ladder Ladder(Vector3 foot, float height)
	{
		Rigs.Box("Tower", foot + new Vector3(0f, height * 0.5f, 1.5f), new Vector3(3f, height, 2f), false);
		Rigs.Box("Ladder", foot + new Vector3(0f, (height - 0.1f) * 0.5f, 0.25f), new Vector3(1f, height - 0.1f, 0.5f), true).tag = "Ladder";
		GameObject top = Rigs.Box("Ladder top", foot + new Vector3(0f, height + 2.55f, 0f), new Vector3(1f, 1f, 1f), true);
		top.tag = "TopLadder";
		Ladder ladder = top.AddComponent<Ladder>();
		ladder.ladderTop = Rigs.Box("Ladder plate", foot + new Vector3(0f, height - 0.05f, 0f), new Vector3(1.2f, 0.1f, 1.2f), false);
		return ladder;
	}

	// The water level (UnderwaterEffects): whatever is below it is under water.
	public static UnderwaterEffects Water(float level)
	{
		UnderwaterEffects water = new GameObject("Water").AddComponent<UnderwaterEffects>();
		water.waterLevel = level;
		water.disableEffects = new string[0];
		return water;
	}

	// A pool outside the level: its floor top at floorTop, the water level above it.
	public static UnderwaterEffects Pool(Vector3 floorTop, float level)
	{
		Rigs.Box("Pool floor", floorTop + new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f), false);
		return Water(level);
	}

	// A ramp from top down toward -z by depth at angle degrees, width wide: a slab whose top face ends at top.
	public static GameObject Ramp(Vector3 top, float depth, float angle, float width)
	{
		float length = depth / Mathf.Sin(angle * Mathf.Deg2Rad);
		Quaternion tilt = Quaternion.Euler(-angle, 0f, 0f);
		GameObject go = Rigs.Box("Ramp", top - tilt * new Vector3(0f, 0.25f, length * 0.5f), new Vector3(width, 0.5f, length), false);
		go.transform.rotation = tilt;
		return go;
	}

	// The radar: a camera high above the player looking down, icons for friends and enemies within range.
	public static Radar Radar(float range)
	{
		GameObject go = new GameObject("Radar");
		GameObject cam = new GameObject("Radar camera");
		cam.transform.parent = go.transform;
		cam.transform.localPosition = new Vector3(0f, 40f, 0f);
		cam.AddComponent<Camera>();
		Radar radar = go.AddComponent<Radar>();
		radar.radarCamera = cam.transform;
		radar.radarRadius = range;
		radar.friendsTexture = new Texture2D(8, 8);
		radar.friendsTexture.name = "Friend icon";
		radar.enemiesTexture = new Texture2D(8, 8);
		radar.enemiesTexture.name = "Enemy icon";
		return radar;
	}

	// A loose crate the player can push.
	public static Rigidbody Crate(Vector3 position)
	{
		GameObject go = Rigs.Box("Crate", position + new Vector3(0f, 0.5f, 0f), Vector3.one, false);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.drag = 2f;
		return body;
	}
}
