/*
 * An on-screen touch stick drawn by the GUITexture on its object. A finger that touches down inside
 * the texture is followed until it lifts. As a Joystick the texture moves with the finger within
 * guiBoundary and position is its offset from the rest place; as a TouchPad position is the finger's
 * offset from where it touched down; as a Button position stays zero. Each axis of position lies in
 * -1..1. Touches that start within tapTime of the last lift add to tapCount; a count of 2 or more is
 * kept through the frame the finger lifts and then cleared, so a double tap is seen once.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(GUITexture))]
public class Joystick : MonoBehaviour
{
	public JoystickType type = JoystickType.Joystick;
	// Pixel offsets from the rest place that the stick reaches; left at zero, half the texture's size.
	public Boundary guiBoundary = new Boundary();
	public float tapTime = 0.3f;

	[System.NonSerialized]
	public Vector2 position = Vector2.zero;
	[System.NonSerialized]
	public int tapCount;

	private GUITexture gui;
	private Rect restInset;
	private int fingerId = -1;
	private Vector2 touchStart;
	private float liftTime = -100;
	private bool clearTaps;

	public virtual void Start()
	{
		gui = guiTexture;
		restInset = gui.pixelInset;
		if (guiBoundary.min.x == guiBoundary.max.x && guiBoundary.min.y == guiBoundary.max.y)
		{
			guiBoundary.min = new Vector2(-restInset.width * 0.5f, -restInset.height * 0.5f);
			guiBoundary.max = new Vector2(restInset.width * 0.5f, restInset.height * 0.5f);
		}
	}

	public virtual bool IsFingerDown()
	{
		return fingerId >= 0;
	}

	public virtual void Update()
	{
		if (clearTaps)
		{
			tapCount = 0;
			clearTaps = false;
		}
		if (fingerId < 0 && tapCount > 0 && Time.time > liftTime + tapTime)
			tapCount = 0;

		bool followed = false;
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (fingerId < 0 && touch.phase == TouchPhase.Began && ScreenRect(restInset).Contains(touch.position))
			{
				fingerId = touch.fingerId;
				touchStart = touch.position;
				tapCount = tapCount > 0 && Time.time <= liftTime + tapTime ? tapCount + 1 : 1;
			}
			if (touch.fingerId != fingerId)
				continue;
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				break;
			Follow(touch.position);
			followed = true;
		}
		if (fingerId >= 0 && !followed)
			Lift();
	}

	public virtual void OnDisable()
	{
		if (fingerId >= 0)
			Lift();
		tapCount = 0;
		clearTaps = false;
	}

	void Follow(Vector2 finger)
	{
		if (type == JoystickType.Button)
			return;
		Vector2 offset;
		if (type == JoystickType.TouchPad)
			offset = new Vector2(finger.x - touchStart.x, finger.y - touchStart.y);
		else
		{
			Rect rest = ScreenRect(restInset);
			offset = new Vector2(finger.x - (rest.x + rest.width * 0.5f), finger.y - (rest.y + rest.height * 0.5f));
		}
		offset.x = Mathf.Clamp(offset.x, guiBoundary.min.x, guiBoundary.max.x);
		offset.y = Mathf.Clamp(offset.y, guiBoundary.min.y, guiBoundary.max.y);
		if (type == JoystickType.Joystick)
			gui.pixelInset = new Rect(restInset.x + offset.x, restInset.y + offset.y, restInset.width, restInset.height);
		position = new Vector2(Axis(offset.x, guiBoundary.min.x, guiBoundary.max.x), Axis(offset.y, guiBoundary.min.y, guiBoundary.max.y));
	}

	void Lift()
	{
		fingerId = -1;
		position = Vector2.zero;
		if (gui != null && type == JoystickType.Joystick)
			gui.pixelInset = restInset;
		liftTime = Time.time;
		clearTaps = tapCount >= 2;
	}

	static float Axis(float offset, float min, float max)
	{
		if (offset >= 0f)
			return max > 0f ? Mathf.Clamp01(offset / max) : 0f;
		return min < 0f ? -Mathf.Clamp01(offset / min) : 0f;
	}

	// The texture's place on the screen in pixels: its object's position and scale are in screen
	// fractions, and the pixel inset is added to them.
	Rect ScreenRect(Rect inset)
	{
		Vector3 p = transform.position;
		Vector3 s = transform.localScale;
		float w = Screen.width, h = Screen.height;
		return new Rect(p.x * w - s.x * w * 0.5f + inset.x, p.y * h - s.y * h * 0.5f + inset.y, s.x * w + inset.width, s.y * h + inset.height);
	}
}
