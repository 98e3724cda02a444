/**
 * BattleCreatureBehaviour.cs
 * Script para mudança de estado das criaturas na batalha
 */

#region using

using Holoville.HOTween;
using System.Collections;
using UnityEngine;
using Holoville.HOTween.Core;
#endregion

/**
 * Classe que define o comportamento das criaturas da batalha
 */
public class BattleCreatureBehaviour : MonoBehaviour 
{
#region enum

    /**
     * Enum que guarda os estados da criatura
     */
    public enum CreatureState
    {
        /// <summary>
        /// Each value is only a label; ChangeStateUpdate starts a coroutine for Waiting,
        /// EnteringFight, Fighting, Kick, GetKicked, Win, GivingFinalBlow, ReceivingFinalBlow, Draw
        /// and WaitInvisible, and for the other values it only records the change.
        /// </summary>
        Waiting,
        EnteringFight,
        Fighting,
        GivingFinalBlow,
        ReceivingFinalBlow,
        LeaveFight,
        GetKicked,
        Tired,
        Kick,
        WaitInvisible,
        GoVisibleAndWin,
        Win,
        Draw
    };
#endregion

#region constants

    /// <summary>
    /// Durations in seconds of the linear move to the battle position and of the move to the die
    /// position, both built in ConfigureTweens.
    /// </summary>
    private const float TIME_FOR_ENTER_FIGHT = 0.35f;
    private const float TIME_FOR_LEAVE_FIGHT = 0.95f;

    private const float NORMAL_SPEED_ANIMATION = 1.0f;
    private const float SLOW_MOTION_SPEED_ANIMATION = 1.0f;

    /// <summary>
    /// GivingFinalBlowAnimation multiplies the scale by MIN_SCALE at once, then _scaleSequence
    /// grows it to MAX_SCALE and back to one, each step over 0.5 seconds.
    /// </summary>
    private const float MIN_SCALE = 0.7f;
    private const float MAX_SCALE = 1.3f;
#endregion

#region private attributes

    /**
     * variaveis dos estados da criatura (atual e ultimo)
     */
    private CreatureState _state;
    /// <summary>
    /// Last state acted on; ChangeStateUpdate compares it with _state, so an animation starts only
    /// when State is set to a different value, and if State changes twice before this component's
    /// next Update only the last value is acted on.
    /// </summary>
    private CreatureState _currentState;
    
    /// <summary>
    /// Its Prefab must carry the AnimationPlayer that Init fetches; every animation coroutine uses
    /// that player.
    /// </summary>
    [SerializeField]
    private Creature2DProxy _creature;

    /// <summary>
    /// Blood and punch effects start hidden in Start and are shown by KickAnimation through
    /// BloodAnimation and PunchAnimation.
    /// </summary>
    [SerializeField]
    private tk2dSpriteAnimator _bloodAnimation;

    [SerializeField]
    private tk2dSpriteAnimator _punchAnimation;

    private AnimationPlayer _animationPlayer;

    /// <summary>
    /// Built in ConfigureTweens and not played there; the state coroutines play them and their
    /// completion callbacks set the next state.
    /// </summary>
    private Sequence _jumpInSequence;
    private Sequence _loseSequence;
    private Sequence _scaleSequence;

#endregion

#region public attributes
    /**
     * int power = poder da criatura
     * int totalPower = poder inicial total
     * string creatureId = id da criatura (a que esta definido no server)
     */
    public int _power;
    /// <summary>
    /// Power at Init; the current power is recomputed from it by subtracting DecreasingPower, and
    /// BattleManager also uses it to offset the damage passed on to the second creature.
    /// </summary>
    public int _totalPower;
    private string _creatureId;

    private Vector3 _waitPosition;

    private AudioClip _audioPunch;

#endregion

#region public properts

    /// <summary>
    /// Writing this is how BattleManager drives the creature; the change is acted on in a later
    /// Update of this component through ChangeStateUpdate.
    /// </summary>
    public CreatureState State
    {
        get { return _state; }
        set { _state = value; }
    }    

    public int Power
    {
        get { return _power; }
    }    

    public string CreatureId
    {
        get { return _creatureId; }
    }
    /// <summary>
    /// Damage taken so far, written by BattleManager on each frame of the fight.
    /// </summary>
    private int _DECREASING_POWER;
    public int DecreasingPower
    {
        get { return _DECREASING_POWER; }
        set{ _DECREASING_POWER = value; }
    }
#endregion

#region monobehaviour functions

    /**
     * Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
     */
    void Start()
    {   
        gameObject.SetActive(true);
        _bloodAnimation.gameObject.SetActive(false);
        _punchAnimation.gameObject.SetActive(false);
    }

    /**
     * Update is called every frame, if the MonoBehaviour is enabled.
     */
    void Update()
    {
        ChangeStateUpdate();
        DecrementFightPower();
    }

#endregion

#region public functions

