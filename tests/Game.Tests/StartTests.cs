namespace Game.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using Xunit;

	// The start, run as a user runs it, against the server stand-in: the boot goes online and the router takes a new
	// player into the tutorial, on a first run and again on a second run with the same persistent folder; a returning
	// player's folder (its device) is taken home to the map by a start of its own.
	public class StartTests : Played
	{
		public StartTests(GameServerProcess server) : base(server)
		{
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
			foreach (string log in new[] { Run(persistent), Run(persistent) })
			{
				Assert.Contains("State changed to: OnlineReady", log);
				Assert.Contains("the router went to IntroTutorialScene", log);
			}
			Assert.True(File.Exists(Path.Combine(persistent, "keyValue.db")));
		}

		[Fact]
		public void ReturningPlayerStartedAgainIsTakenToTheMap()
		{
			Saved();
			Assert.Contains("the router went to MapScene", Run(persistent));
		}
	}
}
