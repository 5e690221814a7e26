/*
 * Inspector-editable gate settings; the NonSerialized animation and used flag are runtime state
 * that Unity does not save.
 */
using UnityEngine;

[System.Serializable]
public class Gate
{
	public GateType gateType = GateType.GateOff;
	public GameObject gateObject;
	public GameObject gateCamera;
	public AudioClip gateSound;
	public string gateText = "Gate Opened";
	public float gateTime = 2;

	[System.NonSerialized] public Animation gateAnim;
	[System.NonSerialized] public bool gateUsed = false;
}
