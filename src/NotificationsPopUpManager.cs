/*
 * Runs the per-frame loop that shows pending notices, narratives, achievements and head-to-head
 * challenges, once Init has waited for a server connection and requested notices. Display happens
 * only while showing is enabled and the scene allows it: tutorial done, scene ready to transition
 * in, no loading popup and no popup open. Other managers switch IsShowEnable off while they run a
 * chain of popups and back on when they finish.
 */
using System.Collections;
using UnityEngine;

public class NotificationsPopUpManager : Singleton<NotificationsPopUpManager>
{
    private bool   _init;
    private bool   _canShowRewards;
    private bool   _isShowEnable = true;

    public bool IsShowEnable
    {
        get { return _isShowEnable; }
        set { _isShowEnable = value; }
    }

    public bool CanShowRewards
    {
        get { return _canShowRewards; }
        set { _canShowRewards = value; }
    }

    public bool HasNotification
    {
        get
        {
            // No notification is reported until the tutorial is done, whatever the four sources
            // hold.
            if (!TutorialState.IsDone)
            {
                return false;
            }
            if (Singleton<NoticeManager>.instance.Count > 0
             || Singleton<NarrativeManager>.instance.Count > 0
             || Singleton<AchievementManager>.instance.Count > 0
             || Singleton<MatchManager>.instance.MatchRequestList.Count > 0)
            {
                return true;
            }
            return false;

        }
    }

    void Awake()
    {
    }
    // Update is called once per frame
    void Update()
    {
        // The four displays run in this order within the same frame.
        if (_init && _isShowEnable && CheckNotificationIsShowableInScene())
        {
            DisplayNotices();
            DisplayNarratives();
            DisplayAchievement();
            DisplayHeadToHead();
        }
    }

    public IEnumerator Init()  
    {
        while(Singleton<SessionManager>.instance.connectedState != SessionManager.ConnectedState.Connected)
        {
            yield return 0;
        }
        // The server's notices are fetched once the session is up; Update shows them.
        Singleton<NoticeManager>.instance.GetNotices();
        _init = true;
    }

    private bool CheckNotificationIsShowableInScene()
    {
        if (TutorialState.IsDone &&
            SceneTransitionManager.CanShowNotificationPopUp() &&
            SceneTransitionManager.readyToTransitionIn &&
            !LoadingPopupManager.Displayed &&
            PopupManager.PopupCount == 0)
        {
            return true;
        }

        return false;
    }

    public void DisplayAchievement()
    {
        // Rechecked in each Display method because an earlier call in the same frame, such as
        // ShowCurrentNotice, can turn IsShowEnable off.
        if (_isShowEnable)
        {
            Singleton<AchievementManager>.instance.ShowAchievements();
        }
    }

    public void DisplayHeadToHead()
    {
        if (_isShowEnable)
        {
            Singleton<H2HManager>.instance.ShowHeadToHead();
        }
    }

    void DisplayNarratives()
    {
        if (_isShowEnable)
        {
            Singleton<NarrativeManager>.instance.ShowNarrative();
        }
    }

    void DisplayNotices()
    {
        if (_isShowEnable)
        {
            Singleton<NoticeManager>.instance.ShowCurrentNotice();
        }
    }
}