    /// <summary>
    /// Inicializa as variaveis da criatura na batalha
    /// </summary>
    /// <param name="id"></param>
    /// <param name="creaturePower"></param>
    /// <param name="battlePosition"></param>
    /// <param name="diePosition"></param>
    /// <param name="waitPosition"></param>
    public void Init (string id, int creaturePower, Vector3 battlePosition, Vector3 diePosition, Vector3 waitPosition)
    {
        // Both start equal, so the first ChangeStateUpdate sees no change and does not start
        // WaitingAnimation; Idle is played directly below instead.
        _state = CreatureState.Waiting;
        _currentState = CreatureState.Waiting;
        _power = creaturePower;
        _totalPower = creaturePower;
        _creatureId = id;
        
        // Must run before any state change, since the enter, lose and scale coroutines play these
        // sequences.
        ConfigureTweens(battlePosition, diePosition);
        _waitPosition = waitPosition;

        _animationPlayer = _creature.Prefab.GetComponent<AnimationPlayer>();

        _animationPlayer.PlayAnimation("Idle", true);

        _audioPunch = (AudioClip) Resources.Load(ResourcesPath.SfxKickHits, typeof(AudioClip) );
    }
    #region Battle mechanics

    /// <summary>
    /// Depreciar o poder de luta
    /// </summary>
    public void DecrementFightPower()
    {
        if(_state == CreatureState.Fighting)
        {
            // Example: _totalPower 30 and DecreasingPower 20 give 10; the result goes below zero
            // when the damage passes the total, and callers test for zero or less. Power only
            // changes while Fighting, so it stays fixed once the creature leaves that state.
            _power = _totalPower - _DECREASING_POWER;
        }
    }

    /// <summary>
    /// Troca o estado da criatura
    /// </summary>
    public void ChangeStateUpdate()
    {
        if (_state != _currentState)
        {
            _currentState = _state;

            switch (_state)
            {
                case CreatureState.Waiting:

                    StartCoroutine(WaitingAnimation());

                    break;

                case CreatureState.EnteringFight:

                    StartCoroutine(EnteringFightAnimation());

                    break;

                case CreatureState.Fighting:

                    StartCoroutine(FightingAnimation());

                    break;
                
                case CreatureState.Kick:

                    StartCoroutine(KickAnimation());

                    break;

                case CreatureState.GetKicked:

                    StartCoroutine(GetKickedAnimation());

                    break;

                case CreatureState.Win:

                    StartCoroutine(WinAnimation());

                    break;

                case CreatureState.GivingFinalBlow:

                    StartCoroutine(GivingFinalBlowAnimation());

                    break;
                
                case CreatureState.ReceivingFinalBlow:

                    StartCoroutine(ReceivingFinalBlowAnimation());

                    break;

                case CreatureState.Draw:

                    StartCoroutine(DrawAnimation());

                    break;
                
                case CreatureState.WaitInvisible:

                    StartCoroutine(WaitInvisibleAnimation());

                    break;
            }

        }
    }

    private IEnumerator WaitingAnimation()
    {
        _animationPlayer.ChangeAnimationSpeed(NORMAL_SPEED_ANIMATION);

        _animationPlayer.PlayAnimation("Idle", true);

        yield return 1;
    }
    
    private IEnumerator  EnteringFightAnimation()
    {

        // The first jump clip runs to its end, then the second clip and the move start together;
        // when the 0.35 second move ends, JumpInSequenceOnComplete switches the state to Fighting.
        yield return StartCoroutine(_animationPlayer.PlayAnimationCoroutine("Jump In_0"));
        StartCoroutine(_animationPlayer.PlayAnimationCoroutine("Jump In_1"));

        _jumpInSequence.Play();
    }

    private IEnumerator  FightingAnimation()
    {
        // The animation player stays off during the fight; each later state that animates turns it
        // back on.
        _animationPlayer.Enabled(false);

        yield return 1;
    }

    private IEnumerator  KickAnimation()
    {
        _animationPlayer.Enabled(true);
        yield return StartCoroutine(_animationPlayer.PlayAnimationCoroutine("Final Blow_0"));

        // Punch and blood start together after the windup clip and are not waited on; the
        // coroutine waits only for the second clip.
        StartCoroutine(PunchAnimation());
        StartCoroutine(BloodAnimation());

        yield return StartCoroutine(_animationPlayer.PlayAnimationCoroutine("Final Blow_1"));

        _bloodAnimation.gameObject.SetActive(false);
        // Back to Waiting after the blow, which plays Idle on a later Update; BattleManager's
        // round checks look for a creature in Waiting.
        _state = CreatureState.Waiting;
    }

    private IEnumerator  GetKickedAnimation()
    {
        _animationPlayer.Enabled(true);
        StartCoroutine(_animationPlayer.PlayAnimationCoroutine("Final Blow Hit_1"));

        // Moves to the die position; LoseOnComplete then sets LeaveFight.
        _loseSequence.Play();

        yield return 1;
    }

    private IEnumerator  WinAnimation()
    {
        _animationPlayer.ChangeAnimationSpeed(NORMAL_SPEED_ANIMATION);

        _animationPlayer.PlayAnimation("Win", true);

        // Kills every sequence so no pending move or completion callback changes the winner's
        // position or state.
        _jumpInSequence.Kill();
        _loseSequence.Kill();
        _scaleSequence.Kill();

        yield return 1;
    }

