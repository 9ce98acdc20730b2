using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in's lifecycle, run through a real script: LoadInitializer brings the managers in once.
public class EngineLifecycleTests
{
	[Fact]
	public void LoadInitializerCreatesScriptsOnceAcrossSceneLoads()
	{
		Harness.Begin();
		Scenes.Register();
		SceneManager.LoadScene("login");
		EngineHost.Frame();
		SceneManager.LoadScene("login");
		EngineHost.Frame();
		Assert.Single(EngineHost.AllObjects(), g => g.name == "Scripts");
		Assert.NotNull(GameManager.Instance);
	}
}
