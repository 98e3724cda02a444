/*
 * Tracks which narratives are still pending, marks them complete when gameplay triggers fire, and
 * queues completed ones to be shown as popups. Init must run first. It loads every narrative
 * model. It then drops or updates entries using records in key-value storage. Last, it removes any
 * ids the server returns. CheckTrigger filters pending narratives by trigger; for first map entry
 * it persists the matching ones as complete, which moves them from the pending dictionary to the
 * show list. ShowNarrative takes entries from that list one at a time and suppresses notification
 * popups until the list is empty.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class NarrativeManager : Singleton<NarrativeManager>
{
    /// <summary>
    /// Storage key prefix; a narrative with id "7" is stored under "NarrativeId_7".
    /// </summary>
    const string NARRATIVE_ID_KEY = "NarrativeId_";

    /// <summary>
    /// Pending narratives keyed by id; entries leave when they are completed, found complete in
    /// storage or returned by the server.
    /// </summary>
    Dictionary<string, NarrativeDataModel> _narrativesInGame;
    /// <summary>
    /// Assigned only inside GetNarrativesFromDB, so SaveNarrativeOnDB depends on Init having
    /// reached that step.
    /// </summary>
    KeyValueStorage _kvs;
    /// <summary>
    /// First-in, first-out queue of completed narratives waiting to be displayed.
    /// </summary>
    List<NarrativeDataModel> _narrativesToShow;

    public int Count
    {
        get
        {
            return _narrativesToShow.Count;
        }
    }

    void Awake()
    {
        _narrativesInGame = new Dictionary<string, NarrativeDataModel>();
        _narrativesToShow = new List<NarrativeDataModel>();
    }

    public void Init()
    {
        StartCoroutine(InitCoroutine());
    }

    public IEnumerator InitCoroutine()
    {
        // Create all the narratives
        bool dataModelReady = false;
        // The callback replaces the dictionary wholesale and sets the flag that the loop below
        // polls once per frame.
        DataModelQueue.GetAll<NarrativeDataModel>(delegate(Dictionary<string, NarrativeDataModel> narratives)
        {
            _narrativesInGame = narratives;
            dataModelReady = true;
        });

        while (!dataModelReady)
            yield return 0;

        // Get inutilized keys on DB with all the narratives
        yield return StartCoroutine(GetNarrativesFromDB());

        // Runs after the storage step, so server ids are removed from the set already filtered by
        // storage.
        yield return StartCoroutine(GetNarrativesFromServer());
    }

    private void SaveNarrativeOnDB(NarrativeDataModel narrative, bool isComplete, string currentValue = "")
    {
        string key = NARRATIVE_ID_KEY + narrative.id;
        // The flag is written through bool's ToString, giving "True" or "False", which
        // ReadIsCompleteValue compares against "True".
        string json = "{";
        json += "\"id\":\"" + narrative.id + "\",";
        json += "\"is_complete\":\"" + isComplete + "\",";
        json += "\"actual_value\":\"" + currentValue + "\"";
        json += "}";
        _kvs.SetValueAsync(key, json);
        // An incomplete save only updates progress, and the dictionary indexer throws
        // KeyNotFoundException if the id is no longer pending.
        if (isComplete)
        {
            _narrativesInGame.Remove(narrative.id);
            _narrativesToShow.Add(narrative);
        }
        else
            _narrativesInGame[narrative.id].actualValue = currentValue;
	}

    private IEnumerator GetNarrativesFromDB()
    {
        bool ready = false;

        // Waits for the BootReady state, creates the storage instance on the work queue, and reads
        // the records in the response delegate.
        Singleton<InitializationManager>.instance.ExecuteOnState(InitializationManager.State.BootReady, () =>
        {
            WorkQueue.Do(() =>
            {
                _kvs = KeyValueStorage.Instance(KeyValueStorage.Storage.NARRATIVE);
                return null;
            }, delegate(WorkQueue.Response response)
            {
                List<KeyValueModel> narrativesData;
                AccessBase.Error err;

                lock (_kvs.Db)
                {
                    // Filled records are handled below even when an error was returned.
                    err = _kvs.Db.GetAllWithLike("NARRATIVE_" + NARRATIVE_ID_KEY, out narrativesData);
				}

                // If there was an error, mark the sync as already done
                if (err != null)
                {
                    Log.Error("Error geting values from notices");
                    ready = true;
                }

                // Records for ids that are not pending are ignored. Completed ones are removed,
                // and the others get their stored actual_value back.
                if (narrativesData != null)
                {
                    foreach (KeyValueModel keyModel in narrativesData)
                    {
                        JsonData json = JsonMapper.ToObject(keyModel.value);
                        string idNarrative = (string)json["id"];
                        if (_narrativesInGame.ContainsKey(idNarrative))
                        {
                            if (ReadIsCompleteValue(json))
                                _narrativesInGame.Remove(idNarrative);
                            else
                                _narrativesInGame[idNarrative].actualValue = (string)json["actual_value"];
                        }
                    }
                    ready = true;
                }
            });
        });

        while (!ready)
            yield return 0;

        yield return 1;
    }

    /// <summary>
    /// Accepts the flag either as the string "True" or as a JSON boolean; the string cast throws on
    /// a boolean, and the catch then casts to bool.
    /// </summary>
    private bool ReadIsCompleteValue(JsonData narrativeJson)
    {
        try
        {
            return ((string)narrativeJson["is_complete"]) == "True";
        }
        catch (Exception e)
        {
            Log.Error(e.Message + " - Trying with a boolean");
            return (bool)narrativeJson["is_complete"];
        }
    }

    private IEnumerator GetNarrativesFromServer()
    {
        bool ready = false;

        // Every id in the server response is removed from the pending set, so it can no longer
        // trigger.
        Singleton<SessionManager>.instance.GetNarratives(delegate(ServerUtilities.NarrativeResponse resp)
        {
            foreach (string narrativeId in resp.narratives)
            {
                if (_narrativesInGame.ContainsKey(narrativeId))
                    _narrativesInGame.Remove(narrativeId);
            }

            ready = true;
        });

        while (!ready)
            yield return 0;
        yield return 1;
    }

    /// <summary>
    /// Show a narrative for a possible bitacora item.
    /// </summary>
    public void ShowNarrative()
    {
        // Notification popups stay disabled while narratives are shown and are re-enabled only
        // once the queue is found empty.
        NotificationsPopUpManager.instance.IsShowEnable = false;
        if (_narrativesToShow.Count > 0)
        {
            NarrativeDataModel narrative = _narrativesToShow[0];
            _narrativesToShow.Remove(narrative);
            Singleton<SessionManager>.instance.AddNarrative(narrative.id);
            // Reuses an open narrative popup for the next dialogue; otherwise it opens one and
            // passes ShowNarrative as its callback, so the next queued narrative can follow.
            PopupManager.GetCurrentPopUpController<NarrativePopUpController>((NarrativePopUpController narrativePopUpController) =>
            {
                if (narrativePopUpController == null)
                    PopupManager.ShowPopup(PopupDataModel.Narrative(narrative, ShowNarrative), SceneTransitionManager.Scene.NarrativePopUpScene, true, true);
                else
                    narrativePopUpController.ShowNewDialogue(narrative);
            });
        }
        else
            NotificationsPopUpManager.instance.IsShowEnable = true;
    }

    public void CheckTrigger(NarrativeDataModel.Trigger narrativeTrigger, string value = "")
    {
        // Triggers that fire before the tutorial is done are dropped, not deferred.
        if (!TutorialState.IsDone)
            return;
        // Matches are copied first because SaveNarrativeOnDB removes entries from
        // _narrativesInGame, which must not change while it is being enumerated.
        List<NarrativeDataModel> selectedNarratives = new List<NarrativeDataModel>();
        foreach (NarrativeDataModel narrative in _narrativesInGame.Values)
        {
            if (narrative.narrativeTriger == narrativeTrigger)
                selectedNarratives.Add(narrative);
        }

        switch (narrativeTrigger)
        {
            case NarrativeDataModel.Trigger.FIRST_ENTER_MAP:
                TriggerFirstEnterMap(selectedNarratives, value);
                break;
            case NarrativeDataModel.Trigger.BOSS_DEFEAT:
                TriggerBossDefeat(selectedNarratives);
                break;
            case NarrativeDataModel.Trigger.THINGIE_RESCUED:
                TriggerThingieRescued(selectedNarratives);
                break;
            case NarrativeDataModel.Trigger.CLICK_ON_BOSS:
                TriggerClickOnBoss(selectedNarratives);
                break;
        }
    }

    public void TriggerFirstEnterMap(List<NarrativeDataModel> selectNarratives, string mapId)
    {
        foreach (NarrativeDataModel narrative in selectNarratives)
        {
            // A narrative whose comparison is "3" completes only on CheckTrigger(FIRST_ENTER_MAP,
            // "3").
            if (narrative.comparison == mapId)
                SaveNarrativeOnDB(narrative, true);
        }
    }

    public void TriggerBossDefeat(List<NarrativeDataModel> selectNarratives)
    {
    }

    public void TriggerThingieRescued(List<NarrativeDataModel> selectNarratives)
    {
    }

    public void TriggerClickOnBoss(List<NarrativeDataModel> selectNarratives)
    {
    }
}
