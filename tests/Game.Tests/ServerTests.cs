namespace Game.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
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

		public GameServerProcess()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			url = "http://127.0.0.1:" + port;
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "GameServer.dll --urls " + url + " --StartCharacters=1 --BoosterPrice=50 --Notices:0:title=Welcome");
			start.WorkingDirectory = AppContext.BaseDirectory;
			start.RedirectStandardOutput = true;
			process = Process.Start(start);
			process.BeginOutputReadLine();
			Stopwatch clock = Stopwatch.StartNew();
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
			this.url = url;
		}

		public void Dispose()
		{
			process.Kill();
			process.WaitForExit();
		}

		// Replies come over the network: frames run until the answer is back (or 10 s pass).
		public static bool Frames(Func<bool> cond)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!cond() && clock.ElapsedMilliseconds < 10000)
			{
				Host.Step();
				System.Threading.Thread.Sleep(1);
			}
			return cond();
		}

		// A new play on this device, as the boot leaves it before the session starts: the data model connected,
		// the game's state and profile managers set up, the server setting pointed here.
		public void Boot(string device)
		{
			Host.Reset();
			MobageHelper.Instance.Logout();
			AppConfig.InitEnvironment();
			AppConfig.Server = url;
			SystemInfo.deviceUniqueIdentifier = device;
			bool connected = false;
			string db = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "dataModel.db");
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

		static T Call<T>(Action<Action<T>> send) where T : BaseResponse
		{
			T reply = null;
			send((r) => reply = r);
			Assert.True(Frames(() => reply != null));
			return reply;
		}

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
			UserCharacter starter = Assert.Single(profile.characterTeam.Values);
			Assert.Same(profile.characterInventory[starter.id], starter);
		}

		[Fact]
		public void FriendRequestInboxAndGiftGoFromOnePlayerToTheOther()
		{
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

			Login("player-a");
			GiftResponse claimed = Call<GiftResponse>((cb) => SessionManager.instance.ClaimGift(cb));
			GiftsDataModel gift = Assert.Single(claimed.gifts.Values);
			Assert.Equal(b, gift.fromUserId);
			Assert.Equal("9999", gift.id);
			Assert.Empty(Call<GiftResponse>((cb) => SessionManager.instance.GetMyGifts(cb)).gifts);
		}

		[Fact]
		public void TeamChangeOfAnUnknownCharacterFailsAndKeepsTheTeam()
		{
			UserProfile profile = Login("team");
			string starter = new List<string>(profile.characterTeam.Keys)[0];

			BaseResponse failed = Call<BaseResponse>((cb) => SessionManager.instance.UpdateTeam(new string[] { "unknown" }, new string[] { "" }, cb));
			Assert.Equal(Error.Code.API, failed.error.code);
			Assert.Same(profile, UserProfileManager.instance.UserProfile);

			Assert.Null(Call<BaseResponse>((cb) => SessionManager.instance.UpdateTeam(new string[0], new string[0], cb)).error);
			Assert.Empty(UserProfileManager.instance.UserProfile.characterTeam);
			Assert.True(UserProfileManager.instance.UserProfile.characterInventory.ContainsKey(starter));
		}

		[Fact]
		public void AnExpiredSessionLogsInAgain()
		{
			Login("expired");
			Session session = (Session)typeof(SessionManager).GetField("_session", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(SessionManager.instance);
			session.sessionCookie = "sid=gone";

			Assert.Equal(Error.Code.SessionExpired, Call<GiftResponse>((cb) => SessionManager.instance.GetMyGifts(cb)).error.code);
			Assert.True(Frames(() => SessionManager.instance.connectedState == SessionManager.ConnectedState.Connected));
			Assert.Null(Call<GiftResponse>((cb) => SessionManager.instance.GetMyGifts(cb)).error);
		}

		[Fact]
		public void BossScoreIsRecordedAndPvpSpendsBoughtBoosters()
		{
			Login("scores");
			BossResponse first = Call<BossResponse>((cb) => SessionManager.instance.SendBossScore("1", "10103", 500, 10, 0, 60, 0f, true, cb));
			Assert.True(first.isFirstTime);
			Assert.Equal("10104", first.nextLevelId);
			Assert.Equal(500, UserProfileManager.instance.UserProfile.mapHistory["1"].gameLevelHistory["10103"].score);

			int food = UserProfileManager.instance.UserProfile.foodCount;
			Assert.Null(Call<BaseResponse>((cb) => SessionManager.instance.BuySingleBooster(new List<string> { "157" }, cb)).error);
			Assert.Equal(food - 50, UserProfileManager.instance.UserProfile.foodCount);
			PvpResponse pvp = Call<PvpResponse>((cb) => SessionManager.instance.StartPvp("1", "10101", cb));
			Assert.Equal(0, pvp.itemQuantity["157"]);
		}

		[Fact]
		public void NoticesComeInPages()
		{
			Login("notices");
			NoticeResponse notices = Call<NoticeResponse>((cb) => SessionManager.instance.GetNotices(10, 1, cb));
			Assert.Equal("Welcome", Assert.Single(notices.notices).title);
			Assert.True(notices.isLastPage);
		}
	}
}
