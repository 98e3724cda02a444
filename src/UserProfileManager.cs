/*
 * Keeps the player's profile on a singleton and keeps it in step with the server and with local
 * timers. UpdateUserProfile parses server JSON into a UserProfile, stores it and raises Updated;
 * the tutorial path instead fills a profile from cached tutorial key-value data. After Init,
 * coroutines wait for a connection, a finished tutorial and a non-puzzle state, then poll friend
 * requests, gifts and ranking rewards. A one-second loop recomputes local stamina, and Update
 * refreshes per-friend coffee countdowns. Init must run before the coffee-timer and stored-option
 * methods, because it creates those dictionaries and the storage handle.
 */
using LitJson;
using Ixdalor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ServerUtilities;
using Error = Ixdalor.Error;

public class UserProfileManager : Singleton<UserProfileManager> {

    public delegate void UpdatedCallback(UserProfile newUserProfile);
    public event UpdatedCallback Updated;
    private class CacheEntry {
        public UserProfile userProfile;
    }

    /// <summary>
    /// Copied into moneyCount of each profile parsed afterwards, and pushed into the current
    /// profile whenever ASCAmount is set.
    /// </summary>
    private int _ASCAmount;
    private UserProfile _userProfile;
    private KeyValueStorage _kvs;

    /// <summary>
    /// Set by UpdateUserProfile only when the parsed profile has stats, together with the real-time
    /// moment of that sync.
    /// </summary>
    private float _serverEnergySyncTime = 0f;
    private int _serverEnergy = 0;
    /// <summary>
    /// The last recharge count from CalculateEnergyRecharges. A positive delta always yields a
    /// count of 0 or more, and a non-positive delta flags on its own, so the first calculation
    /// always sets UpdateEnergy.
    /// </summary>
    private int _energyRecharges = -100;
    /// <summary>
    /// Only ever set to true in this class; clearing it is left to callers of UpdateEnergy.
    /// </summary>
    private bool _updateEnergy = false;
    private const float INBOX_UPDATE_TIME = 120f;
    private const float GIFT_UPDATE_TIME = 120f;
    private const float REWARD_UPDATE_TIME = 300f;

    //List Friends Coffee----------------
    private Dictionary<string, long> _friendsCoffeeTimer;
    /// <summary>
    /// Milliseconds left per friend, derived from the absolute server timestamps in
    /// _friendsCoffeeTimer; both setters add a key to both dictionaries.
    /// </summary>
    private Dictionary<string, long> _friendsCoffeeDelta;
    //end

    // current active request
    private List<FriendRequestDataModel> _userFriendRequest = new List<FriendRequestDataModel>();

    //Gift
    private List<GiftsDataModel> _userGift = new List<GiftsDataModel>();

    /// <summary>
    /// Filled by the tutorial parsers: team ids go into both lists, and the lab character goes into
    /// the inventory list and _tutorialGachaCharacter.
    /// </summary>
    private List<string> _tutorialTeam;
    private List<string> _tutorialInventory;
    private string _tutorialGachaCharacter;

    /// <summary>
    /// Reused across loop iterations so each wait does not allocate a new WaitForSeconds;
    /// waitInboxUpdate paces both inbox and gift polling.
    /// </summary>
    YieldInstruction waitOneSecond = new WaitForSeconds(1f);
    YieldInstruction waitInboxUpdate = new WaitForSeconds(INBOX_UPDATE_TIME);
    YieldInstruction waitRewardUpdate = new WaitForSeconds(REWARD_UPDATE_TIME);

    /// <summary>
    /// Returns the live list; each successful inbox poll replaces it with a new list, so a
    /// reference held by a caller stops reflecting later polls.
    /// </summary>
    public List<FriendRequestDataModel> UserFriendRequest {
        get {
            return _userFriendRequest;
        }
    }

    public List<GiftsDataModel> UserGift {
        get {
            return _userGift;
        }
        
        set {
            _userGift = value;
        }
    }

    public UserProfile UserProfile {
        get {
            return _userProfile;
        }
    }

    /// <summary>
    /// The getter treats a missing profile as not done, but the setter dereferences the profile, so
    /// one must be loaded before setting.
    /// </summary>
    public bool TutorialDone {
        get {
            return UserProfile == null ? false : UserProfile.tutorialDone;
        }
        set {
            UserProfile.tutorialDone = value;
        }
    }

    /// <summary>
    /// A missing profile reads as a new user, and setting the value with no profile does nothing.
    /// </summary>
    public bool IsNewUser {
        get {
            return UserProfile == null ? true : UserProfile.isNewUser;
        }
        set {
            if (UserProfile == null) return;
            UserProfile.isNewUser = value;
        }
    }

	public int NewCreaturesCount {
		get {
			return UserProfile == null ? 0 : UserProfile.newCreaturesCount;
		}
	}

    public bool UpdateEnergy
    {
        get { return _updateEnergy; }
        set { _updateEnergy = value; }
    }

    void Update() {
        FriendsCoffeesUpdate();
    }

