/*
 * Each test starts from Played's Returning and then plays as a person would: it taps, or sends
 * messages to the menu and its popups. Popup<T>, Shown<T> and Close follow the popup stack, and
 * Field reads private text meshes and lists. Results are checked both on the profile the game
 * holds and on the menu's counters, because the profile can change frames before the counter's
 * text does. Login switches the signed-in device, which the gift test uses to build friendships on
 * the server before the player returns.
 */
namespace Game.Tests
{
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using UnityEngine;
	using Xunit;
	using static ServerUtilities;

	// The home menu over the map, the shop and its gacha, the resource popups and the gifts, played by a returning player.
	public class EconomyTests : Played
	{
		public EconomyTests(GameServerProcess server) : base(server)
		{
		}

		// What the menu's counter shows: food, crystals or stamina.
		static string Shows(string counter)
		{
			// Reads the text of the tk2dTextMesh inside the menu's UIScore field named by counter,
			// such as _uiScoreFood.
			return Field<tk2dTextMesh>(Field<UIScore>(BasicMenuController.instance, counter), "_text").text;
		}

		// A tap on a blank button of the menu: the message it sends to the menu.
		static void Send(string message)
		{
			BasicMenuController.instance.gameObject.SendMessage(message);
			// One frame after the message, before the caller checks what it opened.
			Host.Step();
		}

		[Fact]
		public void HomeMenuShowsTheProfilesResourcesAndItsButtonsOpenTheirScreens()
		{
			Returning();
			UserProfile profile = UserProfileManager.instance.UserProfile;
			// A returning player starts with 1000 food, 0 crystals and 5 stamina. The first array
			// is what the menu shows, the second is the profile.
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
			int owned = UserProfileManager.instance.UserProfile.characterInventory.Count;
			Tap(Field<UIButton>(BasicMenuController.instance, "_leftButton"));
			ShopPopUpController shop = Popup<ShopPopUpController>();
			// The gacha's price is 300 food, so buying takes 1000 down to 700.
			Assert.Equal("300", Field<tk2dTextMesh>(shop, "_gachaButtonText").text);

			shop.gameObject.SendMessage("BuyGashaButton");
			GachaAnimationController animation = Popup<GachaAnimationController>();
			// The profile is already paid once the animation popup is up, while the menu's counter
			// catches up over frames.
			Assert.Equal(700, UserProfileManager.instance.UserProfile.foodCount);
			Assert.True(Frames(() => Shows("_uiScoreFood") == "700"));
			// Three seconds of frames with the machine running before it is stopped.
			Host.RunUntil(() => false, 3);
			animation.gameObject.SendMessage("StopMachine");
			GachaResultPopUpController result = Popup<GachaResultPopUpController>();
			GachaResultPopUpController.Model shown = Shown<GachaResultPopUpController.Model>();
			// The draw adds one creature. The result's instance id is in the inventory, and its
			// shown name comes from the cached character data.
			Assert.Equal(owned + 1, UserProfileManager.instance.UserProfile.characterInventory.Count);
			Assert.Contains(shown.instanceId, UserProfileManager.instance.UserProfile.characterInventory.Keys);
			Assert.Equal(CacheManager.characterDM[shown.characterId].name, Field<tk2dTextMesh>(result, "_characterName").text);
		}

