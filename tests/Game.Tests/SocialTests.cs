/*
 * Plays the social screens against a running game server, as this device's player, with other
 * players signed in on other device folders to send and answer friend requests and coffee. The
 * session follows the latest sign-in, so each Call after Other acts as that other player until the
 * next sign-in. Tests bring the map up with Returning and then work the UI as taps would, by
 * SendMessage with a button's message name or by Tap. Frames waits for server answers to reach the
 * screen. Each outcome is checked on the screen and, through SessionManager calls, against the
 * server's own view.
 */
namespace Game.Tests
{
	using System;
	using System.Linq;
	using System.Reflection;
	using MobageTools;
	using static ServerUtilities;
	using UnityEngine;
	using Xunit;

	// The social screens and what the map shows a returning player: friends, search, inbox, achievements, notices,
	// narrative, settings, played from the map through the basic menu's buttons.
	public class SocialTests : Played
	{
		public SocialTests(GameServerProcess server) : base(server)
		{
		}

		// Another player, signed in on another device: its id.
		string Other(string device)
		{
			// The device folder is persistent plus the suffix, so the same suffix signs the same
			// player in again and a new suffix makes a new player.
			return SdkTests.GuestLogin(server, persistent + device).id;
		}

		// A tap on one of the basic menu's buttons: the message it sends to the menu.
		static void Menu(string button)
		{
			BasicMenuController menu = BasicMenuController.instance;
			// Sends the button's own message name to the menu object, so the menu reacts as to a
			// real tap; one step lets it act.
			menu.gameObject.SendMessage(Field<UIButton>(menu, button).messageName);
			Host.Step();
		}

		[Fact]
		public void NoticeIsShownAtHomeAndKeptInTheHistory()
		{
			// Home is called by the test itself, so the popup models it returns can be read.
			Returning(home: false);
			// Distinct, as the same model can turn up more than once; after the Welcome notice is
			// shown, the manager's count is 0.
			Assert.Equal("Welcome", Assert.Single(Home().OfType<NoticePopupController.Model>().Distinct()).notice.title);
			Assert.Equal(0, NoticeManager.instance.Count);

			Menu("_topLeftButton");
			// The settings' notices button sends its message to the popup.
			Popup<SettingsPopUpController>().gameObject.SendMessage("NoticeButton");
			Popup<NoticeHistoryPopupController>();
			// The history lists its notices as NoticeBehaviour objects; the wait passes once one
			// title reads Welcome.
			Assert.True(Frames(() => UnityEngine.Object.FindObjectsOfType(typeof(NoticeBehaviour)).Any(n => Field<tk2dTextMesh>(n, "_noticeTitle").text == "Welcome")));
		}

		[Fact]
		public void FirstEntryToTheMapShowsItsNarrativeOnce()
		{
			Returning(home: false);
			Assert.Equal("narrative_1", Assert.Single(Home().OfType<NarrativePopUpController.Model>().Distinct()).narrativeData.keyName);

			// To the inventory and back home with the menu's right button.
			Menu("_rightButton");
			// Waits for the transition to finish, not only for the scene to change, before the
			// next tap.
			Assert.True(Frames(() => SceneTransitionManager.CurrentScene == SceneTransitionManager.Scene.InventoryScene && !SceneTransitionManager.transitionActive));
			// One more frame before the same button, which on the inventory leads back to the map.
			Host.Step();
			Menu("_rightButton");
			Assert.True(Frames(() => SceneTransitionManager.CurrentScene == SceneTransitionManager.Scene.MapScene && !SceneTransitionManager.transitionActive));
			// A second entry to the map shows no narrative.
			Assert.Empty(Home().OfType<NarrativePopUpController.Model>());
		}

