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
	public class JoinsTests : IClassFixture<GameServerProcess>, IDisposable
	{
		readonly GameServerProcess server;
		readonly string persistent = Path.Combine(Path.GetTempPath(), "joins-" + Guid.NewGuid().ToString("N"));

		public JoinsTests(GameServerProcess server)
		{
			this.server = server;
			Environment.SetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE, server.url);
			SystemInfo.deviceUniqueIdentifier = persistent;
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE, null);
			MobageHelper.Instance.Logout();
			Host.Reset();
		}

		static bool Frames(Func<bool> cond)
		{
			return GameServerProcess.Frames(cond);
		}

		// The start's Main on the folder, after the engine's reset; frames then run as fast as they can again.
		int Start(float limit = 30)
		{
			Host.Reset();
			int exit = global::Start.Main(new[] { persistent, limit.ToString() });
			Host.RealTime = false;
			return exit;
		}

		// A player who has finished the tutorial (saved done on the device, as TutorialState saves it, and told to the
		// server, as the tutorial's end does) comes back signed in, and goes online.
		void Returning()
		{
			Directory.CreateDirectory(persistent);
			File.Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "keyValue.db"), Path.Combine(persistent, "keyValue.db"));
			Application.persistentDataPath = persistent;
			KeyValueStorage.Init();
			KeyValueStorage.Instance(KeyValueStorage.Storage.TUTORIAL).SetValue<string>("CURRENT_STEP", "_END");
			MobageHelper.Instance.LoginAsGuest();
			Assert.Equal(0, Start());
			bool told = false;
			SessionManager.instance.TutorialDone((r) => told = r.error == null);
			Assert.True(Frames(() => told));
			// The router's MapScene does not finish loading yet (the map's blanks), so the start stops at its limit.
			Start(3);
			Assert.True(Frames(() => InitializationManager.instance.CurrentState == InitializationManager.State.OnlineReady));
			Assert.Equal(SessionManager.ConnectedState.Connected, SessionManager.instance.connectedState);
		}

		// The popup's controller, once its level has loaded; and the model the top popup shows.
		static T Popup<T>() where T : PopupController
		{
			T popup = null;
			Assert.True(Frames(() => (popup = UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(p => p.GetType() == typeof(T))) != null));
			Host.Step();
			return popup;
		}

		static T Shown<T>() where T : PopupDataModel
		{
			return Assert.IsType<T>(PopupManager.CurrentPopupDM);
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
		public void FriendSearchPopupOpensOnItsLevel()
		{
			Assert.Equal(0, Start());

			PopupManager.ShowPopup(PopupDataModel.SearchFriend(null), SceneTransitionManager.Scene.SearchFriendsPopUpScene);

			Popup<SearchFriendPopUpController>();
			Shown<SearchFriendPopUpController.Model>();
		}

		[Fact]
		public void ServerNoticeIsFetchedOnlineAndShown()
		{
			Returning();
			Assert.True(Frames(() => NoticeManager.instance.Count == 1));

			NoticeManager.instance.ShowCurrentNotice();

			Popup<NoticePopupController>();
			Assert.Equal("Welcome", Shown<NoticePopupController.Model>().notice.title);
			Assert.Equal(0, NoticeManager.instance.Count);
		}

		[Fact]
		public void FirstEntryToTheMapShowsItsNarrativeOnce()
		{
			Returning();
			NarrativeManager narratives = NarrativeManager.instance;

			narratives.CheckTrigger(NarrativeDataModel.Trigger.FIRST_ENTER_MAP, "1");
			narratives.CheckTrigger(NarrativeDataModel.Trigger.FIRST_ENTER_MAP, "1");
			Assert.Equal(1, narratives.Count);
			narratives.ShowNarrative();

			Popup<NarrativePopUpController>();
			Assert.Equal("narrative_1", Shown<NarrativePopUpController.Model>().narrativeData.keyName);
		}

		[Fact]
		public void ReachedAchievementGrantsItsGiftAndIsAnnounced()
		{
			Returning();
			SessionManager.instance.SetUserStat("WINS", "1");
			bool reached = false, asking = false;
			Assert.True(Frames(() =>
			{
				if (!asking)
				{
					asking = true;
					SessionManager.instance.ListUserAchievements((r) => { reached = r.achievementsStats[0].complete; asking = false; });
				}
				return reached;
			}));

			UserProfileManager.instance.GetGifts();
			Assert.True(Frames(() => AchievementManager.instance.Count == 1));
			Assert.Contains(UserProfileManager.instance.UserGift, g => g.achievementKey == "first_win" && g.id == "2");
			AchievementManager.instance.ShowAchievements();

			Popup<AchievementNotificationPopUpController>();
			Assert.Equal("First win", Shown<AchievementNotificationPopUpController.Model>().achivementName);
			// The next look at the gifts announces it no more.
			UserProfileManager.instance.GetGifts();
			Assert.False(Frames(() => AchievementManager.instance.Count > 0));
		}

		[Fact]
		public void LogoutFromSettingsLeavesTheSessionForTheLoginScene()
		{
			Returning();
			PopupManager.ShowPopup(PopupDataModel.Settings(), SceneTransitionManager.Scene.SettingsPopUpScene);
			Popup<SettingsPopUpController>().gameObject.SendMessage("MobageLogoutButton");

			PopupController confirm = Popup<PopupController>();
			Shown<PopupDataModel>();
			confirm.OnRightButton();

			Assert.True(Frames(() => UnityEngine.Object.FindObjectOfType(typeof(LoginController)) != null));
			Assert.Equal(SessionManager.ConnectedState.Connecting, SessionManager.instance.connectedState);
		}

		[Fact]
		public void BackAtTheFirstSceneAsksToQuitAndQuits()
		{
			Returning();
			Assert.Equal(AppConfig.defaultScene, SceneTransitionManager.CurrentScene);
			BackButton back = Host.Create<BackButton>();
			back.alternateTarget = null;
			Host.Step();

			// A tap on the button (the Escape key waits while the map's loading holds the input).
			back.gameObject.SendMessage("OnClick");
			PopupController confirm = Popup<PopupController>();
			Assert.False(Application.quitRequested);
			confirm.OnRightButton();

			Assert.True(Application.quitRequested);
		}
	}
}
