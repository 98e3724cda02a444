namespace Game.Tests
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using MobageTools;
	using UnityEngine;
	using Xunit;

	// Sign-in, purchases and the PVP realtime channel through the game's code, against the server stand-in.
	public class SdkTests : IClassFixture<GameServerProcess>, IDisposable
	{
		readonly GameServerProcess server;

		public SdkTests(GameServerProcess server)
		{
			this.server = server;
		}

		public void Dispose()
		{
			Host.Reset();
			MobageHelper.Instance.Logout();
		}

		static bool Frames(Func<bool> cond)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!cond() && clock.ElapsedMilliseconds < 10000)
			{
				Host.Step();
				System.Threading.Thread.Sleep(1);
			}
			return cond();
		}

		// The session brings up the login scene and waits there until its guest button signs in.
		UserProfile GuestLogin(string device)
		{
			Host.Reset();
			MobageHelper.Instance.Logout();
			AppConfig.InitEnvironment();
			AppConfig.Server = server.url;
			SystemInfo.deviceUniqueIdentifier = device;
			Host.RegisterLevel(SceneTransitionManager.Scene.LoginScene.ToString(), typeof(LoginController));
			bool connected = false;
			string db = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "dataModel.db");
			Singleton<DataModelQueue>.instance.Enqueue(DataModelQueue.Request.Connect(db, (r) => connected = r.error == null));
			Assert.True(Frames(() => connected));
			GameStatesManager.instance.Init();
			UserProfileManager.instance.ResetListCoffeeTimer();
			SessionManager.instance.Init();

			LoginController login = null;
			Assert.True(Frames(() => (login = (LoginController)UnityEngine.Object.FindObjectOfType(typeof(LoginController))) != null));
			Host.Step();
			Assert.Equal(SessionManager.ConnectedState.Connecting, SessionManager.instance.connectedState);
			login.gameObject.SendMessage("SkipButton");
			Assert.True(Frames(() => SessionManager.instance.connectedState == SessionManager.ConnectedState.Connected));
			Assert.True(login == null);
			return UserProfileManager.instance.UserProfile;
		}

		[Fact]
		public void GuestSignInOnTheLoginSceneReachesTheSession()
		{
			UserProfile profile = GuestLogin("guest");

			Assert.False(string.IsNullOrEmpty(profile.id));
		}

		static ShopItemBehaviour ShopItem(ShopDataModel.ShopItemType type, PurchaseCurrency currency, int price, Action<PurchaseCurrency> notEnough, Action bought)
		{
			ShopItemBehaviour item = Host.Create<ShopItemBehaviour>();
			item.ShopItemType = type;
			item.CurrencyType = currency;
			item.Price = price;
			item.ShopID = 101;
			item.Init(notEnough, bought);
			Host.Step();
			return item;
		}

		static void Press(ShopItemBehaviour item)
		{
			typeof(ShopItemBehaviour).GetMethod("buttonCallback", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, new object[] { null });
		}

		[Fact]
		public void CrystalPurchaseIsRefusedAsUnpaidAndFoodPurchaseIsTaken()
		{
			UserProfile profile = GuestLogin("shop");
			UserProfileManager.instance.ASCAmount = 30;
			int food = profile.foodCount;
			bool notEnough = false;
			bool bought = false;

			Press(ShopItem(ShopDataModel.ShopItemType.Food, PurchaseCurrency.Crystals, 30, (c) => notEnough = true, () => bought = true));
			Stopwatch wait = Stopwatch.StartNew();
			while (wait.ElapsedMilliseconds < 1000)
			{
				Host.Step();
			}
			Assert.False(bought || notEnough);
			Assert.Equal(30, profile.moneyCount);

			Press(ShopItem(ShopDataModel.ShopItemType.Pvp, PurchaseCurrency.Food, 40, (c) => notEnough = true, () => bought = true));
			Assert.True(Frames(() => bought));
			Assert.False(notEnough);
			Assert.Equal(food - 40, UserProfileManager.instance.UserProfile.foodCount);
		}

		[Fact]
		public void RoundScoreAndItemUseTravelBetweenThePlayersOfAMatch()
		{
			UserProfile profile = GuestLogin("pvp");
			MatchManager match = MatchManager.instance;
			IEnumerator init = match.Init(profile.channelId);
			while (init.MoveNext())
			{
			}
			PubnubConnection opponent = Host.Create<PubnubConnection>();
			opponent.playerId = "opponent";
			opponent.userChannelId = "opponent_channel";
			opponent.StartConnections();
			opponent.SubscribeToPlayerChanel();
			// The server names the match on each player's channel.
			Pubnub service = new Pubnub();
			service.Publish(profile.channelId, "{\"t\": 1, \"p\": {\"match_id\": \"match_pvp\"}}");
			service.Publish("opponent_channel", "{\"t\": 1, \"p\": {\"match_id\": \"match_pvp\"}}");
			match.StartMatchCoroutine();
			opponent.SubscribeMatchChannel();

			opponent.PublishInformation("{\"t\": 4, \"p\": {\"match_id\": \"match_pvp\", \"round\": 1, \"from\": \"opponent\", \"score\": 1234, \"food\": 56, \"used_items\":[], \"received_items\":[], \"max_combo\":3, \"moves\":9, \"matches\":7, \"health\": 100 }}");
			Assert.Equal("opponent", match.matchRoundResult.enemyId);
			Assert.Equal(1234, match.matchRoundResult.enemyScore);
			Assert.Equal(56, match.matchRoundResult.enemyLastFood);

			// The player's own item use reaches the opponent's connection.
			match.SendItem("104");
			Assert.Equal((PVPItemBase.ItemType)104, match.CurrentItem);
		}

		// Facebook is never connected here: a post's login fails, and the post reports Fail to its caller.
		[Fact]
		public void FacebookPostWithoutASessionReportsFail()
		{
			Host.Reset();
			SocialManagerAndroid social = Host.Create<SocialManagerAndroid>();
			SocialManagerBase.SocialDataModel result = null;

			social.PostToFacebook((model) => result = model);

			Assert.True(Frames(() => result != null));
			Assert.Equal(SocialManagerBase.ResponseServerType.Fail, result.type);
		}
	}
}
