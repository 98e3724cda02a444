/**
 * BattleManager.cs
 * Controla dados da batalha, como atualização do score e check de estado da batalha
 */
#region using
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
#endregion

/**
 * Classe que guarda as informações de batalha
 */
public class BattleManager : MonoBehaviour 
{
#region enum
    public enum Players
    {        
        Player,
        Enemy
    }

    /// <summary>
    /// Fighting only while at least one creature of each side is Fighting; Finish is set by the
    /// round result checks.
    /// </summary>
    public enum BattleState
    {        
        Waiting,
        Fighting,
        Finish
    }
#endregion

#region constants

    /// <summary>
    /// Both lists and both energy arrays are indexed 0 and 1 by this count; creature 0 takes damage
    /// first and creature 1 only once creature 0 reaches zero.
    /// </summary>
    public const int NUM_CREATURES = 2;
    /// <summary>
    /// Used only as the value passed when the fight loop sound is stopped in StopFightSFX.
    /// </summary>
    private const float TIME_FOR_POWER_DECREMENT = 0.1f;

    private const float TIME_FOR_KICK_ENTER = 0.5f;
    private const float TIME_FOR_KICK_EXIT = 0.5f;

    private const float TIME_FOR_FINAL_BLOW = 1.33f;
    private const float TIME_FOR_FINAL_BLOW_BGFX = 1.5f;
    private const float TIME_FOR_FINAL_BLOW_HIT = 0.9f;
    /// <summary>
    /// Wait in seconds before the fight loop sound starts and after the white flash starts, before
    /// the final blow.
    /// </summary>
    private const float START_DELAY = 1f;
#endregion

#region private attributes

    #region objects
    List<BattleCreatureBehaviour> _playerCreatures;
    List<BattleCreatureBehaviour> _enemyCreatures;
    [SerializeField] GameObject _finalBlowbg;
    [SerializeField] GameObject _background;
    [SerializeField] tk2dSprite _whiteFlash;
    #endregion
    BattleState _state;

    /// <summary>
    /// Current power per creature, read through PlayerEnergy and EnemyEnergy; filled in
    /// CalculateFightTotalEnergy and updated in UpdateScore.
    /// </summary>
    private int[] _playerEnergy = new int[NUM_CREATURES];
    private int[] _enemyEnergy = new int[NUM_CREATURES];

    /// <summary>
    /// _battleDurationByScore is the total damage dealt over the fight; FIGHT_DURATION is the
    /// seconds the timer takes to reach it.
    /// </summary>
    private float _battleDurationByScore, FIGHT_DURATION = 5f;
    /// <summary>
    /// _time runs from 0 toward 1; Mathf.Lerp clamps it, so each derived value stops at its target.
    /// </summary>
    private float _fightCurrentValue, _time;

    private int _playerScore;
    private int _enemyScore;

    /// <summary>
    /// Set from outside before Init; Init moves them into the totals below and restarts them at
    /// zero so they count up during the fight.
    /// </summary>
    private int _playerFood;
    private int _enemyFood;

    // auxiliam no cálculo de pontuação da luta
    private int _totalFoodCountPlayer;
    private int _totalFoodCountEnemy;

    // sons
    AudioManager.RepeatingSfx _fightFxLoop;
    private AudioClip _fightSoundFx;
    private AudioClip _finalBlowSoundFx;
    private AudioClip _jumpSoundFx;
    private AudioClip _audioRoundLose;
    private AudioClip _audioRoundWin;
    /// <summary>
    /// Makes the final blow sound play at most once.
    /// </summary>
    private bool _isFinalBlowSfx;
    private bool _isUpdatingCreatures;
#endregion

#region public attributes
    /**
     * BattleCreatureBehaviour _playerBattleCreature = behaviour da criatura do player
     * BattleCreatureBehaviour _enemyBattleCreature	= behaviour da criatura do inimigo 
     */
    public BattleCreatureBehaviour _playerBattleCreature;
    public BattleCreatureBehaviour _enemyBattleCreature;

    /// <summary>
    /// Gates the per frame checks; set by StartBattle.
    /// </summary>
    bool _startBattle;
#endregion

    public BattleState State
    {
        get { return _state; }
    }

    public float FightDuration
    {
        get { return FIGHT_DURATION; }
        set { FIGHT_DURATION = value; }
    }
    
    
    public int PlayerScore
    {
        get { return _playerScore; }
    }

    
    public int EnemyScore
    {
        get { return _enemyScore; }
    }

    
    public int PlayerFood
    {
        get { return _playerFood; }
        set { _playerFood = value; }
    }

    
    public int EnemyFood
    {
        get { return _enemyFood; }
        set { _enemyFood = value; }
    }

    
    public int[] PlayerEnergy
    {
        get { return _playerEnergy; }
    }

    
    public int[] EnemyEnergy
    {
        get { return _enemyEnergy; }
    }

