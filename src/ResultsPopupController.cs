/*
 * Shows the end-of-match result popup. Start takes the round result from the match manager (the
 * tutorial result until the tutorial is done), then Configure shows the win, lose or draw header
 * and name tag, best score and combo, and either the head-to-head panel or the normal panel.
 * Update then counts the food total up over about two seconds with a looping counter sound, and
 * then plays the food animation and may finish a tutorial step. The dismiss and rematch buttons
 * stop the sound loop and route to the tutorial, a head-to-head rematch, a friend request or the
 * map.
 */
using UnityEngine;
using System.Collections;

public class ResultsPopupController : PopupController
{
    public enum Result
    {
        Win,
        Lose,
        Draw
    }

    private const float FOOD_COUNT_DURATION = 2f;
    private const float TUTORIAL_FOOD_COUNT_DURATION = 4f;
    
    [SerializeField] private GameObject _winHeader;
    [SerializeField] private GameObject _loseHeader;
    [SerializeField] private GameObject _drawHeader;
    [SerializeField] private GameObject _winNameTag;
    [SerializeField] private GameObject _loseNameTag;
    [SerializeField] private GameObject _drawNameTag;
    
    [SerializeField] private UIScore _bestScore;
    [SerializeField] private UIScore _bestCombo;
    [SerializeField] private UIScore _foodValue;
    [SerializeField] private GameObject _foodImage;
    
    [SerializeField] private H2HResultBehaviour _h2hBehaviour;
    [SerializeField] private NormalResultBehaviour _normalBehaviour;
    
    [SerializeField] private tk2dTextMesh _inviteFriendText;
    
    public class Model : PopupDataModel
    {
        public Result result;
    }

    private Model _localModel;
    private bool _isDestroyed;

    private int _currentValue;
    private float _time;

    /// <summary>
    /// Set at the end of Configure and cleared when counting finishes; Update counts food only
    /// while this is set.
    /// </summary>
    private bool _start;

    private MatchRoundResult _matchRoundResult;
    
    AudioClip _audioPointCounter;
    /// <summary>
    /// Looping counter sound; null when nothing is playing, and every exit path stops and clears
    /// it.
    /// </summary>
    AudioManager.RepeatingSfx _pointCounterLoop;
    AudioClip _audioWinCelebration;
    AudioClip _audioWinNotch;
    
    protected override void Awake()
    {
        base.Awake();
        _audioPointCounter = Resources.Load(ResourcesPath.SfxPointCounter, typeof(AudioClip)) as AudioClip;
        _audioWinCelebration = Resources.Load(ResourcesPath.SfxWinCelebration, typeof(AudioClip)) as AudioClip;
        _audioWinNotch = Resources.Load(ResourcesPath.SfxWinNotch, typeof(AudioClip)) as AudioClip;
    }

    protected override IEnumerator Start()
    {
		// The tutorial match keeps its own round result.
		if (TutorialState.IsDone)
		{
			_matchRoundResult = MatchManager.instance.matchRoundResult;
		}
		else
		{
			_matchRoundResult = MatchManager.instance.TutorialmatchRoundResult;
		}
        // Configure reads the result from the typed model, so the cast must come before it.
        _localModel = model as Model;
        Configure();
        yield return StartCoroutine(base.Start());
    }

    private void Configure()
    {
        switch (_localModel.result)
        {
            case Result.Win:
                _winHeader.SetActive(true);
                _loseHeader.SetActive(false);
                _drawHeader.SetActive(false);
            
                _winNameTag.SetActive(true);
                _loseNameTag.SetActive(false);
                _drawNameTag.SetActive(false);
            
                // Only a win plays the celebration sounds.
                AudioManager.instance.PlaySfx(_audioWinCelebration);
                AudioManager.instance.PlaySfx(_audioWinNotch);
                break;
            case Result.Lose:
                _winHeader.SetActive(false);
                _loseHeader.SetActive(true);
                _drawHeader.SetActive(false);

                _winNameTag.SetActive(false);
                _loseNameTag.SetActive(true);
                _drawNameTag.SetActive(false);
                break;
            case Result.Draw:
                _winHeader.SetActive(false);
                _loseHeader.SetActive(false);
                _drawHeader.SetActive(true);

                _winNameTag.SetActive(false);
                _loseNameTag.SetActive(false);
                _drawNameTag.SetActive(true);
                break;
        }

        SetPlayerBestScore();
        SetPlayerBestCombo();

        switch (MatchManager.instance.MatchVersusType)
        {
            case MatchManager.PVPMatchType.HeadToHead:
                SetHeahToHeadResult();
                break;
            case MatchManager.PVPMatchType.Normal:
                SetNormalMatchResult();
                break;
        }

        if (!TutorialState.IsDone)
        {
            _inviteFriendText.gameObject.SetActive(false);
        }

        // Counting starts only now, after _matchRoundResult is set.
        _start = true;
    }

    public void TutorialDisableButtons()
    {
        for (var i = 0; i < _buttons.Count; ++i)
        {
            _buttons[i].gameObject.SetActive(false);
        }
    }
    
    private void SetHeahToHeadResult()
    {
        _h2hBehaviour.gameObject.SetChildrenActiveRecursively(true);
        _normalBehaviour.gameObject.SetChildrenActiveRecursively(false);
        _h2hBehaviour.Init(_matchRoundResult);
    }