    private IEnumerator  GivingFinalBlowAnimation()
    {
        _animationPlayer.ChangeAnimationSpeed(NORMAL_SPEED_ANIMATION);

        // Example: a scale of 1 becomes 0.7, then the pulse tweens it to 1.3 and back to 1.
        transform.localScale *= MIN_SCALE;
        _scaleSequence.Play();

        // Runs the same kick as the Kick state, so this creature also ends in Waiting.
        StartCoroutine(KickAnimation());

        yield return 1;
    }

    private IEnumerator  ReceivingFinalBlowAnimation()
    {
        _animationPlayer.ChangeAnimationSpeed(NORMAL_SPEED_ANIMATION);
        _animationPlayer.Enabled(true);

        // Unlike the giver, the receiver pulses from its current scale with no shrink first.
        _scaleSequence.Play();

        yield return StartCoroutine(_animationPlayer.PlayAnimationCoroutine("Final Blow_0"));

        StartCoroutine(_animationPlayer.PlayAnimationCoroutine("Final Blow Hit_1"));

        // Ends in LeaveFight through LoseOnComplete after the move to the die position.
        _loseSequence.Play();

        yield return 1;
    }

    private IEnumerator  DrawAnimation()
    {
        _animationPlayer.Enabled(true);
        
        // Same path as a received final blow but with no scale pulse; the creature also ends in
        // LeaveFight.
        yield return StartCoroutine(_animationPlayer.PlayAnimationCoroutine("Final Blow_0"));

        StartCoroutine(_animationPlayer.PlayAnimationCoroutine("Final Blow Hit_1"));

        _loseSequence.Play();
    }

    private IEnumerator  WaitInvisibleAnimation()
    {
        // Places the creature at the wait position with a fixed depth; the position is set
        // directly, not tweened.
        transform.position = new Vector3(_waitPosition.x, _waitPosition.y, -6.0f);
        _animationPlayer.Enabled(true);

        _animationPlayer.PlayAnimation("Win", true);
        yield return 1;
    }

    #endregion

#endregion

#region tween controls
    /// <summary>
    /// Cria e configura as tweens usadas na animação da criatura
    /// </summary>
    /// <param name="battlePosition"></param>
    /// <param name="diePosition"></param>
    public void ConfigureTweens(Vector3 battlePosition, Vector3 diePosition)
    {

        // The completion callbacks below change _state, so a later Update starts the matching
        // animation.
        _jumpInSequence = new Sequence(new SequenceParms().OnComplete(JumpInSequenceOnComplete));
        _jumpInSequence.Append(HOTween.To(gameObject.transform, TIME_FOR_ENTER_FIGHT, new TweenParms()
                .Prop("position", battlePosition)
                .Ease(EaseType.Linear)
            ));

        _loseSequence = new Sequence(new SequenceParms().OnComplete(LoseOnComplete));

        _loseSequence.Append(HOTween.To(gameObject.transform, TIME_FOR_LEAVE_FIGHT, new TweenParms()
                .Prop("position", diePosition)
                .Ease(EaseType.Linear)
            ));

        // Two 0.5 second steps: up to MAX_SCALE, then back to a scale of one whatever the scale
        // was before.
        _scaleSequence = new Sequence(new SequenceParms().OnComplete(scaleComplete));
        _scaleSequence.Append(HOTween.To(gameObject.transform, 0.5f, new TweenParms()
                .Prop("localScale", Vector3.one * MAX_SCALE)
                .Ease(EaseType.Linear)
            ));
        _scaleSequence.Append(HOTween.To(gameObject.transform, 0.5f, new TweenParms()
                .Prop("localScale", Vector3.one)
                .Ease(EaseType.Linear)
            ));
    }

    private void JumpInSequenceOnComplete()
    {        
        _state = CreatureState.Fighting;
        _jumpInSequence.Kill();
    }

    private void LoseOnComplete()
    {
        // LeaveFight has no case in ChangeStateUpdate; BattleManager reads it to decide a round.
        _state = CreatureState.LeaveFight;
        _jumpInSequence.Kill();
        _loseSequence.Kill();
        _scaleSequence.Kill();
    }

    private void scaleComplete()
    {
        _scaleSequence.Kill();
    }
#endregion

#region Animations

    private IEnumerator BloodAnimation()
    {
        _bloodAnimation.gameObject.SetActive(true);
        _bloodAnimation.Play();
        
        // Waits one frame at a time until the clip stops; the blood object stays visible
        // afterwards and KickAnimation hides it.
        while(_bloodAnimation.Playing)
        {
            yield return 0;
        }

        yield return 1;
    }

    private IEnumerator PunchAnimation()
    {
        _punchAnimation.gameObject.SetActive(true);
        _punchAnimation.Play();
        
        Singleton<AudioManager>.instance.PlaySfx(_audioPunch);

        while(_punchAnimation.Playing)
        {
            yield return 0;
        }

        _punchAnimation.gameObject.SetActive(false);
        yield return 1;
    }
#endregion
}
