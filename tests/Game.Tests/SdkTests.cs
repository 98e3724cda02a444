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
			return GameServerProcess.Frames(cond);
		}

		// The session brings up the login scene and waits there until its guest button signs in.
		UserProfile GuestLogin(string device)
		{
			server.Boot(device);
			Host.RegisterLevel(SceneTransitionManager.Scene.LoginScene.ToString(), typeof(LoginController));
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

		// The player's realtime channel, as the boot joins it once the session is connected.
		static MatchManager Online(UserProfile profile)
		{
			MatchManager match = MatchManager.instance;
			match.StartCoroutine(match.Init(profile.channelId));
			Host.Step();
			match.SelectedMapID = "1";
			match.SelectedLevelID = "10101";
			match.StartNewMatch();
			return match;
		}

		// A round's score goes to the server; the battle waits for its result on the realtime channel.
		static MatchRoundResult PlayRound(MatchManager match, int score)
		{
			match.StartNewRound();
			match.LastPuzzleScore = score;
			match.LastFoodScore = 10;
			match.StartCoroutine(match.SendMatchScore());
			Assert.True(Frames(() => match.state == MatchManager.State.inBattle));
			match.CurrentMatchRound = match.matchRoundResult.nextRound;
			return match.matchRoundResult;
		}

		[Fact]
		public void APlayerAloneIsPairedWithABotAndPlaysTheMatchToItsResult()
		{
			MatchManager match = Online(GuestLogin("alone"));
			SessionManager.instance.StartPvp(match.SelectedMapID, match.SelectedLevelID, null);
			match.state = MatchManager.State.startMatch;

			Assert.True(Frames(() => match.matchEnemy != null));
			Assert.IsType<OfflineBot>(match.matchEnemy);
			Assert.Equal(6, match.matchEnemy.enemyCharacters.Count);
			MatchRoundResult result;
			int rounds = 0;
			do
			{
				result = PlayRound(match, 1000);
				rounds++;
			}
			while (result.nextRound != -1);
			Assert.InRange(rounds, 2, 3);
			Assert.Equal(2, Math.Max(result.playerRoundWin, result.enemyRoundWin));
			Assert.Equal(result.playerRoundWin == 2 ? MatchManager.BattleResult.PlayerWin : MatchManager.BattleResult.EnemyWin, result.battleResult);
			Assert.Equal(10 * rounds, result.playerTotalFood);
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
