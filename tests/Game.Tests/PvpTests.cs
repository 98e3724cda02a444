namespace Game.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using UnityEngine;
	using Xunit;

	// A second player's device in a process of its own (dotnet Game.Tests.dll <server>): a returning player launched from
	// the start as the test's own player is, who then plays what its input asks, as a player taps it, and answers each on
	// its output.
	public sealed class SecondPlayer : IDisposable
	{
		readonly Process process;
		public readonly string id, nickname;
		// The game's log that its answers came after.
		public readonly StringWriter log = new StringWriter();

		public SecondPlayer(string url)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "Game.Tests.dll " + url);
			start.WorkingDirectory = AppContext.BaseDirectory;
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			process = Process.Start(start);
			string[] ready = Read().Split(' ');
			id = ready[1];
			nickname = ready[2];
		}

		public void Send(string command)
		{
			process.StandardInput.WriteLine(command);
			process.StandardInput.Flush();
		}

		// The next line the player answers, skipping the game's log.
		public string Read()
		{
			string line;
			while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("> "))
				log.WriteLine(line);
			Assert.NotNull(line);
			return line.Substring(2);
		}

		public string Ask(string command)
		{
			Send(command);
			return Read();
		}

		// The answer, while this process's own player plays on (what it sends may still be on its way).
		public string AskWhilePlaying(string command)
		{
			Send(command);
			System.Threading.Tasks.Task<string> answer = System.Threading.Tasks.Task.Run(() => Read());
			Assert.True(GameServerProcess.Frames(() => answer.IsCompleted, 20));
			return answer.Result;
		}

		public void Dispose()
		{
			process.StandardInput.Close();
			if (!process.WaitForExit(10000))
			{
				process.Kill();
			}
		}

		public static int Main(string[] args)
		{
			new Device(new GameServerProcess(args[0])).Play();
			return 0;
		}

		sealed class Device : Played
		{
			public Device(GameServerProcess server) : base(server)
			{
			}

			public void Play()
			{
				Returning();
				UserProfile me = UserProfileManager.instance.UserProfile;
				Console.WriteLine("> ready " + me.id + " " + me.nickname);
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					string[] c = line.Split(' ');
					Console.WriteLine("> " + Do(c[0], c.Length > 1 ? c[1] : null));
				}
				Dispose();
			}

			string Do(string command, string argument)
			{
				switch (command)
				{
				case "befriend":
					Call<ServerUtilities.BaseResponse>((cb) => SessionManager.instance.AddFriendRequest(argument, cb));
					break;
				case "buy":
					// The shop's first two items (ColourBlindness, 101, and 102), one each.
					Tap(Field<UIButton>(BasicMenuController.instance, "_leftButton"));
					ShopPopUpController shop = Popup<ShopPopUpController>();
					shop.gameObject.SendMessage("ItemButton");
					Host.RunUntil(() => false, 1);
					foreach (Transform row in Field<ScrollableList>(shop, "_itemScrollableList").GetRowInstances().Take(2))
						Tap(row.GetComponent<ShopPvpItemBehaviour>());
					Close();
					return "food " + UserProfileManager.instance.UserProfile.foodCount;
				case "search":
					Choose(argument);
					Popup<SelectBoostPopupController>().gameObject.SendMessage("LetsButton");
					return Opponent();
				case "item":
					// The first of the items the board shows, once the round plays.
					Board();
					UIPVPItemButtonCollection items = Field<UIPVPItemButtonCollection>(Find<PVPComponent>(), "_buttonCollection");
					UIPVPItemButton button = items.GetButton(0);
					Assert.True(button.collider.enabled);
					Tap(Field<tk2dButton>(button, "_button"));
					return "used " + button.Type + " of " + string.Join(" ", Enumerable.Range(0, items.Count).Select(i => items.GetButton(i).Type).Where(t => t != PVPItemBase.ItemType.None));
				case "round":
					PlayRound(int.Parse(argument));
					ResultsPopupController results = AfterBattle();
					string wins = "round " + MatchManager.instance.playerRoundWin + " " + MatchManager.instance.enemyRoundWin;
					// The match's results as read.
					return results == null ? wins : wins + " " + Outcome();
				case "close":
					// The results closed, home on the map.
					Close();
					Home();
					break;
				case "rematch":
					// The results' rematch, once the other's own is heard ("rematch heard"), then the boost popup's go.
					if (argument != null)
						Assert.True(Frames(() => MatchManager.instance.h2hState == MatchManager.H2HState.GotRequest));
					Find<ResultsPopupController>().gameObject.SendMessage("OnRematchButton");
					Popup<SelectBoostPopupController>().gameObject.SendMessage("OnLetsH2HButton");
					return Opponent();
				case "await-challenge":
					return "challenged by " + Field<tk2dTextMesh>(Popup<HeadToHeadChallengeController>(), "_enemyName").text;
				case "accept":
					// The challenge popup's accept, then the boost popup's go that it opens.
					Find<HeadToHeadChallengeController>().gameObject.SendMessage("OnAcceptChallengeRequestButton");
					Popup<SelectBoostPopupController>().gameObject.SendMessage("OnLetsH2HButton");
					return Opponent();
				case "reject":
					// The challenge popup's dismiss, until it has closed.
					Find<HeadToHeadChallengeController>().gameObject.SendMessage("OnDismissButton");
					Assert.True(Frames(() => Find<HeadToHeadChallengeController>() == null));
					break;
				}
				return "ok";
			}

			// The opponent's name as the search popup shows it, then the match's board.
			static string Opponent()
			{
				SearchingOpponentPopupController search = Popup<SearchingOpponentPopupController>();
				Assert.True(Frames(() => Field<tk2dTextMesh>(search, "_opponentName").text.Length > 0));
				string name = Field<tk2dTextMesh>(search, "_opponentName").text;
				Assert.True(Frames(() => In(SceneTransitionManager.Scene.PuzzleGameScene)));
				return "enemy " + name;
			}
		}
	}

	// PVP played from the returning player's map.
	public class PvpPlayTests : Played
	{
		public PvpPlayTests(GameServerProcess server) : base(server)
		{
		}

		// The win marks a side's stats show on the battle.
		static int Marks(BattleController battle, string side)
		{
			return Field<System.Collections.Generic.List<GameObject>>(Field<UIPlayerBattleStats>(battle, side), "_winMarks").Count(m => m.activeSelf);
		}

		// Its thirteen friends stay on the first level: back home, that level's avatar shows the first four of them.
		[Fact]
		public void APlayerAloneIsPairedWithABotWinsTheMatchByItsRoundsAndReachesTheNextLevel()
		{
			string me = SdkTests.GuestLogin(server, ThisDevice).id;
			string[] friends = Enumerable.Range(0, 13).Select(i =>
			{
				string friend = SdkTests.GuestLogin(server, persistent + "-" + i).id;
				Call<ServerUtilities.BaseResponse>((cb) => SessionManager.instance.AddFriendRequest(me, cb));
				return friend;
			}).ToArray();
			SdkTests.GuestLogin(server, ThisDevice);
			foreach (string friend in friends)
				Call<ServerUtilities.BaseResponse>((cb) => SessionManager.instance.AcceptFriendRequest(friend, cb));
			StringWriter log = Logged();
			Returning();
			Choose("10101");
			Popup<SelectBoostPopupController>().gameObject.SendMessage("LetsButton");
			Popup<SearchingOpponentPopupController>();
			Assert.True(Frames(() => In(SceneTransitionManager.Scene.PuzzleGameScene)));
			// The bot's team is its level's enemy_party row, a creature for each place.
			Assert.Equal(new[] { "1", "3", "2", "4", "5", "1" }, Assert.IsType<OfflineBot>(MatchManager.instance.matchEnemy).enemyCharacters.Select(c => c.characterDm.id));

			// Each round: the player's swaps until the puzzle's time runs out (six outscore the bot's enemy_party range,
			// none lose to it), then the creatures fight it out as the round was decided.
			int[] swaps = { 6, 0, 6 };
			int[] won = { 0, 0 };
			int rounds = 0;
			ResultsPopupController results = null;
			while (results == null)
			{
				PlayRound(swaps[rounds]);
				won[swaps[rounds++] > 0 ? 0 : 1]++;
				int[] marks = null;
				bool? fightWon = null;
				Assert.True(Frames(() =>
				{
					BattleController battle = Find<BattleController>();
					if (battle != null)
					{
						marks = new[] { Marks(battle, "_playerManager"), Marks(battle, "_enemyManager") };
						BattleManager fight = Field<BattleManager>(battle, "_battleManager");
						if (fight.State == BattleManager.BattleState.Finish)
							fightWon = fight.PlayerEnergy.Sum() > fight.EnemyEnergy.Sum();
					}
					return (results = Find<ResultsPopupController>()) != null || In(SceneTransitionManager.Scene.PuzzleGameScene);
				}));
				Assert.Equal(won, marks);
				// The creatures left standing are the round winner's.
				Assert.Equal(swaps[rounds - 1] > 0, fightWon);
			}
			Assert.Equal(3, rounds);
			Assert.Equal("_winHeader", Outcome());

			// Home, the won level's next one is the player's; a lone player there meets the bot too.
			Close();
			Home();
			Assert.Equal("10102", UserProfileManager.instance.UserProfile.mapLevelState.levelId);
			UIFriendAvatar avatar = UnityEngine.Object.FindObjectsOfType(typeof(UIFriendAvatar)).Cast<UIFriendAvatar>().Single(a => a.LevelId == "10101");
			Assert.True(Frames(() => Field<System.Collections.Generic.List<UIFriendImage>>(avatar, "_avatars").Count(a => a.ImageSprite.gameObject.activeSelf) == 4));
			Assert.Empty(Faults(log));
			Choose("10102");
			Popup<SelectBoostPopupController>().gameObject.SendMessage("LetsButton");
			Assert.True(Frames(() => MatchManager.instance.matchEnemy is OfflineBot && In(SceneTransitionManager.Scene.PuzzleGameScene)));
		}

		[Fact]
		public void BoostersChosenBeforeTheMatchAreBoughtAndSpentOnTheBoard()
		{
			StringWriter log = Logged();
			Returning();
			int food = UserProfileManager.instance.UserProfile.foodCount;
			Choose("10101");
			SelectBoostPopupController boost = Popup<SelectBoostPopupController>();
			foreach (BoostItemBehaviour row in UnityEngine.Object.FindObjectsOfType(typeof(BoostItemBehaviour)))
				Tap(row);
			Assert.Equal(new[] { Boost.BoostType.FuryBoost, Boost.BoostType.Special }, MatchManager.instance.GetCurrentBoostItems().OrderBy(b => b));
			boost.gameObject.SendMessage("LetsButton");
			Popup<SearchingOpponentPopupController>();

			// Bought at 50 food each (the server's price), and spent on the match's board: specials drop, fury comes at
			// half the combo.
			Assert.Equal(food - 100, UserProfileManager.instance.UserProfile.foodCount);
			Assert.True(Frames(() => In(SceneTransitionManager.Scene.PuzzleGameScene)));
			PuzzleManager board = Find<PuzzleManager>();
			Assert.True(Frames(() => board.EnableSpecialPiecesToDrop));
			Assert.Equal(7, board.FuryMinimumCombo);

			// The bot's items (its level's enemy_party row: 101 to 103, one every 10 s) land on the player's board.
			PrankItemsHandler pranks = Find<PrankItemsHandler>();
			Assert.True(Host.RunUntil(() => pranks.GetCurrentEffect() != PVPItemBase.ItemType.None, 45));
			Assert.InRange((int)pranks.GetCurrentEffect(), 101, 103);
			// The match start's item counts are those the profile holds (no booster among them).
			Assert.Empty(Faults(log));
		}

		[Fact]
		public void TwoSearchingPlayersArePairedSeeEachOtherTradeAnItemAndPlayThreeRoundsToTheResults()
		{
			using (SecondPlayer other = new SecondPlayer(server.url))
			{
				StringWriter log = Logged();
				Returning();
				Assert.Equal("food 800", other.Ask("buy"));
				Choose("10101");
				Popup<SelectBoostPopupController>().gameObject.SendMessage("LetsButton");
				SearchingOpponentPopupController search = Popup<SearchingOpponentPopupController>();
				Assert.Equal("enemy " + UserProfileManager.instance.UserProfile.nickname, other.Ask("search 10101"));
				Assert.True(Frames(() => Field<tk2dTextMesh>(search, "_opponentName").text == other.nickname));
				Assert.True(Frames(() => In(SceneTransitionManager.Scene.PuzzleGameScene)));

				// The other's items show on its board; the first, tapped there, lands on this one.
				Assert.Equal("used ColourBlindness of ColourBlindness 102", other.Ask("item"));
				PrankItemsHandler pranks = Find<PrankItemsHandler>();
				Assert.True(Frames(() => pranks.GetCurrentEffect() == PVPItemBase.ItemType.ColourBlindness));

				// Rounds won by the swaps: this player's first, the other's second, this player's third; a battle after each.
				int[] mine = { 3, 0, 3 };
				string[] theirs = { "round 0 1", "round 1 1", "round 1 2 _loseHeader" };
				ResultsPopupController results = null;
				for (int round = 0; round < 3; round++)
				{
					Assert.Null(results);
					PlayRound(mine[round]);
					other.Send("round " + (3 - mine[round]));
					results = AfterBattle();
					Assert.Equal(theirs[round], other.Read());
				}
				Assert.Equal("_winHeader", Outcome());

				// Only the item used is spent: the other's next match (with a bot) shows the other alone.
				other.Ask("close");
				Assert.Equal("enemy Bot", other.Ask("search 10101"));
				Assert.Equal("used 102 of 102", other.Ask("item"));
				Assert.Empty(Faults(log));
				Assert.Empty(Faults(other.log));
			}
		}

		// The friend row's challenge button on the friend list (BasicMenuController.ChallengeFriendCallBack), until the
		// server has answered the request (the friend is then held as the challenger).
		static HeadToHeadChallengeController Challenge(SecondPlayer friend)
		{
			BasicMenuController.instance.gameObject.SendMessage("ShowHidePopUp");
			FriendItemBehaviour row = null;
			Assert.True(Frames(() => (row = Row<FriendItemBehaviour>(friend.nickname)) != null));
			Tap(row.ChallengeFriendButton);
			HeadToHeadChallengeController popup = Popup<HeadToHeadChallengeController>();
			Assert.True(Frames(() => MatchManager.instance.MatchRequestList.Count > 0));
			return popup;
		}

		// The boost popup's go: the match found on both sides, each named to the other.
		static void Go(SecondPlayer friend, string me)
		{
			Popup<SelectBoostPopupController>().gameObject.SendMessage("OnLetsH2HButton");
			SearchingOpponentPopupController search = Popup<SearchingOpponentPopupController>();
			Assert.True(Frames(() => Field<tk2dTextMesh>(search, "_opponentName").text == friend.nickname));
			Assert.Equal("enemy " + me, friend.Read());
		}

		// The friend's swaps win both rounds; the results stay up on both sides.
		static void FriendWins(SecondPlayer friend)
		{
			string[] theirs = { "round 1 0", "round 2 0 _winHeader" };
			ResultsPopupController results = null;
			for (int round = 0; results == null; round++)
			{
				PlayRound(0);
				friend.Send("round 3");
				results = AfterBattle();
				Assert.Equal(theirs[round], friend.Read());
			}
			Assert.Equal("_loseHeader", Outcome());
		}

		[Fact]
		public void AFriendChallengedFromTheListRejectsThenAcceptsTheTryAgainAndEitherPlayersRematchPlays()
		{
			using (SecondPlayer friend = new SecondPlayer(server.url))
			{
				Returning();
				UserProfile me = UserProfileManager.instance.UserProfile;
				friend.Ask("befriend " + me.id);
				Call<ServerUtilities.BaseResponse>((cb) => SessionManager.instance.AcceptFriendRequest(friend.id, cb));

				// Rejected, as the challenge popup says; the rejection's try again challenges once more.
				HeadToHeadChallengeController challenge = Challenge(friend);
				Assert.Equal("challenged by " + me.nickname, friend.Ask("await-challenge"));
				friend.Ask("reject");
				Assert.True(Frames(() => Field<tk2dTextMesh>(challenge, "_descriptionText").text == LocalizationManager.instance.Get("ui_h2hbattle_rejected")));
				Popup<PopupController>().OnRightButton();
				Assert.Equal("challenged by " + me.nickname, friend.AskWhilePlaying("await-challenge"));
				friend.Send("accept");
				Go(friend, me.nickname);
				FriendWins(friend);

				// The friend's rematch from its results, heard here; this player's rematch then plays it.
				friend.Send("rematch");
				Assert.True(Frames(() => MatchManager.instance.h2hState == MatchManager.H2HState.GotRequest));
				Find<ResultsPopupController>().gameObject.SendMessage("OnRematchButton");
				Go(friend, me.nickname);
				FriendWins(friend);

				// This player's rematch first, which the friend's rematch then plays.
				friend.Send("rematch heard");
				Find<ResultsPopupController>().gameObject.SendMessage("OnRematchButton");
				Go(friend, me.nickname);
			}
		}
	}
}
