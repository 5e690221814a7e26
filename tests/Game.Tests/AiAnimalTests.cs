// Job A5: the animal (AnimalAI + AnimalMovement) hunts and bites, follows the player when friendly, and takes fall damage.
using UnityEngine;
using Xunit;

public class AiAnimalTests : SceneTest
{
	[Fact]
	public void HostileDogHuntsAndBitesThePlayer()
	{
		Driver.Seed(6);
		AnimalAI dog = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 12f));
			dog = AiRigs.Animal("Dog", new Vector3(0f, 0f, 12f), false);
			// Yaw 180 turns the dog from +z to face -z, toward the player at the origin 12 units
			// away.
			dog.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		});
		Driver.Step(300);
		Assert.True(dog.wasDetected);
		Assert.True(Vector3.Distance(dog.transform.position, player.transform.position) < 5f);
		// Below 100 means at least one bite landed on the player.
		Assert.True(player.playerHealth.hitPoints < 100f);
		// Its own body in its mouth trigger is never bitten.
		Assert.Equal(40f, dog.GetComponent<CharacterDamage>().hitPoints);
	}

	[Fact]
	public void FriendlyDogFollowsThePlayerAndBitesAnEnemy()
	{
		Driver.Seed(7);
		AnimalAI dog = null;
		GameObject enemy = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, -25f));
			dog = AiRigs.Animal("Friendly dog", new Vector3(0f, 0f, -25f), true);
			enemy = new GameObject("Enemy dummy");
			enemy.tag = "Enemy";
			enemy.transform.position = new Vector3(30f, 0f, 60f);
			enemy.AddComponent<CharacterController>().center = Vector3.up;
			enemy.AddComponent<AudioSource>();
			enemy.AddComponent<CharacterDamage>().regenerateHealth = false;
		});
		Driver.Step(250);
		Assert.InRange(Vector3.Distance(dog.transform.position, player.transform.position), 3f, 15f);
		Assert.Equal(100f, player.playerHealth.hitPoints);
		// CharacterController.Move takes a displacement, so subtracting the current position
		// carries the enemy from (30, 0, 60) to about (6, 0, 6), near the player and the dog.
		enemy.GetComponent<CharacterController>().Move(new Vector3(6f, 0f, 6f) - enemy.transform.position);
		Driver.Step(300);
		Assert.True(enemy.GetComponent<CharacterDamage>().hitPoints < 100f);
	}

	/// <summary>
	/// Drops of 2, 7 and 12 units expect 0, 50 and 200 damage. Raising maximumHitPoints to 300
	/// keeps the 200 case alive, so the exact loss can be read.
	/// </summary>
	[Theory]
	[InlineData(2f, 0f)]
	[InlineData(7f, 50f)]
	[InlineData(12f, 200f)]
	public void FallDamageOnLanding(float height, float damage)
	{
		AnimalAI dog = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 0f));
			dog = AiRigs.Animal("Dog", new Vector3(0f, height, 0f), false);
			dog.GetComponent<CharacterDamage>().maximumHitPoints = 300f;
			dog.GetComponent<CharacterDamage>().regenerateHealth = false;
		});
		// Moved 90 units back so the dog leaves the player alone and only the fall acts on it.
		player.transform.position = new Vector3(0f, 0f, -90f);
		Driver.Step(150);
		Assert.True(dog.transform.position.y < 0.1f);
		// The last argument is a precision: both values are rounded to one decimal place before
		// comparing.
		Assert.Equal(300f - damage, dog.GetComponent<CharacterDamage>().hitPoints, 1);
	}

	[Fact]
	public void FallingTimerGoesOnPastTheThresholdReachedExactly()
	{
		// With 0.125 s frames the timer meets the 0.5 s threshold exactly on frame 4. If it keeps
		// counting, it reads about 1.25 s after 10 frames, while the dog from 60 units is still
		// high up.
		Driver.FrameStep = 0.125f;
		AnimalAI dog = null;
		Player player = AiArena.Build(() =>
		{
			AiRigs.Waypoints("Shared", 2f, new Vector3(0f, 0f, 0f));
			dog = AiRigs.Animal("Dog", new Vector3(0f, 60f, 0f), false);
			dog.animalJumping.fallTimeThreshold = 0.5f;
		});
		player.transform.position = new Vector3(0f, 0f, -90f);
		Driver.Step(10);
		Assert.True(dog.transform.position.y > 5f, "still falling");
		Assert.True(dog.animalJumping.fallingTimer > 1f, "timer " + dog.animalJumping.fallingTimer);
		Assert.True(dog.animalJumping.injured);
	}
}
