namespace Game.Tests
{
	using System.Linq;
	using System.Reflection;
	using UnityEngine;
	using Xunit;

	// A team of six, two for each round of a match (UserProfileManager.GetCharacterOfRound), as the puzzle's skills read;
	// the first map's levels reached, its bosses among them (as two won matches reach them: PvpPlayTests wins one), so
	// that the bosses are played at once; the second map is reached by passing them.
	public class TeamServer : GameServerProcess
	{
		public TeamServer() : base("--StartCharacters=1,2,3,4,5,1", "--StartLevels=10102,10103,10104,10105")
		{
		}
	}

	// The map's levels played from a returning player's map: a level chosen, its popup's go, the round on the board.
	public class PuzzleTests : Played, IClassFixture<TeamServer>
	{
		public PuzzleTests(TeamServer server) : base(server)
		{
		}

		// The boss's go: the popup's play button sends LetsButton; the boss's board then plays.
		static PuzzleManager Boss(string level)
		{
			Choose(level);
			Popup<SelectBossBoostPopUpController>().gameObject.SendMessage("LetsButton");
			return Board();
		}

		[Fact]
		public void MapShowsTheReachedLevelsAndTheWorldMapLocksTheSecondMap()
		{
			Assert.DoesNotContain("Exception:", Log(() => Returning()));
			LevelData[] nodes = Object.FindObjectsOfType(typeof(LevelData)).Cast<LevelData>().ToArray();
			Assert.Equal(new[] { "10101", "10102", "10103", "10104", "10105" }, nodes.Select(n => n.GetLevelID()).OrderBy(id => id));
			Assert.Equal("10101:CurrentPosition:PVP 10102:Unlock:PVP 10103:Unlock:Boss 10104:Unlock:Boss 10105:Unlock:Boss", string.Join(" ", nodes.OrderBy(n => n.GetLevelID()).Select(n => n.GetLevelID() + ":" + n.GetLevelState() + ":" + n.GetLevelType())));
			Choose("10102");
			Popup<SelectBoostPopupController>();
			Close();

			Assert.Equal(new[] { CacheManager.worldDm["1"].name, "", "" }, WorldMap().Select(t => t.text));
		}

		// The world map from the basic menu's button: its first three maps' names (the maps reached are open).
		static tk2dTextMesh[] WorldMap()
		{
			Find<BasicMenuController>().gameObject.SendMessage("OnWorldMapButton");
			WorldMapController world = null;
			Assert.True(Frames(() => (world = Find<WorldMapController>()) != null && !SceneTransitionManager.transitionActive));
			Host.Step();
			Assert.Equal(Field<tk2dTextMesh[]>(world, "_textArray").Take(3).Select(t => t.text == ""), Field<GameObject[]>(world, "_lockArray").Take(3).Select(l => l.activeSelf));
			return Field<tk2dTextMesh[]>(world, "_textArray").Take(3).ToArray();
		}

		// The score of the level's first star.
		static int FirstStar(string level)
		{
			return CacheManager.puzzleLevelDM[CacheManager.gameLevelDM[level].puzzleLevelId.ToString()].scoreThreshold_1;
		}

		// Swaps until the battle score reaches the first star, which passes the boss; the word boss's word is spelled too,
		// its lettered pieces swapped into lines. The time runs out (or the flood rises): the score goes to the server, the
		// results show it with its stars.
		static BossResultsPopupController Passing(string level)
		{
			PuzzleManager board = Boss(level);
			PuzzleGameComponent game = Find<PuzzleGameComponent>();
			while ((game.BattleScore < FirstStar(level)
				|| game is WordBossComponent && !Field<WordBossPaperSheet>(game, "_paperSheetWord").IsComplete)
				&& Swap(board, p => Object.FindObjectsOfType(typeof(LetterPieceAttachment)).Cast<LetterPieceAttachment>().Any(l => l.Piece == p)))
				;
			Assert.True(Host.RunUntil(() => Find<BossResultsPopupController>() != null, 300));
			return Popup<BossResultsPopupController>();
		}

