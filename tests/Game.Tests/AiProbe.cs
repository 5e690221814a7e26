using System.Linq;
using UnityEngine;
using Xunit;
public class AiProbe : SceneTest
{
	[Fact]
	public void Probe()
	{
		var sb = new System.Text.StringBuilder();
		Driver.LoadScene("Level01");
		Driver.Hold("1", 2); Driver.Step(30);
		Driver.SetAxis("Vertical", 1f);
		for (int i = 0; i < 24; i++) {
			if (i == 9) { Driver.SetAxis("Vertical", 0f); Driver.Hold("Fire1", 2000); }
			Driver.Step(50);
			var p = Object.FindObjectOfType(typeof(Player)) as Player;
			sb.AppendLine(i + " killed=" + GameStatus.enemiesKilled + (p != null ? " pos=" + p.transform.position + " hp=" + p.playerHealth.hitPoints + " dead=" + p.isDead : " noplayer") + " lvl=" + Application.loadedLevelName + " enemies=" + string.Join(";", GameObject.FindGameObjectsWithTag("Enemy").Where(e => e.GetComponent<CharacterDamage>() != null).Select(e => e.name + e.transform.position)));
		}
		System.IO.File.WriteAllText("/tmp/ai/probe.txt", sb + "\nLOG:\n" + string.Join("\n", Driver.Log.Take(40)));
	}
}