		[Fact]
		public void FriendsAreListedOnTheMenuAndGetOneCoffeeADay()
		{
			// This device's player sends the request, and the friend, signed in again as -b,
			// accepts it.
			string friend = Other("-b");
			string me = SdkTests.GuestLogin(server, ThisDevice).id;
			Call<BaseResponse>((cb) => SessionManager.instance.AddFriendRequest(friend, cb));
			Other("-b");
			Call<BaseResponse>((cb) => SessionManager.instance.AcceptFriendRequest(me, cb));
			// Read while still signed in as the friend: the name the friend's row shows on this
			// device.
			string name = UserProfileManager.instance.UserProfile.nickname;
			Returning();

			// The slider's button opens the friend list.
			BasicMenuController.instance.gameObject.SendMessage("ShowHidePopUp");
			FriendItemBehaviour row = null;
			Assert.True(Frames(() => (row = Row<FriendItemBehaviour>(name)) != null));
			Host.Step();
			// The send icon shows before the first coffee of the day.
			Assert.True(Field<GameObject>(row, "_coffeeSend").activeSelf);

			// After a send, the empty icon takes its place.
			Tap(row.SendCoffeeButton);
			Assert.True(Frames(() => Field<GameObject>(row, "_coffeeEmpty").activeSelf && !Field<GameObject>(row, "_coffeeSend").activeSelf));
			// A second send the same day is refused by the server, and the row keeps its timer.
			Tap(row.SendCoffeeButton);
			Assert.True(Field<GameObject>(row, "_coffeeEmpty").activeSelf);

			Other("-b");
			// Signed in as the friend, whose gifts hold exactly one, from this device's player;
			// the refused second send added none.
			Assert.Equal(me, Assert.Single(Call<GiftResponse>((cb) => SessionManager.instance.GetMyGifts(cb)).gifts.Values).fromUserId);
		}

		[Fact]
		public void InboxListsRequestsWithABadgeAndAcceptsOneAndDeclinesTheOther()
		{
			string me = SdkTests.GuestLogin(server, ThisDevice).id;
			// Two other players each ask this device's player, and each nickname is read right
			// after its sign-in.
			string accepted = Other("-b"), acceptedName = UserProfileManager.instance.UserProfile.nickname;
			Call<BaseResponse>((cb) => SessionManager.instance.AddFriendRequest(me, cb));
			Other("-c");
			string declinedName = UserProfileManager.instance.UserProfile.nickname;
			Call<BaseResponse>((cb) => SessionManager.instance.AddFriendRequest(me, cb));
			Returning();
			BasicMenuController menu = BasicMenuController.instance;
			// The mail badge counts both requests and its top object shows.
			Assert.True(Frames(() => Field<tk2dTextMesh>(menu, "_mailCount").text == "2" && Field<GameObject>(menu, "_mailTopGameObject").activeSelf));

			// The slider's inbox button.
			menu.gameObject.SendMessage("OnInboxButtonPressed");
			Popup<InboxPopUpController>();
			Assert.True(Frames(() => Row<InboxItemBehaviour>(acceptedName) != null && Row<InboxItemBehaviour>(declinedName) != null));
			// Accepting removes that row and leaves one request in the local list.
			Tap(Row<InboxItemBehaviour>(acceptedName).AcceptButton);
			Assert.True(Frames(() => Row<InboxItemBehaviour>(acceptedName) == null && UserProfileManager.instance.UserFriendRequest.Count == 1));
			Tap(Row<InboxItemBehaviour>(declinedName).DeclineButton);
			Assert.True(Frames(() => UserProfileManager.instance.UserFriendRequest.Count == 0));
			Host.Step();
			// With no requests left, the badge's top object is hidden.
			Assert.False(Field<GameObject>(menu, "_mailTopGameObject").activeSelf);
			Assert.Equal(new[] { accepted }, Call<FriendResponse>((cb) => SessionManager.instance.GetMyFriends(10, 1, string.Empty, cb)).friends.Keys);
		}

