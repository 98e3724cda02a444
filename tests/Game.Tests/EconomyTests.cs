namespace Game.Tests
{
	using System.Reflection;
	using UnityEngine;
	using Xunit;

	// The home menu over the map, the shop and its gacha, the resource popups and the gifts, played by a returning player.
	public class EconomyTests : Played
	{
		public EconomyTests(GameServerProcess server) : base(server)
		{
		}

		static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		// What the menu's counter shows: food, crystals or stamina.
		static string Shows(string counter)
		{
			return Field<tk2dTextMesh>(Field<UIScore>(BasicMenuController.instance, counter), "_text").text;
		}

		// A tap on a blank button of the menu: the message it sends to the menu.
		static void Send(string message)
		{
			BasicMenuController.instance.gameObject.SendMessage(message);
			Host.Step();
		}

		[Fact]
		public void HomeMenuShowsTheProfilesResourcesAndItsButtonsOpenTheirScreens()
		{
			Returning();
			UserProfile profile = UserProfileManager.instance.UserProfile;
			Assert.Equal(new[] { "1000", "0", "5" }, new[] { Shows("_uiScoreFood"), Shows("_textMoney"), Shows("_textStamina") });
			Assert.Equal(new[] { profile.foodCount, profile.moneyCount, profile.localStaminaCount }, new[] { 1000, 0, 5 });

			Tap(Field<UIButton>(BasicMenuController.instance, "_leftButton"));
			Popup<ShopPopUpController>();
			Shown<ShopPopUpController.Model>();
			Close();
			Send("OnStaminaButton");
			Popup<CoffeShopPopUpController>();
			Assert.Equal(ShopDataModel.ShopItemType.Stamina, Shown<CoffeShopPopUpController.Model>().shopType);
		}

		[Fact]
		public void GachaPaysFoodAndItsAnimationShowsTheNewCreature()
		{
			Returning();
			Tap(Field<UIButton>(BasicMenuController.instance, "_leftButton"));
			ShopPopUpController shop = Popup<ShopPopUpController>();
			Assert.Equal("300", Field<tk2dTextMesh>(shop, "_gachaButtonText").text);

			shop.gameObject.SendMessage("BuyGashaButton");
			GachaAnimationController animation = Popup<GachaAnimationController>();
			Assert.Equal(700, UserProfileManager.instance.UserProfile.foodCount);
			Assert.True(Frames(() => Shows("_uiScoreFood") == "700"));
			Host.RunUntil(() => false, 3);
			animation.gameObject.SendMessage("StopMachine");
			GachaResultPopUpController result = Popup<GachaResultPopUpController>();
			GachaResultPopUpController.Model shown = Shown<GachaResultPopUpController.Model>();
			Assert.Equal(2, UserProfileManager.instance.UserProfile.characterInventory.Count);
			Assert.Contains(shown.instanceId, UserProfileManager.instance.UserProfile.characterInventory.Keys);
			Assert.Equal(CacheManager.characterDM[shown.characterId].name, Field<tk2dTextMesh>(result, "_characterName").text);
		}
	}
}