		[Fact]
		public void BossesArePlayedToTheirResultsAndPassingThemOpensTheSecondMap()
		{
			Returning();
			foreach (string level in new[] { "10103", "10104", "10105" })
			{
				BossResultsPopupController results = Passing(level);
				// A boss lost as its time ran out first (the word's letters come at random) is played again from the map, while
				// the five units of energy last.
				for (int tries = 1; Shown<BossResultsPopupController.Model>().result == BossResultsPopupController.Result.Lose && tries < 3; tries++)
				{
					results.gameObject.SendMessage("OnMapButton");
					Home();
					results = Passing(level);
				}
				BossResultsPopupController.Model shown = Shown<BossResultsPopupController.Model>();
				Assert.True(shown.score > 0);
				Assert.Equal(shown.score.ToString(), Field<tk2dTextMesh>(Field<UIScore>(results, "_score"), "_text").text);
				int stars = shown.thresholds.Count(t => shown.score >= t);
				// The first star is passed (the word boss's spelling may take the score past the others).
				Assert.InRange(stars, 1, 3);
				Assert.Equal(stars, Field<System.Collections.Generic.List<GameObject>>(results, "_stars").Count(s => s.activeSelf));
				Assert.Equal(shown.result == BossResultsPopupController.Result.Lose, Field<GameObject>(results, "_buyMoreTimeButton").activeSelf);
				Assert.Equal(stars, UserProfileManager.instance.UserProfile.mapHistory["1"].gameLevelHistory[level].score);

				results.gameObject.SendMessage("OnMapButton");
				Home();
			}

			// The last boss passed, the second map is the player's: it opens on the world map at its first level, the
			// flood boss after it locked.
			Assert.Equal(new[] { "2", "20101" }, new[] { UserProfileManager.instance.UserProfile.mapLevelState.mapId, UserProfileManager.instance.UserProfile.mapLevelState.levelId });
			Assert.Equal(CacheManager.worldDm["2"].name, WorldMap()[1].text);
			Assert.DoesNotContain("Exception:", Log(() =>
			{
				Find<WorldMapController>().gameObject.SendMessage("OnClickMap2");
				Home();
			}));
			LevelData[] nodes = Object.FindObjectsOfType(typeof(LevelData)).Cast<LevelData>().ToArray();
			Assert.Equal("20101:CurrentPosition:PVP 20102:Lock:Boss", string.Join(" ", nodes.OrderBy(n => n.GetLevelID()).Select(n => n.GetLevelID() + ":" + n.GetLevelState() + ":" + n.GetLevelType())));
			Choose("20101");
			Popup<SelectBoostPopupController>();
		}

		[Fact]
		public void WordBossHangsItsWordsLettersOnTheBoardAndIsPlayedToItsResult()
		{
			Returning();
			PuzzleManager board = Boss("10105");
			LetterPieceAttachment[] letters = null;
			for (int swaps = 0; swaps < 6 && (letters = Object.FindObjectsOfType(typeof(LetterPieceAttachment)).Cast<LetterPieceAttachment>().Where(l => l.Piece != null).ToArray()).Length == 0; swaps++)
				Swap(board);
			Assert.NotEmpty(letters);
			Assert.All(letters, l => Assert.Contains(l.Letter, "FOOD"));
			Assert.All(letters, l => Assert.True(l.Piece.HasAttachments));
			// Swaps until the battle score passes the first star, the word not spelled.
			PuzzleGameComponent game = Find<PuzzleGameComponent>();
			while (game.BattleScore < FirstStar("10105") && Swap(board))
				;
			Assert.False(Field<WordBossPaperSheet>(game, "_paperSheetWord").IsComplete);

			Assert.True(Host.RunUntil(() => Find<BossResultsPopupController>() != null, 300));
			BossResultsPopupController results = Popup<BossResultsPopupController>();
			BossResultsPopupController.Model shown = Shown<BossResultsPopupController.Model>();
			Assert.Equal(MatchManager.MatchPuzzleType.WordBoss, shown.typeOfBoss);
			Assert.True(shown.score >= shown.thresholds[0]);
			// Its word not spelled, the boss is lost: the results light no star, the server keeps none and opens nothing after it.
			Assert.Equal(BossResultsPopupController.Result.Lose, shown.result);
			Assert.True(Field<GameObject>(results, "_loseHeader").activeSelf);
			Assert.DoesNotContain(Field<System.Collections.Generic.List<GameObject>>(results, "_stars"), s => s.activeSelf);
			Assert.Equal(0, UserProfileManager.instance.UserProfile.mapHistory["1"].gameLevelHistory["10105"].score);
			Assert.False(UserProfileManager.instance.UserProfile.mapHistory.ContainsKey("2"));
		}

		[Fact]
		public void PuzzleRoundAgainstTheBotScoresTheSwapsUntilTheTimeRunsOutAndGoesToItsBattle()
		{
			Returning();
			Choose("10101");
			SelectBoostPopupController boost = Popup<SelectBoostPopupController>();
			boost.gameObject.SendMessage("LetsButton");

			PuzzleManager board = Board();
			Assert.IsType<OfflineBot>(MatchManager.instance.matchEnemy);
			for (int swaps = 0; swaps < 3; swaps++)
				Swap(board);
			Assert.True(Frames(() => board.PiecesMatrix.Cast<PieceBaseBehaviour>().All(p => p != null)));

			// The round's time runs out; its score goes to the match for the round's battle.
			Assert.True(Host.RunUntil(() => SceneTransitionManager.CurrentScene == SceneTransitionManager.Scene.BattleScene, 90));
			Assert.Equal(board.Score, MatchManager.instance.LastPuzzleScore);
			Assert.True(MatchManager.instance.NumberOfMatches >= 3);
		}
	}
}