		[Fact]
		public void ShopBuysInItsCurrencyAndTopsUpWhenShortAndBillingRefusesCrystals()
		{
			Returning();
			Tap(Field<UIButton>(BasicMenuController.instance, "_leftButton"));
			ShopPopUpController shop = Popup<ShopPopUpController>();
			shop.gameObject.SendMessage("ItemButton");
			// A second of frames for the item list to fill after ItemButton.
			Host.RunUntil(() => false, 1);
			ShopPvpItemBehaviour item = Field<ScrollableList>(shop, "_itemScrollableList").GetRowInstances()[0].GetComponent<ShopPvpItemBehaviour>();
			Assert.Equal("100", Field<tk2dTextMesh>(item, "_priceTextMesh").text);
			// The first item costs 100 food, so 1000 becomes 900.
			Tap(item);
			Assert.True(Frames(() => Shows("_uiScoreFood") == "900"));
			Assert.Equal(900, UserProfileManager.instance.UserProfile.foodCount);
			Close();

			Send("OnFoodButton");
			BuyResourcesPopUpController food = Popup<BuyResourcesPopUpController>();
			Assert.Equal(ShopDataModel.ShopItemType.Food, Shown<BuyResourcesPopUpController.Model>().shopType);
			ShopItemBehaviour row = Field<System.Collections.Generic.List<ShopItemBehaviour>>(food, "_items")[0];
			// The first food pack's price is 1, while the profile's moneyCount is still 0 here.
			Assert.Equal("1", Field<tk2dTextMesh>(row, "_priceTextMesh").text);

			// No crystals: the top-up of crystals opens.
			Tap(row);
			Popup<BuyASCPopUpController>();
			Assert.Equal(ShopDataModel.ShopItemType.Crystal, Shown<BuyASCPopUpController.Model>().shopType);
			Close();

			// Crystals on the SDK's balance: billing answers unpaid, so no food comes and the popup stays.
			UserProfileManager.instance.ASCAmount = 1;
			Send("OnFoodButton");
			row = Field<System.Collections.Generic.List<ShopItemBehaviour>>(Popup<BuyResourcesPopUpController>(), "_items")[0];
			Tap(row);
			Host.RunUntil(() => false, 1);
			Shown<BuyResourcesPopUpController.Model>();
			Assert.Equal(new[] { 900, 1 }, new[] { UserProfileManager.instance.UserProfile.foodCount, UserProfileManager.instance.UserProfile.moneyCount });
			Assert.Equal("900", Shows("_uiScoreFood"));
		}

		/// <summary>
		/// Boots the server for the device, signs in as a guest and waits until the session is
		/// connected. Returns the signed-in user's id.
		/// </summary>
		string Login(string device)
		{
			server.Boot(device);
			MobageTools.MobageHelper.Instance.LoginAsGuest();
			SessionManager.instance.Init();
			Assert.True(Frames(() => SessionManager.instance.connectedState == SessionManager.ConnectedState.Connected));
			return UserProfileManager.instance.UserProfile.id;
		}

		// Friends (made on the server as the friends' screens do) send the coffee gift the basic menu sends (9999) and the
		// data's character gift (1).
		[Fact]
		public void FriendsCoffeeAndCharacterGiftsAreListedAndClaimedIntoTheStaminaAndTheLab()
		{
			string me = Login(ThisDevice);
			string[] nicknames = new string[2];
			for (int i = 0; i < 2; i++)
			{
				string other = Login(persistent + "-friend" + i);
				nicknames[i] = UserProfileManager.instance.UserProfile.nickname;
				Call<BaseResponse>((cb) => SessionManager.instance.AddFriendRequest(me, cb));
				Login(ThisDevice);
				Call<BaseResponse>((cb) => SessionManager.instance.AcceptFriendRequest(other, cb));
				Login(persistent + "-friend" + i);
				Call<BaseResponse>((cb) => SessionManager.instance.SendGift(me, i == 0 ? "9999" : "1", cb));
			}

			StringWriter log = Logged();
			Returning();
			Assert.Equal("2", Field<tk2dTextMesh>(BasicMenuController.instance, "_giftCount").text);
			Send("OnGiftButtonPressed");
			GiftPopUpController gifts = Popup<GiftPopUpController>();
			Assert.Equal(nicknames, Field<ScrollableList>(gifts, "_giftScrollableList").GetRowInstances().Select(r => Field<tk2dTextMesh>(r.GetComponent<GiftItemBehaviour>(), "_playerNameText").text).OrderBy(n => n));

			gifts.gameObject.SendMessage("OnAcceptAll");
			// Accepting all empties the gift list, and the coffee gift adds one stamina, taking it
			// from 5 to 6.
			Assert.True(Frames(() => UserProfileManager.instance.UserGift.Count == 0 && Shows("_textStamina") == "6"));
			Assert.Equal(6, UserProfileManager.instance.UserProfile.localStaminaCount);
			Assert.True(Field<tk2dTextMesh>(gifts, "_noGiftText").gameObject.activeSelf);

			// The character gift's creature (2) is in the lab, beside the new user's own (5), out of the team.
			Close();
			Tap(Field<UIButton>(BasicMenuController.instance, "_rightButton"));
			Assert.True(Frames(() => In(SceneTransitionManager.Scene.InventoryScene) && Field<bool>(Find<InventoryController>(), "_initGame")));
			Host.Step();
			Assert.Equal(new[] { "2", "5" }, Field<ScrollableList>(Find<InventoryController>(), "_inventoryScrollableList").GetRowInstances().Select(r => r.GetComponent<InventoryItemBehaviour>().CharacterInstance.characterDM.id).OrderBy(id => id));
			Assert.Empty(Faults(log));
		}
	}
}