    public bool SetBattleStart
    {
        get { return _startBattle; }
        set { _startBattle = value; }
    }
#region monobehaviour functions

	// Update is called once per frame
    void Update() 
    {
        // Battle state first, then creature outcomes, then damage; each step reads creature states
        // as left by earlier frames.
        UpdateBattleState();
        UpdateBattleCreatures();
        UpdateScore();
	}

    void Awake()
    {
        // The flash starts transparent and is placed at a fixed depth.
        _whiteFlash.Alpha = 0;
        _whiteFlash.gameObject.transform.position = new Vector3(_whiteFlash.gameObject.transform.position.x, _whiteFlash.gameObject.transform.position.y, -150);

        _fightSoundFx = (AudioClip) Resources.Load(ResourcesPath.SfxFightSound, typeof(AudioClip) );
        _finalBlowSoundFx = (AudioClip) Resources.Load(ResourcesPath.SfxFinalBlow, typeof(AudioClip) );
        _jumpSoundFx = (AudioClip) Resources.Load(ResourcesPath.SfxJump, typeof(AudioClip) );

        _audioRoundLose = (AudioClip) Resources.Load(ResourcesPath.SfxRoundLose, typeof(AudioClip) );
        _audioRoundWin = (AudioClip) Resources.Load(ResourcesPath.SfxRoundWin, typeof(AudioClip) );
    }
#endregion

#region public functions

    /// <summary>
    /// Needs SetCreature first and the creatures' Init done, since CalculateFightTotalEnergy reads
    /// their lists and powers; the done flag is set one frame later.
    /// </summary>
    public IEnumerator Init()
    {
        _state = BattleState.Waiting;
        CalculateFightTotalEnergy();
        yield return 1;

        BattleController.BattleManagerInitDone = true;
    }

    public void SetCreature(List<BattleCreatureBehaviour> playerCreatures, List<BattleCreatureBehaviour> enemyCreatures)
    {
        _playerCreatures = playerCreatures;
        _enemyCreatures = enemyCreatures;
    }
#endregion

#region battle logic
    private void CalculateFightTotalEnergy()
    {
        _totalFoodCountPlayer = _playerFood;
        _totalFoodCountEnemy = _enemyFood;

        _playerFood = 0;
        _enemyFood = 0;

        int enemypower = 0;
        int playerpower = 0;

        for(int i = 0; i < NUM_CREATURES; i++)
        {
            playerpower += _playerCreatures[i]._power;
            enemypower += _enemyCreatures[i]._power;
            
            _playerEnergy[i] = _playerCreatures[i]._power;
            _enemyEnergy[i] = _enemyCreatures[i]._power;
        }
        
        // The fight deals as much damage as the weaker side has in total, so that side is emptied
        // when the timer ends. Example: player creatures 30 and 20 (50), enemy 25 and 15 (40): the
        // fight deals 40, leaving the player's second creature with 10 and emptying the enemy.
        _battleDurationByScore = Mathf.Min(playerpower, enemypower);
    }

    private void UpdateBattleTimer()
    {
        // Example: FIGHT_DURATION 5 makes each second add 0.2 to _time, so full damage is reached
        // after five seconds of Fighting frames; other frames add nothing because this runs only
        // from UpdateScore.
        float timebattle = (1 / FIGHT_DURATION);
        _time += Time.deltaTime * timebattle;
        _fightCurrentValue = Mathf.Lerp(0f, _battleDurationByScore, _time);
        
        // The food shown counts up from zero to the stored totals on the same timer, rounded down.
        _playerFood = Mathf.FloorToInt(Mathf.Lerp(0f, (float) _totalFoodCountPlayer, _time));
        _enemyFood = Mathf.FloorToInt(Mathf.Lerp(0f, (float) _totalFoodCountEnemy, _time));
    }

    /// <summary>
    /// atualiza o estado da batalha olhando o estado da cada criatura
    /// </summary>
    private void UpdateBattleState()
    {
        if(_startBattle) 
        {
            // True when any player creature and any enemy creature are Fighting.
            if(CheckPlayerCreatureState(BattleCreatureBehaviour.CreatureState.Fighting) && CheckEnemyCreatureState(BattleCreatureBehaviour.CreatureState.Fighting))
            {
                _state = BattleState.Fighting;
            }
            else
            {
                _state  = BattleState.Waiting;
            }
        }
    }