    private void SetNormalMatchResult()
    {
        _h2hBehaviour.gameObject.SetChildrenActiveRecursively(false);
        _normalBehaviour.gameObject.SetChildrenActiveRecursively(true);
        _normalBehaviour.Init(_matchRoundResult);
    }

    private void SetPlayerBestScore()
    {
        int value = _matchRoundResult.playerBestScore;
        _bestScore.SetScore(value);
    }

    private void SetPlayerBestCombo()
    {
        int value = MatchManager.instance.MaxCombo;
        _bestCombo.SetScore(value);
    }

    protected override void Update()
    {
        if (_start)
        {
            UpdateCollectedFood();
        }
        base.Update();
    }

    /// <summary>
    /// _time grows by deltaTime × 0.5, so it reaches 1 after 2 seconds, and Lerp clamps at toValue.
    /// For example, with 100 food, after one second _time is 0.5 and the display shows 50. A total
    /// of 0 goes straight to the finish branch on the first frame.
    /// </summary>
    private void UpdateCollectedFood ()
    {
        int toValue = _matchRoundResult.playerTotalFood;
        const float LERP_SPEED = 0.5f;

        if(_currentValue < toValue)    
        {
            // The loop starts only once and is reused on later frames.
            if (_pointCounterLoop == null)
            {
                _pointCounterLoop = AudioManager.instance.PlayRepeatingSfx(_audioPointCounter);
            }
            _time +=  Time.deltaTime * LERP_SPEED;
            _currentValue = Mathf.FloorToInt(Mathf.Lerp(0 , toValue , _time ));
            _foodValue.SetScore(_currentValue);
        }
        else 
        {
            if (_pointCounterLoop != null)
            {
                _pointCounterLoop.Stop();
                _pointCounterLoop = null;
            }
            _foodImage.SetActive(true);
            _foodImage.animation.Play();
            _start = false;

            // Reaching the end of the count completes this tutorial step.
            if (!TutorialState.IsDone && TutorialState.CurrentStep == TutorialState.Step.OneRoundMatchEndBattle)
            {
                TutorialState.FinishStep = true;
            }
        }
    }

    /// <summary>
    /// In the tutorial this only finishes the step and leaves the popup open. In head-to-head, a
    /// pending request starts a rematch and closes the popup without going to the map; otherwise
    /// the challenger is removed. In a normal match, the add-friend choice is cached and a friend
    /// request is sent if chosen. Both of those paths then close and return to the map.
    /// </summary>
    private void OnDismissButton()
    {
        if (_pointCounterLoop != null)
        {
            _pointCounterLoop.Stop();
            _pointCounterLoop = null;
        }

        if (!TutorialState.IsDone)
        {
            TutorialState.FinishStep = true;
            return;
        }
        
        if (MatchManager.instance.MatchVersusType == MatchManager.PVPMatchType.HeadToHead)
        {
            // IF player has a request
            if (CheckRematchStatus())
            {
                // Close result pop up
                OnCloseButton();
                
                return;
            }
            
            // otherwise
            // Remove player from H2H
            MatchManager.instance.DeleteH2HChallenger();
        }
        else
        {
            UserProfileManager.instance.CacheAddFriendOption(_normalBehaviour.IsAddFriendTrue);
            if (_normalBehaviour.IsAddFriendTrue)
            {
                string friendid = _matchRoundResult.enemyId.ToString();
                SessionManager.instance.AddFriendRequest(
                    friendid,
                    delegate(ServerUtilities.BaseResponse resp)
                    {
                    }
                );
            }
        }
        
        // Close result pop up
        OnCloseButton();

        // Go back to Map
        GoToMap();
    }

    private void GoToMap()
    {
        SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene);
    }

    /// <summary>
    /// If a request is already waiting, CheckRematchStatus starts that rematch and the popup is not
    /// closed here. Otherwise it closes and challenges the same opponent by id and name.
    /// </summary>
    private void OnRematchButton()
    {
        if (CheckRematchStatus())
            return;
        
        if (_pointCounterLoop != null)
        {
            _pointCounterLoop.Stop();
            _pointCounterLoop = null;
        }
        // Close result pop up
        OnCloseButton();

        string enemyId = _matchRoundResult.enemyId.ToString();
        string enemyName = MatchManager.instance.matchEnemy.name;
        H2HManager.instance.ShowH2HToChallengeOpponent(enemyId, enemyName);
    }

    /// <summary>
    /// Has a side effect: when it returns true it has already started the rematch, and callers rely
    /// on that.
    /// </summary>
    private bool CheckRematchStatus()
    {
        if (MatchManager.instance.h2hState == MatchManager.H2HState.GotRequest
            && MatchManager.instance.MatchRequestList.Count > 0)
        {
            MatchManager.instance.StartH2HRematch();
            return true;
        }

        return false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the counter loop so it does not keep playing after the popup is gone.
        if (_pointCounterLoop != null)
        {
            _pointCounterLoop.Stop();
            _pointCounterLoop = null;
        }
        if (!_isDestroyed)
        {
            _isDestroyed = true;
        }
    }
}
