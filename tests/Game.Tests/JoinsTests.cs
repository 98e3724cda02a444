namespace Game.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using MobageTools;
	using UnityEngine;
	using Xunit;

	// The parts that the boot, the session and the start join, run from the start in this process against the server
	// stand-in: a new player, or a returning one (the tutorial saved done, signed in as a guest).
	public class JoinsTests : Played
	{
		public JoinsTests(GameServerProcess server) : base(server)
		{
		}

		[Fact]
		public void SecondBootInTheSameProcessRoutesTheNewPlayerAgain()
		{
			foreach (int run in new[] { 1, 2 })
			{
				Assert.Equal(0, Start());
				Assert.Equal(SceneTransitionManager.Scene.IntroTutorialScene, SceneTransitionManager.CurrentScene);
			}
		}

		[Fact]
		public void PushSettingTurnedOnIsKeptByTheNextRun()
		{
			Assert.Equal(0, Start());
			// The settings' notification toggle.
			UserProfileManager.instance.CacheUserPushNotification(true);

			ProcessStartInfo next = new ProcessStartInfo("dotnet", "Start.dll \"" + persistent + "\" 30");
			next.WorkingDirectory = AppContext.BaseDirectory;
			next.RedirectStandardOutput = true;
			using (Process process = Process.Start(next))
			{
				process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
			}
			Host.Reset();
			KeyValueStorage.Init();
			Assert.True(KeyValueStorage.Instance(KeyValueStorage.Storage.USER_PROFILE).GetValue<bool>("push_notification"));
		}

		[Fact]
		public void BackAtTheFirstSceneClosesAPopupThenAsksToQuitAndQuits()
		{
			Returning();
			Assert.Equal(AppConfig.defaultScene, SceneTransitionManager.CurrentScene);
			// The settings popup (the menu's button) over the map, once it takes input: Escape closes it, and asks nothing.
			BasicMenuController.instance.gameObject.SendMessage(Field<UIButton>(BasicMenuController.instance, "_topLeftButton").messageName);
			Popup<SettingsPopUpController>();
			Assert.True(Frames(() => !UIBlocker.IsBlockingInput()));
			Escape();
			Assert.Null(PopupManager.CurrentPopupDM);
			// The Escape key on the map with nothing open.
			Escape();
			PopupController confirm = Popup<PopupController>();
			Assert.False(Application.quitRequested);
			confirm.OnRightButton();

			Assert.True(Application.quitRequested);
		}
	}
}