    private void UpdateScore()
    {
        /**
         * Decrementa a vida das duas criaturas no estado de luta
         */
        if(_startBattle && CheckPlayerCreatureState(BattleCreatureBehaviour.CreatureState.Fighting) && CheckEnemyCreatureState(BattleCreatureBehaviour.CreatureState.Fighting))
        {
            UpdateBattleTimer();
            // Both sides take the same damage each frame, rounded down.
            int fightcurrentscore = Mathf.FloorToInt(_fightCurrentValue);
            _playerScore = fightcurrentscore;
            _enemyScore  = fightcurrentscore;
            
            // The damage goes to the first creature while it has power; the creature turns it into
            // power in its own Update.
            if(_playerCreatures[0]._power > 0)
            {
                _playerCreatures[0].DecreasingPower = fightcurrentscore;
                _playerEnergy[0] = _playerCreatures[0]._power;
            }
            else if(_playerCreatures[1]._power > 0)
            {
                // The first creature's shown energy is set to zero, as its own power may have gone
                // below zero.
                _playerEnergy[0] = 0;
                // Damage beyond the first creature's total goes to the second. Example: first
                // total 30 and damage 34 give the second creature DecreasingPower 4.
                _playerCreatures[1].DecreasingPower = Mathf.FloorToInt(fightcurrentscore - _playerCreatures[0]._totalPower);
                _playerEnergy[1] = _playerCreatures[1]._power;
            }
            
            if(_enemyCreatures[0]._power > 0)
            {
                _enemyCreatures[0].DecreasingPower = fightcurrentscore;
                _enemyEnergy[0] = _enemyCreatures[0]._power;
            }
            else if(_enemyCreatures[1]._power > 0)
            {
                _enemyEnergy[0] = 0;
                _enemyCreatures[1].DecreasingPower = Mathf.FloorToInt(fightcurrentscore - _enemyCreatures[0]._totalPower);
                _enemyEnergy[1] = _enemyCreatures[1]._power;
            }
        }
    }

    /// <summary>
    /// atualiza o estado das criaturas e verifica o fim do encontro
    /// </summary>
    private void UpdateBattleCreatures()
    {
        if(_startBattle)
        {
            // This coroutine starts each frame while the battle runs, unless a previous run is
            // still waiting. The state checks inside keep it from repeating work once creatures
            // leave Fighting.
            if(!_isUpdatingCreatures)
                StartCoroutine(UpdateFightingCreaturesStatus());
            UpdateDrawEncounter();
            UpdateEnemyWinOneEncounter();
            UpdatePlayerWinOneEncounter();
        }
    }