    /// <summary>
    /// Storage is fetched before the push-notification query because that query's callback writes
    /// to it; the coffee dictionaries are created here because Update reads them every frame.
    /// </summary>
    public void Init() {
        _kvs = KeyValueStorage.Instance(KeyValueStorage.Storage.USER_PROFILE);
        ResetListCoffeeTimer();
        GetMobageUserPushNotificationValue();
        StartCoroutine(EnergyRechargerCoroutine());
        StartCoroutine(InboxUpdateCoroutine());
        StartCoroutine(RankingRewardsCoroutine());
        StartCoroutine(GiftUpdateCoroutine());
    }

    /// <summary>
    /// Waits for a profile first, because CalculateEnergyRecharges dereferences it.
    /// </summary>
    IEnumerator EnergyRechargerCoroutine() {
        yield return StartCoroutine(WaitForUserProfile());
        while (true) {
            yield return waitOneSecond;
            CalculateEnergyRecharges(_userProfile);
        }
    }

    /// <summary>
    /// Recomputes local free stamina from the server's next-recovery timestamp. It only runs while
    /// free stamina is below 5, so a full pool keeps its parsed values.
    /// </summary>
    private void CalculateEnergyRecharges(UserProfile userProfile) {
        // number of recharges since last tick
        int currentFreeStaminia = userProfile.freeStaminiaCount;

        if (currentFreeStaminia < 5) {

            // Bought coffee is the total minus the free part; it is added back on top of the
            // recomputed free count.
            int reallyBoughCoffee = userProfile.staminaCount - userProfile.freeStaminiaCount;
            long nextCoffeeTime = userProfile.staminaRecoveryAt;
            long delta = nextCoffeeTime - TimeUtility.ServerTs - 1000L; //remove 1 seconde to delta for synch client server

            // Both operands are integers, so the division already truncates before FloorToInt. If
            // the energy time converts to 600000 ms, a delta of 1500000 gives 2 recharges still
            // pending.
            int energyRecharges = Mathf.FloorToInt(delta / TimeUtility.ConvertMinutesToMiliseconds(CacheManager.constantsDM.energyTime));
            if (_energyRecharges != energyRecharges || delta <= 0) {
                _updateEnergy = true;
            }

            _energyRecharges = energyRecharges;

            // updating cached count
            userProfile.localFreeStaminiaCount = delta <= 0 ? CacheManager.constantsDM.energyUnits : (CacheManager.constantsDM.energyUnits - 1) - _energyRecharges;
            userProfile.localStaminaCount = userProfile.localFreeStaminiaCount + reallyBoughCoffee;
        }
    }

    /// <summary>
    /// Polls friend requests forever once connected and out of the tutorial. A failed response
    /// keeps the previous list.
    /// </summary>
    IEnumerator InboxUpdateCoroutine() {

        while (SessionManager.instance.connectedState != SessionManager.ConnectedState.Connected) {
            yield return 0;
        }

        while (!TutorialState.IsDone) {
            yield return 0;
        }

        while (true) {
            // Each cycle first waits for any puzzle to end, so requests are never sent mid-puzzle.
            while (MatchManager.instance.state == MatchManager.State.inPuzzle) {
                yield return 0;
            }

            SessionManager.instance.GetMessages(100, 1, delegate(FriendInboxResponse friendInboxResponse) {
                if (friendInboxResponse.error != null) {
                    return;
                }
                // A new list is built instead of clearing the old one, so lists already handed out
                // are left as they were.
                _userFriendRequest = new List<FriendRequestDataModel>();
                foreach (FriendRequestDataModel tmpFriendRequest in friendInboxResponse.friendRequests.Values) {
                    _userFriendRequest.Add(tmpFriendRequest);
                }
            });
            // The wait starts as soon as the request is sent, not when its response arrives.
            yield return waitInboxUpdate;
        }

    }

    /// <summary>
    /// Same gating as the inbox loop and the same INBOX_UPDATE_TIME interval, with the fetch
    /// delegated to GetGifts.
    /// </summary>
    IEnumerator GiftUpdateCoroutine() {

        while (SessionManager.instance.connectedState != SessionManager.ConnectedState.Connected) {
            yield return 0;
        }

        while (!TutorialState.IsDone) {
            yield return 0;
        }

        while (true) {
            while (MatchManager.instance.state == MatchManager.State.inPuzzle) {
                yield return 0;
            }

            GetGifts();

            yield return waitInboxUpdate;
        }

    }

    /// <summary>
    /// Can also be called directly to refresh gifts; on an error response the current list is kept.
    /// </summary>
    public void GetGifts()
    {
        SessionManager.instance.GetMyGifts(delegate(GiftResponse giftResponse) {
            if (giftResponse.error != null) {
                return;
            }
            _userGift = new List<GiftsDataModel>();
            foreach (GiftsDataModel tmpFriendGift in giftResponse.gifts.Values) {
                _userGift.Add(tmpFriendGift);
            }
        });
    }

