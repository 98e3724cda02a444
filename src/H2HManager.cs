/*
 * Drives the head-to-head challenge popups. Polled from the notification loop, it looks for a
 * pending incoming request held by MatchManager, moves the match state to WaitingConfirmation and
 * shows the challenge popup. _isH2HInProgress blocks new checks while a challenge is open, and
 * _isTryAgainOn keeps the rejected popup from being stacked. Closing a challenge popup, or the
 * dismiss button of the rejected popup, ends in DismissH2HCallBack. That method closes the popup,
 * clears the challenger and game status in MatchManager, reacts to the current scene and resets
 * both flags.
 */
using System.Collections;
using UnityEngine;

public class H2HManager : Singleton<H2HManager>
{
    private bool _isH2HInProgress;
    private bool _isTryAgainOn;

    public bool IsH2HInProgress
    {
        get { return _isH2HInProgress; }
        set { _isH2HInProgress = value; }
    }

    void Awake()
    {

    }
    public void ShowHeadToHead()
    {
        // Called repeatedly by the notification loop; a new check starts only while no challenge
        // is in progress.
        if (!_isH2HInProgress)
        {
            StartCoroutine(DisplayHeadToHeadNotification());
        } else if (Singleton<MatchManager>.instance.h2hState == MatchManager.H2HState.ReadyToMatch)
        {
            // Once the match is ReadyToMatch, the pending popup is finished with, so the flag is
            // cleared here instead of through a dismiss.
            _isH2HInProgress = false;
        }
    }

    public IEnumerator DisplayHeadToHeadNotification()
    {
        // Waits one frame, so the request list and state are read on the next frame rather than at
        // the moment of the call.
        yield return null;

        // Both conditions are needed: a request must be queued and the state must still be
        // GotRequest, so a request already awaiting confirmation is not shown again.
        if (Singleton<MatchManager>.instance.MatchRequestList.Count > 0 
         && Singleton<MatchManager>.instance.h2hState == MatchManager.H2HState.GotRequest)
        {
                _isH2HInProgress = true;
                Singleton<MatchManager>.instance.h2hState = MatchManager.H2HState.WaitingConfirmation;
                StartH2hChallenge();
        }
   }

    private void StartH2hChallenge()
    {
        if (BasicMenuController.Instantiated)
        {
            // The slider popup is hidden first so it does not sit under the challenge popup; the
            // check avoids touching BasicMenuController before it exists.
            BasicMenuController.instance.HideSliderPopUp();
        }

        ShowH2HBeenChallengeByOpponent();
    }

    // Player sent H2H Request Notification
    public void ShowH2HToChallengeOpponent(string challengerId = null, string challengerName = null)
    {
        // An explicit id takes priority over MatchManager's current challenger. The name falls
        // back the same way; without an explicit name it is read from the stored request data.
        string currentChallengerID = (challengerId != null)? challengerId : Singleton<MatchManager>.instance.CurrentChallengerID ;

        // A null or empty id shows nothing and leaves the state unchanged.
        if (currentChallengerID != null && currentChallengerID != string.Empty)
        {
            string currentChallengerInfo = (challengerName != null) ? challengerName : Singleton<MatchManager>.instance.GetChallengerRequestData(currentChallengerID).playerFromNickName;
            PopupManager.ShowPopup(
                PopupDataModel.HeadToHeadChallenge(currentChallengerID, currentChallengerInfo, HeadToHeadChallengeController.H2HChallenger.Challenger, DismissH2HCallBack),
                SceneTransitionManager.Scene.HeadToHeadChallengeScene,  true,  true);

            Singleton<MatchManager>.instance.h2hState = MatchManager.H2HState.WaitingConfirmation;
        }
    }

    // Player Been Challenged by Opponent Notification
    public void ShowH2HBeenChallengeByOpponent(string challengerId = null, string challengerName = null)
    {
        string currentChallengerID = (challengerId != null) ? challengerId : Singleton<MatchManager>.instance.CurrentChallengerID;

        // Unlike the outgoing case, the id must match a stored challenger request, otherwise
        // nothing is shown.
        if(Singleton<MatchManager>.instance.DoesChallengerIdExist(currentChallengerID))
        {
            string currentChallengerInfo = (challengerName != null) ? challengerName : Singleton<MatchManager>.instance.GetChallengerRequestData(currentChallengerID).playerFromNickName;            
            PopupManager.ShowPopup(
                PopupDataModel.HeadToHeadChallenge(currentChallengerID, currentChallengerInfo, HeadToHeadChallengeController.H2HChallenger.Challenged, DismissH2HCallBack),
                SceneTransitionManager.Scene.HeadToHeadChallengeScene,  true,  true);

            Singleton<MatchManager>.instance.h2hState = MatchManager.H2HState.WaitingConfirmation;
        }
    }

    public void ShowH2HRejectedPopUpNotification(System.Action tryAgainCB = null, System.Action dismissCB = null)
    {
        // While a rejected popup is already open, further calls return without showing another;
        // either button clears the flag.
        if (_isTryAgainOn)
        {
            return;
        }

        _isTryAgainOn = true;
        string title = Singleton<LocalizationManager>.instance.Get("ui_rejected_title");
        string description = Singleton<LocalizationManager>.instance.Get("ui_h2hbattle_rejected");
        string tryAgain = Singleton<LocalizationManager>.instance.Get("ui_try_again");

        PopupManager.ShowPopup(PopupDataModel.Full(title, description, string.Empty,
                                                () => {
                                                    if (dismissCB != null)
                                                    {
                                                        dismissCB();
                                                    }
                                                    DismissH2HCallBack();},
                                                tryAgain,
                                                () =>
                                                {
                                                    // Try again closes only the popup and clears this
                                                    // guard; the challenger and the in-progress flag are
                                                    // kept for the retry callback.
                                                    _isTryAgainOn = false;
                                                    PopupManager.CloseButtonActualPopUp();
                                                    if (tryAgainCB != null)
                                                    {
                                                        tryAgainCB();
                                                    }
                                                }
                               ));
    }
    
    public void DismissH2HCallBack()
    {
        PopupManager.CloseButtonActualPopUp();
        Singleton<MatchManager>.instance.DeleteH2HChallenger();
        Singleton<MatchManager>.instance.ResetGameStatus();
        DismissH2HSceneBehaviour();
        _isH2HInProgress = false;
        _isTryAgainOn = false;
    }

    private void DismissH2HSceneBehaviour()
    {
        // Only BattleScene leads anywhere, back to MapScene; the other listed scenes and any
        // unlisted scene stay where they are.
        switch (SceneTransitionManager.CurrentScene)
        {
            case SceneTransitionManager.Scene.MapScene:
                H2HMapSceneBehaviour();
                break;
            case SceneTransitionManager.Scene.InventoryScene:
                H2HInventorySceneBehaviour();
                break;
            case SceneTransitionManager.Scene.CollectionScene :
                H2HCollectionSceneBehaviour();
                break;
            case SceneTransitionManager.Scene.WorldMapScene :
                H2HWorldMapSceneBehaviour();
                break;
            case SceneTransitionManager.Scene.BattleScene :
                H2HBattleSceneBehaviour();
                break;
        }
    }

    private void H2HBattleSceneBehaviour()
    {
        SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene);
    }

    private void H2HMapSceneBehaviour()
    {
    }

    private void H2HInventorySceneBehaviour()
    {
    }


    private void H2HCollectionSceneBehaviour()
    {
    }

    private void H2HWorldMapSceneBehaviour()
    {
    }
}