		[Fact]
		public void AnInboxRequestAnsweredOnAnotherDeviceLeavesTheRowsPressable()
		{
			string me = SdkTests.GuestLogin(server, ThisDevice).id;
			string other = Other("-b"), name = UserProfileManager.instance.UserProfile.nickname;
			Call<BaseResponse>((cb) => SessionManager.instance.AddFriendRequest(me, cb));
			Returning();
			BasicMenuController.instance.gameObject.SendMessage("OnInboxButtonPressed");
			Popup<InboxPopUpController>();
			InboxItemBehaviour row = null;
			Assert.True(Frames(() => (row = Row<InboxItemBehaviour>(name)) != null));

			// The server no longer holds the request, so both answers fail; each failure turns the rows back on.
			Call<BaseResponse>((cb) => SessionManager.instance.DeclineFriendRequest(other, cb));
			Tap(row.AcceptButton);
			Assert.True(Frames(() => row.collider.enabled));
			Tap(row.DeclineButton);
			Assert.True(Frames(() => row.collider.enabled));
			// The failed answers leave the request in the local list.
			Assert.Single(UserProfileManager.instance.UserFriendRequest);
		}

		// The search's text typed on the device's keyboard, then the keyboard's done.
		static void Type(SearchFriendPopUpController search, string text)
		{
			tk2dUITextInput input = Field<tk2dUITextInput>(search, "_textInput");
			// An active keyboard lets the input take the text on the next frame.
			input.Keyboard = new TouchScreenKeyboard { active = true };
			input.Text = text;
			Host.Step();
			// Done on a later frame submits the text, as the device's keyboard would.
			input.Keyboard.done = true;
			Host.Step();
			// Cleared so the next Type starts with a new keyboard.
			input.Keyboard = null;
		}

