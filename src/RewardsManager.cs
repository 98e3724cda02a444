/*
 * Queues reward popups and shows them one after another. Each queued action receives ShowRewards
 * as its continuation and has to call it for the next reward to appear. When the queue is empty,
 * ShowRewards re-enables notification display and marks the run finished, which is what
 * ShowRewardsCoroutine waits for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using static ServerUtilities;
using UnityEngine;


public class RewardsManager : Singleton<RewardsManager>
{
    private const string NOTICE_ID_KEY = "NoticeId_";

    private List<Action<Action>>    _rewardNotificationList;
    private bool                    _showRewardsReady;

    public int ToShowCount
    {
        get
        {
            return _rewardNotificationList.Count;
        }
    }

    void Awake()
    {
        _rewardNotificationList = new List<Action<Action>>();
    }

    public void SetRewardPopUpToShow(Action<Action> rewardAction)
    {
        _rewardNotificationList.Add(rewardAction);
    }

    public IEnumerator ShowRewardsCoroutine()
    {
        _showRewardsReady = false;
        ShowRewards();
        while (!_showRewardsReady)
        {
            yield return 0;
        }
        yield return 1;
    }

    public void ShowRewards()
    {
        NotificationsPopUpManager.instance.IsShowEnable = false;
        if (_rewardNotificationList.Count > 0)
        {
            if (BasicMenuController.Instantiated)
            {
                BasicMenuController.instance.HideSliderPopUp();
            }

            Action<Action> rewardAction = _rewardNotificationList[0];
            // Taken out before it runs, so each call shows a different reward and the queue
            // shrinks by one.
            _rewardNotificationList.Remove(rewardAction);
            StartCoroutine(ShowRewardPopUpCoroutine(rewardAction));
        }
        else
        {
            NotificationsPopUpManager.instance.IsShowEnable = true;
            _showRewardsReady = true;
        }
    }
    
    private IEnumerator ShowRewardPopUpCoroutine(Action<Action> rewardAction)
    {
        // Waits until no popup is open before handing control to the reward action.
        while (PopupManager.PopupCount > 0)
        {
            yield return 0;
        }
        rewardAction(ShowRewards);
    }
}