    private IEnumerator UpdateFightingCreaturesStatus()
    {
        _isUpdatingCreatures = true;
        for(int i = 0; i < NUM_CREATURES; i++)
        {
            // A creature out of power while still Fighting gets its state changed below, so later
            // passes skip it. A final blow happens only when this was its side's last creature and
            // the other side still has power; otherwise the creature is kicked out.
            if(_playerCreatures[i]._power <= 0 && _playerCreatures[i].State == BattleCreatureBehaviour.CreatureState.Fighting && CheckEnemyCreatureState(BattleCreatureBehaviour.CreatureState.Fighting))
            {
                if(CheckIsPlayerCreaturesDefeated() && !CheckIsEnemyCreaturesDefeated())
                {
                    StartCoroutine(WhiteFlashSequence());
                    // The wait lets the white flash play before the blow. No new run of this
                    // coroutine starts during that second.
                    yield return new WaitForSeconds(START_DELAY);

                    // The foe's first creature gives the blow while it has power and its second
                    // goes to WaitInvisible; otherwise the second gives it.
                    if(_enemyCreatures[0]._power > 0)
                    {
                        _enemyCreatures[0].State = BattleCreatureBehaviour.CreatureState.GivingFinalBlow;
                        _enemyCreatures[1].State = BattleCreatureBehaviour.CreatureState.WaitInvisible;
                    }
                    else
                    {
                        _enemyCreatures[1].State = BattleCreatureBehaviour.CreatureState.GivingFinalBlow;
                    }

                    _playerCreatures[i].State = BattleCreatureBehaviour.CreatureState.ReceivingFinalBlow;

                    _playerEnergy[1] = 0;

                    _finalBlowbg.SetActive(true);
                    DoFinalBlowSfx();
                    // The final blow background stays shown for 1.5 seconds before it is hidden.
                    yield return new WaitForSeconds(TIME_FOR_FINAL_BLOW_BGFX);                

                    _finalBlowbg.SetActive(false);
                }
                else
                {
                    _playerCreatures[i].State = BattleCreatureBehaviour.CreatureState.GetKicked;
                }
            }

            if(_enemyCreatures[i]._power <= 0 && _enemyCreatures[i].State == BattleCreatureBehaviour.CreatureState.Fighting && CheckPlayerCreatureState(BattleCreatureBehaviour.CreatureState.Fighting))
            {
                if(CheckIsEnemyCreaturesDefeated() && !CheckIsPlayerCreaturesDefeated())
                {
                    StartCoroutine(WhiteFlashSequence());
                    yield return new WaitForSeconds(START_DELAY);

                    if(_playerCreatures[0]._power > 0)
                    {
                        _playerCreatures[0].State = BattleCreatureBehaviour.CreatureState.GivingFinalBlow;
                        _playerCreatures[1].State = BattleCreatureBehaviour.CreatureState.WaitInvisible;
                    }
                    else
                    {
                        _playerCreatures[1].State = BattleCreatureBehaviour.CreatureState.GivingFinalBlow;
                    }

                    _enemyEnergy[1] = 0;
                    
                    _enemyCreatures[i].State = BattleCreatureBehaviour.CreatureState.ReceivingFinalBlow;

                    _finalBlowbg.SetActive(true);
                    DoFinalBlowSfx();
                    yield return new WaitForSeconds(TIME_FOR_FINAL_BLOW_BGFX);                

                    _finalBlowbg.SetActive(false);
                }
                else
                {
                    _enemyCreatures[i].State = BattleCreatureBehaviour.CreatureState.GetKicked;
                }
            }
            // When both sides are out of power in the same pass, creature i of each side is set to
            // Draw, which UpdateDrawEncounter then resolves.
            if(CheckIsEnemyCreaturesDefeated() && CheckIsPlayerCreaturesDefeated())
            {   
                
                _enemyCreatures[i].State  = BattleCreatureBehaviour.CreatureState.Draw;
                _playerCreatures[i].State = BattleCreatureBehaviour.CreatureState.Draw;
            }   
        }
        _isUpdatingCreatures = false;
        
    }

    private void UpdateEnemyWinOneEncounter()
    {
        // Player lost: a player creature has finished its lose move, every player creature is out
        // of power, and an enemy creature is back in Waiting after its kick. The enemy score is
        // then replaced by the round result from MatchManager.
        if(CheckPlayerCreatureState(BattleCreatureBehaviour.CreatureState.LeaveFight) && CheckIsPlayerCreaturesDefeated() && CheckEnemyCreatureState(BattleCreatureBehaviour.CreatureState.Waiting))
        {
            if(TutorialState.IsDone)
                _enemyScore = Singleton<MatchManager>.instance.matchRoundResult.enemyDamage;
            else
                _enemyScore = Singleton<MatchManager>.instance.TutorialmatchRoundResult.enemyDamage;


            // Only enemy creatures with power left play the win animation.
            foreach(BattleCreatureBehaviour creature in _enemyCreatures)
            {
                if(creature._power > 0)
                {
                    creature.State  = BattleCreatureBehaviour.CreatureState.Win;
                }
            }

            Singleton<AudioManager>.instance.PlaySfx(_audioRoundLose);

            _state = BattleState.Finish;
        }
    }

    private void UpdatePlayerWinOneEncounter()
    {
        // Mirror of the enemy win check, for a player win.
        if(CheckEnemyCreatureState(BattleCreatureBehaviour.CreatureState.LeaveFight) && CheckIsEnemyCreaturesDefeated() && CheckPlayerCreatureState(BattleCreatureBehaviour.CreatureState.Waiting))
        {

            if(TutorialState.IsDone)
                _playerScore = Singleton<MatchManager>.instance.matchRoundResult.playerDamage;
            else
                _playerScore = Singleton<MatchManager>.instance.TutorialmatchRoundResult.playerDamage;

            foreach(BattleCreatureBehaviour creature in _playerCreatures)
            {
                if(creature._power > 0)
                {
                    creature.State  = BattleCreatureBehaviour.CreatureState.Win;
                }
            }

            Singleton<AudioManager>.instance.PlaySfx(_audioRoundWin);

            _state = BattleState.Finish;
        }
    }

