using UnityEngine;
using Xunit;
public class TpsProbe : SceneTest
{
	[Fact]
	public void Probe()
	{
		var sb = new System.Text.StringBuilder();
		Driver.Seed(1);
		TPSAnimation.busy = false; TPSCamera.downSight = false; GameStatus.combinedControls = true;
		Driver.LoadScene("Level02");
		Screen.lockCursor = true;
		var tps = (TPSAnimation)Object.FindObjectOfType(typeof(TPSAnimation));
		var cc = tps.GetComponent<CharacterController>();
		Driver.Step(2);
		var cam = tps.GetComponentInChildren<TPSCamera>();
		Driver.Press("Crouch");
		Driver.Hold("Zoom", 5);
		Driver.Step(3);
		tps.SendMessage("ApplyDamage", 500f);
		for (int i=0;i<200;i++){ Driver.Step(1); if(i>130 && i<170) sb.AppendLine(i+" dead="+tps.GetComponent<Player>().isDead+" aim="+tps.aim+" busy="+TPSAnimation.busy+" crouch="+tps.crouch+" ds="+TPSCamera.downSight);}
		System.IO.File.WriteAllText("/tmp/tps/probe.txt", sb + "\nLOG:\n" + string.Join("\n", Driver.Log));
	}
}
