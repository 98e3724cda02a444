/*
 * Drives the puzzle board, PVP pranks, battles and boss rounds through their real components made
 * by Host, with table data filled in by hand. Tables puts into CacheManager the few constants and
 * the combo and chain rows the puzzle reads, and each test starts with Host.Reset. Private fields
 * are reached by reflection through Field and Set. That is how the creatures get a prefab, the
 * boss round a profile and the battle controller a result. Time moves only through Host.Step or
 * Host.RunUntil, whose true result means the condition held within the given seconds.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The puzzle, PVP, battle and boss screens through the game's own code.
public class GameTests
{
	static FieldInfo Field(object target, string field)
	{
		// Searches public and non-public instance fields of the runtime type; a name not found
		// gives null, so Set then throws NullReferenceException.
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
	}

	static void Set(object target, string field, object value)
	{
		Field(target, field).SetValue(target, value);
	}

	static void Tables()
	{
		// Only these four constants are set; every other field keeps its default.
		CacheManager.constantsDM = new ConstantsDataModel { puzzleChainDuration = 2f, puzzleHintDelay = 5f, puzzleFuryModeDuration = 5f, puzzleMatchedPieceToFood = 0.5f };
		// Combos and chains 1 to 20, keyed "1" to "20", all with multiplier 1, so scores come out
		// unscaled.
		for (int i = 1; i <= 20; i++)
		{
			CacheManager.puzzleComboDM[i.ToString()] = new PuzzleComboDataModel { id = i.ToString(), combo = i, multiplier = 1f };
			CacheManager.puzzleChainDM[i.ToString()] = new PuzzleChainDataModel { id = i.ToString(), chain = i, multiplier = 1f };
		}
	}

	// A 7 x 7 board of real pieces, its piece and effect prefabs as the start holds them.
	static PuzzleManager Board()
	{
		Start.Register();
		return Host.Create<PuzzleManager>();
	}

	[Fact]
	public void PuzzleRoundFindsRemovesAndRefillsAMatchAndScoresIt()
	{
		Host.Reset();
		Tables();
		PuzzleManager pm = Board();
		pm.SetupPuzzle();
		pm.StartPuzzle(1);
		// No three alike in a line, except once the pieces at (2,0) and (2,1) swap: row 0 then
		// starts with three of the first type.
		List<PieceBaseBehaviour.PieceType> types = pm.DefaultPieceTypes;
		// (i + 2j) mod 5 over five types: neighbours in a row differ by 1 and in a column by 2, so
		// no three in a line match; column 0 reads types 0, 2, 4, 1, 3, 0, 2.
		for (int i = 0; i < pm.TotalCol; i++)
			for (int j = 0; j < pm.TotalRow; j++)
				pm.PiecesMatrix[i, j].Type = types[(i + 2 * j) % 5];
		// (1,0) and (2,1) become type 0 beside (0,0), already 0; (2,0) stays type 2, so row 0
		// reads 0, 0, 2, and row 1's (2,1) and (3,1) make only a pair.
		pm.PiecesMatrix[1, 0].Type = types[0];
		pm.PiecesMatrix[2, 1].Type = types[0];
		PieceBaseBehaviour[] matched = { pm.PiecesMatrix[0, 0], pm.PiecesMatrix[1, 0], pm.PiecesMatrix[2, 1] };

		// Lets the board settle first; a score still 0 shows the layout itself holds no match.
		Host.RunUntil(() => pm.NothingHappens(), 5f);
		Xunit.Assert.Equal(0, pm.Score);

		// Selecting two neighbours swaps them, moving (2,1)'s type-0 piece to (2,0) and completing
		// row 0's three.
		pm.SelectPiece(pm.PiecesMatrix[2, 1]);
		pm.SelectPiece(pm.PiecesMatrix[2, 0]);
		Xunit.Assert.True(Host.RunUntil(() => pm.Score > 0 && pm.NothingHappens(), 10f));

		// At least three, as the refill may cascade into further matches of the same type.
		Xunit.Assert.True(pm.PiecesCounter[(int)types[0]] >= 3);
		// Each of row 0's first three cells now holds a new piece, none of the three matched ones.
		for (int i = 0; i < 3; i++)
			Xunit.Assert.DoesNotContain(pm.PiecesMatrix[i, 0], matched);
		// The refill leaves no empty cell.
		for (int i = 0; i < pm.TotalCol; i++)
			for (int j = 0; j < pm.TotalRow; j++)
				Xunit.Assert.NotNull(pm.PiecesMatrix[i, j]);

		// Every skill type, the battery's too, makes the piece a special one.
		pm.PiecesMatrix[3, 3].Type = PieceBaseBehaviour.PieceType.SpecialSkillBat;
		Xunit.Assert.Contains(pm.PiecesMatrix[3, 3], pm.SpecialPiecesOnGame);
	}

	[Fact]
	public void PrankItemFromTheOpponentGreysTheBoardUntilItWearsOff()
	{
		Host.Reset();
		Tables();
		PuzzleManager pm = Board();
		pm.SetupPuzzle();
		pm.StartPuzzle(1);
		// The prank handler sits on the PVP component's object and is handed the board whose
		// pieces its effects change.
		PVPComponent pvp = Host.Create<PVPComponent>();
		PrankItemsHandler pranks = pvp.gameObject.AddComponent<PrankItemsHandler>();
		pranks.Init(Host.Create<PVPFeedback>().gameObject, Host.Create<UIPlayerBattleStats>(), pm);

		// The item takes effect over frames, so the test waits up to 2 s for it rather than
		// checking at once.
		pranks.OpponentUseItem(PVPItemBase.ItemType.ColourBlindness, pvp);
		Xunit.Assert.True(Host.RunUntil(() => pranks.GetCurrentEffect() == PVPItemBase.ItemType.ColourBlindness, 2f));
		foreach (PieceBaseBehaviour piece in pm.PiecesMatrix)
			Xunit.Assert.False(piece.IsColored);

		// The effect ends on its own within 15 s, with every piece coloured again.
		Xunit.Assert.True(Host.RunUntil(() => pranks.GetCurrentEffect() == PVPItemBase.ItemType.None, 15f));
		foreach (PieceBaseBehaviour piece in pm.PiecesMatrix)
			Xunit.Assert.True(piece.IsColored);
	}

	// A creature of the battle scene, its creature prefab loaded.
	static BattleCreatureBehaviour Creature(string id, int power)
	{
		BattleCreatureBehaviour creature = Host.Create<BattleCreatureBehaviour>();
		// The proxy is private; a bare AnimationPlayer object as its prefab is enough for Init to
		// load a creature.
		Creature2DProxy proxy = (Creature2DProxy)Field(creature, "_creature").GetValue(creature);
		Set(proxy, "prefab", Host.Create<AnimationPlayer>().gameObject);
		creature.Init(id, power, Vector3.zero, Vector3.zero, Vector3.zero);
		return creature;
	}

	[Fact]
	public void BattleRoundIsWonByTheSideWithTheHigherScore()
	{
		Host.Reset();
		// Creature power is base power times the side's round score (BattleController): base 10,
		// scores 30 and 20.
		MatchRoundResult result = new MatchRoundResult { playerScore = 30, enemyScore = 20 };
		Singleton<MatchManager>.Instantiate();
		// One frame lets the new MatchManager start before its fields are set.
		Host.Step();
		Singleton<MatchManager>.instance.matchRoundResult = result;
		// Both the normal and the tutorial result are set, so the outcome is the same whichever
		// one the battle reads.
		Singleton<MatchManager>.instance.TutorialmatchRoundResult = result;
		// 300 and 200 are those products, 10 × 30 and 10 × 20: side totals of 600 against 400.
		List<BattleCreatureBehaviour> players = new List<BattleCreatureBehaviour> { Creature("player0", 300), Creature("player1", 300) };
		List<BattleCreatureBehaviour> enemies = new List<BattleCreatureBehaviour> { Creature("enemy0", 200), Creature("enemy1", 200) };
		BattleManager battle = Host.Create<BattleManager>();
		battle.SetCreature(players, enemies);
		// Init is a coroutine; one step starts it before StartBattle.
		battle.StartCoroutine(battle.Init());
		Host.Step();
		battle.StartBattle();

		Xunit.Assert.True(Host.RunUntil(() => battle.State == BattleManager.BattleState.Finish, 60f));
		// The fight drains both sides by the weaker side's total: the player keeps 600 - 400.
		Xunit.Assert.All(enemies, e => Xunit.Assert.True(e.Power <= 0));
		// Allows 5 either side of the 200 the player keeps.
		Xunit.Assert.InRange(players[0].Power + players[1].Power, 195, 205);
		Xunit.Assert.Contains(players, p => p.State == BattleCreatureBehaviour.CreatureState.Win);
	}

	// The time boss's round on the puzzle scene: level 1 of map 1 holds puzzle level 7, played
	// by a team of two with no skills.
	static BossType0Component TimedBossRound(int firstStar)
	{
		// Map 1 is the last map, and level "1" points at puzzle level 7, whose first star needs
		// firstStar points within timeLimit 3.
		CacheManager.constantsDM.lastMapId = 1;
		CacheManager.puzzleLevelDM["7"] = new PuzzleLevelDataModel { id = "7", scoreThreshold_1 = firstStar, scoreThreshold_2 = firstStar + 50, scoreThreshold_3 = firstStar + 100, timeLimit = 3 };
		CacheManager.gameLevelDM["1"] = new GameLevelDataModel { id = "1", puzzleLevelId = 7 };
		// Two characters of power 1, and map 1's history holds one entry for level 1; the profile
		// replaces the manager's private one.
		UserProfile profile = new UserProfile { nickname = "player", thumbnail = "", characterTeam = new Dictionary<string, UserCharacter>(), mapHistory = new Dictionary<string, MapHistory>() };
		profile.characterTeam["a"] = new UserCharacter { id = "a", power = 1, characterDM = new CharacterDataModel { id = "c" } };
		profile.characterTeam["b"] = new UserCharacter { id = "b", power = 1, characterDM = new CharacterDataModel { id = "c" } };
		profile.mapHistory["1"] = new MapHistory("1", new List<GameLevelHistory> { new GameLevelHistory("1", 0, false) });
		Set(Singleton<UserProfileManager>.instance, "_userProfile", profile);
		MatchManager match = Singleton<MatchManager>.instance;
		// A step lets the MatchManager instance start before the selection and puzzle type are
		// set.
		Host.Step();
		match.SelectedMapID = "1";
		match.SelectedLevelID = "1";
		match.PuzzleType = MatchManager.MatchPuzzleType.BossType0;

		PuzzleMainContent content = Host.Create<PuzzleMainContent>();
		content.PuzzleManager = Board();
		BossType0Component boss = Host.Create<BossType0Component>();
		// The round runs as a coroutine on the boss component, which the caller then watches.
		boss.PuzzleGameInit(content, Host.Create<tk2dCamera>());
		boss.StartCoroutine(boss.StartGameFlow());
		return boss;
	}

	/// <summary>
	/// No move is ever made, so the score stays 0: with firstStar 0 that still reaches the first
	/// star and the boss ends Angry, while with 50 it falls short and the boss ends Happy.
	/// </summary>
	[Theory]
	[InlineData(0, BossCharacter.State.Angry)]
	[InlineData(50, BossCharacter.State.Happy)]
	public void TimedBossIsBeatenOnlyByReachingTheFirstStarBeforeTimeRunsOut(int firstStar, BossCharacter.State bossMood)
	{
		Host.Reset();
		Tables();
		BossType0Component round = TimedBossRound(firstStar);
		BossCharacter boss = (BossCharacter)Field(round, "_boss").GetValue(round);

		// Playing comes first, then Ending within 5 s as the short time limit runs out.
		Xunit.Assert.True(Host.RunUntil(() => round.MgState == PuzzleGameComponent.MiniGameState.Playing, 10f));
		Xunit.Assert.True(Host.RunUntil(() => round.MgState == PuzzleGameComponent.MiniGameState.Ending, 5f));
		// The mood is read only after ForceState is set.
		Xunit.Assert.True(Host.RunUntil(() => boss.ForceState, 10f));
		Xunit.Assert.Equal(bossMood, boss.CurrentState);
	}

	[Fact]
	public void BattleEndingInNextRoundGoesOnToThatRoundWithoutTheResults()
	{
		Host.Reset();
		Singleton<MatchManager>.Instantiate();
		Host.Step();
		BattleController battle = Host.Create<BattleController>();
		// The result goes straight into the private field, NextRound with round 1, without a
		// battle being played.
		Set(battle, "_matchRoundResult", new MatchRoundResult { battleResult = MatchManager.BattleResult.NextRound, nextRound = 1 });
		// The popup count before, to show EndBattle opens none.
		int popups = PopupManager.PopupCount;

		battle.EndBattle();

		Xunit.Assert.Equal(1, MatchManager.instance.CurrentMatchRound);
		Xunit.Assert.Equal(MatchManager.CheckpointState.Ready, MatchManager.instance.Checkpoint);
		Xunit.Assert.Equal(popups, PopupManager.PopupCount);
	}

	[Fact]
	public void HeadToHeadInProgressEndsOnceTheMatchIsReady()
	{
		Host.Reset();
		Singleton<MatchManager>.Instantiate();
		Host.Step();
		H2HManager h2h = Singleton<H2HManager>.instance;
		h2h.IsH2HInProgress = true;

		// While the match still waits for confirmation, ShowHeadToHead leaves the head-to-head in
		// progress.
		Singleton<MatchManager>.instance.h2hState = MatchManager.H2HState.WaitingConfirmation;
		h2h.ShowHeadToHead();
		Xunit.Assert.True(h2h.IsH2HInProgress);

		// Once the match is ready to match, the same call ends it.
		Singleton<MatchManager>.instance.h2hState = MatchManager.H2HState.ReadyToMatch;
		h2h.ShowHeadToHead();
		Xunit.Assert.False(h2h.IsH2HInProgress);
	}
}
