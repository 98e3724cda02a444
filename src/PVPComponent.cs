/*
 * Runs a player-versus-player puzzle round on top of the shared puzzle game flow. At UI init it
 * fills the opponent panel, requests the enemy creature bundles, builds item buttons with matching
 * PVPItemBase objects, and hands the feedback object and opponent panel to the item and prank
 * systems. StartMatch starts the puzzle with GotMatch as its match callback and enables the item
 * buttons. Each playing frame it advances an offline bot, forwards any opponent item from
 * MatchManager to the prank handler, and turns single-touch drags on touchable objects into
 * swipes. The end flow stops pranks, stores scores, animates the puzzle out and then changes
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class PVPComponent : PuzzleGameComponent
{
    /// <summary>
    /// Swipe threshold. Touch positions are in screen pixels, so a drag must pass 50 pixels before
    /// it counts as a swipe.
    /// </summary>
    protected const float DELTA_DISTANCE = 50.0f;

    /// <summary>
    /// These four clips stay null until InitSfx runs near the end of PuzzleGameInitUI.
    /// </summary>
    public AudioClip AudioPVPItemProjectileSend
    {
        get
        {
            return this._audioPVPItemProjectileSend;
        }
    }
    public AudioClip AudioPVPItemProjectileReceive
    {
        get
        {
            return this._audioPVPItemProjectileReceive;
        }
    }
    public AudioClip AudioPVPItemSend
    {
        get
        {
            return this._audioPVPItemSend;
        }
    }
    public AudioClip AudioPVPItemReceive
    {
        get
        {
            return this._audioPVPItemReceive;
        }
    }

    /// <summary>
    /// Stats panel for the opponent. The local player's panel is taken from MainContent during init
    /// and stored in _playerManager1.
    /// </summary>
    [SerializeField]
    protected UIPlayerBattleStats _playerManager2;

    /// <summary>
    /// InitUI fills entries 0 and 1 from the enemy's characters for the current round, so at least
    /// two entries are expected.
    /// </summary>
    [SerializeField]
    protected List<UICharacterSkill> _skillEnemyCharacter;

    [SerializeField]
    protected UIPVPItemButtonCollection _buttonCollection;

    [SerializeField]
    protected GameObject goPVPFeedback;

    [SerializeField]
    protected tk2dSprite _pvpItemIcon;

    /// <summary>
    /// Fetched in PuzzleGameInitData and then used by InitUI, OnResume, CheckPVPItems, GotMatch and
    /// EndGameFlow, so it has to be present on this GameObject.
    /// </summary>
    protected PrankItemsHandler _prankItemsHandler;
    protected UIPlayerBattleStats _playerManager1;
    /// <summary>
    /// Runs parallel to the button slots: entry i drives button i, which is how UseItem(index)
    /// finds the item a clicked button stands for.
    /// </summary>
    protected List<PVPItemBase> _pvpItems;

    /// <summary>
    /// The touchable component of _pvpObjectTouched during a touch gesture. Both are cleared
    /// together once a swipe is sent.
    /// </summary>
    private IPVPTouchable item;

    /// <summary>
    /// Read only by PVPMouseHandler, to tell the first held frame on an object apart from later
    /// ones.
    /// </summary>
    protected GameObject _touchedPVPObjectCache;

    protected GameObject _pvpObjectTouched;
    protected Vector2 _TouchFirstPosition;
    protected Camera _pvpCamera;

    private AudioClip _audioPVPItemProjectileSend;
    private AudioClip _audioPVPItemProjectileReceive;
    private AudioClip _audioPVPItemSend;
    private AudioClip _audioPVPItemReceive;

    protected override void PuzzleGameInitUI()
    {
        base.PuzzleGameInitUI();
        _pvpCamera = Camera2D.camera;
        _playerManager1 = MainContent.PlayerStats;

        MainContent.StarsBar.gameObject.SetActive(false);
        MainContent.ScoreManager.SetOnZero();

        if (MainContent.TimerManager != null)
        {
            MainContent.TimerManager.Init(TotalTime);
            MainContent.TimerManager.AlertTime = HurryTime;
        }

        try
        {
            //Preload creature assets:
            foreach (EnemyCharacter enemyCharacter in Singleton<MatchManager>.instance.matchEnemy.GetCharacterOfRound(Singleton<MatchManager>.instance.CurrentMatchRound))
            {
                // Requests each enemy creature bundle ahead of use. Failures reported to the
                // callback are only logged, and any exception while enumerating is caught so init
                // carries on.
                Singleton<AssetBundleManager>.instance.GetAssetBundle(enemyCharacter.characterDm.bundleId, (err,bundle,dm)=>
                {
                    if (err != null || bundle == null)
                    {
                        Log.Warning("PVPComponent: {0} ",err);
                    }
                });
            }
        }
        catch
        {
            Log.Warning("Problem in preload creatures asset bundles from battle.");
        }

        try
        {
            _playerManager2.SetPlayerName(Singleton<MatchManager>.instance.matchEnemy.name);
            _playerManager2.SetWins(Singleton<MatchManager>.instance.enemyRoundWin);
            _playerManager2.SetPlayerImage(Singleton<MatchManager>.instance.matchEnemy.thumbnail);
            // Throws if fewer than two characters come back. The catch logs the problem and leaves
            // the panel partly filled.
            List<EnemyCharacter> enemyCharacters = Singleton<MatchManager>.instance.matchEnemy.GetCharacterOfRound(Singleton<MatchManager>.instance.CurrentMatchRound);
            _skillEnemyCharacter[0].Init(enemyCharacters[0]);
            _skillEnemyCharacter[1].Init(enemyCharacters[1]);
        }
        catch
        {
            Log.Warning("Enemy data not obtained...");
        }

        // Items are built before PVPItemBase.Init and the prank handler init, which receive the
        // feedback object, the opponent panel and the item icon.
        SetUpPvpItems();
        PVPItemBase.Init(this, goPVPFeedback, _playerManager2, _pvpItemIcon);
        // The item icon starts hidden, and HideIcon hides it again later.
        _pvpItemIcon.gameObject.SetActive(false);
        _prankItemsHandler.Init(goPVPFeedback, _playerManager2, MainContent.PuzzleManager);

        _pvpCamera = Camera2D.camera;

        InitSfx();

        // During the tutorial the whole item bar is hidden.
        if (!TutorialState.IsDone)
        {
            _buttonCollection.gameObject.SetActive(false);
        }
    }
    protected override void PuzzleGameInitData()
    {
        base.PuzzleGameInitData();
        _prankItemsHandler = gameObject.GetComponent<PrankItemsHandler>();
    }

    protected void InitSfx()
    {
        _audioPVPItemProjectileSend = (AudioClip)Resources.Load(ResourcesPath.SfxPvpSend, typeof(AudioClip));
        _audioPVPItemProjectileReceive = (AudioClip)Resources.Load(ResourcesPath.SfxPvpReceive, typeof(AudioClip));
        _audioPVPItemSend = (AudioClip)Resources.Load(ResourcesPath.SfxPVPItemSend, typeof(AudioClip));
        _audioPVPItemReceive = (AudioClip)Resources.Load(ResourcesPath.SfxPVPItemReceive, typeof(AudioClip));
    }
    protected override void OnResume()
    {
        // Active prank effects are ended before the base resume logic runs.
        _prankItemsHandler.EndGame();
        base.OnResume();
    }
    protected override IEnumerator IntroTitleSequence()
    {
        //Override the intro to display different images depending on the round in the backend
        switch (Singleton<MatchManager>.instance.CurrentMatchRound)
        {
            // Round 0 shows Round1 and round 1 shows Round2. Any other value falls to FinalRound.
            // Ready follows after one second.
            case 0:
                yield return StartCoroutine(MainContent.TitleManager.StartTitleAnimationCoroutine(UIGameLoopTitles.Title.Round1));
                break;
            case 1:
                yield return StartCoroutine(MainContent.TitleManager.StartTitleAnimationCoroutine(UIGameLoopTitles.Title.Round2));
                break;
            default:
                yield return StartCoroutine(MainContent.TitleManager.StartTitleAnimationCoroutine(UIGameLoopTitles.Title.FinalRound));
                break;
        }
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(MainContent.TitleManager.StartTitleAnimationCoroutine(UIGameLoopTitles.Title.Ready));
    }

    protected override void StartMatch()
    {
        base.StartMatch();
        // GotMatch is passed to the puzzle as its match callback.
        MainContent.PuzzleManager.StartPuzzle(GetCharacterFactor(), GotMatch);

        //Enable pvp buttons
        if (_buttonCollection != null)
        {
            _buttonCollection.EnableButtons(true);
        }
    }
    protected override IEnumerator EndGameFlow()
    {
        // The order is: the base flow finishes, prank effects end, scores are stored, the puzzle
        // animates out, and then the scene changes.
        yield return StartCoroutine(base.EndGameFlow());
        _prankItemsHandler.EndGame();

        SetScoresOnMatchManager();

        yield return StartCoroutine(PuzzleOut());
        GoToNextScene();
    }

    private void GoToNextScene()
    {
        if (_skillf != null)
        {
            Destroy(_skillf.gameObject);
        }

        // Kills every running HOTween tween, including any feedback projectile still in flight,
        // before leaving.
        HOTween.Kill();

        // After the tutorial, the battle scene is pushed. During the tutorial, only the step is
        // flagged as finished.
        if (TutorialState.IsDone)
        {
            SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.BattleScene);
        }
        else
        {
            TutorialState.FinishStep = true;
        }
    }

    protected override void PlayingLoop()
    {
        base.PlayingLoop();
        // A bot opponent plays its items from here, each frame of the round.
        if (Singleton<MatchManager>.instance.matchEnemy is OfflineBot)
            ((OfflineBot)Singleton<MatchManager>.instance.matchEnemy).Update(Time.deltaTime);
        // Opponent items are applied before this frame's touches are read.
        CheckPVPItems();
        PVPTouchHandler();
    }
    public void HideIcon()
    {
        _pvpItemIcon.gameObject.SetActive(false);
    }
    protected void CheckPVPItems()
    {
        if (this._buttonCollection == null)
            return;
        // Once the timer reaches HurryTime, the buttons are disabled on every frame. EnableButtons
        // skips used and empty slots.
        if (MainContent.TimerManager != null &&
            MainContent.TimerManager.CurrentTime <= this.HurryTime)
        {
            _buttonCollection.EnableButtons(false);
        }

        // Polled every frame. Nothing here resets it, so a non-None value reaches the prank
        // handler on each frame it stays set.
        PVPItemBase.ItemType item = Singleton<MatchManager>.instance.CurrentItem;
        if(item != PVPItemBase.ItemType.None)
        {
            Log.Warning("AAA Opponent used item "+ item);
            _prankItemsHandler.OpponentUseItem(item, this);

        }
        
    }

    /// <summary>
    /// Under the colour-blindness effect, a normal match reveals colour for its piece type. The
    /// type of the first matched piece is flagged in IsPieceTypeColoured, and every non-null board
    /// piece of that type gets IsColored. For example, a match of type-T pieces colours every
    /// type-T piece on the board. Special matches reveal nothing.
    /// </summary>
    public virtual void GotMatch(PuzzleSubset match)
    {
        PVPItemBase.ItemType currentEffect = this._prankItemsHandler.GetCurrentEffect();

        if (currentEffect == PVPItemBase.ItemType.ColourBlindness)
        {
            if (match.Type != PuzzleSubset.SubsetType.SpecialMatch)
            {
                PieceBaseBehaviour.PieceType pieceType = match.Subset[0].Type;
                MainContent.PuzzleManager.IsPieceTypeColoured[(int)pieceType] = true;
                for (int i = 0; i < MainContent.PuzzleManager.TotalCol; i++)
                {
                    for (int j = 0; j < MainContent.PuzzleManager.TotalRow; j++)
                    {
                        if (MainContent.PuzzleManager.PiecesMatrix[i, j] != null &&
                            MainContent.PuzzleManager.PiecesMatrix[i, j].Type == pieceType)
                        {
                            MainContent.PuzzleManager.PiecesMatrix[i, j].IsColored = true;
                        }
                    }
                }
            }
        }
    }

    protected void SetUpPvpItems()
    {
        // Resets the list, then blanks and disables every slot before filling slot i from item i.
        // Without a button collection the list stays empty.
        this._pvpItems = new List<PVPItemBase>();

        if (this._buttonCollection != null)
        {
            List<PVPItemBase.ItemType> _currentItems = Singleton<MatchManager>.instance.getCurrentPvpItems();

            this._buttonCollection.EnableButtons(false);
            for (int i = 0; i < this._buttonCollection.Count; i++)
            {
                this._buttonCollection.SetButton(i, PVPItemBase.ItemType.None, false);
            }

            if (_currentItems != null)
            {
                PVPItemBase pvpItem = null;
                for (int i = 0; i < _currentItems.Count; i++)
                {
                    Debug.Log("ITEMS" + _currentItems[i].ToString());
                    this._buttonCollection.SetButton(i, _currentItems[i], false);
                    pvpItem = new PVPItemBase();
                    // GetButton returns null past the last slot, so items beyond the button count
                    // are set up without a button.
                    pvpItem.Setup(this._buttonCollection.GetButton(i), _currentItems[i]);
                    this._pvpItems.Add(pvpItem);
                }
            }
        }
    }
    /// <summary>
    /// The index comes from the clicked button's Index and must be below the number of items set
    /// up.
    /// </summary>
    public void UseItem(int index)
    {
        this._pvpItems[index].UseItem();
    }

    /// <summary>
    /// Single-touch swipe detection. A touch that begins on an object with an IPVPTouchable
    /// component records its start position, then sends Swipe once the drag passes DELTA_DISTANCE
    /// or the finger lifts. For example, a touch at (100, 100) moved to (100, 160) is 60 pixels
    /// away and sends Swipe((0, 60)).
    /// </summary>
    void PVPTouchHandler()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Ray ray = Camera2D.camera.ScreenPointToRay(Input.GetTouch(0).position);
                RaycastHit hit;
                _pvpObjectTouched = Physics.Raycast(ray, out hit) ? hit.collider.gameObject : null;
                if (_pvpObjectTouched != null)
                {
                    // The component is looked up by its type-name string. Objects without it are
                    // dropped, so the later phases ignore them.
                    item = (IPVPTouchable)_pvpObjectTouched.GetComponent("IPVPTouchable");
                    if (item != null)
                    {
                        _TouchFirstPosition = Input.GetTouch(0).position;
                    }
                    else
                    {
                        _pvpObjectTouched = null;
                    }
                }
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved && _pvpObjectTouched != null)
            {
                float distance = Vector2.Distance(_TouchFirstPosition, Input.GetTouch(0).position);

                if (distance > DELTA_DISTANCE)
                {
                    Vector2 direction = GetDirection(_TouchFirstPosition, Input.GetTouch(0).position);
                    item.Swipe(direction);
                    _pvpObjectTouched = null;
                    item = null;
                }
            }
            // A lift sends the swipe whatever its length, so even a short tap produces a small
            // direction vector.
            if (Input.GetTouch(0).phase == TouchPhase.Ended && _pvpObjectTouched != null)
            {
                Vector2 direction = GetDirection(_TouchFirstPosition, Input.GetTouch(0).position);
                item.Swipe(direction);
                _pvpObjectTouched = null;
                item = null;
            }
        }
    }
    /// <summary>
    /// Mouse variant of the gesture. The first held frame only raycasts, the next caches the object
    /// and its start position, and later frames send the swipe once the distance test passes.
    /// </summary>
    void PVPMouseHandler()
    {
        if (Input.GetMouseButton(0))
        {
            if (_pvpObjectTouched != null)
            {
                IPVPTouchable item = (IPVPTouchable)_pvpObjectTouched.GetComponent("IPVPTouchable");
                if (item != null)
                {
                    if (_pvpObjectTouched != _touchedPVPObjectCache)
                    {
                        _touchedPVPObjectCache = _pvpObjectTouched;
                        _TouchFirstPosition = Input.mousePosition;
                    }
                    else
                    {
                        float distance = Vector2.Distance(_TouchFirstPosition, Camera2D.camera.ScreenToWorldPoint(Input.mousePosition));
                        if (distance > DELTA_DISTANCE || Input.GetMouseButtonUp(0))
                        {
                            Vector2 direction = GetDirection(_TouchFirstPosition, Input.mousePosition);
                            item.Swipe(direction);
                            _pvpObjectTouched = null;
                            _touchedPVPObjectCache = null;
                        }
                    }
                }
                else
                {
                    _pvpObjectTouched = null;
                    _touchedPVPObjectCache = null;
                }
            }
            else
            {
                Ray ray = Camera2D.camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                _pvpObjectTouched = Physics.Raycast(ray, out hit) ? hit.collider.gameObject : null;
            }
        }
    }
    Vector2 GetDirection(Vector3 firstPos, Vector3 currentPos)
    {
        // Subtracting the Vector3 values and converting the result to Vector2 drops z.
        Vector2 direction = currentPos - firstPos;
        return direction;
    }
}
