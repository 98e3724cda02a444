namespace Game.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using MobageTools;
	using UnityEngine;
	using Xunit;
	using static ServerUtilities;

	// The game server stand-in, run on a free loopback port for the server tests.
	public class GameServerProcess : IDisposable
	{
		public readonly string url;
		readonly Process process;

		public GameServerProcess() : this(new string[0])
		{
		}

		// The stand-in with more settings (command line form), for a test class of its own.
		protected GameServerProcess(params string[] settings)
		{
			// Binding to port 0 lets the OS hand out a free port; the listener is stopped at once
			// so the server can bind that same port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			url = "http://127.0.0.1:" + port;
			// The notice setting gives the server exactly one notice titled Welcome, which
			// NoticesComeInPages expects; any extra settings are appended after it.
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "GameServer.dll --urls " + url + " --Notices:0:title=Welcome " + string.Join(" ", settings));
			start.WorkingDirectory = AppContext.BaseDirectory;
			start.RedirectStandardOutput = true;
			process = Process.Start(start);
			// Reading the redirected output in the background keeps the server from blocking once
			// the pipe's buffer fills.
			process.BeginOutputReadLine();
			Stopwatch clock = Stopwatch.StartNew();
			// The server counts as up once a TCP connect succeeds, tried every 100 ms for up to 20
			// s; if it never answers, the constructor still returns and the tests fail on their
			// own requests.
			while (clock.ElapsedMilliseconds < 20000)
			{
				try
				{
					new TcpClient("127.0.0.1", port).Dispose();
					return;
				}
				catch (SocketException)
				{
					System.Threading.Thread.Sleep(100);
				}
			}
		}

		// The server another process started: a second player's device joins it.
		internal GameServerProcess(string url)
		{
			// No process is started or held here; the instance only carries the url for Boot.
			this.url = url;
		}

		public void Dispose()
		{
			process.Kill();
			process.WaitForExit();
		}

		// Replies come over the network: frames run until the answer is back (or 10 s pass).
		public static bool Frames(Func<bool> cond, int seconds = 10)
		{
			Stopwatch clock = Stopwatch.StartNew();
			// The condition is checked before each host step, with a 1 ms sleep between steps;
			// with seconds = 10 the loop gives up after 10000 ms.
			while (!cond() && clock.ElapsedMilliseconds < seconds * 1000)
			{
				Host.Step();
				System.Threading.Thread.Sleep(1);
			}
			// The condition is checked once more so that one met on the last step still counts;
			// callers pass the result to Assert.True.
			return cond();
		}

		// A new play on this device, as the boot leaves it before the session starts: the data model connected,
		// the game's state and profile managers set up, the server setting pointed here.
		public void Boot(string device)
		{
			// The previous play's host objects and guest login are cleared first, so nothing from
			// an earlier test carries into this boot.
			Host.Reset();
			MobageHelper.Instance.Logout();
			AppConfig.InitEnvironment();
			AppConfig.Server = url;
			// The device id is what tells players apart: booting with the same name again signs in
			// as the same player, which the friend and gift test relies on.
			SystemInfo.deviceUniqueIdentifier = device;
			bool connected = false;
			string db = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "dataModel.db");
			// The data model connects through the queue; the callback's null error sets the flag
			// that Frames waits on.
			Singleton<DataModelQueue>.instance.Enqueue(DataModelQueue.Request.Connect(db, (r) => connected = r.error == null));
			Assert.True(Frames(() => connected));
			GameStatesManager.instance.Init();
			UserProfileManager.instance.ResetListCoffeeTimer();
		}
	}

	// SessionManager against the server stand-in: the OAuth login, then each group of requests
	// through ServerUtilities' parsing, with every reply sent encrypted.
	public class ServerTests : IClassFixture<GameServerProcess>, IDisposable
	{
		readonly GameServerProcess server;

		public ServerTests(GameServerProcess server)
		{
			this.server = server;
		}

		public void Dispose()
		{
			MobageHelper.Instance.Logout();
			Host.Reset();
		}

		static bool Frames(Func<bool> cond)
		{
			return GameServerProcess.Frames(cond);
		}

		/// <summary>
		/// The reply is returned even when its error is set, so tests can check failures as well as
		/// successes.
		/// </summary>
		static T Call<T>(Action<Action<T>> send) where T : BaseResponse
		{
			T reply = null;
			send((r) => reply = r);
			Assert.True(Frames(() => reply != null));
			return reply;
		}

		/// <summary>
		/// Boot, guest login, then session init, in that order; the call waits until the session
		/// reports Connected and returns the profile it loaded.
		/// </summary>
		UserProfile Login(string device)
		{
			server.Boot(device);
			MobageHelper.Instance.LoginAsGuest();
			SessionManager.instance.Init();
			Assert.True(Frames(() => SessionManager.instance.connectedState == SessionManager.ConnectedState.Connected));
			return UserProfileManager.instance.UserProfile;
		}

		[Fact]
		public void LoginReachesConnectedWithTheServersProfile()
		{
			UserProfile profile = Login("login");

			Assert.StartsWith("Player", profile.nickname);
			Assert.Equal(6, profile.characterTeam.Count);
			UserCharacter starter = profile.characterTeam.Values.First();
			// The starter in the team is the same object as the one in the inventory, not a copy.
			Assert.Same(profile.characterInventory[starter.id], starter);
			Assert.Equal("10101", profile.mapLevelState.levelId);
			Assert.Equal(30001, profile.mapHistory[profile.mapLevelState.mapId].mapDM.bundleId);
		}

		[Fact]
		public void FriendRequestInboxAndGiftGoFromOnePlayerToTheOther()
		{
			// Player b is logged in first so its id exists before a sends the request; each later
			// Login switches the game to the other device.
			string b = Login("player-b").id;
			string a = Login("player-a").id;
			Assert.Null(Call<BaseResponse>((cb) => SessionManager.instance.AddFriendRequest(b, cb)).error);

			Login("player-b");
			FriendInboxResponse inbox = Call<FriendInboxResponse>((cb) => SessionManager.instance.GetMessages(100, 1, cb));
			Assert.Equal(a, Assert.Single(inbox.friendRequests.Values).id);
			Assert.Null(Call<BaseResponse>((cb) => SessionManager.instance.AcceptFriendRequest(a, cb)).error);
			FriendResponse friends = Call<FriendResponse>((cb) => SessionManager.instance.GetMyFriends(10, 1, string.Empty, cb));
			Assert.Equal(FriendStatus.ONLINE, friends.friends[a].status);
			Assert.Null(Call<BaseResponse>((cb) => SessionManager.instance.SendGift(a, "9999", cb)).error);

			// The stamina is read after a's login and before the claim, so the check adds only the
			// claimed gift's value.
			int coffee = Login("player-a").staminaCount;
			GiftResponse claimed = Call<GiftResponse>((cb) => SessionManager.instance.ClaimGift(cb));
			GiftsDataModel gift = Assert.Single(claimed.gifts.Values);
			Assert.Equal(b, gift.fromUserId);
			Assert.Null(gift.achievementKey);
			Assert.Equal(GiftDataModel.GiftType.Coffe, CacheManager.giftDm[gift.id].giftType);
			Assert.Equal(coffee + CacheManager.giftDm[gift.id].value, UserProfileManager.instance.UserProfile.staminaCount);
			Assert.Empty(Call<GiftResponse>((cb) => SessionManager.instance.GetMyGifts(cb)).gifts);
		}

		[Fact]
		public void TeamChangeOfAnUnknownCharacterFailsAndKeepsTheTeam()
		{
			UserProfile profile = Login("team");
			string starter = new List<string>(profile.characterTeam.Keys)[0];

			BaseResponse failed = Call<BaseResponse>((cb) => SessionManager.instance.UpdateTeam(new string[] { "unknown" }, new string[] { "" }, cb));
			Assert.Equal(Error.Code.API, failed.error.code);
			// The failed change leaves the same profile object in place.
			Assert.Same(profile, UserProfileManager.instance.UserProfile);

			Assert.Null(Call<BaseResponse>((cb) => SessionManager.instance.UpdateTeam(new string[0], new string[0], cb)).error);
			// An empty team is accepted: the team is cleared while the starter stays in the
			// inventory.
			Assert.Empty(UserProfileManager.instance.UserProfile.characterTeam);
			Assert.True(UserProfileManager.instance.UserProfile.characterInventory.ContainsKey(starter));
		}

		[Fact]
		public void AnExpiredSessionLogsInAgain()
		{
			Login("expired");
			// The private session is reached by reflection so its cookie can be replaced, making
			// the server treat the next request as expired.
			Session session = (Session)typeof(SessionManager).GetField("_session", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(SessionManager.instance);
			session.sessionCookie = "sid=gone";

			Assert.Equal(Error.Code.SessionExpired, Call<GiftResponse>((cb) => SessionManager.instance.GetMyGifts(cb)).error.code);
			// After reporting SessionExpired the session connects again without help, and the
			// repeated request succeeds.
			Assert.True(Frames(() => SessionManager.instance.connectedState == SessionManager.ConnectedState.Connected));
			Assert.Null(Call<GiftResponse>((cb) => SessionManager.instance.GetMyGifts(cb)).error);
		}

		[Fact]
		public void BossScoreIsRecordedAndPvpSpendsBoughtBoosters()
		{
			Login("scores");
			BossResponse first = Call<BossResponse>((cb) => SessionManager.instance.SendBossScore("1", "10103", 150, 10, 0, 60, 0f, true, cb));
			// The first score sent for this level reports first time.
			Assert.True(first.isFirstTime);
			// Passed: the data's next level opens.
			Assert.Equal(new[] { "1", "10104" }, new[] { first.nextLevelMapId, first.nextLevelId });
			// The history keeps the stars, the thresholds the battle score (score times the power of the team's first two, 100 each) reached.
			Assert.Equal(2, UserProfileManager.instance.UserProfile.mapHistory["1"].gameLevelHistory["10103"].score);

			int food = UserProfileManager.instance.UserProfile.foodCount;
			Assert.Null(Call<BaseResponse>((cb) => SessionManager.instance.BuySingleBooster(new List<string> { "157" }, cb)).error);
			// At the shop's price, which the boost popup shows.
			Assert.Equal(food - CacheManager.boostItemDM["157"].price, UserProfileManager.instance.UserProfile.foodCount);
			// The match start's item counts are the PVP items' alone (the ones the profile holds), not the booster bought.
			PvpResponse pvp = Call<PvpResponse>((cb) => SessionManager.instance.StartPvp("1", "10101", cb));
			Assert.DoesNotContain("157", pvp.itemQuantity.Keys);
		}

		[Fact]
		public void SpentEnergyShowsOneLessAndComesBackAfterTheEnergyTime()
		{
			Login("stamina");
			// The recharge loop that UserProfileManager.Init starts, counting the shown stamina every second.
			UserProfileManager.instance.StartCoroutine((System.Collections.IEnumerator)typeof(UserProfileManager).GetMethod("EnergyRechargerCoroutine", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(UserProfileManager.instance, null));
			Assert.Null(Call<PvpResponse>((cb) => SessionManager.instance.StartPvp("1", "10101", cb)).error);
			UserProfile profile = UserProfileManager.instance.UserProfile;
			// The condition is never true, so this just runs frames for 1.5 s, letting the loop
			// count at least once.
			Host.RunUntil(() => false, 1.5f);
			// Starting the match spent one unit: the shown stamina goes from 5 to 4.
			Assert.Equal(4, profile.localStaminaCount);

			// Moving server time forward by one energyTime recharges one unit, bringing the shown
			// stamina back to 5.
			TimeUtility.SetServerTime(TimeUtility.ServerTs + TimeUtility.ConvertMinutesToMiliseconds(CacheManager.constantsDM.energyTime));
			Host.RunUntil(() => false, 1.5f);
			Assert.Equal(5, profile.localStaminaCount);
		}

		[Fact]
		public void RecyclingPaysTheValueThePopupShows()
		{
			UserProfile profile = Login("recycle");
			UserCharacter creature = profile.characterInventory.Values.First();
			// For example, power 10, growth 2 and base 5 would show 10 × 2 + 5 = 25 food.
			int shown = creature.power * CacheManager.constantsDM.recycleGrowthPerPower + CacheManager.constantsDM.recycleBaseReturn;
			int food = profile.foodCount;

			PurchaseResponse sold = Call<PurchaseResponse>((cb) => SessionManager.instance.PurchaseSellCharacter(creature.id, cb));
			int gain = Assert.Single(sold.Update.Values).Foodresouces;
			// The test applies the reported gain itself, then checks both the local count and the
			// count a fresh login reads from the server.
			UserProfileManager.instance.UpdateFoodCount(gain);
			Assert.Equal(shown, gain);
			Assert.Equal(food + shown, UserProfileManager.instance.UserProfile.foodCount);
			Assert.Equal(food + shown, Login("recycle").foodCount);
		}

		// The food the feed popup asks for the creature's next level (TeamCreatureBehaviour.BallonButtonFeedCoroutine).
		static int FeedCost(string id)
		{
			UserCharacter creature = UserProfileManager.instance.UserProfile.characterInventory[id];
			CharacterLevelDataModel next = null;
			// The growth curve's row for the next level gives the feed cost as its exp.
			DataModelQueue.GetCharacterCurveValue<CharacterLevelDataModel>(creature.characterDM.keyGrowthCurve, creature.level + 1, (l) => next = l);
			Assert.True(Frames(() => next != null));
			return next.exp;
		}

		[Fact]
		public void FeedingChargesTheNextLevelsCostAndIsRefusedWhenFoodIsShort()
		{
			string id = new List<string>(Login("feed").characterInventory.Keys)[0];
			int food = UserProfileManager.instance.UserProfile.foodCount;
			int cost = FeedCost(id);
			Assert.Null(Call<BaseResponse>((cb) => SessionManager.instance.Evolve(id, cb)).error);
			Assert.Equal(food - cost, UserProfileManager.instance.UserProfile.foodCount);

			cost = FeedCost(id);
			List<string> boosters = new List<string>();
			// The loop assumes 50 food per booster, since the count left must match the profile's.
			// For example, food 130 and cost 100 buy one booster, leaving 80, which is below the
			// cost.
			for (food = UserProfileManager.instance.UserProfile.foodCount; food >= cost; food -= 50)
			{
				boosters.Add("157");
			}
			Assert.Null(Call<BaseResponse>((cb) => SessionManager.instance.BuySingleBooster(boosters, cb)).error);
			Assert.Equal(food, UserProfileManager.instance.UserProfile.foodCount);
			// The local currency check agrees with the server that the feed can't be paid.
			Assert.False(IAPManager.HaveEnoughCurrency(cost, PurchaseCurrency.Food));
			Assert.Equal(Error.Code.API, Call<BaseResponse>((cb) => SessionManager.instance.Evolve(id, cb)).error.code);
			// A fresh login shows the server kept the food, and the creature stays at level 2 from
			// its one paid feed.
			Assert.Equal(food, Login("feed").foodCount);
			Assert.Equal(2, UserProfileManager.instance.UserProfile.characterInventory[id].level);
		}

		[Fact]
		public void NoticesComeInPages()
		{
			Login("notices");
			// Page 1 with page size 10 holds the single configured notice and is marked as the
			// last page.
			NoticeResponse notices = Call<NoticeResponse>((cb) => SessionManager.instance.GetNotices(10, 1, cb));
			Assert.Equal("Welcome", Assert.Single(notices.notices).title);
			Assert.True(notices.isLastPage);
		}
	}
}
