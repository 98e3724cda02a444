namespace Game.Tests
{
	using System;
	using System.IO;
	using UnityEngine;
	using Xunit;

	// The start, as a user runs it, against the server stand-in: the boot goes online and the router takes a new
	// player into the tutorial.
	public class StartTests : IClassFixture<GameServerProcess>
	{
		readonly GameServerProcess server;

		public StartTests(GameServerProcess server)
		{
			this.server = server;
		}

		[Fact]
		public void BootGoesOnlineAndRoutesANewPlayerToTheTutorial()
		{
			Host.Reset();
			Environment.SetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE, server.url);
			string persistent = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
			try
			{
				Assert.Equal(0, Start.Main(new[] { persistent, "30" }));
				Assert.Equal(InitializationManager.State.OnlineReady, Singleton<InitializationManager>.instance.CurrentState);
				Assert.Equal(SceneTransitionManager.Scene.IntroTutorialScene, SceneTransitionManager.CurrentScene);
				Assert.True(File.Exists(Path.Combine(persistent, "keyValue.db")));
			}
			finally
			{
				Environment.SetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE, null);
				Host.RealTime = false;
				Host.Reset();
			}
		}
	}
}
