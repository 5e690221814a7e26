using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsProbe : SceneTest
{
	[Fact]
	public void Probe()
	{
		var sb = new System.Text.StringBuilder();
		OnCollisionSound s = null; Rigidbody rb = null;
		Driver.BuildScene(() => {
			var floor = new GameObject("Floor"); floor.transform.position = new Vector3(0,-0.5f,0); floor.AddComponent<BoxCollider>().size = new Vector3(20,1,20);
			var crate = new GameObject("Crate"); crate.transform.position = new Vector3(0, 1.5f, 0); crate.AddComponent<BoxCollider>();
			s = crate.AddComponent<OnCollisionSound>();
			s.hitSound = new[] { new AudioClip("hit", 0.3f) }; s.weakHitSound = new[] { new AudioClip("weak", 0.3f) }; s.moveSound = new[] { new AudioClip("slide", 1f) };
			rb = crate.rigidbody;
		});
		for (int i = 0; i < 60; i++) { if (i==30) rb.velocity = new Vector3(3,0,0); if (i==40) rb.velocity = Vector3.zero; Driver.Step(1); sb.AppendLine(i + " y=" + rb.transform.position.y + " v=" + rb.velocity + " playing=" + s.audio.isPlaying + " clip=" + s.audio.clip + " played=" + string.Join(",", Driver.Played)); }
		System.IO.File.WriteAllText("/tmp/eff/probe.txt", sb + "\nLOG:\n" + string.Join("\n", Driver.Log));
	}
}
