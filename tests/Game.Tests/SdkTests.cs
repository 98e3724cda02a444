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

	// Sign-in and purchases through the game's code, against the server stand-in.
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
		internal static UserProfile GuestLogin(GameServerProcess server, string device)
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
			UserProfile profile = GuestLogin(server, "guest");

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
			UserProfile profile = GuestLogin(server, "shop");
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
