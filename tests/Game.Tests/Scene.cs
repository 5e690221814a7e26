using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine, with the game's scenes registered as the start program registers them.
public abstract class SceneTest : IDisposable
{
	protected SceneTest()
	{
		Driver.Reset();
		Rigs.TouchBuild = false;
		Scenes.Register();
	}

	public void Dispose()
	{
		Driver.Reset();
	}
}
