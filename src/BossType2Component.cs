/*
 * Runs a puzzle boss match in which water rises up the board and matched groups containing sponge
 * pieces push it back down. Setup adds the sponge piece to the spawn set and scales the level's
 * per-row water settings into board units. StartMatch starts the Water and registers CheckMatch as
 * the match callback. Water calls back Danger near the top and WaterAtTop on reaching it, which
 * decides win or loss against the first star threshold and ends the game. ContinuePlaying empties
 * the water and scatters extra sponges to resume.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

public class BossType2Component : PuzzleBossComponent
{
    [SerializeField]
    private BossCharacter _boss;
    [SerializeField]
    private Water _water;
    [SerializeField]
    private tk2dSpriteAnimator _dangerPulse;

    //rows from top for the "danger" alert
    public int dangerRows;

    private int _lastBattleScore = 0;
    private int _minScoreToWin;
    private int _starsScore = 0;

    private AudioClip _audioDanger;
    private AudioClip _audioDrain;
    
    private AudioManager.RepeatingSfx _audioDangerLoop;

    protected override void PuzzleGameInitData()
    {
        base.PuzzleGameInitData();

        // Adding Sponge to the spawning pieces
        List<PieceBaseBehaviour.PieceType> spawnPiecesList
            = new List<PieceBaseBehaviour.PieceType>(MainContent.PuzzleManager.DefaultPieceTypes);
        // The boss piece type serves as the sponge, and the same extended list is passed for both
        // arguments of OverwritePiecesSet.
        spawnPiecesList.Add(PieceBaseBehaviour.PieceType.PieceBoss);

        MainContent.PuzzleManager.OverwritePiecesSet(spawnPiecesList, spawnPiecesList);

        _bossInstructionsKey = "ui_boss_flood_description";
    }

    protected override void PuzzleGameInitUI()
    {
        base.PuzzleGameInitUI();

        MainContent.TimerManager.gameObject.SetActive(false);

        _levelId = (Singleton<UserProfileManager>.instance.UserProfile.mapHistory[Singleton<MatchManager>.instance.SelectedMapID].gameLevelHistory[Singleton<MatchManager>.instance.SelectedLevelID]).gameLevelDM.puzzleLevelId.ToString();

        _threshold1 = CacheManager.puzzleLevelDM[_levelId].scoreThreshold_1;
        _threshold2 = CacheManager.puzzleLevelDM[_levelId].scoreThreshold_2;
        _threshold3 = CacheManager.puzzleLevelDM[_levelId].scoreThreshold_3;

        MainContent.ScoreManager.SetOnZero();

        // Height of one board row, used to scale the per-row data model values below. Example:
        // PuzzleHeight 800 and TotalRow 8 give 100, so a riseRate of 0.5 becomes 50 units per
        // second.
        float pieceHeight = MainContent.PuzzleManager.PuzzleHeight / MainContent.PuzzleManager.TotalRow;

        BossFloodDataModel dm = GetDataModelFromGameLevelId(Singleton<MatchManager>.instance.SelectedLevelID);

        _water.WaterRiseRate = dm.riseRate * pieceHeight;
        _water.WaterRiseRateIncrease = dm.riseRateIncrease * pieceHeight;
        // The Rising state times its increases with this value.
        _water.WaterRiseRateUpdate = dm.riseRateUpdate;
        _water.PauseMinimum = dm.pauseMinTime;
        _water.PauseMaximum = dm.pauseMaxTime;
        _water.DrainAmountPerPiece = dm.drainPerPiece * pieceHeight;

        // Reaching the first star threshold is enough to win when the water hits the top; see
        // WaterAtTop.
        _minScoreToWin = _threshold1;

        InitStarsBar();

        _dangerPulse.gameObject.SetActive(false);

        _audioDanger = (AudioClip) Resources.Load(ResourcesPath.SfxAlarm, typeof(AudioClip));
        _audioDrain = (AudioClip) Resources.Load(ResourcesPath.SfxSpongeDrain, typeof(AudioClip));

        OnLocalize();
    }

    void OnLocalize()
    {
        MainContent.TitleManager.SetupBossDescription(2, Singleton<LocalizationManager>.instance.Get("ui_boss_flood_description"));
    }

    /// <summary>
    /// Scans every boss flood entry and returns the first whose gameLevelId equals the parsed id,
    /// or null when none does. int.Parse throws a FormatException for a non-numeric id.
    /// </summary>
    protected BossFloodDataModel GetDataModelFromGameLevelId(string gameLevelId)
    {
        Log.Warning("Got gameLevelId " + gameLevelId);

        int gameLevLongID = int.Parse(gameLevelId);

        foreach (string key in CacheManager.bossFloodDM.Keys)
        {
            if (CacheManager.bossFloodDM[key].gameLevelId == gameLevLongID)
            {
                Debug.Log("Found boss flood at " + key);
                
                return CacheManager.bossFloodDM[key];
            }
        }

        Debug.LogError("Data Model not found for gameLevel  ID " + gameLevelId);
        return null;
    }

    protected void InitStarsBar()
    {
        List<int> starThresholds = new List<int>();
        starThresholds.Add(_threshold1);
        starThresholds.Add(_threshold2);
        starThresholds.Add(_threshold3);

        // The bar spans zero to the third threshold, with all three thresholds as star marks.
        MainContent.StarsBar.Init(0, _threshold3, starThresholds);
    }

    protected override void StartMatch()
    {
        HasTimer = false;
        base.StartMatch();

        _water.StartWater(this);

        MainContent.PuzzleManager.StartPuzzle(GetCharacterFactor(), CheckMatch);
    }

    /// <summary>
    /// If the subset holds at least one sponge, the water drains by the size of the whole subset,
    /// not by the sponge count: five pieces with one sponge drain five times DrainAmountPerPiece.
    /// Subsets without sponges leave the water alone.
    /// </summary>
    public void CheckMatch(PuzzleSubset subset)
    {
        List<PieceBaseBehaviour> subsetList = subset.Subset;

        if (subsetList.Count > 0)
        {
            int numSponges = 0;
            foreach (PieceBaseBehaviour piece in subsetList)
            {
                if (piece.Type == PieceBaseBehaviour.PieceType.PieceBoss)
                {
                    numSponges++;
                }
            }

            if (numSponges > 0)
            {
                _water.DrainWater(subsetList.Count);
                Singleton<AudioManager>.instance.PlaySfx(_audioDrain);
            }
        }
    }

    protected override void UpdateScore()
    {
        base.UpdateScore();

        // The work runs only when the score changed since the last call. ScoreRatio is the
        // fraction of the win threshold reached, e.g. 150 of 300 gives 0.5; a zero threshold gives
        // Infinity or NaN rather than an exception.
        if (_lastBattleScore != BattleScore)
        {
            _lastBattleScore = BattleScore;
            MainContent.StarsBar.SetScore(BattleScore);
			_boss.ChangeMood();
            

            // Fraction of the win threshold reached so far.
            _water.ScoreRatio = (float) BattleScore / _minScoreToWin;
        }
    }
    
    /// <summary>
    /// Rising calls this with true on every fixed step inside the danger zone, so the null check
    /// keeps a single alarm loop running; false only stops a loop that exists.
    /// </summary>
    public void Danger (bool active)
    {
        _dangerPulse.gameObject.SetActive(active);
        
        if (active)
        {
            if (_audioDangerLoop == null)
            {
                _audioDangerLoop = Singleton<AudioManager>.instance.PlayRepeatingSfx(_audioDanger, 0);
            }
        }
        else
        {
            if (_audioDangerLoop != null)
            {
                _audioDangerLoop.Stop(0);
                _audioDangerLoop = null;
            }
        }
    }

    public void WaterAtTop()
    {
		// ForceState is set before the state is chosen. Below the win threshold the boss turns
		// Happy and the result is Lose; at or above it the boss turns Angry and the result is Win.
		_boss.ForceState = true;
        if (BattleScore < _minScoreToWin)
        {
			_boss.CurrentState = BossCharacter.State.Happy;
            _matchStateAtEnd = BossResultsPopupController.Result.Lose;
            Debug.Log("You lose!");
        }
        else
        {
			_boss.CurrentState = BossCharacter.State.Angry;
            _matchStateAtEnd = BossResultsPopupController.Result.Win;
            Debug.Log("You win!");
        }

        _isBonusEnabled = false;
        EndGame();
    }

    protected override IEnumerator EndGameFlow()
    {
        // Scores are stored and sent only after the base end flow finishes, and the response
        // callback moves on to the next scene.
        yield return StartCoroutine(base.EndGameFlow());

        SetScoresOnMatchManager();

		_boss.StopAnimating();

        Singleton<SessionManager>.instance.SendBossScore(Singleton<MatchManager>.instance.SelectedMapID, 
            Singleton<MatchManager>.instance.SelectedLevelID, MainContent.PuzzleManager.Score, FoodScore, BossBonus, 
            -1, 0, PuzzleBossComponent.BossTasksDone, resp => {
            GoToNextScene(resp.isFirstTime, resp.userCharacterId, resp.characterId, resp.LevelUpRewards);
        });
    }

    protected override void ContinuePlaying()
    {
        Log.Warning("ContinuePlaying called!");
        base.ContinuePlaying();

        int refilAmount = CacheManager.bossShopDm[((int) Singleton<MatchManager>.instance.PuzzleType).ToString()].arg1;

        _levelId = (Singleton<UserProfileManager>.instance.UserProfile.mapHistory[Singleton<MatchManager>.instance.SelectedMapID].gameLevelHistory[Singleton<MatchManager>.instance.SelectedLevelID]).gameLevelDM.puzzleLevelId.ToString();

        // DrainAllWater also sets the water running again, since GameOver stopped it.
        _water.DrainAllWater();

        AddSponges(refilAmount);

        _boss.StartBossAnim();
        MgState = MiniGameState.Playing;
    }

    private void AddSponges(int totalAmount)
    {
        // Random.Range with int bounds excludes the maximum, so col and row stay inside the
        // matrix. The same cell can be picked twice, so fewer than totalAmount cells may change;
        // zero adds none.
        for (int i = 0; i != totalAmount; ++i)
        {
            int col = UnityEngine.Random.Range(0, MainContent.PuzzleManager.TotalCol);
            int row = UnityEngine.Random.Range(0, MainContent.PuzzleManager.TotalRow); 

            MainContent.PuzzleManager.PiecesMatrix[col,row].Type = PieceBaseBehaviour.PieceType.PieceBoss;
        }
    }
}
