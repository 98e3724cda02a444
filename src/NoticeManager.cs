/*
 * Fetches server notices, decides which ones to show from a per-notice record kept in local
 * key-value storage, and shows them one at a time as popups. Each shown notice writes a record
 * with its id, start, end and last-shown server time. GetNoticesCoroutine uses last_show with the
 * notice's frecuency to skip notices shown too recently, and Awake deletes records whose end has
 * passed. Picking an action from a notice opens a shop, popup or scene and drops the notices still
 * waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using static ServerUtilities;
using UnityEngine;


public class NoticeManager : Singleton<NoticeManager>
{
    public class NoticeDataModel : BaseDataModel
    {
        public string description;
        public string title;
        public string body;
        public long start;
        public long end;
        public Actions action;
        public int frecuency;
        public int order;
        public bool showCountdown;
    }

    public enum Actions
    {
        None,
        Crystal,
        Food,
        Coffee,
        MainShop,
        PrankItemsShop,
        Achievements,
        Setting,
        Inventory,
        Map,
        Collection,
    }

    /// <summary>
    /// Prefix of every record key; the full key is this plus the notice id, both when writing and
    /// when reading records.
    /// </summary>
    private const string NOTICE_ID_KEY = "NoticeId_";

    private List<NoticeDataModel> _currentNotices;
    /// <summary>
    /// Assigned only in the BootReady callback in Awake, so GetNotices and ShowCurrentNotice depend
    /// on boot having reached that state first.
    /// </summary>
    private KeyValueStorage kvs;



    public int Count
    {
        get
        {
            return _currentNotices.Count;
        }
    }

    private void Awake()
    {
        _currentNotices = new List<NoticeDataModel>();

        Singleton<InitializationManager>.instance.ExecuteOnState(InitializationManager.State.BootReady, delegate
        {
            WorkQueue.Do(() =>
            {
                kvs = KeyValueStorage.Instance(KeyValueStorage.Storage.NOTICE_END);
                return null;
            }, (response) =>
            {
                List <KeyValueModel> allValues;
                AccessBase.Error err;
                lock (kvs.Db)
                {   
                    err = kvs.Db.GetAllWithLike("NOTICE_END_NoticeId_", out allValues);
                }

                if (err != null) Log.Error("Error geting values from notices");

                if(allValues != null)
                { 
                    foreach(KeyValueModel keyValue in allValues)
                    {
                        JsonData notice = JsonMapper.ToObject(keyValue.value);
                        // Records store every field as a JSON string, so end is read back through
                        // ToString and parsed; a record whose end is before the server timestamp
                        // is removed.
                        long noticeEnd = Convert.ToInt64(notice["end"].ToString());
                        if (noticeEnd < TimeUtility.ServerTs)
                        {
                            string key = NOTICE_ID_KEY + (string)notice["id"];
                            kvs.Remove(key);
                        }             
                    }
                }

            }); 
        });
    }

    public void GetNotices(bool filter = true)
    {
        StartCoroutine(GetNoticesCoroutine(filter));
    }
    
    public IEnumerator GetNoticesCoroutine(bool filter = true)
    {
        bool noticeReady = false;
        
        Singleton<SessionManager>.instance.GetNotices(0, 0, 
            (resp) => {
                // The list is replaced before the error check, so a failed request leaves no
                // notices at all.
                _currentNotices = new List<NoticeDataModel>();
                if (resp.error != null)
                {
                    noticeReady = true;
                    return;
                }
                foreach (NoticeDataModel notice in resp.notices)
                {
                    string key = NOTICE_ID_KEY + notice.id;
                    string value = kvs.GetValue<string>(key);
                    // A notice with no stored record, or any notice when filter is false, is kept.
                    if(value != null && filter)
                    {
                        JsonData noticeJs = JsonMapper.ToObject(value);
                        // frecuency -1 means no limit; 0 means the notice is skipped once it has a
                        // record; otherwise it is skipped until frecuency whole days have passed
                        // since last_show.
                        if(notice.frecuency != -1)
                        {
                            // 86400000 is one day in milliseconds, and the cast truncates to whole
                            // days: with frecuency 3 and a last_show 2.9 days ago, days is 2 and
                            // the notice is skipped.
                            int days =  (int)((TimeUtility.ServerTs - Convert.ToInt64(noticeJs["last_show"].ToString()))/86400000);
                            if(notice.frecuency == 0 || days < notice.frecuency )
                            {
                                continue;
                            }
                        }
                    }
                    _currentNotices.Add(notice);
                }
                noticeReady = true;
            }
        );
        
        // Yields frame by frame until the server callback has finished filling _currentNotices.
        while (!noticeReady)
        {
            yield return 0; 
        }
        // Iterates over a copy because ShowCurrentNotice or RunAction can change the list while
        // this coroutine is suspended caching each notice's body image.
        foreach (NoticeDataModel notice in new List<NoticeDataModel>(_currentNotices))
        {
            yield return StartCoroutine(RemoteImages.CacheFromUrl(notice.body));
        }
        yield return 1;
    }
    public void ShowCurrentNotice()
    {
        // General notification display is switched off while notices are shown, and switched back
        // on only once the list is empty.
        NotificationsPopUpManager.instance.IsShowEnable = false;

        NoticeDataModel currentNotice = (_currentNotices.Count > 0)? _currentNotices[0] : null;

        if (currentNotice != null)
        {
            string key = NOTICE_ID_KEY + currentNotice.id;
            // Hand-built JSON record with every value quoted as a string; Awake and
            // GetNoticesCoroutine parse it back with that in mind.
            string noticeToStore = "{";
            noticeToStore += "\"id\":\"" + currentNotice.id + "\",";
            noticeToStore += "\"start\":\"" + currentNotice.start.ToString() + "\",";
            noticeToStore += "\"end\":\"" + currentNotice.end.ToString() + "\",";
            noticeToStore += "\"last_show\":\"" + TimeUtility.ServerTs.ToString() + "\"";
            noticeToStore += "}";
            kvs.SetValueAsync<string>(key, noticeToStore);            
            // The notice is removed before display, so each call moves on to the next one;
            // ShowCurrentNotice is handed to the popup so that it can chain to the following
            // notice.
            _currentNotices.Remove(currentNotice);
            StartCoroutine(ShowCurrentNoticeCoroutine(currentNotice));           
        }
        else
        {
            NotificationsPopUpManager.instance.IsShowEnable = true;
        }

    }
    
    private IEnumerator ShowCurrentNoticeCoroutine(NoticeDataModel currentNotice)
    {
        // Waits until no other popup is open, so the notice is not shown on top of one.
        while (PopupManager.PopupCount > 0)
        {
            yield return 0;
        }
        PopupManager.ShowPopup(PopupDataModel.Notice(RunAction, ShowCurrentNotice, currentNotice), SceneTransitionManager.Scene.NoticePopUpScene);
        yield return 1;
    }

    public void RunAction(Actions action)
    {
        switch (action)
        {
            case Actions.Crystal:
                PopupDataModel.ShowCurrencyPopup(ShopDataModel.ShopItemType.Crystal);
                break;
            case Actions.Food:
                PopupDataModel.ShowCurrencyPopup(ShopDataModel.ShopItemType.Food);
                break;
            case Actions.Coffee:
                PopupDataModel.ShowCurrencyPopup(ShopDataModel.ShopItemType.Stamina);
                break;
            case Actions.MainShop:
                PopupManager.ShowPopup(PopupDataModel.Shop(), SceneTransitionManager.Scene.ShopPopUpScene);
                break;
            case Actions.PrankItemsShop:
                PopupManager.ShowPopup(PopupDataModel.Shop(), SceneTransitionManager.Scene.ShopPopUpScene);
                break;
            case Actions.Achievements:
                PopupManager.ShowPopup(PopupDataModel.Achievement(), SceneTransitionManager.Scene.AchievementPopUpScene);
                break;
            case Actions.Setting:
                PopupManager.ShowPopup(PopupDataModel.Settings(), SceneTransitionManager.Scene.SettingsPopUpScene);
                break;
            case Actions.Inventory:
                SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.InventoryScene);
                break;
            case Actions.Map:
                SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene);
                break;
            case Actions.Collection:
                SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.CollectionScene);
                break;
            default:
                break;
        }
        // Runs after every action, including None and unlisted values, so choosing any action
        // drops the notices not yet shown.
        _currentNotices.Clear();
    }
}
