/*
 * Runs one battle round: once startup reaches the online-ready state, Init loads two creatures per
 * side and, outside the tutorial, sends the match score and waits for the round result. It scales
 * each creature's power by its side's round score and starts the BattleManager. Each frame, Update
 * copies the BattleManager's state, energy, scores and food into the UI. When the state reaches
 * Finish, it plays the result title and the tally effect, then either ends the match with a
 * results popup or moves to the next round through the checkpoint. Tutorial paths report progress
 * through TutorialState.FinishStep instead, and an app pause longer than PAUSED_MAX_TIME is
 * handled as a disconnect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class BattleController : SceneController
{
    /// <summary>
    /// Bounds in seconds for the fight length; SetBattleDuration subtracts the score response time
    /// from the maximum and clamps the result into this range.
    /// </summary>
    private const float	MIN_BATTLE_DURATION	= 5f;
    private const float	MAX_BATTLE_DURATION	= 7f;
	/// <summary>
	/// A pause longer than this many seconds, measured on resume, is handled as a disconnect
	/// instead of resuming the fight.
	/// </summary>
	private const float	PAUSED_MAX_TIME		= 2f;
	
	//----INSPECTOR REFERENCES----
    [SerializeField]
    private BattleManager               _battleManager;
    [SerializeField]
    private GameObject                  _fightAnim;
    [SerializeField]
    private UIPlayerBattleStats         _playerManager;
    /// <summary>
    /// Every loop over the creature assets and energy bars uses indices 0 and 1, so each of these
    /// arrays needs at least two entries.
    /// </summary>
    [SerializeField]
    private Creature2DProxy[]           _playerCreaturesAssets;
    [SerializeField]
    private Transform                   _playerDiePosition;
    [SerializeField]
    private Transform                   _playerFightPosition;
    [SerializeField]
    private Transform                   _playerWaitPosition;
    [SerializeField]
    private UICharacterBar[]            _playerBar;
    [SerializeField]
    private UIPlayerBattleStats         _enemyManager;
    [SerializeField]
    private Creature2DProxy[]           _enemyCreaturesAssets;
    [SerializeField]
    private Transform                   _enemyFightPosition;
    [SerializeField]
    private Transform                   _enemyDiePosition;
    [SerializeField]
    private Transform                   _enemyWaitPosition;                	
    [SerializeField]
    private UICharacterBar[]            _enemyBar;
    [SerializeField]
    private UIGameLoopTitles            _loopTitles;
    [SerializeField]
    private UIScore                     _playerScore;
    [SerializeField]
    private UIScore                     _enemyScore;
    [SerializeField]
    private UIScore                     _playerFood;
    [SerializeField]
    private UIScore                     _enemyFood;
    /// <summary>
    /// Sprite that flies from its start point to the winner's tally and then plays an explosion; it
    /// stays inactive until PlayTallyEffect enables it.
    /// </summary>
    [SerializeField]
    private tk2dSpriteAnimator          _tallyEffect;
    [SerializeField]
    private GameObject                  _playerTally;
    [SerializeField]
    private GameObject                  _enemyTally;
    [SerializeField]
    private GameObject                  _roundTextPosition;
    [SerializeField]
    private GameObject                  _roundTextObject;
    [SerializeField]
    private GameObject                  _finalRoundTextObject;
    [SerializeField]
    private tk2dSprite                  _roundNumberText;
    
    //----VAR MEMBERS----
    private MatchRoundResult _matchRoundResult;
    /// <summary>
    /// True while a started fight is being watched; Update only checks battle state while this is
    /// set, and it is cleared on Finish so the end sequence starts once.
    /// </summary>
    private bool _fightStart;
    /// <summary>
    /// Copied from MatchManager.CurrentMatchRound in Init and used to pick both sides' characters
    /// for this round.
    /// </summary>
    private int _roundNumber = 0;
    private bool _isDestroyed = false;

    List<UserCharacter> _playerDefinitionCreatures;
    List<EnemyCharacter> _enemyDefinitionCreatures;

    /// <summary>
    /// Tween that moves the tally effect; it is killed after the explosion and again on destroy so
    /// it cannot call StartExplosion on a dead scene.
    /// </summary>
    private Sequence _moveToExplosion;
	/// <summary>
	/// Set when the app is paused and compared with the current time in OnResume to measure how
	/// long the pause lasted.
	/// </summary>
	private DateTime _pausedStartTime;
	
    private bool isBattleEnded;
    private Dictionary<string, string> _textStrings;

    //---MONOBEHAVIOUR FUNCTIONS---
    public static bool BattleManagerInitDone = false;
    void Start()
	{
		// Clears the static flag before setup so the transition manager keeps its popup during
		// loading.
		SceneTransitionManager.hasToDestroyTransitionPopup = false;	
	
        Extensions.SetChildrenActiveRecursively(_roundTextObject, false);
        Extensions.SetChildrenActiveRecursively(_finalRoundTextObject, false);
        BattleManagerInitDone = false;
        // Defers all battle setup until InitializationManager reports the OnlineReady state, so
        // Init never runs before the online services are ready.
        InitializationManager.instance.ExecuteOnState(InitializationManager.State.OnlineReady, delegate() {
            StartCoroutine(Init());
        });
    }

    public override void Update()
    {
        if (_fightStart)
        {
            // Battle state is only checked once a fight has started, because the Finish branch
            // begins the end sequence.
            UpdateForBattleStatus();
        }
		
		// Scores and energy bars refresh every frame, before and after the fight, so the UI always
		// mirrors the BattleManager.
		UpdateScore();
    }
    
    public override void OnBackButton()
    {   
        
    }
    
    
    //-----CLASS MEMBERS------
    public override void PlayBackgroundMusic()
    {
        AudioClip audioClip = (AudioClip)Resources.Load(ResourcesPath.BgmBattle, typeof(AudioClip));
        AudioManager.instance.PlayMusic(audioClip, true);
    }

    /// <summary>
    /// Maps the BattleManager state onto the fight animation and, on Finish, picks the normal or
    /// tutorial ending.
    /// </summary>
    private void UpdateForBattleStatus()
    {
        switch (_battleManager.State)
        {
            case BattleManager.BattleState.Waiting:
                // show stop or pause
                _fightAnim.SetActive(false);
                break;
            case BattleManager.BattleState.Fighting:
                // show play
                _fightAnim.SetActive(true);
                break;
            case BattleManager.BattleState.Finish:
                // Clearing the flag stops Update from calling this method again, so
                // EndBattleCoroutine is started only once per battle.
                _fightStart = false;
                if(TutorialState.IsDone)
                    StartCoroutine(EndBattleCoroutine());
                else
                    TutorialEndBattle();
                break;

        }
    }

    private void UpdateScore()
    {
        // Two energy bars per side, each matched by index to the BattleManager energy arrays.
        for(int i = 0; i < 2; i++)
        {
            _playerBar[i].UpdateCurrentEnergy(_battleManager.PlayerEnergy[i]);
            _enemyBar[i].UpdateCurrentEnergy(_battleManager.EnemyEnergy[i]);
        }

        // The casts to int drop any fraction, so, for example, a score of 12.9 is shown as 12.
        _playerScore.SetScore((int)_battleManager.PlayerScore);
        _enemyScore.SetScore((int)_battleManager.EnemyScore);
        _playerFood.SetScore((int)_battleManager.PlayerFood);
        _enemyFood.SetScore((int)_battleManager.EnemyFood);
    }

    //*****TUTORIAL FUNCTIONS*****
    private IEnumerator TutorialConfigureBattle()
    {
        // Tutorial setup skips sending the score and waiting for the server; it takes the round
        // result from MatchManager.TutorialmatchRoundResult and does not start the fight, which
        // TutorialInitBattle does later.
        yield return StartCoroutine(ConfigurePlayerCreatures());
        yield return StartCoroutine(ConfigureEnemyCreatures());

        // Sets the match state directly, since no server round result is awaited in the tutorial.
        MatchManager.instance.state = MatchManager.State.inBattle;

        _matchRoundResult = MatchManager.instance.TutorialmatchRoundResult;

        
        ConfigureMatchData(); 

        yield return StartCoroutine(_battleManager.Init());
        
        SceneTransitionManager.readyToTransitionIn = true;

        // Tells the tutorial flow that the battle is set up and ready for its next step.
        TutorialState.FinishStep = true;        
    }

    /// <summary>
    /// Starts the tutorial fight; from here Update tracks the state, and on Finish it calls
    /// TutorialEndBattle instead of the normal ending.
    /// </summary>
    public void TutorialInitBattle()
    {
        _fightStart = true;
        _battleManager.StartBattle();
        StartCoroutine(TutorialInitBattleCoroutine());
    }

    public void TutorialInBattle()
    {
        // The step only finishes once the fight has reached Finish and cleared _fightStart.
        if(!_fightStart)
        {
            TutorialState.FinishStep = true;
        }
    }

    private IEnumerator TutorialInitBattleCoroutine()
    {
        // The coroutine only waits two seconds and then ends.
        yield return new WaitForSeconds(2f);
    }

    //TUTORIAL FUNCTIONS
    public void TutorialEndBattle()
    {
        TutorialState.FinishStep = true;
    }

    public void TutorialEndBattleLikeNormalFlow()
    {
        StartCoroutine(TutorialEndBattleCoroutine());
    }

    /// <summary>
    /// Plays the tally flight and waits two seconds before reporting the step finished.
    /// </summary>
    public IEnumerator TutorialEndBattleCoroutine()
    {
        PlayTallyEffect();
        
        yield return new WaitForSeconds(2f);

        TutorialEndBattle();
    }

    public void TutorialResultPopUp()
    {
        PlayTallyEffect();
        // In the tutorial the result is always shown as a win, whatever the round result holds.
        StartCoroutine(TutorialResultPopUpCoroutine(UIGameLoopTitles.Title.BattleWon));
    }

    IEnumerator TutorialResultPopUpCoroutine(UIGameLoopTitles.Title resultTitle)
    {
        yield return StartCoroutine(_loopTitles.StartTitleAnimationCoroutine(resultTitle));

        yield return new WaitForSeconds(1f);

        // Shows the results popup as a win and marks the tutorial step finished right after.
        PopupManager.ShowPopup(PopupDataModel.BattleResults(ResultsPopupController.Result.Win),
                                SceneTransitionManager.Scene.ResultsPopupScene,
                                true, true);
        TutorialState.FinishStep = true;
    }

    /// <summary>
    /// Hides both creature slots on each side.
    /// </summary>
    public void TutorialDisableCreatures()
    {
        for(int i = 0; i < 2; i++)
        {
            _playerCreaturesAssets[i].gameObject.SetActive(false);
        }
        for(int i = 0; i < 2; i++)
        {
            _enemyCreaturesAssets[i].gameObject.SetActive(false);
        }
    }

    ///Common Init BattleController (with tutorial and without it)
    private IEnumerator Init()
    {
        // Shared by the normal and tutorial paths: it picks this round's characters for both sides
        // and sets up the UI before any battle configuration.
        _roundNumber = MatchManager.instance.CurrentMatchRound;
        _playerDefinitionCreatures = UserProfileManager.instance.GetCharacterOfRound(_roundNumber);
        _enemyDefinitionCreatures = MatchManager.instance.matchEnemy.GetCharacterOfRound(_roundNumber);

        InitUI();

        // TutorialState.IsDone chooses between the server-driven setup and the tutorial setup.
        if(TutorialState.IsDone)
            yield return StartCoroutine(ConfigureBattle());
        else
            yield return StartCoroutine(TutorialConfigureBattle());
        // The dictionary is created just before OnLocalize fills it, and OnLocalize is only called
        // here, so each key is added once and Dictionary.Add does not throw on a duplicate.
        _textStrings = new Dictionary<string, string>();
        OnLocalize();
    }

    void OnLocalize()
    {
        _textStrings.Add("ui_error", LocalizationManager.instance.Get("ui_error"));
        _textStrings.Add("ui_disconnected", LocalizationManager.instance.Get("ui_disconnected"));
        _textStrings.Add("ui_ok", LocalizationManager.instance.Get("ui_ok"));
    }

    void GoBackToMapScene()
    {
        // Used as the disconnected popup's callback: it hides the transition popup and returns to
        // the map.
        LoadingPopupManager.HideSceneTransitionPopUp();
        SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene);
    }

    //---Methods for configuration
    private void InitUI()
    {
        // Hides the fight animation until the BattleManager reports the Fighting state.
        _fightAnim.SetActive(false);

        _playerManager.SetPlayerName(UserProfileManager.instance.UserProfile.nickname);
		_playerManager.SetWins(MatchManager.instance.playerRoundWin);
        _playerManager.SetPlayerImage(UserProfileManager.instance.UserProfile.thumbnail);

        _enemyManager.SetPlayerName(MatchManager.instance.matchEnemy.name);
		_enemyManager.SetWins(MatchManager.instance.enemyRoundWin);
        _enemyManager.SetPlayerImage(MatchManager.instance.matchEnemy.thumbnail);
    }

    private IEnumerator ConfigureBattle()
    {
        yield return StartCoroutine(ConfigurePlayerCreatures());
        yield return StartCoroutine(ConfigureEnemyCreatures());
		// Order matters: both sides' assets must be loaded before the score is sent and the round
		// result awaited, because ConfigureMatchData reads the loaded components and the result.
		yield return StartCoroutine(MatchManager.instance.SendMatchScore());
        yield return StartCoroutine(WaitForMatchRoundResult());

        ConfigureMatchData();

        yield return StartCoroutine(_battleManager.Init());

        // The scene may only transition in after the BattleManager has finished its setup.
        SceneTransitionManager.readyToTransitionIn = true;

        _fightStart = true;
        _battleManager.StartBattle();
    }

    public void RemoveLoadingPopup()
    {
        // The sprite name uses the round plus one, so round 0 shows "En_Title1"; rounds 0 and 1
        // enable the normal round text, and round 2 or higher enables the final round text.
        var spriteSpaceRound = _roundNumberText.GetSpriteIdByName("En_Title" + (MatchManager.instance.CurrentMatchRound+ 1).ToString());
        _roundNumberText.SetSprite(spriteSpaceRound);

        if(MatchManager.instance.CurrentMatchRound > 1)
            Extensions.SetChildrenActiveRecursively(_finalRoundTextObject, true);
        else
            Extensions.SetChildrenActiveRecursively(_roundTextObject, true);
        
        LoadingPopupManager.HideSceneTransitionPopUp();
    }

    private IEnumerator WaitForMatchRoundResult()
    {
        // Polls once per frame until the match state becomes inBattle, then copies the round
        // result that has arrived.
        while(MatchManager.instance.state != MatchManager.State.inBattle)
        {
            yield return 0;
        }

        _matchRoundResult = MatchManager.instance.matchRoundResult;

        yield return 1;
    }

    private IEnumerator ConfigurePlayerCreatures()
    {
        // Both asset loads are started before any waiting, so they run in parallel; the second
        // loop then waits until each proxy reports AssetReady.
        for(int i = 0; i < 2; i++)
        {
            StartCoroutine(ChangeAssetCreature(_playerCreaturesAssets[i],
                                               _playerDefinitionCreatures[i].characterDM.id,
                                               _playerDefinitionCreatures[i].characterDM.bundleId));
        }
        for(int i = 0; i < 2; i++)
        {
            // If an asset never becomes ready, this loop never ends and the battle is never
            // configured.
            while(!_playerCreaturesAssets[i].AssetReady)
            {
                yield return 0;
            }
        }
        yield return 1;
    }

    private IEnumerator ConfigureEnemyCreatures()
    {
        for(int i = 0; i < 2; i++)
        {
            StartCoroutine(ChangeAssetCreature(_enemyCreaturesAssets[i],
                                               _enemyDefinitionCreatures[i].characterDm.id,
                                               _enemyDefinitionCreatures[i].characterDm.bundleId));
        }
        for(int i = 0; i < 2; i++)
        {
            while(!_enemyCreaturesAssets[i].AssetReady)
            {
                yield return 0;
            }
        }
        yield return 1;
    }

    private void SetPlayerCharacterEnergyBar(int index, int totalEnergy, UserCharacter character)
    {
        _playerBar[index].Init(totalEnergy, character);
    }

    private void SetEnemyCharacterEnergyBar(int index, int totalEnergy, EnemyCharacter character)
    {
        _enemyBar[index].Init(totalEnergy, character);
    }

    //---Match Configuration functions
    private void ConfigureMatchData()
    {
        List<BattleCreatureBehaviour> playerBehaviour = new List<BattleCreatureBehaviour>();

        for(int i = 0; i < 2; i++)
        {
            BattleCreatureBehaviour creature = _playerCreaturesAssets[i].GetComponent<BattleCreatureBehaviour>();
            // Energy equals base power times the side's round score; for example, power 10 and
            // score 3 give 30, which sets both the bar maximum and the creature's starting power.
            int creaturePower = _playerDefinitionCreatures[i].power * _matchRoundResult.playerScore;
            SetPlayerCharacterEnergyBar(i, creaturePower, _playerDefinitionCreatures[i]);

            // Creatures are named "player0" and "player1", and the enemy ones "enemy0" and
            // "enemy1".
            creature.Init("player" + i, creaturePower, _playerFightPosition.position, _playerDiePosition.position, _playerWaitPosition.position);

            playerBehaviour.Add(creature);
        }

        List<BattleCreatureBehaviour> enemyBehaviour = new List<BattleCreatureBehaviour>();

        for(int i = 0; i < 2; i++)
        {
            BattleCreatureBehaviour creature = _enemyCreaturesAssets[i].GetComponent<BattleCreatureBehaviour>();
            int creaturePower = _enemyDefinitionCreatures[i].power * _matchRoundResult.enemyScore;
            SetEnemyCharacterEnergyBar(i, creaturePower, _enemyDefinitionCreatures[i]);

            creature.Init("enemy" + i, creaturePower, _enemyFightPosition.position, _enemyDiePosition.position, _enemyWaitPosition.position);

            enemyBehaviour.Add(creature);
        }

        // Hands both lists, in slot order, to the BattleManager, then sets the fight length and
        // the starting food.
        _battleManager.SetCreature(playerBehaviour, enemyBehaviour);
        SetBattleDuration();
    }

    void SetBattleDuration()
    {
        // For example, a response time of 1.5 s gives 5.5 s; 0.5 s gives 6.5 s; 3 s gives 4 s,
        // which is raised to 5; a negative time would go above 7 and is cut back to 7.
        float duration = MAX_BATTLE_DURATION - MatchManager.instance.ScoreResponseTime;
        duration = Mathf.Clamp(duration, MIN_BATTLE_DURATION, MAX_BATTLE_DURATION);
        _battleManager.FightDuration = duration;

        // Food starts from the last values in the round result.
        _battleManager.PlayerFood = _matchRoundResult.playerLastFood;
        _battleManager.EnemyFood = _matchRoundResult.enemyLastFood;
    }

    private IEnumerator ChangeAssetCreature(Creature2DProxy creature, string creatureId, int bundleId)
    {
        // Builds the asset name "Creature_<id>.prefab" and waits until the proxy has loaded it
        // from the given bundle.
        yield return StartCoroutine(creature.ChangeAssetCoroutine(string.Concat("Creature_",
                                                                                creatureId,
                                                                                ".prefab"),
                                                                                bundleId));
    }

    //*******FINISH BATTLE*******
    IEnumerator EndBattleCoroutine()
    {
        UIGameLoopTitles.Title resultTitle = UIGameLoopTitles.Title.BattleLost;

        if(_matchRoundResult.roundResult == MatchManager.RoundResult.Win)
        {
            // When nextRound is -1, the title announces the whole battle; otherwise it announces
            // only the round.
            if(_matchRoundResult.nextRound == -1)
            {
                resultTitle = UIGameLoopTitles.Title.BattleWon;
            }
            else
            {
                resultTitle = UIGameLoopTitles.Title.RoundWon;
            }
            // The winning side's score animation loops during the title and tally.
            _playerScore.animation.wrapMode = WrapMode.Loop;
            _playerScore.animation.Play();
        }
        else
        {
            // Any result other than Win, a draw included, takes this branch, so the title is
            // always a loss title and the enemy score animates.
            if(_matchRoundResult.nextRound == -1)
            {
                resultTitle = UIGameLoopTitles.Title.BattleLost;
            }
            else
            {
                resultTitle = UIGameLoopTitles.Title.RoundLost;
            }
            _enemyScore.animation.wrapMode = WrapMode.Loop;
            _enemyScore.animation.Play();
        }

        // Waits for the title animation, then plays the tally and gives it two seconds before
        // EndBattle.
        yield return StartCoroutine(_loopTitles.StartTitleAnimationCoroutine(resultTitle));

        PlayTallyEffect();

        yield return new WaitForSeconds(2f);
        
        EndBattle();
    }

    public void EndBattle()
    {
        // Stops every running HOTween tween before the scene is left.
        HOTween.Kill();

        // Any battle result other than NextRound ends the match and shows the results popup. NextRound
        // sends the game back to the puzzle for the next round.
        if (_matchRoundResult.battleResult != MatchManager.BattleResult.NextRound)
        {
            // Any result other than NextRound ends the match; roundResult then sets the popup to
            // Win, Lose or anything else to Draw.
            MatchManager.instance.EndMatch();

            // Showing result popup
            ResultsPopupController.Result result;
            if (_matchRoundResult.roundResult == MatchManager.RoundResult.Win)
            {
                result = ResultsPopupController.Result.Win;
            }
            else if (_matchRoundResult.roundResult == MatchManager.RoundResult.Lose)
            {
                result = ResultsPopupController.Result.Lose;
            }
            else
            {
                result = ResultsPopupController.Result.Draw;
            }

            MatchManager.instance.Checkpoint = MatchManager.CheckpointState.Waiting;

            PopupManager.ShowPopup(PopupDataModel.BattleResults(result),
                                   SceneTransitionManager.Scene.ResultsPopupScene,
                                   true, true);

            isBattleEnded = true;
        }
        else
        {
            // Stores the round just played, then moves CurrentMatchRound to the round given by the
            // result.
            MatchManager.instance.battleCheckpointRound = MatchManager.instance.CurrentMatchRound;

            MatchManager.instance.CurrentMatchRound = _matchRoundResult.nextRound;

            // StartCoroutine runs WaitForCheckpoint at once up to its first yield, and Checkpoint
            // was just set to Ready, so the loop is skipped and the puzzle scene push happens
            // within this call.
            MatchManager.instance.Checkpoint = MatchManager.CheckpointState.Ready;
            StartCoroutine(WaitForCheckpoint());
        }
    }

    IEnumerator WaitForCheckpoint()
    {
        // Polls once per frame until the checkpoint is Ready, then loads the puzzle scene for the
        // next round.
        while (MatchManager.instance.Checkpoint != MatchManager.CheckpointState.Ready)
        {
            yield return 0;
        }
        SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.PuzzleGameScene);
        yield return 1;
    }

    public void mapCallbackFunction()
    {
        SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene);
    }
    public void friendCallbackFunction()
    {

    }

    public Vector3 GetRoundTextPosition()
    {
        // Converts the round-text anchor's position through this object's transform.
        return transform.TransformPoint(_roundTextPosition.transform.position);
    }

    //-- TALLY ANIMATIONS--

    private void PlayTallyEffect()
    {
        _tallyEffect.gameObject.SetActive(true);
        GameObject winnerTally;
        int sign;
        // Player wins send the tally to the player side, and any other result sends it to the
        // enemy side.
        if(_matchRoundResult.roundResult == MatchManager.RoundResult.Win)
        {
            winnerTally = _playerTally;
            sign = -1; //negative 'cause is player it has to rotate against SNC
        }
        else
        {
            winnerTally = _enemyTally;
            sign = 1; //positive 'cause is opponent it has to rotate SNC
        }

        Vector3 targetDir = winnerTally.gameObject.transform.position - _tallyEffect.gameObject.transform.position;
        float duration = 0.2f;

        // Vector3.Angle only returns 0 to 180 degrees, so the sign supplies the direction: a
        // player win rotates by +angle on z and an enemy win by -angle, so a target 90 degrees
        // from up gives +90 or -90.
        float angle = Vector3.Angle(Vector3.up, targetDir);
        _tallyEffect.gameObject.transform.Rotate(0, 0, sign * angle * -1);

        // After a 0.2 s linear move to the winner's tally, OnComplete calls StartExplosion; the
        // tail animation plays during the flight.
        _moveToExplosion = new Sequence(new SequenceParms().OnComplete(StartExplosion));
        _moveToExplosion.Append(HOTween.To(_tallyEffect.gameObject.transform, duration, 
                                            new TweenParms().Prop("position",
                                            winnerTally.gameObject.transform.position)
                                            .Ease(EaseType.Linear)));
        _moveToExplosion.Play();
        _tallyEffect.GetComponent<tk2dSpriteAnimator>().Play("Tally_Tail");
    }

    private void StartExplosion()
    {
        if(_matchRoundResult.roundResult == MatchManager.RoundResult.Win)
        {
            // The win counter changes only when the tally arrives, using the round result's
            // totals.
            _playerManager.SetWins(_matchRoundResult.playerRoundWin);
        }
        else
        {
            _enemyManager.SetWins(_matchRoundResult.enemyRoundWin);
        }
        StartCoroutine(PlayAndDestroyExplosion());
    }

    private IEnumerator PlayAndDestroyExplosion()
    {
        // The scale doubles from its current value when the explosion starts.
        _tallyEffect.gameObject.transform.localScale = _tallyEffect.gameObject.transform.localScale * 2f;
        tk2dSpriteAnimator anim = _tallyEffect.GetComponent<tk2dSpriteAnimator>();
        anim.Play("Tally_Explosion");
        // Waits for one full play of the explosion clip: frame count divided by fps, so 12 frames
        // at 24 fps gives 0.5 s.
        yield return new WaitForSeconds((float)anim.CurrentClip.frames.Length/anim.CurrentClip.fps);
        _moveToExplosion.Kill();
        _tallyEffect.gameObject.SetActive(false);
    }

    protected override void OnApplicationPause(bool pause)
    {
        // Music stops on every pause, and the pause start time is recorded for OnResume.
        if(pause)
        {
            Singleton<AudioManager>.instance.StopMusic();
            _pausedStartTime = DateTime.Now;
        }

        // During the tutorial a pause only stops the music; the battle is neither paused nor
        // resumed.
        if(TutorialState.IsDone)
        {
            if(pause && _fightStart)
            {
                _battleManager.SetBattleStart = false;
            }
            else if(_fightStart)
            {
                // Only reached on resume (pause false) while a fight is running.
                OnResume();
            }
        }
    }

    protected virtual void OnResume()
    {
		DateTime dtNow = DateTime.Now;
		TimeSpan timeDiff = dtNow.Subtract(_pausedStartTime);
    	// For example, a 3 s pause exceeds the 2 s limit and leads to the disconnect path, while a
    	// 1.5 s pause restarts the battle.
    	if (timeDiff.TotalSeconds > PAUSED_MAX_TIME)
		{
			// When a popup is open the long-pause path does nothing, and SetBattleStart stays
			// false, so the battle is not restarted.
			if(TutorialState.IsDone && PopupManager.PopupCount == 0)
			{
					AudioClip audioClip = (AudioClip) Resources.Load(ResourcesPath.SfxElectricityLoop, typeof(AudioClip));
					Singleton<AudioManager>.instance.PlaySfx(audioClip);
					
					// The popup's callback returns to the map; meanwhile all tweens stop and the
					// match status is reset.
					PopupManager.ShowPopup(PopupDataModel.DisconnectedPopup(GoBackToMapScene));
					
							//GO BACK TO MAP
							HOTween.Kill();
							MatchManager.instance.DeleteH2HChallenger(null);
							MatchManager.instance.ResetGameStatus();
			}
		}
		else _battleManager.SetBattleStart = true;
    }

    void OnDestroy()
    {
        // Kills the tally tween if one was ever created, so its completion callback does not run
        // after the scene is destroyed.
        if (_moveToExplosion != null)
        {
            _moveToExplosion.Kill();
        }
        if (_isDestroyed != true)
        {
            _isDestroyed = true;
        }
    }
    
    

}
