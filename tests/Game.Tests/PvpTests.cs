namespace Game.Tests
{
	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Reflection;
	using UnityEngine;
	using Xunit;

	// PVP below the map, through MatchManager, SessionManager and the realtime channel against the server stand-in: what
	// the map's plays (PvpPlayTests) don't reach, an item sent to the other and a match of three rounds; and the second
	// player, in a process of its own.
	public class PvpTests : IClassFixture<GameServerProcess>, IDisposable
	{
		readonly GameServerProcess server;

		public PvpTests(GameServerProcess server)
		{
			this.server = server;
		}

		public void Dispose()
		{
			Host.Reset();
			MobageTools.MobageHelper.Instance.Logout();
		}

		static bool Frames(Func<bool> cond)
		{
			return GameServerProcess.Frames(cond);
		}

		// The player's realtime channel started as the boot starts it once connected, a PVP level chosen.
		internal static MatchManager Online(GameServerProcess server, string device)
		{
			UserProfile profile = SdkTests.GuestLogin(server, device);
			MatchManager match = MatchManager.instance;
			match.StartCoroutine(match.Init(profile.channelId));
			match.SelectedMapID = "1";
			match.SelectedLevelID = "10101";
			match.StartNewMatch();
			return match;
		}

		// As the boost popup and the search popup do.
		internal static void Search(MatchManager match)
		{
			SessionManager.instance.StartPvp(match.SelectedMapID, match.SelectedLevelID, null);
			match.state = MatchManager.State.startMatch;
			Assert.True(Frames(() => match.matchEnemy != null));
		}

		// The round's score goes to the server from the battle, which waits for the round's result.
		internal static MatchRoundResult PlayRound(MatchManager match, int score)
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
		public void TwoSearchingPlayersArePairedTradeItemsAndPlayThreeRounds()
		{
			using (SecondPlayer other = new SecondPlayer(server.url, "searcher-b"))
			{
				MatchManager match = Online(server, "searcher-a");
				other.Send("search");
				Search(match);
				Assert.Equal(other.nickname, match.matchEnemy.name);
				Assert.Equal("enemy " + UserProfileManager.instance.UserProfile.nickname, other.Read());

				match.SendItem("101");
				Assert.Equal("item ColourBlindness", other.Ask("await-item"));

				int[] scores = { 2000, 500, 2000 };
				string[] theirs = { "round 1 0 1", "round 2 1 1", "round -1 1 2 EnemyWin" };
				for (int round = 0; round < 3; round++)
				{
					other.Send("round 1000");
					MatchRoundResult result = PlayRound(match, scores[round]);
					Assert.Equal(theirs[round], other.Read());
					Assert.Equal(1000, result.enemyScore);
				}
				Assert.Equal(MatchManager.BattleResult.PlayerWin, match.matchRoundResult.battleResult);
				Assert.Equal(2, match.matchRoundResult.playerMatchPoints);
				Assert.Equal(2, match.playerRoundWin);
			}
		}
	}

	// A second player's device in a process of its own (dotnet Game.Tests.dll <server> <device>): it signs in as a guest,
	// starts its realtime channel, and then plays the commands given on its input, answering each on its output.
	public sealed class SecondPlayer : IDisposable
	{
		readonly Process process;
		public readonly string id, nickname;

		public SecondPlayer(string url, string device)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "Game.Tests.dll " + url + " " + device);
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
			{
			}
			Assert.NotNull(line);
			return line.Substring(2);
		}

		public string Ask(string command)
		{
			Send(command);
			return Read();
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
			Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("second-player").FullName;
			GameServerProcess server = new GameServerProcess(args[0]);
			MatchManager match = PvpTests.Online(server, args[1]);
			UserProfile me = UserProfileManager.instance.UserProfile;
			Console.WriteLine("> ready " + me.id + " " + me.nickname);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] c = line.Split(' ');
				string answer = "ok";
				switch (c[0])
				{
				case "search":
					PvpTests.Search(match);
					answer = "enemy " + match.matchEnemy.name;
					break;
				case "item":
					match.SendItem(c[1]);
					break;
				case "await-item":
					PVPItemBase.ItemType item = PVPItemBase.ItemType.None;
					GameServerProcess.Frames(() => item != PVPItemBase.ItemType.None || (item = match.CurrentItem) != PVPItemBase.ItemType.None);
					answer = "item " + item;
					break;
				case "round":
					MatchRoundResult r = PvpTests.PlayRound(match, int.Parse(c[1]));
					answer = "round " + r.nextRound + " " + r.playerRoundWin + " " + r.enemyRoundWin + (r.nextRound == -1 ? " " + r.battleResult : "");
					break;
				case "befriend":
					bool sent = false;
					SessionManager.instance.AddFriendRequest(c[1], (resp) => sent = true);
					GameServerProcess.Frames(() => sent);
					break;
				case "await-challenge":
					GameServerProcess.Frames(() => match.h2hState == MatchManager.H2HState.GotRequest);
					answer = "challenged " + match.GetChallengerRequestData().playerFromNickName;
					break;
				case "accept":
					// As the challenged player's popup does, then the boost popup's start.
					SessionManager.instance.SentH2HAccept(match.CurrentChallengerID, null);
					GameServerProcess.Frames(() => match.h2hState == MatchManager.H2HState.ReadyToMatch);
					match.StartNewMatch();
					SessionManager.instance.StartH2H(match.MatchRequestList[0].matchReferenceId, null);
					GameServerProcess.Frames(() => match.matchEnemy != null);
					answer = "enemy " + match.matchEnemy.name;
					break;
				case "reject":
					match.RejectChallenge();
					match.DeleteH2HChallenger();
					break;
				}
				Console.WriteLine("> " + answer);
			}
			return 0;
		}
	}

	// PVP played from the returning player's map.
	public class PvpPlayTests : Played, IClassFixture<PvpPlayTests.Server>
	{
		// A server whose new players field a team of six, two creatures a round.
		public class Server : GameServerProcess
		{
			public Server() : base(new[] { "--StartCharacters=1,2,3,4,5,1" })
			{
			}
		}

		public PvpPlayTests(Server server) : base(server)
		{
		}

		// The win marks a side's stats show on the battle.
		static int Marks(BattleController battle, string side)
		{
			return Field<System.Collections.Generic.List<GameObject>>(Field<UIPlayerBattleStats>(battle, side), "_winMarks").Count(m => m.activeSelf);
		}

		[Fact]
		public void APlayerAloneIsPairedWithABotAndPlaysTheMatchToItsResult()
		{
			Returning();
			Choose("10101");
			Popup<SelectBoostPopupController>().gameObject.SendMessage("LetsButton");
			Popup<SearchingOpponentPopupController>();
			Assert.True(Frames(() => In(SceneTransitionManager.Scene.PuzzleGameScene)));
			Assert.IsType<OfflineBot>(MatchManager.instance.matchEnemy);

			// Each round: the puzzle's time runs out (the player scores nothing), then the creatures fight it out.
			int rounds = 0;
			ResultsPopupController results = null;
			while (results == null)
			{
				Assert.True(Host.RunUntil(() => In(SceneTransitionManager.Scene.BattleScene), 120));
				rounds++;
				int[] marks = null;
				Assert.True(Frames(() =>
				{
					BattleController battle = Find<BattleController>();
					if (battle != null)
						marks = new[] { Marks(battle, "_playerManager"), Marks(battle, "_enemyManager") };
					return (results = Find<ResultsPopupController>()) != null || In(SceneTransitionManager.Scene.PuzzleGameScene);
				}));
				Assert.Equal(new[] { 0, rounds }, marks);
			}
			Assert.Equal(2, rounds);
			Assert.True(Field<GameObject>(results, "_loseHeader").activeSelf);
		}

		[Fact]
		public void BoostersChosenBeforeTheMatchAreBoughtAndSpentOnTheBoard()
		{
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
		}

		[Fact]
		public void TwoSearchingPlayersArePairedSeeEachOtherAndPlayToTheResults()
		{
			using (SecondPlayer other = new SecondPlayer(server.url, "map-b"))
			{
				Returning();
				Choose("10101");
				Popup<SelectBoostPopupController>().gameObject.SendMessage("LetsButton");
				SearchingOpponentPopupController search = Popup<SearchingOpponentPopupController>();
				other.Send("search");
				Assert.True(Frames(() => Field<tk2dTextMesh>(search, "_opponentName").text == other.nickname));
				Assert.Equal("enemy " + UserProfileManager.instance.UserProfile.nickname, other.Read());
				Assert.True(Frames(() => In(SceneTransitionManager.Scene.PuzzleGameScene)));

				// The other's item lands on this board; each round this player scores nothing, the other 1000.
				other.Ask("item 101");
				PrankItemsHandler pranks = Find<PrankItemsHandler>();
				Assert.True(Frames(() => pranks.GetCurrentEffect() == PVPItemBase.ItemType.ColourBlindness));
				string[] theirs = { "round 1 1 0", "round -1 2 0 PlayerWin" };
				ResultsPopupController results = null;
				for (int round = 0; results == null; round++)
				{
					Assert.True(Host.RunUntil(() => SceneTransitionManager.CurrentScene == SceneTransitionManager.Scene.BattleScene, 120));
					other.Send("round 1000");
					Assert.True(Frames(() => (results = Find<ResultsPopupController>()) != null || In(SceneTransitionManager.Scene.PuzzleGameScene)));
					Assert.Equal(theirs[round], other.Read());
				}
				Assert.True(Field<GameObject>(results, "_loseHeader").activeSelf);
			}
		}

		// What the friend list's challenge button calls (BasicMenuController, with the friend's id and name).
		static HeadToHeadChallengeController Challenge(SecondPlayer friend)
		{
			H2HManager.instance.ShowH2HToChallengeOpponent(friend.id, friend.nickname);
			return Popup<HeadToHeadChallengeController>();
		}

		[Fact]
		public void AFriendChallengedFromTheMapAcceptsAndBothPlayThenRejectsTheNextChallenge()
		{
			using (SecondPlayer friend = new SecondPlayer(server.url, "h2h-b"))
			{
				Returning();
				UserProfile me = UserProfileManager.instance.UserProfile;
				friend.Ask("befriend " + me.id);
				bool accepted = false;
				SessionManager.instance.AcceptFriendRequest(friend.id, (r) => accepted = r.error == null);
				Assert.True(Frames(() => accepted));

				Challenge(friend);
				Assert.Equal("challenged " + me.nickname, friend.Ask("await-challenge"));
				Assert.True(Frames(() => MatchManager.instance.MatchRequestList.Count > 0));
				friend.Send("accept");
				SelectBoostPopupController boost = Popup<SelectBoostPopupController>();
				boost.gameObject.SendMessage("OnLetsH2HButton");
				SearchingOpponentPopupController search = Popup<SearchingOpponentPopupController>();
				Assert.True(Frames(() => Field<tk2dTextMesh>(search, "_opponentName").text == friend.nickname));
				Assert.Equal("enemy " + me.nickname, friend.Read());
				Assert.True(Frames(() => In(SceneTransitionManager.Scene.PuzzleGameScene)));
				ResultsPopupController results = null;
				while (results == null)
				{
					Assert.True(Host.RunUntil(() => SceneTransitionManager.CurrentScene == SceneTransitionManager.Scene.BattleScene, 120));
					friend.Send("round 1000");
					Assert.True(Frames(() => (results = Find<ResultsPopupController>()) != null || In(SceneTransitionManager.Scene.PuzzleGameScene)));
					friend.Read();
				}
				Assert.True(Field<GameObject>(results, "_loseHeader").activeSelf);

				Close();
				HeadToHeadChallengeController again = Challenge(friend);
				friend.Ask("await-challenge");
				Assert.True(Frames(() => MatchManager.instance.MatchRequestList.Count > 0));
				friend.Send("reject");
				Assert.True(Frames(() => Field<tk2dTextMesh>(again, "_descriptionText").text == LocalizationManager.instance.Get("ui_h2hbattle_rejected")));
				friend.Read();
			}
		}
	}
}
