namespace Game.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using Xunit;

	// The start, run as a user runs it, against the server stand-in: the boot goes online and the router takes a new
	// player into the tutorial, on a first run and again on a second run with the same persistent folder.
	public class StartTests : IClassFixture<GameServerProcess>
	{
		readonly GameServerProcess server;

		public StartTests(GameServerProcess server)
		{
			this.server = server;
		}

		string Run(string persistent)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "Start.dll \"" + persistent + "\" 30");
			start.WorkingDirectory = AppContext.BaseDirectory;
			start.RedirectStandardOutput = true;
			start.Environment["GAME_SERVER_URL"] = server.url;
			using (Process process = Process.Start(start))
			{
				string log = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, log);
				return log;
			}
		}

		[Fact]
		public void BootGoesOnlineAndRoutesANewPlayerToTheTutorial()
		{
			string persistent = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
			foreach (string log in new[] { Run(persistent), Run(persistent) })
			{
				Assert.Contains("State changed to: OnlineReady", log);
				Assert.Contains("the router went to IntroTutorialScene", log);
			}
			Assert.True(File.Exists(Path.Combine(persistent, "keyValue.db")));
		}
	}
}