		[Fact]
		public void FriendSearchFindsByNameHandlesShortAndUnknownTextsAndSendsARequest()
		{
			string friend = Other("-b"), name = UserProfileManager.instance.UserProfile.nickname;
			Returning();
			// The slider's add-friend button, then the popup's search button.
			BasicMenuController.instance.gameObject.SendMessage("OnAddFriendButtonPressed");
			SearchFriendPopUpController search = Popup<SearchFriendPopUpController>();
			search.gameObject.SendMessage("SearchButton");
			// The condition never holds, so this just runs 0.5 s of frames for the search view to
			// open.
			Host.RunUntil(() => false, 0.5f);

			// Two letters are too few: a popup shows the localized minimum-length message.
			Type(search, "ab");
			Assert.True(Frames(() => PopupManager.CurrentPopupDM != null && PopupManager.CurrentPopupDM.message == LocalizationManager.instance.Get("ui_search_friend_min_word_to_search")));
			Popup<PopupController>().OnRightButton();
			// Waits until no plain PopupController is left; the search popup and other subclasses
			// do not count.
			Assert.True(Frames(() => !UnityEngine.Object.FindObjectsOfType(typeof(PopupController)).Any(p => p.GetType() == typeof(PopupController))));
			// A random suffix gives a name no player has, so the empty-result text shows.
			Type(search, "nobody" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Assert.True(Frames(() => Field<tk2dTextMesh>(search, "_emptyResultText").gameObject.activeSelf));

			Type(search, name);
			ItemSearchBehaviour row = null;
			Assert.True(Frames(() => (row = Row<ItemSearchBehaviour>(name)) != null));
			Assert.False(Field<tk2dTextMesh>(search, "_emptyResultText").gameObject.activeSelf);
			// The add button sends a request to the player found, checked below from that player's
			// side.
			Tap(row.AddButton);
			string me = UserProfileManager.instance.UserProfile.id;

			Other("-b");
			// Signed in as that player, whose messages hold exactly one request, from this
			// device's player.
			Assert.Equal(me, Assert.Single(Call<FriendInboxResponse>((cb) => SessionManager.instance.GetMessages(100, 1, cb)).friendRequests.Keys));
		}

		[Fact]
		public void AchievementsShowTheirProgressAndOneReachedByAWonMatchIsAnnounced()
		{
			Returning(home: false);
			Home();
			Menu("_topRighttButton");
			AchievementPopUpController list = Popup<AchievementPopUpController>();
			// The counter reads 0 of the table's achievement count before any win.
			Assert.True(Frames(() => Field<tk2dTextMesh>(list, "_achievementCount").text == "0/" + CacheManager.achievementDm.Count));
			AchievementItemBehaviour row = (AchievementItemBehaviour)UnityEngine.Object.FindObjectsOfType(typeof(AchievementItemBehaviour)).First(r => Field<tk2dTextMesh>(r, "_nameText").text == "First win");
			Assert.Equal("0/1", Field<tk2dTextMesh>(row, "_completedText").text);
			list.OnBackButton();

			// A match won against the bot (six swaps a round outscore it), home again; the gifts' next poll brings the
			// achievement's gift.
			Choose("10101");
			Popup<SelectBoostPopupController>().gameObject.SendMessage("LetsButton");
			// Rounds are played until AfterBattle returns a value, at the match's end.
			do
				PlayRound(6);
			while (AfterBattle() == null);
			Assert.Equal("_winHeader", Outcome());
			Close();
			Func<AchievementNotificationPopUpController> shown = () => (AchievementNotificationPopUpController)UnityEngine.Object.FindObjectOfType(typeof(AchievementNotificationPopUpController));
			// Game time runs 20 times faster so the next gift poll comes sooner.
			Time.timeScale = 20;
			Host.RunUntil(() => shown() != null, 125);
			// Frames waits again in case the run above stopped short.
			Assert.True(Frames(() => shown() != null));
			Time.timeScale = 1;
			Host.Step();
			Assert.Equal("First win", Field<tk2dTextMesh>(shown(), "_achievementName").text);
			Assert.Contains(UserProfileManager.instance.UserGift, g => g.achievementKey == "first_win");
		}

		[Fact]
		public void SettingsSaveMusicSoundAndNotificationsAndLogOut()
		{
			Returning();
			Menu("_topLeftButton");
			SettingsPopUpController settings = Popup<SettingsPopUpController>();
			// The settings text opens with the nickname on its own line.
			Assert.StartsWith(UserProfileManager.instance.UserProfile.nickname + "\n", Field<tk2dTextMesh>(settings, "_userAndBuildData").text);
			// The volumes of the sound manager's music and effects sources, the map's music playing on the first.
			Func<float[]> volumes = () =>
			{
				AudioSource music = Field<AudioSource>(AudioManager.instance, "_music");
				Assert.True(music.isPlaying);
				// Also checks that the clip playing is the map's own background music, read from
				// SceneController's private field on the MapController.
				Assert.Same(typeof(SceneController).GetField("_backgroundMusic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Find<MapController>()), music.clip);
				return new[] { music.volume, Field<AudioSource>(AudioManager.instance, "_sfx").volume };
			};

			Tap(Field<UIOnOffButton>(settings, "_musicOnOffButton").OffButton);
			Tap(Field<UIOnOffButton>(settings, "_soundFxOnOffButton").OffButton);
			UIOnOffButton push = Field<UIOnOffButton>(settings, "_notificationOnOffButton");
			Tap(UserProfileManager.instance.GetCacheUserPushNotification() ? push.OffButton : push.OnButton);
			Assert.Equal(new[] { 0f, 0f }, volumes());
			Assert.True(UserProfileManager.instance.GetCacheUserPushNotification());

			// Started again on the same folder: music and sound stay off, until turned on again.
			Assert.Equal(0, Start());
			Home();
			Assert.Equal(new[] { 0f, 0f }, volumes());
			Menu("_topLeftButton");
			settings = Popup<SettingsPopUpController>();
			Tap(Field<UIOnOffButton>(settings, "_musicOnOffButton").OnButton);
			Tap(Field<UIOnOffButton>(settings, "_soundFxOnOffButton").OnButton);
			// Turning both on again sets each volume back to 1.
			Assert.Equal(new[] { 1f, 1f }, volumes());

			// The logout button sends its message to the popup.
			settings.gameObject.SendMessage("MobageLogoutButton");
			PopupController confirm = Popup<PopupController>();
			Shown<PopupDataModel>();
			// The confirmation's right button confirms the logout; the login screen then appears
			// and the session starts connecting again.
			confirm.OnRightButton();
			Assert.True(Frames(() => UnityEngine.Object.FindObjectOfType(typeof(LoginController)) != null));
			Assert.Equal(SessionManager.ConnectedState.Connecting, SessionManager.instance.connectedState);
		}
	}
}
