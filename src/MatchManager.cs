/*
 * Singleton MonoBehaviour that tracks one player's match: its state, per-round scores, chosen PvP
 * items and boosts, and pending head-to-head requests. Update polls the state field: startMatch
 * subscribes to the match channel, and the stretch from waitForRoundResult to inBattle is timed as
 * the score response time. Init must run before any PvP item query, because it builds the
 * selection dictionary. StartNewMatch must run before any boost call, because it creates the boost
 * list. StartNewRound clears the per-round item strings that SendItem and StoreItemsFromOpponent
 * build up and SendMatchScore sends.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class MatchManager : Singleton<MatchManager>
{
    public const int NUMBER_OF_ROUNDS = 3;
    /// <summary>
    /// Cap on chosen PvP items, checked by CanAddPvpItem.
    /// </summary>
    public const int MAX_SELECTED_PVP_ITEMS = 3;
    /// <summary>
    /// Seconds WaitH2HTimeOut waits before it may drop an unanswered request.
    /// </summary>
    public const float H2H_REQUEST_TIMEOUT_TIME = 30.0f;

    /// <summary>
    /// One-shot slot. The CurrentItem getter returns it and resets it to None.
    /// </summary>
    private PVPItemBase.ItemType _currentItem;
    private int _currentMatchRound;
    private int _lastPuzzleScore;
    private int _currentBattleScore;
    private int _currentFoodScore;
    private int _lastFoodScore;
    private int _lastBossBonus;
    private int _bossExtraTimeCount;
    /// <summary>
    /// Comma-terminated run of quoted ids, built by SendItem. After SendItem("7") and SendItem("9")
    /// it holds "7","9", with quotes and a trailing comma, which SendMatchScore trims.
    /// </summary>
    private string _usedItem;
    private string _opponentItem;
    /// <summary>
    /// Maps each item id from CacheManager.pvpItemDM to whether it is chosen. It is rebuilt by
    /// InitPvpItems.
    /// </summary>
    private Dictionary<string, bool> pvpItemSelected;
    /// <summary>
    /// Null until StartNewMatch creates it.
    /// </summary>
    private List<Boost.BoostType> boostItemSelected;
    /// <summary>
    /// Zero means "not yet stamped". Both timers are cleared by StartNewRound and StartNewMatch.
    /// </summary>
    private float _sendRoundScoreTimerStart;
    private float _sendScoreResponseTime;
    private MatchPuzzleType _puzzleType;
    private PVPMatchType _matchVersusType;
    private string _challengerId;
    /// <summary>
    /// Pending head-to-head requests. The list is created in Start, so H2H methods called before
    /// Start find it null.
    /// </summary>
    private List<MatchRequestPayload> _matchRequestList;

    private int _maxCombo;
    private int _numberOfMoves;
    private int _numberOfMatches;

    public enum State
    {
        offline,
        online,
        startMatch,
        readyToMatch,
        inPuzzle,
        waitForRoundResult,
        inBattle
    }

    public enum BattleResult {
        NextRound,
        PlayerWin,
        EnemyWin
    }

    public enum MatchPuzzleType
    {
        None = 0,
        PVP = 1,
        BossType0 = 2,
        BossType2 = 21,
        WordBoss = 41,
        TutorialPart1 = 100001
    }

    public enum PVPMatchType
    {
        Normal,
        HeadToHead
    }

    public enum H2HState
    {
        none,
        GotRequest,
        WaitingConfirmation,
        ReadyToMatch,
        RequestRejected
    }

    public enum RoundResult
    {
        Win,
        Lose
    }

    public enum CheckpointState{
        Waiting,
        Send,
        Ready
    }

    /// <summary>
    /// Seconds from the first frame in waitForRoundResult to the first frame in inBattle, measured
    /// by Update.
    /// </summary>
    public float ScoreResponseTime
    {
        get { return _sendScoreResponseTime; }
    }

    public int CurrentBattleScore
    {
        get { return _currentBattleScore;}
        set { _currentBattleScore = value;}
    }

    public int CurrentFoodScore
    {
        get { return _currentFoodScore;}
        set { _currentFoodScore = value;}
    }

    public MatchPuzzleType PuzzleType
    {
        get { return _puzzleType; }
        set { _puzzleType = value; }
    }

    /// <summary>
    /// Reading consumes the value: a second read before another write returns None. OfflineBot
    /// writes here.
    /// </summary>
    public PVPItemBase.ItemType CurrentItem
    {
        get
        {
            PVPItemBase.ItemType item = _currentItem;
            _currentItem = PVPItemBase.ItemType.None;

            return item;
        }
        set
        {
            _currentItem = value;
        }
    }

    public int CurrentMatchRound
    {
        get { return _currentMatchRound; }
        set { _currentMatchRound = value; }
    }

    public int LastPuzzleScore
    {
        get { return _lastPuzzleScore; }
        set { _lastPuzzleScore = value; }
    }

    public int LastFoodScore
    {
        get { return _lastFoodScore; }
        set { _lastFoodScore = value; }
    }

    public int LastBossBonus
    {
        get { return _lastBossBonus; }
        set { _lastBossBonus = value; }
    }

    public int MaxCombo
    {
        get { return _maxCombo; }
        set { _maxCombo = value; }
    }

    public int NumberOfMoves
    {
        get { return _numberOfMoves; }
        set { _numberOfMoves = value; }
    }

    public int NumberOfMatches
    {
        get { return _numberOfMatches; }
        set { _numberOfMatches = value; }
    }

    public int BossExtraTimeCount
    {
        get { return _bossExtraTimeCount; }
        set { _bossExtraTimeCount = value; }
    }

    public State state;
    public H2HState h2hState;
    public MatchEnemy matchEnemy;
    public MatchRoundResult matchRoundResult;
    public CheckpointState Checkpoint;

    public PVPMatchType MatchVersusType
    {
        get{ return _matchVersusType; }
        set{ _matchVersusType = value; }
    }

    public List<MatchRequestPayload> MatchRequestList
    {
        get{ return _matchRequestList; }
        set{ _matchRequestList = value; }
    }

    public string CurrentChallengerID
    {
        get{ return _challengerId; }
        set{ _challengerId = value; }
    }
    /// <summary>
    /// Reset by StartNewMatch. The tutorial result generators report each count plus one.
    /// </summary>
    public int playerRoundWin;
    public int enemyRoundWin;

    private List<string> pvpItemUsedInMatch = new List<string>();

    public string clickedItemId = string.Empty;

    public int BackgroundAssetBundleID;
    public string SelectedLevelID = string.Empty;
    public string SelectedMapID = string.Empty;
    public MatchRoundResult TutorialmatchRoundResult;
    public int TutorialLastBestScore;
    public int battleCheckpointRound;
    public bool isBattleCheckpointSent;
    public bool isBattleCheckpointReady;

    /// <summary>
    /// Unity calls this once before the first Update.
    /// </summary>
    private void Start()
    {
        state = State.offline;
        Checkpoint = CheckpointState.Waiting;
        _currentItem = PVPItemBase.ItemType.None;
        matchEnemy = null;
        matchRoundResult = null;
        _matchRequestList = new List<MatchRequestPayload>();
    }

    /// <summary>
    /// Uses realtimeSinceStartup, so the measured time ignores Time.timeScale.
    /// </summary>
    private void Update()
    {
        if(state == State.startMatch)
        {
            StartMatchCoroutine();
            state = State.readyToMatch;
        }

        if(state == State.waitForRoundResult)
        {
            // Stamps only the first frame of the wait. Later frames keep that start.
            if(_sendRoundScoreTimerStart == 0)
                _sendRoundScoreTimerStart = Time.realtimeSinceStartup;
        }

        if(state == State.inBattle)
        {
            // Computed once per round. If start was 12.0 and inBattle is seen at 12.8, the result
            // is 0.8.
            if(_sendScoreResponseTime == 0)
            {
                _sendScoreResponseTime = Time.realtimeSinceStartup - _sendRoundScoreTimerStart;
                Log.Warning("Time it took to receive the response: {0}", _sendScoreResponseTime);
            }
        }
    }

    /// <summary>
    /// Init the general match manager
    /// </summary>
    public IEnumerator Init(string userChannnelId)
    {
        // Runs first so the item dictionary exists before any UI queries it. The connection's ids
        // are set before StartConnections so the player channel subscription can use them.
        InitPvpItems();
        Log.Info("MatchManager Init. start");
        Singleton<PubnubConnection>.instance.playerId = Singleton<UserProfileManager>.instance.UserProfile.id;
        Singleton<PubnubConnection>.instance.userChannelId = userChannnelId;
        Singleton<PubnubConnection>.instance.StartConnections();
        Singleton<PubnubConnection>.instance.SubscribeToPlayerChanel();

        state = State.online;
        Log.Info("MatchManager Init. end");

        // Everything above runs synchronously when the coroutine is first advanced. This yield
        // only hands control back for one step.
        yield return 1;
    }

    /// <summary>
    /// Only leaves the match channel. The state field is left as it is.
    /// </summary>
    public void EndMatch()
    {
        Singleton<PubnubConnection>.instance.UnsubscribeFromMatchChannel();
    }

    /// <summary>
    /// Clears per-round item strings, the last result and both timers, so Update times this round's
    /// score response from scratch. The round number is not changed here.
    /// </summary>
    public void StartNewRound()
    {
        state = State.inPuzzle;
        matchRoundResult = null;
        this._usedItem = null;
        this._opponentItem = null;
        _sendRoundScoreTimerStart = 0;
        _sendScoreResponseTime = 0;
    }

    /// <summary>
    /// Resets whole-match counters and recreates the boost and used-item lists. Max combo, moves,
    /// matches and the PvP item selection are not touched here.
    /// </summary>
    public void StartNewMatch()
    {
        playerRoundWin = 0;
        enemyRoundWin = 0;
        _lastPuzzleScore = 0;
        _lastFoodScore = 0;
        _lastBossBonus = 0;
        _bossExtraTimeCount = 0;
        _currentMatchRound = 0;
        this._usedItem = null;
        this._opponentItem = null;
        _sendRoundScoreTimerStart = 0; 
        _sendScoreResponseTime = 0;
        matchEnemy = null;
        matchRoundResult = null;
        boostItemSelected = new List<Boost.BoostType>();
        pvpItemUsedInMatch = new List<string>();
    }

    /// <summary>
    /// Subscribes synchronously and marks the match ready. Update calls it once, because the state
    /// leaves startMatch in the same frame.
    /// </summary>
    public void StartMatchCoroutine()
    {
        Singleton<PubnubConnection>.instance.SubscribeMatchChannel();
        state = State.readyToMatch;
    }

    /// <summary>
    /// Setting waitForRoundResult first lets Update start the response timer. The message is then
    /// built with empty arrays for any side that used no items.
    /// </summary>
    public IEnumerator SendMatchScore(){
        state = State.waitForRoundResult;
        string usedItems = "[]";
        string opponenetItems = "[]";
        if (this._usedItem != null)
        {
            // Drops the trailing comma left by SendItem, so "7","9", becomes "7","9" inside the
            // brackets.
            this._usedItem = this._usedItem.Remove(this._usedItem.Length - 1);    
            usedItems = "[" + _usedItem + "]";
        }

        if (this._opponentItem != null)
        {
            this._opponentItem = this._opponentItem.Remove(this._opponentItem.Length - 1);  
            opponenetItems = "[" + this._opponentItem + "]";
        }

        // send match score
        string informationJson = "{\"t\": 4, \"p\": {\"match_id\": \"" + Singleton<PubnubConnection>.instance.matchId + "\", \"round\": " + _currentMatchRound + ", \"from\": \"" + Singleton<UserProfileManager>.instance.UserProfile.id + "\", \"score\": " + _lastPuzzleScore + ", \"food\": " + _lastFoodScore + ", \"used_items\":" + usedItems + ", \"received_items\":" + opponenetItems + ", \"max_combo\":" + _maxCombo + ", \"moves\":" + _numberOfMoves + ", \"matches\":" + _numberOfMatches + ", \"health\": 100 }}";
        // Set only by SendPvpResult's callback. The coroutine finishes only after that callback
        // has run.
        bool done = false; 
        Singleton<SessionManager>.instance.SendPvpResult(informationJson, (resp) => {
            Log.Info("Got the response from pvp");
            done = true;
        });
        // Yields once per frame while waiting, so callers can yield on this coroutine until the
        // server has answered.
        while(!done){
            yield return 0;
        }
    }

    /// <summary>
    /// Records the item for this round's score report and also publishes it at once as a type-5
    /// message on the match connection.
    /// </summary>
    public void SendItem(string item)
    {
        // Concatenating onto a null string treats it as empty, so the first item after
        // StartNewRound needs no special case.
        this._usedItem += "\"" + item + "\",";
        string informationJson = "{\"t\": 5, \"p\": {\"match_id\": \"" + Singleton<PubnubConnection>.instance.matchId + "\", \"from\": \"" + Singleton<UserProfileManager>.instance.UserProfile.id + "\", \"item\": \"" + item + "\" }}";
        Singleton<PubnubConnection>.instance.PublishInformation(informationJson);
    }

    /// <summary>
    /// Uses the same quoted, comma-terminated format as SendItem, so SendMatchScore can trim both
    /// the same way.
    /// </summary>
    public void StoreItemsFromOpponent(string item)
    {
        this._opponentItem += "\"" + item + "\",";
    }



    /// <summary>
    /// Starts every known item as not chosen. Calling it again discards the earlier choices.
    /// </summary>
    private void InitPvpItems()
    {
        this.pvpItemSelected = new Dictionary<string, bool>();

        foreach(string key in CacheManager.pvpItemDM.Keys)
        {
            this.pvpItemSelected.Add(key, false);
        }
    }

    /// <summary>
    /// Keys must be numeric strings. int.Parse throws FormatException on any other key. Order
    /// follows dictionary enumeration.
    /// </summary>
    public List<PVPItemBase.ItemType> getCurrentPvpItems()
    {
        List<PVPItemBase.ItemType> resultList = new List<PVPItemBase.ItemType>();
        foreach(KeyValuePair<string,bool> itemSelected in this.pvpItemSelected)
        {
            if(itemSelected.Value)
            {
                resultList.Add((PVPItemBase.ItemType)(int.Parse(itemSelected.Key)));
            }
        }
        return resultList;
    }

    public List<string> getIdsOfCurrentPvpItems()
    {
        List<string> resultList = new List<string>();
        foreach(KeyValuePair<string,bool> itemSelected in this.pvpItemSelected)
        {
            if(itemSelected.Value)
            {
                resultList.Add(itemSelected.Key);
            }
        }
        return resultList;
    }

    /// <summary>
    /// The indexer adds the key if it is absent. The cap is not checked here, so callers check
    /// CanAddPvpItem first.
    /// </summary>
    public void AddPvpItemToCurrentList(string itemId)
    {
        this.pvpItemSelected[itemId] = true;
    }

    /// <summary>
    /// Counts the chosen entries and returns false when three are already chosen.
    /// </summary>
    public bool CanAddPvpItem(string itemId)
    {
        int itemSelected = 0;
        foreach(KeyValuePair<string,bool> item in this.pvpItemSelected)
        {
            if(item.Value)
                itemSelected ++;
        }

        if(itemSelected == MAX_SELECTED_PVP_ITEMS)
            return false;
        else
            return true;
    }

    public void RemovePvpItemToCurrentList(string itemId)
    {
        this.pvpItemSelected[itemId] = false;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that was never added.
    /// </summary>
    public bool IfPvpItemSelected(string itemId)
    {
        return this.pvpItemSelected[itemId];
    }

    public int CountOfPvpItemSelected()
    {
        int count = 0;
        foreach(bool item in this.pvpItemSelected.Values)
        {
            count += item ? 1 : 0;
        }

        return count;
    }

    /// <summary>
    /// Duplicates are stored, and lookup is a linear scan.
    /// </summary>
    public void UsePvpItemInMatch(string itemId)
    {
        pvpItemUsedInMatch.Add(itemId);
    }

    public bool IfPvpItemUsedInMatch(string itemId)
    {
        foreach(string id in pvpItemUsedInMatch)
        {
            if(id == itemId)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the live list rather than a new one. It is null before StartNewMatch.
    /// </summary>
    public List<Boost.BoostType> GetCurrentBoostItems()
    {
        return this.boostItemSelected;
    }

    /// <summary>
    /// Each id is the enum's numeric value as text, the same form IsBoostSelected compares against.
    /// </summary>
    public List<string> GetIdsOfCurrentBoostItems()
    {
        List<string> resultList = new List<string>();
        foreach(Boost.BoostType itemType in this.boostItemSelected)
        {
            resultList.Add(((int)itemType).ToString());
        }

        return resultList;
    }

    public bool IsBoostSelected(string boostId)
    {
        foreach(Boost.BoostType boost in this.boostItemSelected)
        {
            if(((int)boost).ToString() == boostId)
                return true;
        }

        return false;
    }

    public void AddBoostItemToCurrentList(Boost.BoostType itemType)
    {
        this.boostItemSelected.Add(itemType);
    }

    /// <summary>
    /// List.Remove drops only the first matching entry.
    /// </summary>
    public void RemoveBoostItemToCurrentList(Boost.BoostType itemType)
    {
        this.boostItemSelected.Remove(itemType);
    }

    /// <summary>
    /// Only one request is held at a time. The first request becomes current, sets GotRequest and
    /// starts the timeout. While one is pending, a request from another player is rejected over the
    /// network. A repeat from the current challenger is ignored.
    /// </summary>
    public void AddH2HChallenger(MatchRequestPayload challengerInfo)
    {
        if(MatchRequestList.Count == 0)
        {
            MatchRequestList.Add(challengerInfo);
            CurrentChallengerID = challengerInfo.playerFromId;
            h2hState = H2HState.GotRequest;
            StartCoroutine(WaitH2HTimeOut(CurrentChallengerID));
            Log.Warning("Got Request h2h from " + CurrentChallengerID);
        }
        else // Reject if we got a request while having one pending
        {
            // This request was never added to the list, so the delete below finds no match.
            if(challengerInfo.playerFromId != CurrentChallengerID)
            {
                RejectChallenge(challengerInfo.playerFromId);
                DeleteH2HChallenger(challengerInfo.playerFromId);
            }
        }
    }

    /// <summary>
    /// A null argument falls back to the current challenger. Nothing is sent when the id is null or
    /// empty, and the request list is not changed.
    /// </summary>
    public void RejectChallenge(string challengerId = null)
    {
        string id = ((challengerId != null) ? challengerId : CurrentChallengerID);
        if (id != null && id != string.Empty)
        {
            Singleton<SessionManager>.instance.SentH2HReject(id, (resp) =>
                {
                    Log.Warning("Rejected player " + id);
                });
        }
    }

    /// <summary>
    /// Removes the first request from the given player, or from the current challenger when the
    /// argument is null. If that player was current, the current id is cleared.
    /// </summary>
    public void DeleteH2HChallenger(string challengerId = null)
    {
        string currentId = (challengerId != null) ? challengerId : CurrentChallengerID;
        if(MatchRequestList.Count > 0)
        {
            foreach(MatchRequestPayload match in MatchRequestList)
            {
                if(match.playerFromId == currentId)
                {
                    if(CurrentChallengerID == currentId)
                        CurrentChallengerID = null;
                    Log.Warning("Removed player " + currentId);
                    // The break is required: changing the list and then advancing the foreach
                    // would throw InvalidOperationException.
                    MatchRequestList.Remove(match);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A null argument checks the current challenger. GetChallengerRequestData does the same lookup
    /// but returns the request, or null.
    /// </summary>
    public bool DoesChallengerIdExist(string challengerId = null)
    {
        string challengerID = (challengerId == null)? _challengerId:challengerId;

        foreach(MatchRequestPayload match in MatchRequestList)
        {
            if(match.playerFromId == challengerID)
            {   
                return true;
            }
        }

        return false;
    }

    public MatchRequestPayload GetChallengerRequestData(string challengerId = null)
    {
        string challengerID = (challengerId == null)? _challengerId:challengerId; 

        foreach(MatchRequestPayload match in MatchRequestList)
        {
            if(match.playerFromId == challengerID)
            {   
                return match;
            }
        }

        return null; 
    }


    /// <summary>
    /// The head-to-head state returns to none only when no request is pending, so a waiting request
    /// keeps its state.
    /// </summary>
    public void ResetGameStatus()
    {
        Log.Warning("reset status");
        state = MatchManager.State.online;
        if(MatchRequestList.Count == 0)
        {
            h2hState = MatchManager.H2HState.none;
        }
    }

    /// <summary>
    /// On an accept error it shows the rejection popup, whose close offers a new challenge. On
    /// success it switches to head-to-head and opens boost selection; dismissing that popup rejects
    /// and deletes the challenger.
    /// </summary>
    public void StartH2HRematch()
    {
        // Set before the accept is sent, so the running timeout coroutine no longer cancels this
        // request.
        Singleton<H2HManager>.instance.IsH2HInProgress = true;
        Singleton<SessionManager>.instance.SentH2HAccept(CurrentChallengerID, (resp) => {
            if(resp.error != null) {
                Singleton<H2HManager>.instance.ShowH2HRejectedPopUpNotification(() => Singleton<H2HManager>.instance.ShowH2HToChallengeOpponent());
                return;
            }
            PopupManager.CloseButtonActualPopUp();
            Singleton<MatchManager>.instance.MatchVersusType = MatchManager.PVPMatchType.HeadToHead;
            PopupManager.ShowPopup(PopupDataModel.SelectBoost(
                Singleton<ToolManager>.instance.MapSearchOpponent,
                () => {
                    Singleton<ToolManager>.instance.MapDismissPopUpCallback();
                    DismissH2HCallback();
                }), SceneTransitionManager.Scene.SelectBoostPopupScene, true, true);
        });
    }

    /// <summary>
    /// Reject runs before delete because, with a null argument, RejectChallenge reads
    /// CurrentChallengerID, which the delete may clear.
    /// </summary>
    public void DismissH2HCallback(string friendId = null)
    {

        RejectChallenge(friendId);
        DeleteH2HChallenger(friendId);
        Singleton<H2HManager>.instance.DismissH2HCallBack();
    }

    /// <summary>
    /// After the wait, it cancels only if the same challenger is still current and still in
    /// GotRequest with no H2H in progress. A request that was accepted or replaced meanwhile
    /// survives.
    /// </summary>
    private IEnumerator WaitH2HTimeOut(string challengerId)
    {
        yield return new WaitForSeconds(H2H_REQUEST_TIMEOUT_TIME);
        if(!Singleton<H2HManager>.instance.IsH2HInProgress && MatchRequestList.Count > 0 &&
           h2hState == H2HState.GotRequest && challengerId == CurrentChallengerID)
        {
            DeleteH2HChallenger();
            h2hState = H2HState.none;
            Log.Warning("H2H PROCESS CANCELLED");
        }
    }

    /// <summary>
    /// Builds a local opponent with six character slots and no server data.
    /// </summary>
    public void GenerateDummyOpponent()
    {
        matchEnemy = new MatchEnemy("fake_id","testbot", 20000, "channel_0", 1);
        EnemyCharacter enemy = new EnemyCharacter();
        enemy.power = 100;
        enemy.SetCharactersDm("1000101");
        // The same EnemyCharacter object is added six times, so every slot refers to one
        // character.
        for(int i=0; i<6; i++)
            matchEnemy.enemyCharacters.Add(enemy);
    }

    /// <summary>
    /// Setting inBattle makes Update compute the response time from whatever start was stamped.
    /// </summary>
    public void GenerateDummyRoundResult()
    {
        matchRoundResult = new MatchRoundResult();
        matchRoundResult.nextRound = 0;
        matchRoundResult.playerScore = 1000;
        matchRoundResult.enemyScore = 1000;
        matchRoundResult.battleResult = BattleResult.NextRound;
        matchRoundResult.playerBestScore = 5670;
        matchRoundResult.playerMatchPoints = 365;
        state = State.inBattle;
    }

    /// <summary>
    /// Resets to round 0, where GetCharacterOfRound picks the first two ids. Each character gets
    /// power 1. The list made by the constructor is replaced here.
    /// </summary>
    public void GenerateFirstPvpTutorialOpponent()
    {
        CurrentMatchRound = 0;
        matchEnemy = new MatchEnemy("first_enemy_id", "Digit", 20000, "channel_0", 1);
        matchEnemy.enemyCharacters = new List<EnemyCharacter>();
        string[] enemyCharacterIds = new string[]{
            "1000305",
            "1000605",
            "1001302",
            "1006101",
            "1007003",
            "1010103"
        };
        foreach(string characterId in enemyCharacterIds)
        {
            EnemyCharacter enemy = new EnemyCharacter();
            enemy.power = 1;
            enemy.SetCharactersDm(characterId);
            matchEnemy.enemyCharacters.Add(enemy);    
        }
    }

    /// <summary>
    /// Same setup as the first tutorial opponent with the id order reversed, so round 0 picks the
    /// last two ids of the first list.
    /// </summary>
    public void GenerateSecondPvpTutorialOpponent()
    {
        CurrentMatchRound = 0;
        matchEnemy = new MatchEnemy("second_enemy_id", "Shinypants", 20000, "channel_0", 1);
        matchEnemy.enemyCharacters = new List<EnemyCharacter>();
        string[] enemyCharacterIds = new string[]{
            "1010103",
            "1007003",
            "1001302",
            "1006101",
            "1000605",
            "1000305"
        };
        foreach(string characterId in enemyCharacterIds)
        {
            EnemyCharacter enemy = new EnemyCharacter();
            enemy.power = 1;
            enemy.SetCharactersDm(characterId);
            matchEnemy.enemyCharacters.Add(enemy);    
        }
    }

    /// <summary>
    /// Builds a fixed tutorial win. The enemy's numbers are scaled down from the player's by 0.73.
    /// Both round-win counts are reported one higher, and the best score is reset at round 0.
    /// </summary>
    public void GenerateWinPuzzleRoundResult(int currentRound = 0, int nextRound = -1)
    {
        CurrentMatchRound = currentRound;
        if(CurrentMatchRound == 0)
        {
            TutorialLastBestScore = 0;
        }

        TutorialmatchRoundResult = new MatchRoundResult();
        // Zero scores fall back to defaults. With CurrentBattleScore 0, damage is 1000, so enemy
        // damage is floor(730) = 730, enemy score is 1000/2 = 500 by integer division, then 365. A
        // food total of 40 gives floor(29.2) = 29.
        TutorialmatchRoundResult.playerScore = LastPuzzleScore != 0 ? LastPuzzleScore : 100;
        TutorialmatchRoundResult.playerDamage = CurrentBattleScore != 0 ? CurrentBattleScore : 1000;
        TutorialmatchRoundResult.playerBestScore = CurrentBattleScore >= TutorialLastBestScore ? CurrentBattleScore : TutorialLastBestScore;
        TutorialmatchRoundResult.playerMatchPoints = 3;
        TutorialmatchRoundResult.playerTotalFood = CurrentFoodScore;
        TutorialmatchRoundResult.playerLastFood = LastFoodScore;
        TutorialmatchRoundResult.enemyDamage = Mathf.FloorToInt(TutorialmatchRoundResult.playerDamage * 0.73f);
        TutorialmatchRoundResult.enemyScore = Mathf.FloorToInt(TutorialmatchRoundResult.playerDamage / 2 * 0.73f);
        TutorialmatchRoundResult.enemyLastFood = Mathf.FloorToInt(TutorialmatchRoundResult.playerTotalFood * 0.73f);
        TutorialmatchRoundResult.nextRound = nextRound;
        TutorialmatchRoundResult.battleResult = BattleResult.PlayerWin;
        TutorialmatchRoundResult.roundResult = RoundResult.Win;
        TutorialmatchRoundResult.playerRoundWin = playerRoundWin + 1;
        TutorialmatchRoundResult.enemyRoundWin = enemyRoundWin + 1;
        TutorialLastBestScore = TutorialmatchRoundResult.playerBestScore;
    }

    /// <summary>
    /// Same scheme as the win generator, but the enemy's numbers are scaled up by 1.27, the default
    /// player score is 50, and the match points are 0.
    /// </summary>
    public void GenerateLosePuzzleRoundResult(int currentRound = 0, int nextRound = -1)
    {
        CurrentMatchRound = currentRound;
        if(CurrentMatchRound == 0)
        {
            TutorialLastBestScore = 0;
        }

        TutorialmatchRoundResult = new MatchRoundResult();
        TutorialmatchRoundResult.playerScore = LastPuzzleScore != 0 ? LastPuzzleScore : 50;
        TutorialmatchRoundResult.playerDamage = CurrentBattleScore != 0 ? CurrentBattleScore : 1000;
        TutorialmatchRoundResult.playerBestScore = CurrentBattleScore >= TutorialLastBestScore ? CurrentBattleScore : TutorialLastBestScore;
        TutorialmatchRoundResult.playerMatchPoints = 0;
        TutorialmatchRoundResult.playerTotalFood = CurrentFoodScore;
        TutorialmatchRoundResult.playerLastFood = LastFoodScore;
        TutorialmatchRoundResult.enemyDamage = Mathf.FloorToInt(TutorialmatchRoundResult.playerDamage * 1.27f);
        TutorialmatchRoundResult.enemyScore = Mathf.FloorToInt(TutorialmatchRoundResult.playerDamage / 2 * 1.27f);
        TutorialmatchRoundResult.enemyLastFood = Mathf.FloorToInt(TutorialmatchRoundResult.playerTotalFood * 1.27f);
        TutorialmatchRoundResult.nextRound = nextRound;
        TutorialmatchRoundResult.battleResult = BattleResult.EnemyWin;
        TutorialmatchRoundResult.roundResult = RoundResult.Lose;
        TutorialmatchRoundResult.playerRoundWin = playerRoundWin + 1;
        TutorialmatchRoundResult.enemyRoundWin = enemyRoundWin + 1;
        TutorialLastBestScore = TutorialmatchRoundResult.playerBestScore;
    }
}