    private void UpdateDrawEncounter()
    {
        // Both sides need a creature in Draw; the player side wins only on a strictly higher
        // score, so a tie takes the enemy branch, and in either branch only creatures with power
        // left are set to Win.
        if(CheckPlayerCreatureState(BattleCreatureBehaviour.CreatureState.Draw) && CheckEnemyCreatureState(BattleCreatureBehaviour.CreatureState.Draw))
        {
            if(_playerScore > _enemyScore)
            {
                foreach( BattleCreatureBehaviour creature in _playerCreatures)
                {
                    if(creature.Power > 0)
                    {
                        creature.State = BattleCreatureBehaviour.CreatureState.Win;
                    }
                }
            }
            else
            {
                foreach( BattleCreatureBehaviour creature in _enemyCreatures)
                {
                    if(creature.Power > 0)
                    {
                        creature.State = BattleCreatureBehaviour.CreatureState.Win;
                    }
                }
            }
            _state = BattleState.Finish;
        }
    }

    /// <summary>
    /// True only when every enemy creature has power zero or less.
    /// </summary>
    private bool CheckIsEnemyCreaturesDefeated()
    {
        for(int i = 0; i < NUM_CREATURES; i++)
        {
            if(_enemyCreatures[i]._power > 0)
            {
                return false;
            }
        }
        return true;
    }
    
    private bool CheckIsPlayerCreaturesDefeated()
    {
        for(int i = 0; i < NUM_CREATURES; i++)
        {
            if(_playerCreatures[i]._power > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when any enemy creature is in the given state.
    /// </summary>
    public bool CheckEnemyCreatureState(BattleCreatureBehaviour.CreatureState stateToCheck)
    {
        for(int i = 0; i < NUM_CREATURES; i++)
        {
            if(_enemyCreatures[i].State == stateToCheck)
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckPlayerCreatureState(BattleCreatureBehaviour.CreatureState stateToCheck)
    {
        for(int i = 0; i < NUM_CREATURES; i++)
        {
            if(_playerCreatures[i].State == stateToCheck)
            {
                return true;
            }
        }
        return false;
    }
#endregion

    /// <summary>
    /// Every creature starts jumping in at once; the battle state turns Fighting once a creature of
    /// each side finishes its jump move.
    /// </summary>
    public void StartBattle()
    {
        _startBattle = true;
        for(int i = 0; i < NUM_CREATURES; i++)
        {
            _playerCreatures[i].State = BattleCreatureBehaviour.CreatureState.EnteringFight;
            _enemyCreatures[i].State  = BattleCreatureBehaviour.CreatureState.EnteringFight;
        }
        
        StartCoroutine(SoundFxSequence());
    }

    /// <summary>
    /// The jump sound plays at once and the fight loop starts one second later.
    /// </summary>
    private IEnumerator SoundFxSequence()
    {
           Singleton<AudioManager>.instance.PlaySfx( _jumpSoundFx );

        yield return new WaitForSeconds(START_DELAY);

        _fightFxLoop = Singleton<AudioManager>.instance.PlayRepeatingSfx( _fightSoundFx, 0f );
    }

	private IEnumerator WhiteFlashSequence()
	{
		float duration = 0.2f;

		Sequence seq = new Sequence(new SequenceParms());
        seq.Append(HOTween.To(_whiteFlash, duration, new TweenParms()
                .Prop("Alpha", 1)
                .Ease(EaseType.Linear)
                ));

		seq.Append(HOTween.To(_whiteFlash, duration, new TweenParms()
                .Prop("Alpha", 0)
                .Ease(EaseType.Linear)
                ));
        seq.Play();

		// The flash rises to full over 0.2 seconds and fades over another 0.2 seconds.
		yield return StartCoroutine(seq.WaitForCompletion());
	}

    public void StopFightSFX()
    {
        if(_fightFxLoop != null)
        {            
            _fightFxLoop.Stop(TIME_FOR_POWER_DECREMENT);
        }
    }

    /// <summary>
    /// Stops the loop immediately and plays the blow sound, only on the first call in this
    /// component's life.
    /// </summary>
    private void DoFinalBlowSfx()
    {
        if(!_isFinalBlowSfx)
        {
            _isFinalBlowSfx = true;

            _fightFxLoop.Stop(0f);
            Singleton<AudioManager>.instance.PlaySfx( _finalBlowSoundFx );
        }
    }

    void OnDisable()
    {
        // Coroutines stop when the object is disabled, so the running flag is cleared here.
        _isUpdatingCreatures = false;
    }

    void OnDestroy()
    {
        // Stops the fight loop if it was started.
        StopFightSFX();
    }
}