    /// <summary>
    /// Keys are copied first because assigning into the dictionary while enumerating its Keys would
    /// throw. Positive entries are recomputed from the absolute timer and may go negative for a
    /// frame; the next frame pins them to 0, and they stay there until a setter runs again.
    /// </summary>
    private void FriendsCoffeesUpdate() {
        if (SessionManager.instance.connectedState == SessionManager.ConnectedState.Connected) {
            List<string> ids = new List<string>(_friendsCoffeeDelta.Keys);
            foreach (string id in ids) {
                if(_friendsCoffeeDelta[id] > 0) {
                    _friendsCoffeeDelta[id] = _friendsCoffeeTimer[id] - TimeUtility.ServerTs;
                }else{
                    _friendsCoffeeDelta[id] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Checks ranking rewards every REWARD_UPDATE_TIME seconds under the same gates. A popup is
    /// queued only when the response lists at least one ranking entry.
    /// </summary>
    IEnumerator RankingRewardsCoroutine() {

        while (SessionManager.instance.connectedState != SessionManager.ConnectedState.Connected) {
            yield return 0;
        }

        while (!TutorialState.IsDone) {
            yield return 0;
        }

        while (true) {
            while (MatchManager.instance.state == MatchManager.State.inPuzzle) {
                yield return 0;
            }

            SessionManager.instance.CheckRankingRewards(delegate(RankingFriendsResponse resp) {
                if (resp.error != null) {
                    return;
                }
                if (resp.RankingFriends != null && resp.RankingFriends.Count > 0) {

                    // Gives RewardsManager a deferred action instead of showing the popup now; the
                    // popup receives whatever callback RewardsManager passes in.
                    RewardsManager.instance.SetRewardPopUpToShow(delegate(System.Action cb) {
                        PopupManager.ShowPopup(PopupDataModel.RankingReward(resp.giftId, resp.RankingFriends, cb), SceneTransitionManager.Scene.RankingRewardPopUpScene);
                    });

                }
            });
            yield return waitRewardUpdate;
        };
    }

    /// <summary>
    /// Changes only the local copy; nothing is sent to the server here.
    /// </summary>
    public void UpdateFoodCount(int Amount) {
        _userProfile.foodCount += Amount;
    }

    public void UpdateStaminaCount(int Amount) {
        // flat changes to server variables need flat changes to local variables that mirror it.
        // this method is just to make sure both are synced.
        _userProfile.staminaCount += Amount;
        _userProfile.localStaminaCount += Amount;
    }

    /// <summary>
    /// Parses the JSON, records the server energy sample, replaces the stored profile and then
    /// invokes cb, which must not be null.
    /// </summary>
    public void UpdateUserProfile(JsonData newUserProfileJson, System.Action cb) {
        UserProfile newUserProfile = ParseUserProfile(newUserProfileJson);

        if (newUserProfile.stats != null) {
            _serverEnergy = newUserProfile.stats.energy;
            _serverEnergySyncTime = Time.realtimeSinceStartup;
        }

        // Updated listeners see the new profile before cb runs.
        UpdateUserProfile(newUserProfile);
        cb.Invoke();
    }

    private void UpdateUserProfile(UserProfile newUserProfile) {
        _userProfile = newUserProfile;
        OnUpdated();
    }

    /// <summary>
    /// Passes false, so the tutorial fields are written into the profile already stored rather than
    /// into a new one; a profile must already be loaded.
    /// </summary>
    public void GenerateTutorialUserProfile() {
        StartCoroutine(TutorialUserProfile(false));
    }

    public string GetTutorialGachaCharacter() {
        return _tutorialGachaCharacter;
    }

    public void UpdateCreaturesCount() {
        if (_userProfile != null) {
	        _userProfile.newCreaturesCount = CountNewCreatures(_userProfile.characterInventory);
	    }
    }

    /// <summary>
    /// Clears every isNew flag and then recounts, which leaves newCreaturesCount at 0 when a
    /// profile is loaded.
    /// </summary>
    public void ClearCreaturesBadges() {
    	if (_userProfile != null) {
    		foreach (UserCharacter character in _userProfile.characterInventory.Values) {
    			character.isNew = false;
    		}
        }
        UpdateCreaturesCount();
    }

    public void ResetListCoffeeTimer() {
        _friendsCoffeeTimer = new Dictionary<string, long>();
        _friendsCoffeeDelta = new Dictionary<string, long>();
    }

    /// <summary>
    /// An unknown friend returns 0, the same value as an expired timer.
    /// </summary>
    public long GetFriendCoffeeDelta(string friendId) {
        if (_friendsCoffeeDelta.ContainsKey(friendId)) {
            return _friendsCoffeeDelta[friendId];
        }
        return 0;
    }

    /// <summary>
    /// The timer is an absolute server timestamp in milliseconds; for example, a timer 60000 ms
    /// after now gives a delta of 59000.
    /// </summary>
    public void SetFriendCoffeeTimer(string friendId, long timer) {

        if (_friendsCoffeeTimer.ContainsKey(friendId)) {
            _friendsCoffeeTimer[friendId] = timer;
        } else {
            _friendsCoffeeTimer.Add(friendId, timer);
        }

        long delta = timer - TimeUtility.ServerTs - 1000L;// remove 1 seconde to delta for synch client server
        if (_friendsCoffeeDelta.ContainsKey(friendId)) {
            _friendsCoffeeDelta[friendId] = delta;
        } else {
            _friendsCoffeeDelta.Add(friendId, delta);
        }

    }

    /// <summary>
    /// Starts a full cooldown from now. If the timeout converts to 86400000 ms, the stored delta is
    /// 86399000, with no server-time read needed.
    /// </summary>
    public void ResetFriendCoffeeTimer(string friendId) {

        long coffeeTimeout = TimeUtility.ConvertHoursToMiliseconds(CacheManager.constantsDM.coffeeGiftTimeoutHours);
        long timer = TimeUtility.ServerTs + coffeeTimeout;
        if (_friendsCoffeeTimer.ContainsKey(friendId)) {
            _friendsCoffeeTimer[friendId] = timer;
        } else {
            _friendsCoffeeTimer.Add(friendId, timer);
        }

        long delta = coffeeTimeout - 1000L;// remove 1 seconde to delta for synch client server 
        if (_friendsCoffeeDelta.ContainsKey(friendId)) {
            _friendsCoffeeDelta[friendId] = delta;
        } else {
            _friendsCoffeeDelta.Add(friendId, delta);
        }
        
    }

    /// <summary>
    /// Static, but it reads _ASCAmount from the singleton instance. Fields read without
    /// ContainsAndNotNull are required; optional ones fall back to a default or stay unset.
    /// </summary>
    private static UserProfile ParseUserProfile(JsonData json) {

        float ini = Time.realtimeSinceStartup;

        UserProfile userProfile = new UserProfile();
        userProfile.jsonSource = json;
        userProfile.moneyCount = instance._ASCAmount;

        userProfile.id = (string)json["_id"];
        userProfile.nickname = (string)json["nickname"];
        userProfile.mobageId = (int)json["mobage_id"];
        userProfile.thumbnail = AppConfig.Server + "/user/" + userProfile.id + "/thumb";

        if(json.ContainsAndNotNull("is_tutorial_done")) {
            userProfile.tutorialDone = (bool)json["is_tutorial_done"];
        } else {
            userProfile.tutorialDone = false;
        }

        // isNewUser is the inverse of has_started_game; a missing flag means not new, unlike the
        // IsNewUser getter, which reports true when no profile exists.
        if(json.ContainsAndNotNull("has_started_game")) {
            userProfile.isNewUser = !(bool)json["has_started_game"];
        } else {
            userProfile.isNewUser = false;
        }

        userProfile.foodCount = (int)json["in_game_resource"];
        // these are flat stamina counts from server-side
        userProfile.staminaCount = (int)json["total_coffee"];
        // Local mirrors start equal to the server counts; CalculateEnergyRecharges and
        // UpdateStaminaCount then move them.
        userProfile.localStaminaCount = userProfile.staminaCount;

        userProfile.freeStaminiaCount = (int)json["current_energy_units"];
        userProfile.localFreeStaminiaCount = userProfile.freeStaminiaCount;

        userProfile.staminaRecoveryAt = (long)json["energy_recovery_at"];
        userProfile.level = (int)json["player_level"];

        if (json.ContainsAndNotNull("channel_id")) {
            userProfile.channelId = (string)json["channel_id"];
        }

        userProfile.inventorySize = (int)json["inventory_lab_space"];
         
        if (json.ContainsAndNotNull("stats")) {
            userProfile.stats = ParseUserStats(json["stats"]);
        }

        // Team parsing is nested because it looks characters up in the inventory; without an
        // inventory, the team and the new-creature count stay unset.
        if (json.ContainsAndNotNull("character_inventory")) {
            userProfile.characterInventory = ParseUserCharacterInventory(json["character_inventory"]);

            if (json.ContainsAndNotNull("character_team")) {
                userProfile.characterTeam = ParseUserCharacterTeam(json["character_team"], userProfile.characterInventory);
            }

            userProfile.newCreaturesCount = CountNewCreatures(userProfile.characterInventory);
        }

        if (json.ContainsAndNotNull("character_history")) {
            userProfile.characterHistory = ParseUserCharacterHistory(json["character_history"]);
        }

        if (json.ContainsAndNotNull("map_level_history")) {
            JsonData mapLevelHistoryJson = json["map_level_history"];
            MapLevelHistory mapLevelHistory = ParseMapLevelHistory(mapLevelHistoryJson);
            userProfile.mapHistory = mapLevelHistory.mapLevelHistory;
            // isGameCompleted is copied only when a boss was defeated; otherwise rank and title
            // take localized defaults.
            if (mapLevelHistory.lastBossDefeated != null) {
                userProfile.playerRank = mapLevelHistory.lastBossDefeated.KeyPlayerRank;
                userProfile.playerTitle = mapLevelHistory.lastBossDefeated.KeyPlayerTitle;
                userProfile.isGameCompleted = mapLevelHistory.isGameCompleted;
            } else {
                userProfile.playerRank = LocalizationManager.instance.Get("metadata_game_level_player_rank1");
                userProfile.playerTitle = LocalizationManager.instance.Get("metadata_game_level_player_title1");
            }
        }

        if (json.ContainsAndNotNull("map_level_state")) {
            userProfile.mapLevelState = ParseLevelState(json["map_level_state"]);
        }

        float end = Time.realtimeSinceStartup;
        Log.Info("UserProfileManager.ParseUserProfile took: " + Mathf.RoundToInt((end - ini) * 1000));
        return userProfile;
    }

    /// <summary>
    /// Only xp comes from the server; the energy fields are fixed at 1.
    /// </summary>
    private static UserStats ParseUserStats(JsonData json) {
        UserStats userStats = new UserStats {
            xp = (int)json["xp"],
            energy = 1,
            maxEnergy = 1,
            lastEnergyRecharge = 1
        };
        
        return userStats;
    }

    /// <summary>
    /// The try covers only Add, so a repeated instance id is skipped and the first entry wins.
    /// </summary>
    private static Dictionary<string, UserCharacter> ParseUserCharacterInventory(JsonData json){
        Dictionary<string, UserCharacter> userCharacterInventory = new Dictionary<string, UserCharacter>(); 

        for(int i = 0; i < json.Count; i++) {
            JsonData cacheEntryJson = json[i];
            UserCharacter user_character = new UserCharacter();
            user_character.id = (string)cacheEntryJson["_id"];
            user_character.power = (int)cacheEntryJson["power"];
            user_character.level = (int)cacheEntryJson["level"];
            user_character.createAt = (long)cacheEntryJson["created_at"];
            user_character.updateAt = (long)cacheEntryJson["updated_at"];
            if (cacheEntryJson.ContainsAndNotNull("is_new")) {
                user_character.isNew = (bool)cacheEntryJson["is_new"];
            }
            if (cacheEntryJson.ContainsAndNotNull("current_value")) {
                user_character.currentValue = (int)cacheEntryJson["current_value"];
            }
            user_character.userId = (string)cacheEntryJson["user_id"];
            user_character.SetCharacterDM((string)cacheEntryJson["character_id"]);
            try {
                userCharacterInventory.Add(user_character.id, user_character);
            } catch {

            }
        }

        return userCharacterInventory;
    }

    private static int CountNewCreatures(Dictionary<string, UserCharacter> userInventory) {
        int newCreaturesCount = 0;
        foreach (UserCharacter userCharacter in userInventory.Values) {
            if (userCharacter.isNew) {
                newCreaturesCount++;
            }
        }
        return newCreaturesCount;
    }

    private struct MapLevelHistory {
        public Dictionary<string, MapHistory> mapLevelHistory;
        public GameLevelDataModel lastBossDefeated;
        public bool isGameCompleted;
    }

    /// <summary>
    /// A boss level counts as defeated only once some later level follows it, across map boundaries
    /// too, since currentBoss carries over. For levels A, Boss1, B, the result is Boss1; if the
    /// last level read is a boss, it is not counted.
    /// </summary>
    private static MapLevelHistory ParseMapLevelHistory(JsonData json) {
        GameLevelDataModel lastBossDefeated = null;
        GameLevelDataModel currentBoss = null;
        bool isGameCompleted = false;
        Dictionary<string, MapHistory> userMapHistory = new Dictionary<string, MapHistory>();
        for (int i = 0; i < json.Count; i++) {
            JsonData cacheEntryJson = json[i];

            List<GameLevelHistory> gameLevelHistoryList = new List<GameLevelHistory>();
            JsonData history = cacheEntryJson["levels"];
            for (int j = 0; j < history.Count; j++) {
                JsonData cacheEntryJsonSub = history[j];
                GameLevelHistory gameLevelHistory = new GameLevelHistory(
                    (string)cacheEntryJsonSub["id"],
                    (int)cacheEntryJsonSub["score"],
                    false);
                gameLevelHistoryList.Add(gameLevelHistory);
                if (currentBoss != null) {
                    lastBossDefeated = currentBoss;
                    currentBoss = null;
                }
                if (gameLevelHistory.gameLevelDM.battleType == GameLevelDataModel.BattleType.Boss) {
                    currentBoss = gameLevelHistory.gameLevelDM;
                }
            }
            MapHistory userMap = new MapHistory(
                (string)cacheEntryJson["id"],
                gameLevelHistoryList);
            // A repeated map id makes Add throw here, because nothing catches it.
            userMapHistory.Add((string)cacheEntryJson["id"], userMap);
            // Any map flagged as not supported marks the game as completed.
            if (userMap.isMapNotSupported) {
                isGameCompleted = true;
            }
        }
       
        return new MapLevelHistory {
            mapLevelHistory = userMapHistory,
            lastBossDefeated = lastBossDefeated,
            isGameCompleted = isGameCompleted
        };
    }

    /// <summary>
    /// Ids missing from the inventory, and repeated ids, are skipped by the catch.
    /// </summary>
    private static Dictionary<string, UserCharacter> ParseUserCharacterTeam(JsonData json, Dictionary<string, UserCharacter> userCharacterInventory) {
        Dictionary<string, UserCharacter> userCharacterTeam = new Dictionary<string, UserCharacter>();
        for (int i = 0; i < json.Count; i++) {
            string id = (string)json[i];
            try{
                userCharacterTeam.Add(id, userCharacterInventory[id]);
            }catch{

            }
        }
        return userCharacterTeam;
    }

    /// <summary>
    /// Skips repeated ids and any id whose CharacterDataModel constructor throws.
    /// </summary>
    private static Dictionary<string, CharacterDataModel> ParseUserCharacterHistory(JsonData json) {
        Dictionary<string, CharacterDataModel> MapCharacterHistory = new Dictionary<string, CharacterDataModel>();
        for (int i = 0; i < json.Count; i++) {
            string id = (string)json[i];
            try {
                CharacterDataModel userCharacter = new CharacterDataModel(id);
                MapCharacterHistory.Add(id, userCharacter);
            } catch {

            }
        }
        return MapCharacterHistory;
    }
    private static MapLevelState ParseLevelState(JsonData json) {
        return new MapLevelState
        {
            mapId = (string)json["map_id"],
            levelId = (string)json["level_id"]
        };
    }

    /// <summary>
    /// Caches the platform's push setting only when the query succeeds.
    /// </summary>
    private void GetMobageUserPushNotificationValue() {
        RemoteNotification.getRemoteNotificationsEnabled(delegate(SimpleAPIStatus status, Error error, bool canBeNotified) {
            if (status == SimpleAPIStatus.Success) {
                _kvs.SetValue<bool>("push_notification", canBeNotified);
            }
        });
    }

    /// <summary>
    /// The cached value is written in the callback whatever the status, so it changes only after
    /// the callback runs.
    /// </summary>
    public void CacheUserPushNotification(bool isEnable) {
        RemoteNotification.setRemoteNotificationsEnabled(isEnable, delegate(SimpleAPIStatus status, Error error) {
            _kvs.SetValue<bool>("push_notification", isEnable);
        });
    }

    public bool GetCacheUserPushNotification() {
        return _kvs.GetValue<bool>("push_notification");
    }

    public void CacheAddFriendOption(bool option) {
        _kvs.SetValue<bool>("add_friends", option);
    }

    public bool GetCacheAddFriendOption() {
        return _kvs.GetValue<bool>("add_friends");
    }

    /// <summary>
    /// Clears only the local list; the next gift poll fills it again from the server.
    /// </summary>
    public void ClaimAllGifts() {
        _userGift = new List<GiftsDataModel>(); 
    }

    /// <summary>
    /// docID must be a key of data, and Add throws if the instance id is already in the inventory.
    /// newCreaturesCount is not updated here; UpdateCreaturesCount does that.
    /// </summary>
    public void AddCharacterToInventory(string docID, Dictionary<string, PurchaseCreateDataModel> data) {
        if (data != null) {
            UserCharacter user_character = new UserCharacter();
            user_character.id = data[docID].instanceId;
            user_character.power = data[docID].power;
            user_character.level = data[docID].level;
            user_character.createAt = data[docID].createdAt;
            user_character.updateAt = data[docID].updatedAt;
            user_character.currentValue = data[docID].price;
            user_character.userId = data[docID].userId;
            user_character.isNew = true;
            user_character.SetCharacterDM(data[docID].characterId);
            UserProfile.characterInventory.Add(user_character.id, user_character);   
        }
    }

    public void AddCharacterToHistory(string docID, Dictionary<string, PurchaseCreateDataModel> data) {
        if (data != null) {
            // Looks for an entry whose id matches the character id, so a character already in
            // history is not added twice; history is keyed by character id.
            foreach (string key in UserProfile.characterHistory.Keys) {
                if (UserProfile.characterHistory[key].id == data[docID].characterId) {
                    return;    
                }
            }
            CharacterDataModel characterHistory = new CharacterDataModel(data[docID].characterId);
            UserProfile.characterHistory.Add(data[docID].characterId, characterHistory);
        }
    }

    /// <summary>
    /// Picks a pair of team slots by enumeration order: round % 3 of 0, 1 and 2 select slots 0-1,
    /// 2-3 and 4-5. For example, round 4 gives 1, so the third and fourth members. A negative round
    /// gives a negative remainder and an empty list.
    /// </summary>
    public List<UserCharacter> GetCharacterOfRound(int roundNumber) {
        List<UserCharacter> userTeam = new List<UserCharacter>(); 
        int charNumber = 0;
        foreach (UserCharacter character in UserProfile.characterTeam.Values) {
            bool characterToAdd = false;
            if (userTeam.Count == 2) {
                break;
            } else {
                switch(roundNumber % 3) {
                    case 0:
                        if(charNumber == 0 || charNumber == 1) {
                            characterToAdd = true;
                        }
                        break;
                    case 1:
                        if(charNumber == 2 || charNumber == 3) {
                            characterToAdd = true;
                        }
                        break;
                    case 2:
                        if(charNumber == 4 || charNumber == 5) {
                            characterToAdd = true;
                        }
                        break;
                }
                if (characterToAdd) {
                    userTeam.Add(character);
                }
                charNumber++;
            }
        }
        return userTeam;
    }

    /// <summary>
    /// Returns at once if any argument is left at its default. Otherwise it updates an existing
    /// level's score, adds a new level or creates the map, then points mapLevelState at that level
    /// with rank set to score.
    /// </summary>
    public void SaveNextLevel(string mapId = null, string levelId = null, int score = -1) {
        if (mapId == null || levelId == null || score == -1) {
            return;
        }
        
        if (_userProfile.mapHistory.ContainsKey(mapId)) {
            if (_userProfile.mapHistory[mapId].gameLevelHistory.ContainsKey(levelId)) {
                _userProfile.mapHistory[mapId].gameLevelHistory[levelId].score = score;
            } else {
                GameLevelHistory gameLevelHistory = new GameLevelHistory(
                    levelId, 
                    score, 
                    false);
                _userProfile.mapHistory[mapId].gameLevelHistory.Add(levelId, gameLevelHistory);
            }
        } else {
            List<GameLevelHistory> gameLevelHistoryList = new List<GameLevelHistory>();
            GameLevelHistory gameLevelHistory = new GameLevelHistory(levelId, score, false);
            gameLevelHistoryList.Add(gameLevelHistory);

            MapHistory mapHistory = new MapHistory(
                    mapId,
                    gameLevelHistoryList);
            _userProfile.mapHistory.Add(mapId, mapHistory);
        }
        _userProfile.mapLevelState.mapId = mapId;
        _userProfile.mapLevelState.levelId = levelId;
        _userProfile.mapLevelState.rank = score;
    }

    /// <summary>
    /// Unknown item ids are logged and ignored; known but disabled ones are ignored silently.
    /// </summary>
    public void UpdateItemCount(string itemId, int quantity) {
        if (!_userProfile.enableItemsFromClient.ContainsKey(itemId)) {
            Log.Error("Item not found {0}, fix!", itemId);
            return;
        }
        if (_userProfile.enableItemsFromClient[itemId]) {
            _userProfile.itemsQuantity[itemId] = quantity;
        }
    }

    /// <summary>
    /// Only ids 401 and 301 have an effect. Unlike UpdateStaminaCount, this changes staminaCount
    /// but not localStaminaCount.
    /// </summary>
    public void AddItemQuantity(string itemId, int quantity) {
        if (itemId == "401") { //item of food
            _userProfile.foodCount += quantity;
        }
        if (itemId == "301") { //item of free food
            _userProfile.staminaCount += quantity;
        }
    }

    private void OnUpdated() {
        if (Updated != null) {
            Updated(UserProfile);
        }
    }

    public IEnumerator WaitForUserProfile() {
        while (UserProfile == null) {
            yield return 0;
        }
    }

    /// <summary>
    /// The break is needed because removing from the list and then continuing the foreach would
    /// throw; only the first match is removed.
    /// </summary>
    public void RemoveFriendRequest(string friendId) {
        foreach (FriendRequestDataModel request in _userFriendRequest) {
            if (request.id == friendId) {
                _userFriendRequest.Remove(request);
                break;
            }
        }
    }

    /// <summary>
    /// Strips braces, splits pairs on commas and keeps the text after the first colon, so
    /// "{a:X,b:Y}" yields X and Y. A pair without a colon throws.
    /// </summary>
    IEnumerator ParseTutorialTeam() {
        string team = CacheManager.tutorialKeyValueDM["INITIAL_CHARACTER"];
        team = team.Replace("{", string.Empty);
        team = team.Replace("}", string.Empty);
        string[] splitedTeam = team.Split(',');
        foreach (string subTeam in splitedTeam) {
            string[] subStr = subTeam.Split(':');
            _tutorialTeam.Add(subStr[1]);
            _tutorialInventory.Add(subStr[1]);
        }

        yield return 1;
    }

    /// <summary>
    /// Expects a single key:value pair and keeps its value.
    /// </summary>
    IEnumerator ParseTutorialCharLab() {
        string character = CacheManager.tutorialKeyValueDM["INITIAL_CHARACTER_IN_LAB"];
        character = character.Replace("{", string.Empty).Replace("}", string.Empty);
        string[] subStr = character.Split(':');
        _tutorialGachaCharacter = subStr[1];
        _tutorialInventory.Add(subStr[1]);

        yield return 1;
    }

    /// <summary>
    /// Order matters: the lists must exist before parsing, missing character models must be fetched
    /// before the inventory is built, and the team is taken from that inventory.
    /// </summary>
    IEnumerator TutorialUserProfile(bool isAfterLogin = false) {

        float ini = Time.realtimeSinceStartup;

        _tutorialTeam = new List<string>();
        _tutorialInventory = new List<string>();

        yield return StartCoroutine(ParseTutorialTeam());

        yield return StartCoroutine(ParseTutorialCharLab());

        if (isAfterLogin) {
            _userProfile = new UserProfile();
            _userProfile.id = "-1";
            _userProfile.nickname = "nickname";
            _userProfile.mobageId = -1;
            _userProfile.thumbnail = "thumbnail";
        }

        _userProfile.foodCount = 5000;
        _userProfile.tutorialDone = false;
        _userProfile.isNewUser = isAfterLogin;
        _userProfile.staminaCount = 5;
        _userProfile.localStaminaCount = _userProfile.staminaCount;
        _userProfile.freeStaminiaCount = 1;
        _userProfile.localFreeStaminiaCount = _userProfile.freeStaminiaCount;
        _userProfile.level = 1;
        _userProfile.inventorySize = 20;

        yield return StartCoroutine(GenerateTutorialInventory());
        _userProfile.characterInventory = GetTutorialInventory();
        yield return 1;

        _userProfile.characterTeam = GenerateTutorialTeam();
        yield return 1;
        _userProfile.mapHistory = GenerateTutorialMapLevelHistory();
        yield return 1;
        _userProfile.mapLevelState = GenerateTutorialMapLevelState();

        float end = Time.realtimeSinceStartup;
        Log.Info("UserProfileManager.ParseUserProfile took: " + Mathf.RoundToInt((end - ini) * 1000));
    }

    /// <summary>
    /// Requests each uncached character and waits until every requested callback has fired; the
    /// callback re-checks the cache because one id can appear twice in the list.
    /// </summary>
    IEnumerator GenerateTutorialInventory() {
        int dbTotal = 0;
        int dbCount = 0;

        foreach (string id in _tutorialInventory) {
            if (!CacheManager.characterDM.ContainsKey(id)) {
                dbTotal += 1;
                DataModelQueue.GetSingle<CharacterDataModel>(
                    id, delegate(CharacterDataModel response) {
                        dbCount += 1;
                        if (!CacheManager.characterDM.ContainsKey(response.id)) {
                            CacheManager.characterDM.Add(response.id, response);
                        }
                    });
            }
        }

        while (dbCount < dbTotal) {
            yield return 0;
        }
        yield return 0;
    }

    /// <summary>
    /// The instance id is set to the character id, which lets GenerateTutorialTeam look team
    /// members up by character id. Each id may appear only once, or Add throws.
    /// </summary>
    private Dictionary<string, UserCharacter> GetTutorialInventory(){
        Dictionary<string, UserCharacter> userCharacterInventory = new Dictionary<string, UserCharacter>();

        foreach (string id in _tutorialInventory) {
            UserCharacter user_character = new UserCharacter();
            user_character.id = CacheManager.characterDM[id].id;
            user_character.power = CacheManager.characterDM[id].power;
            user_character.level = 1;
            user_character.createAt = 1348193116686;
            user_character.updateAt = 1348193116686;
            user_character.currentValue = CacheManager.characterDM[id].price;
            user_character.userId = _userProfile.id;
            user_character.SetCharacterDM(user_character.id);
            userCharacterInventory.Add(user_character.id, user_character);
        }

        return userCharacterInventory;
    }

    private Dictionary<string, UserCharacter> GenerateTutorialTeam() {
        Dictionary<string, UserCharacter> userCharacterTeam = new Dictionary<string, UserCharacter>();
        foreach (string id in _tutorialTeam) {
            userCharacterTeam.Add(id, _userProfile.characterInventory[id]);
        }
        return userCharacterTeam;
    }

    private Dictionary<string, MapHistory> GenerateTutorialMapLevelHistory() {

        Dictionary<string, MapHistory> userMapHistory = new Dictionary<string, MapHistory>();
        List<GameLevelHistory> gameLevelHistoryList = new List<GameLevelHistory>();
        GameLevelHistory gameLevelHistory = new GameLevelHistory("10101", 0, false);
        // The level's score becomes 3 once the tutorial checkpoint is past FistViewMap, and 0
        // before that.
        gameLevelHistory.score = TutorialState.CheckPoint > TutorialState.StepCheckPoint.FistViewMap ? 3 : 0;
        gameLevelHistoryList.Add(gameLevelHistory);
        MapHistory userMap = new MapHistory("1", gameLevelHistoryList);
        userMapHistory.Add("1", userMap);

        return userMapHistory;
    }

    private MapLevelState GenerateTutorialMapLevelState() {
        return new MapLevelState
        {
            mapId = "1",
            levelId = "10101"
        };
    }

    /// <summary>
    /// Overwrites the current level's score rather than adding to it; the map and level named in
    /// mapLevelState must already exist in mapHistory.
    /// </summary>
    public void SetCurrentLevelScore(int increase) {
        _userProfile.mapHistory[_userProfile.mapLevelState.mapId].gameLevelHistory[_userProfile.mapLevelState.levelId].score = increase;
    }

    //ASC AMOUNT
    public int ASCAmount {
        get { return _ASCAmount; }
        set { 
            _ASCAmount = value;
            if (_userProfile != null) {
                _userProfile.moneyCount = _ASCAmount;
            }
        }
    }
}

/// <summary>
/// Holds per-user stats; ParseUserStats reads only xp from the server and fixes the rest at 1.
/// </summary>
public class UserStats {
	public int xp;
	public int energy;
	public int maxEnergy;
	public long lastEnergyRecharge;

	public UserStats() {
}
}
