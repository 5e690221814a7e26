using UnityEngine;
using Xunit;

// The first-person rig's touch sticks in Level01 (screen 1024x768: move stick at (128,192), jump button at (768,192)).
public class FpsTouchTests : SceneTest
{
	static void Tap(int finger, float x, float y)
	{
		Driver.TouchDown(finger, x, y);
		Driver.Step(1);
		Driver.TouchUp(finger);
		Driver.Step(1);
	}

	[Fact]
	public void Touch_move_stick_walks_forward_a_double_tap_jumps_and_a_touch_elsewhere_does_nothing()
	{
		Driver.FrameStep = 0.02f;
		FPSAnimation.busy = false;
		FPSCamera.downSight = false;
		Rigs.TouchBuild = true;   // the start program's touch build: the keyboard would win
		Driver.LoadScene("Level01");
		GameObject root = GameObject.FindWithTag("Player");
		FPSAnimation anim = root.GetComponent<FPSAnimation>();
		Driver.Step(5);
		Vector3 start = root.transform.position;

		// A double tap and a drag away from every stick: nothing moves or jumps.
		Tap(1, 512f, 700f);
		Tap(1, 512f, 700f);
		Driver.TouchDown(1, 40f, 40f);
		Driver.Step(1);
		for (int i = 0; i < 10; i++) { Driver.TouchDown(1, 40f, 120f); Driver.Step(1); }
		Driver.TouchUp(1);
		Driver.Step(5);
		Assert.Equal(start, root.transform.position);

		// A finger pushing the move stick up walks forward; lifted, the player stops.
		Driver.TouchDown(1, 128f, 192f);
		Driver.Step(1);
		for (int i = 0; i < 25; i++) { Driver.TouchDown(1, 128f, 240f); Driver.Step(1); }
		Driver.TouchUp(1);
		Driver.Step(20);
		Vector3 walked = root.transform.position;
		Assert.True(walked.z > start.z + 2f);
		Assert.Equal(start.x, walked.x, 2);
		Assert.Equal(0f, root.GetComponent<CharacterController>().velocity.magnitude, 2);

		// The player starts aimed: a first double tap on the jump button only lowers the aim, the next one jumps.
		Assert.True(anim.aim);
		Tap(2, 768f, 192f);
		Tap(2, 768f, 192f);
		Driver.Step(10);
		Assert.False(anim.aim);
		Assert.Equal(0f, root.transform.position.y, 1);
		Tap(2, 768f, 192f);
		Tap(2, 768f, 192f);
		float top = 0f;
		for (int i = 0; i < 60; i++) { Driver.Step(1); top = Mathf.Max(top, root.transform.position.y); }
		Assert.InRange(top, 0.5f, 1.05f);
		Assert.Equal(0f, root.transform.position.y, 1);
	}
}
