namespace Game.Tests
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using UnityEngine;
	using Xunit;

	// The creatures' jobs from the returning player's map: the inventory (team, feed, recycle), the collection, the
	// ranking's reward and the stamina.
	public class CreatureTests : Played
	{
		public CreatureTests(GameServerProcess server) : base(server)
		{
		}

		// A blank button's message, sent to the script that named it (the prefab's target), and the frames of the press.
		static void Press(Component target, string button)
		{
			target.gameObject.SendMessage(Field<tk2dButton>(target, button).messageName);
			Host.RunUntil(() => false, 0.5f);
		}

		static void In(SceneTransitionManager.Scene scene)
		{
			Assert.True(Frames(() => Played.In(scene)));
			Host.Step();
		}

		// The profile the game holds now (each server answer with the user replaces it).
		static UserProfile Profile
		{
			get { return UserProfileManager.instance.UserProfile; }
		}

		static object Call(object o, string method, params object[] args)
		{
			return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
		}

		[Fact]
		public void InventoryChangesTheTeamFeedsACreatureAndRecyclesOne()
		{
			StringWriter log = Logged();
			Returning();
			Press(BasicMenuController.instance, "_rightButton");
			In(SceneTransitionManager.Scene.InventoryScene);
			InventoryController inventory = Find<InventoryController>();
			Assert.True(Frames(() => Field<bool>(inventory, "_initGame")));
			List<TeamCreatureBehaviour> team = Field<List<TeamCreatureBehaviour>>(inventory, "_teamCreatures");
			Assert.Equal(Profile.characterTeam.Values, team.Select(t => t.CharacterInstance));
			Func<InventoryItemBehaviour> row = () => Field<ScrollableList>(inventory, "_inventoryScrollableList").GetRowInstances().Select(r => r.GetComponent<InventoryItemBehaviour>()).Single();

			// The one creature left out of the team, dropped on the last team place, takes its place.
			UserCharacter outside = row().CharacterInstance;
			UserCharacter last = team[5].CharacterInstance;
			inventory.StartCoroutine((System.Collections.IEnumerator)Call(inventory, "ChangeCharacterFromInventoryToTeam", team[5], row()));
			Assert.True(Frames(() => Profile.characterTeam.ContainsKey(outside.id) && row().CharacterInstance.id == last.id));
			Assert.Equal(outside.id, team[5].CharacterInstance.id);

			// Fed: the popup shows the power now and next; the food pays the next level's cost and the level goes up.
			int food = Profile.foodCount;
			team[0].gameObject.SendMessage("BallonButtonFeed");
			FeedPopupController feed = Popup<FeedPopupController>();
			UserCharacter fed = team[0].CharacterInstance;
			Assert.Equal("100 140", Field<tk2dTextMesh>(feed, "_currentPowerText").text + " " + Field<tk2dTextMesh>(feed, "_nextPowerText").text);
			feed.gameObject.SendMessage("FeedButton");
			Assert.True(Frames(() => Profile.foodCount == food - 100 && Profile.characterInventory[fed.id].power == 140));

			// Recycled: the blender's popup shows the food it pays, and the creature leaves the inventory.
			food = Profile.foodCount;
			Call(inventory, "ShowRecyclePopUp", last, row());
			RecyclePopupController recycle = Popup<RecyclePopupController>();
			Assert.Equal("110", Field<tk2dTextMesh>(recycle, "_foodValueText").text);
			recycle.gameObject.SendMessage("RecicleButton");
			Assert.True(Frames(() => Profile.foodCount == food + 110 && !Profile.characterInventory.ContainsKey(last.id)));
			// The island of the server's new user (its six-place team) logs no exception and no error.
			Assert.Empty(Faults(log));
		}

		// The stamina the map's HUD shows: one spent on a level's start, one back after the energy time.
		[Fact]
		public void StaminaIsSpentOnALevelStartAndComesBackOverTime()
		{
			Returning();
			Func<string> hud = () => Field<tk2dTextMesh>(Field<UIScore>(BasicMenuController.instance, "_textStamina"), "_text").text;
			Assert.Equal("5", hud());

			Choose("10101");
			Popup<SelectBoostPopupController>().gameObject.SendMessage("LetsButton");
			Assert.True(Frames(() => hud() == "4"));

			TimeUtility.SetServerTime(TimeUtility.ServerTs + TimeUtility.ConvertMinutesToMiliseconds(CacheManager.constantsDM.energyTime));
			Assert.True(Frames(() => hud() == "5"));
		}

		// The collection from the shop's list button: the creatures the player has had stand open, the rest boxed.
		[Fact]
		public void CollectionShowsOwnedCreaturesOpenAndTheRestBoxed()
		{
			Returning();
			Press(BasicMenuController.instance, "_leftButton");
			Popup<ShopPopUpController>().gameObject.SendMessage("ListButton");
			In(SceneTransitionManager.Scene.CollectionScene);

			Assert.True(Frames(() => UnityEngine.Object.FindObjectsOfType(typeof(RaritySlotBehaviour)).Length > 0));
			Host.Step();
			ScrollableList list = Field<ScrollableList>(Find<CollectionController>(), "_collectionScrollableList");
			var shown = list.GetRowInstances().Select(r => r.GetComponent<CollectionItemBehaviour>()).SelectMany(r => Enumerable.Range(0, Field<int>(r, "monstersCount"))
				.Select(i => Field<CharacterDataModel[]>(r, "_characterDm")[i].id + (Field<tk2dSprite>(Field<RaritySlotBehaviour[]>(r, "_raritySlotBehaviour")[i], "_box").gameObject.activeSelf ? " boxed" : " open")));
			// The normal creatures (5 is special): the new user's (the tutorial's) had, open at the top; at the list's end,
			// those never had boxed.
			Assert.Equal(new[] { "1 open", "1000305 open", "2 open", "3 open", "4 open" }, shown.Where(t => t.EndsWith(" open")).OrderBy(t => t));
			list.GotoRow(list.listLength - 1);
			Host.RunUntil(() => false, 1);
			Assert.Contains("1010103 boxed", shown);
		}
	}

	// A ranking week of two seconds.
	public class RankingServer : GameServerProcess
	{
		public RankingServer() : base(new[] { "--RankingPeriodSeconds=2" })
		{
		}
	}

	public class RankingTests : Played, IClassFixture<RankingServer>
	{
		public RankingTests(RankingServer server) : base(server)
		{
		}

		// The player leads a friend when the week closes: the map shows the period's reward, the friends ranked and the gift's food,
		// and the gift waits among the player's gifts until claimed.
		[Fact]
		public void TheWeeksLeaderSeesItsRankingRewardOnTheMapAndClaimsItsGift()
		{
			string leader = SdkTests.GuestLogin(server, ThisDevice).id;
			UserProfile friend = SdkTests.GuestLogin(server, persistent + "-friend");
			Call<ServerUtilities.BaseResponse>((cb) => SessionManager.instance.AddFriendRequest(leader, cb));
			SdkTests.GuestLogin(server, ThisDevice);
			Call<ServerUtilities.BaseResponse>((cb) => SessionManager.instance.AcceptFriendRequest(friend.id, cb));
			MobageTools.MobageHelper.Instance.Logout();
			System.Threading.Thread.Sleep(2500);

			// The map shows its notices and narratives first (the player dismisses a notice, taps a narrative on); the reward comes after
			// the map's first sequence, so it shows when the player is next home (from the inventory).
			StringWriter log = Logged();
			Returning(false);
			PopupController last = null;
			Func<bool> shown = () =>
			{
				if (PopupManager.CurrentPopupDM != null && !PopupManager.Acting && !(PopupManager.CurrentPopupDM is RankingRewardPopUpController.Model))
				{
					string tap = PopupManager.CurrentPopupDM is NarrativePopUpController.Model ? "HurryUpFinish" : PopupManager.CurrentPopupDM is NoticePopupController.Model ? "OnDismissButton" : "OnCloseButton";
					// Once it has started (a frame after it is found), as the player's press comes.
					PopupManager.GetCurrentPopUpController<PopupController>((popup) =>
					{
						if (popup != null && popup == last)
							popup.gameObject.SendMessage(tap);
						last = popup;
					});
					Host.RunUntil(() => false, 0.5f);
				}
				return PopupManager.CurrentPopupDM is RankingRewardPopUpController.Model;
			};
			Assert.True(Frames(() => !shown() && RewardsManager.instance.ToShowCount == 1 && PopupManager.PopupCount == 0 && NotificationsPopUpManager.instance.IsShowEnable));
			foreach (SceneTransitionManager.Scene scene in new[] { SceneTransitionManager.Scene.InventoryScene, SceneTransitionManager.Scene.MapScene })
			{
				BasicMenuController.instance.gameObject.SendMessage(Field<tk2dButton>(BasicMenuController.instance, "_rightButton").messageName);
				Assert.True(Frames(() => In(scene)));
				Host.Step();
			}
			Assert.True(Frames(shown));
			RankingRewardPopUpController reward = Popup<RankingRewardPopUpController>();
			Assert.Equal("100", Field<tk2dTextMesh>(reward, "_foodScore").text);
			Assert.Equal(new[] { UserProfileManager.instance.UserProfile.nickname, friend.nickname }, Field<tk2dTextMesh[]>(reward, "_names").Take(2).Select(t => t.text));

			Close();
			int food = UserProfileManager.instance.UserProfile.foodCount;
			BasicMenuController.instance.gameObject.SendMessage("OnGiftButtonPressed");
			GiftPopUpController gifts = Popup<GiftPopUpController>();
			Assert.NotEmpty(Field<ScrollableList>(gifts, "_giftScrollableList").GetRowInstances());
			gifts.gameObject.SendMessage("OnAcceptAll");
			// Claimed: the gift's food for each week the player led (a week of two seconds here).
			Assert.True(Frames(() => UserProfileManager.instance.UserGift.Count == 0 && UserProfileManager.instance.UserProfile.foodCount > food));
			Assert.Equal(0, (UserProfileManager.instance.UserProfile.foodCount - food) % 100);
			Assert.DoesNotContain("Exception", log.ToString());
		}
	}
}
