/*
 * Runs the inventory scene: the user's team sits in fixed slots beside a scrollable list of the
 * other owned characters. The user can drag one slot onto another to swap places, drag an
 * inventory item onto a slot to put it in the team, or drag an item onto the blender to recycle it
 * for food. Start waits for the online-ready state before Init, whose coroutine builds the slots
 * and the list and only then sets _initGame, so Update starts polling drag state each frame. Team
 * changes are first shown on screen, then sent to the session manager as a full ordered id list,
 * and the slots refresh from the user profile on success. While the tutorial is unfinished, swaps
 * and recycling update only local state and set TutorialState.FinishStep, and the public Tutorial
 * methods show arrows and enable parts in steps. _isDestroyed makes server callbacks that arrive
 * after OnDestroy return without touching the scene.
 */
using static ServerUtilities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

public class InventoryController : SceneController
{
    /// <summary>
    /// Local y the blender slides up to when shown during a drag; HideRecycleBlender slides it back
    /// to 0.
    /// </summary>
    private const int RECYCLE_FINAL_POSITION = 350;

    /// <summary>
    /// Local y the inventory list is reset to whenever ConfigureList is asked to go to its initial
    /// position.
    /// </summary>
    private const int INVENTORY_LIST_INITIAL_POSITION = -333;

    [SerializeField]
    private Camera _camera;

    #region Creatures

    [SerializeField]
    private GameObject[] _creaturePositions;

    [SerializeField]
    private Transform _teamCreaturePrefab;

    #endregion

    #region Inventory

    [SerializeField]
    private Camera _listCamera;

    [SerializeField]
    private ScrollableList _inventoryScrollableList;

    [SerializeField]
    private GameObject _listGameObject;

    #endregion

    #region Recycle

    [SerializeField]
    protected BlackLayer _blackLayer;

    [SerializeField]
    protected AnimationPlayer _recycleBlender;

    [SerializeField]
    protected UIDraggableCamera _uiDraggableCamera;

    [SerializeField]
    protected ArrowDraggingBehaviour _tutorialArrowDragging;

    #endregion

    #region Tutorial

    [SerializeField]
    protected GameObject _tutorialArrow1;

    [SerializeField]
    protected GameObject _tutorialArrow2;

    #endregion

    /// <summary>
    /// Set once in OnDestroy; the server callbacks in UpdateTeam and
    /// ChangeCharacterFromInventoryToTeam check it so they do not start coroutines or rebuild views
    /// on a destroyed scene.
    /// </summary>
    private bool _isDestroyed = false;

    /// <summary>
    /// Team characters in the enumeration order of characterTeam.Values; index i is bound to slot i
    /// in InitCreatures.
    /// </summary>
    private List<UserCharacter> userTeam;
    /// <summary>
    /// Stays false until InitCoroutine has built the slots and list, so Update never polls drag
    /// state on an empty scene.
    /// </summary>
    private bool _initGame = false;
    /// <summary>
    /// Rows backing the scrollable list, sorted by power; a null entry at index 0 stands for the
    /// broom closet row.
    /// </summary>
    private List<UserCharacter> _inventoryList;

    private AudioClip _audioThingieSlide;
    private Dictionary<string, string> _textStrings;

    /// <summary>
    /// The inventory item currently being dragged, set on drag start by OnInventoryListItemEnable
    /// and cleared by CheckTeamInventorySwap after the drop is handled.
    /// </summary>
    private InventoryItemBehaviour _swappingInventoryItem;

    private List<TeamCreatureBehaviour> _teamCreatures;

    /// <summary>
    /// Number of non-team characters that did not fit into inventorySize, shown by the broom closet
    /// row and popup.
    /// </summary>
    private int _broomClosetCount = 0;

    private AudioClip _blenderSound;

    /// <summary>
    /// Creates an empty slot list so the destroy loop in the first InitCreatures(true) has nothing
    /// to remove.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        _blenderSound = (AudioClip)Resources.Load(ResourcesPath.SfxBlenderLong, typeof(AudioClip));

        _teamCreatures = new List<TeamCreatureBehaviour>();

    }

    private void Start()
    {
        // Init runs once the initialization manager reaches OnlineReady, since it reads the user
        // profile and can clear the badge counter through the session manager.
        Singleton<InitializationManager>.instance.ExecuteOnState(InitializationManager.State.OnlineReady, Init);
    }

    /// <summary>
    /// After init, every frame starts both drag checks as coroutines; each reads the current press
    /// and selection state of the slots or the dragged item.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (_initGame)
        {
            StartCoroutine(CheckTeamSwap());
            StartCoroutine(CheckTeamInventorySwap());
        }
    }

    /// <summary>
    /// Disables the team slots while any popup is open and re-enables them on close; OnDestroy
    /// resets these callbacks.
    /// </summary>
    protected override void _OnEndTransitionIn()
    {
        PopupManager.OpenPopUpCalback = DisableCreatures;
        PopupManager.ClosePopUpCalback = EnableCreatures;
    }

    #region Move creatures

    /// <summary>
    /// For each slot being dragged, it enlarges the slot under the pointer while the drag lasts. On
    /// release it looks for the slot whose touch object is under the pointer and swaps the two
    /// characters on screen. It moves both slots back to their home positions and, after 0.3
    /// seconds, sends the new order through UpdateTeam. A release over no slot just returns the
    /// dragged slot home.
    /// </summary>
    private IEnumerator CheckTeamSwap()
    {
        foreach (TeamCreatureBehaviour teamCreatureBehaviour in _teamCreatures)
        {
            int touchInstanceId = teamCreatureBehaviour.GetInstanceIdPress();
            if (teamCreatureBehaviour.IsSelected && teamCreatureBehaviour.IsSwapping)
            {
                foreach (TeamCreatureBehaviour teamCreature in _teamCreatures)
                {
                    if (teamCreature.TouchObject.GetInstanceID() == touchInstanceId)
                    {
                        // The slot under the pointer is scaled to 1.1 as a drop highlight; all
                        // others are reset to 1.
                        teamCreature.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
                    }
                    else
                    {
                        teamCreature.transform.localScale = new Vector3(1, 1, 1);
                    }
                }
            }

            if (teamCreatureBehaviour.IsSelected == false && teamCreatureBehaviour.IsSwapping)
            {
                // Clearing IsSwapping first means later frames treat the release as handled.
                teamCreatureBehaviour.IsSwapping = false;
                foreach (TeamCreatureBehaviour teamCreature in _teamCreatures)
                {
                    if (teamCreature.TouchObject.GetInstanceID() == touchInstanceId)
                    {
                        Singleton<AudioManager>.instance.PlaySfx(_audioThingieSlide);
                        StartCoroutine(teamCreatureBehaviour.Init(teamCreature.CharacterInstance, false));
                        StartCoroutine(teamCreature.Init(teamCreatureBehaviour.CharacterInstance, false));
                        StartCoroutine(teamCreatureBehaviour.MoveToSpecificPosition(teamCreatureBehaviour.OriginalPosition));
                        StartCoroutine(teamCreature.MoveToSpecificPosition(teamCreature.OriginalPosition));
                        yield return new WaitForSeconds(0.3f);
                        // Init does not replace CharacterInstance, so these ids are still each
                        // slot's original character and UpdateTeam exchanges them in the team
                        // order.
                        UpdateTeam(teamCreatureBehaviour.CharacterInstance.id, teamCreature.CharacterInstance.id);
                        // Ends after the first matching target, so one release causes at most one
                        // swap.
                        yield break;
                    }
                }

                yield return StartCoroutine(teamCreatureBehaviour.GoBackToOriginalPosition());
            }
        }

        yield return 1;
    }

    /// <summary>
    /// Polls the dragged inventory item, if any. During the drag it highlights the slot or the
    /// blender under the pointer. On release it either moves the item into that slot, recycles it,
    /// or sends it back to its row. After a release that is not on the blender, once the tutorial
    /// is done, it hides the blender again.
    /// </summary>
    private IEnumerator CheckTeamInventorySwap()
    {
        if (_swappingInventoryItem != null && _swappingInventoryItem.IsSwapping == true)
        {
            bool isTouchCreature = false;
            bool isTouchRecycle = false;
            int touchInstanceId = _swappingInventoryItem.GetInstanceIdPress();
            TeamCreatureBehaviour teamCreatureSelected = null;

            foreach (TeamCreatureBehaviour teamCreatureBehaviour in _teamCreatures)
            {
                if (teamCreatureBehaviour.TouchObject.GetInstanceID() == touchInstanceId)
                {
                    isTouchCreature = true;
                    teamCreatureSelected = teamCreatureBehaviour;
                    teamCreatureBehaviour.transform.localScale = new Vector3(1.1f, 1.1f, 1);
                }
                else
                {
                    teamCreatureBehaviour.transform.localScale = new Vector3(1, 1, 1);
                }
            }

            // The blender's rest scale is 1.5 by 1.5; widening it to 1.7 marks it as the current
            // drop target.
            if (_recycleBlender.gameObject.GetInstanceID() == touchInstanceId)
            {
                isTouchRecycle = true;
                _recycleBlender.gameObject.transform.localScale = new Vector3(1.7f, 1.5f, 1);
            }
            else
            {
                _recycleBlender.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            }

            if (_swappingInventoryItem.IsSelected == false)
            {
                _swappingInventoryItem.IsSwapping = false;
                // Only the last slot matched in the loop above is kept as teamCreatureSelected,
                // and it is reset to normal scale before the swap starts.
                if (isTouchCreature )
                {
                    if (TutorialState.IsDone == false)
                    {
                        _tutorialArrowDragging.Enable(false);
                    }

                    teamCreatureSelected.transform.localScale = new Vector3(1, 1, 1);
                    Singleton<AudioManager>.instance.PlaySfx(_audioThingieSlide);
                    StartCoroutine(ChangeCharacterFromInventoryToTeam(teamCreatureSelected, _swappingInventoryItem));
                }
                else if (isTouchRecycle)
                {
                    // After the tutorial, recycling asks for confirmation in a popup. During the
                    // tutorial it plays the blend animation at once, labelled with the character's
                    // cost, and no server call is made.
                    if (TutorialState.IsDone)
                    {
                        ShowRecyclePopUp(_swappingInventoryItem.CharacterInstance, _swappingInventoryItem);
                    }
                    else
                    {
                        TutorialState.FinishStep = true;
                        _tutorialArrowDragging.Enable(false);
                        StartCoroutine(recycleAnimation(_swappingInventoryItem.CharacterInstance.cost.ToString()));
                    }
                }
                else
                {
                    yield return StartCoroutine(_swappingInventoryItem.GoBackToOriginalPosition());
                }

                // A recycle drop leaves the blender up, because the popup's cancel action or
                // recycleAnimation hides it later.
                if (isTouchRecycle == false && TutorialState.IsDone)
                {
                    yield return StartCoroutine(HideRecycleBlender());
                }

                // Cleared only after a release, so the same item keeps being polled until the user
                // lets go.
                _swappingInventoryItem = null;
            }
        }
    }

    #endregion

    public void Init()
    {

        _audioThingieSlide = (AudioClip)Resources.Load(ResourcesPath.SfxThingieSlide, typeof(AudioClip));
        _audioThingieSlide = (AudioClip)Resources.Load(ResourcesPath.SfxThingieSlide, typeof(AudioClip));

        // The badge counter is cleared only when the profile reports new creatures.
        if (Singleton<UserProfileManager>.instance.NewCreaturesCount > 0)
        {
            Singleton<SessionManager>.instance.ClearBadgeCounter();
        }
        StartCoroutine(InitCoroutine());
    }

    private void OnLocalize()
    {
        _textStrings["ui_quit"] = Singleton<LocalizationManager>.instance.Get("ui_quit");
        _textStrings["ui_home_really_quit"] = Singleton<LocalizationManager>.instance.Get("ui_home_really_quit");
    }

    /// <summary>
    /// The order matters: slots are built and their assets loaded before the list is configured and
    /// the slots are enabled. The transition is released only after that, and _initGame is set
    /// last.
    /// </summary>
    private IEnumerator InitCoroutine()
    {
        _tutorialArrow1.SetActive(false);
        _tutorialArrow2.SetActive(false);

        // Created before OnLocalize, which writes into it.
        _textStrings = new Dictionary<string, string>();

        OnLocalize();
        yield return StartCoroutine(InitCreatures(true));
        ConfigureList();

        foreach (TeamCreatureBehaviour teamCreatureBehaviour in _teamCreatures)
        {
            // During the tutorial the slots stay disabled until a tutorial step enables a specific
            // one.
            teamCreatureBehaviour.Enable(TutorialState.IsDone);
        }

        if (TutorialState.IsDone == false)
        {
            ///DO NOT BLOCK INPUTS HERE SINCE IT IS A SCROLLABLEVIEW JUST BLOCK OUTSIDE LISTS
            ScrollableList.BlockCurrentLists();
        }

        SceneTransitionManager.readyToTransitionIn = true;
        LoadingPopupManager.HideSceneTransitionPopUp();

        _initGame = true;
    }

    #region Team

    /// <summary>
    /// With updateCreatures true it destroys all slots and builds one per entry of
    /// _creaturePositions, copying each placeholder's parent, position and scale. It binds slot i
    /// to userTeam[i], so the team needs at least as many members as positions. It then waits frame
    /// by frame until every slot's creature asset is ready. With false it only rebinds the existing
    /// slots to the refreshed team, in the same index order.
    /// </summary>
    private IEnumerator InitCreatures(bool updateCreatures = true)
    {
        GetUserTeamList();

        if (updateCreatures == true)
        {
            foreach (TeamCreatureBehaviour teamCreature in _teamCreatures)
            {
                Destroy(teamCreature.gameObject);
            }

            _teamCreatures = new List<TeamCreatureBehaviour>();

            for (int i = 0; i < _creaturePositions.Length; i++)
            {
                var row = Instantiate(_teamCreaturePrefab) as Transform;
                row.parent = _creaturePositions[i].transform.parent;
                row.localPosition = _creaturePositions[i].transform.localPosition;
                row.localScale = _creaturePositions[i].gameObject.transform.localScale;
                TeamCreatureBehaviour teamCreatureBehaviour = row.GetComponent<TeamCreatureBehaviour>();
                // Init is started but not awaited; the AssetReady loop below is what waits for the
                // slots to finish loading.
                StartCoroutine(teamCreatureBehaviour.Init(userTeam[i], true));
                teamCreatureBehaviour.CharacterInstance = userTeam[i];
                teamCreatureBehaviour.BattlePosition = i;
                teamCreatureBehaviour.BallonPressCallback = DisableCreatures;
                teamCreatureBehaviour.PopUpCallback = EnableCreatures;
                _teamCreatures.Add(teamCreatureBehaviour);
            }

            for (int i = 0; i < _teamCreatures.Count; i++)
            {
                while (!_teamCreatures[i].Creature.AssetReady)
                {
                    yield return 0;
                }
            }
        }
        else
        {
            for (int i = 0; i < _teamCreatures.Count; i++)
            {
                _teamCreatures[i].CharacterInstance = userTeam[i];
            }
        }

        yield return 1;
    }

    /// <summary>
    /// Rebuilds userTeam from the profile each call, so the slots follow the latest team after a
    /// server update.
    /// </summary>
    private void GetUserTeamList()
    {
        userTeam = new List<UserCharacter>();
        foreach (UserCharacter user in Singleton<UserProfileManager>.instance.UserProfile.characterTeam.Values)
        {
            userTeam.Add(user);
        }
    }

    #endregion

    #region List

    /// <summary>
    /// Builds the list from inventory characters that are not in the team. It keeps at most
    /// inventorySize of them, in dictionary enumeration order, and counts the rest into
    /// _broomClosetCount. Sorting by power happens afterwards. Example: inventorySize 3 and 5
    /// non-team characters give 3 rows plus a leading null row, with _broomClosetCount 2.
    /// </summary>
    private void ConfigureList(bool goToInitialPosition = true)
    {
        bool broomClosetExists = false;

        // Reset on every call so the count does not build up over repeated rebuilds.
        _broomClosetCount = 0;

        _inventoryList = new List<UserCharacter>();
        foreach (UserCharacter user in Singleton<UserProfileManager>.instance.UserProfile.characterInventory.Values)
        {
            if (!Singleton<UserProfileManager>.instance.UserProfile.characterTeam.ContainsKey(user.id))
            {
                if (_inventoryList.Count < Singleton<UserProfileManager>.instance.UserProfile.inventorySize)
                {
                    _inventoryList.Add(user);
                }
                else
                {
                    _broomClosetCount++;
                    broomClosetExists = true;
                }
            }
        }

        _inventoryList = _inventoryList.OrderByDescending(orderByPower => orderByPower.power).ToList();

        //Add broom click if needed
        if (broomClosetExists == true)
        {
            // The null goes in after sorting so the broom closet row always stays first.
            _inventoryList.Insert(0, null);
        }

        _inventoryScrollableList.SetconfigureInstance(ConfigureInventoryItemInstance);
        // ReloadData asks ConfigureInventoryItemInstance to fill each visible row by index into
        // _inventoryList.
        _inventoryScrollableList.ReloadData(_inventoryList.Count);

        if (goToInitialPosition == true)
        {
            // Refreshes after a popup pass false here so the scroll position is kept.
            _inventoryScrollableList.gameObject.transform.localPosition = new Vector3(0, INVENTORY_LIST_INITIAL_POSITION, 0);
        }
    }

    /// <summary>
    /// Row callback from the scrollable list: it resets the reused row, then wires it either as the
    /// broom closet button (null entry) or as a draggable character item. The drag camera is set on
    /// the button that receives touches, so touching a row can still scroll the list.
    /// </summary>
    private void ConfigureInventoryItemInstance(Transform row, int i)
    {
        InventoryItemBehaviour itembehaviour = row.GetComponent<InventoryItemBehaviour>();
        itembehaviour.SceneCamera = _camera;
        itembehaviour.ViewCamera = _listCamera;
        itembehaviour.Reset();

        if(_inventoryList[i] == null)
        {
            itembehaviour.BroomClosetButton.viewCamera = _listCamera;
            itembehaviour.BroomClosetButton.ButtonPressedEvent += BroomClosetClick;
            UIDragCamera dragcamera = itembehaviour.BroomClosetButton.GetComponent<UIDragCamera>();
            dragcamera.draggableCamera = _uiDraggableCamera;

            // A null character with the broom closet flag and the overflow count makes the row
            // show the closet.
            StartCoroutine(itembehaviour.Init(null, true, _broomClosetCount));
        }
        else
        {
            itembehaviour.CharacterInstance = _inventoryList[i];
            UIDragCamera dragcamera = itembehaviour.SelectButton.GetComponent<UIDragCamera>();
            dragcamera.draggableCamera = _uiDraggableCamera;

            // The button uses the list camera for hit testing because rows are rendered by the
            // list camera.
            itembehaviour.SelectButton.viewCamera = _listCamera;
            //Used in Click Callback
            itembehaviour.SelectButton.Id = _inventoryList[i].id;

            {
                itembehaviour.SelectButton.ButtonPressedEvent += InventoryItemClick;
                // These callbacks mark the start and end of a drag of this row; see
                // OnInventoryListItemEnable and OnInventoryListItemDisable.
                itembehaviour.InventoryItemEnableCallback = OnInventoryListItemEnable;
                itembehaviour.InventoryItemDisableCallback = OnInventoryListItemDisable;
                StartCoroutine(itembehaviour.Init(_inventoryList[i], false, 0));
            }
        }
    }

    /// <summary>
    /// Looks the character up again by the button Id set in ConfigureInventoryItemInstance and
    /// opens its detail popup, tagged as coming from the inventory.
    /// </summary>
    private void InventoryItemClick(tk2dButton source)
    {
        UserCharacter userCharacter = Singleton<UserProfileManager>.instance.UserProfile.characterInventory[source.Id];
        PopupManager.ShowPopup(PopupDataModel.GachaResult(true, userCharacter.characterDM.id, userCharacter.id, GachaResultPopUpController.SetByScene.Inventory), SceneTransitionManager.Scene.GachaResultPopUpScene);
    }

    private void BroomClosetClick(tk2dButton source)
    {
        PopupManager.ShowPopup(PopupDataModel.Ok(Singleton<LocalizationManager>.instance.Get("ui_broom_closet_title"), Singleton<LocalizationManager>.instance.Get("ui_broom_closet_description", _broomClosetCount.ToString())));
    }

    #endregion

    /// <summary>
    /// Enabling lifts every team slot, the blender and the optional dragged item above the dark
    /// layer so only valid drop targets stay lit; disabling restores those objects and hides the
    /// layer.
    /// </summary>
    private void EnableBlackLayer(bool enable, GameObject item = null)
    {
        if (enable)
        {
            List<GameObject> listOfObjects = new List<GameObject>();
            for (int i = 0; i < _teamCreatures.Count; i++)
            {
                listOfObjects.Add(_teamCreatures[i].gameObject);
            }

            listOfObjects.Add(_recycleBlender.gameObject);

            if (item != null)
            {
                listOfObjects.Add(item);
            }

            _blackLayer.AddObjectsOverLayer(listOfObjects);
            StartCoroutine(_blackLayer.ShowLayerCoroutine());
        }
        else
        {
            _blackLayer.RestoreObjects();
            StartCoroutine(_blackLayer.HideLayerCoroutine());
        }
    }

    /// <summary>
    /// On drag start it stores the item for CheckTeamInventorySwap to poll. After the tutorial,
    /// every other row is moved to the scene camera, list scrolling is blocked, drop targets are
    /// lit and the blender slides in. During the tutorial only the item's local z is set to -50,
    /// and x and y are kept.
    /// </summary>
    private void OnInventoryListItemEnable(GameObject item)
    {
        _swappingInventoryItem = item.GetComponent<InventoryItemBehaviour>();
        if (TutorialState.IsDone)
        {
            foreach (Transform inventoryItem in _inventoryScrollableList.GetRowInstances())
            {
                InventoryItemBehaviour inventoryItemBehaviour = inventoryItem.GetComponent<InventoryItemBehaviour>();
                if (inventoryItemBehaviour != _swappingInventoryItem)
                {
                    inventoryItemBehaviour.ChangeToSceneCamera();
                }
            }

            ScrollableList.BlockCurrentLists();
            EnableBlackLayer(true, item);
            StartCoroutine(ShowRecycleBlender());
        }
        else
        {
            _swappingInventoryItem.gameObject.transform.localPosition = new Vector3(_swappingInventoryItem.gameObject.transform.localPosition.x, _swappingInventoryItem.gameObject.transform.localPosition.y, -50f);
        }
    }

    /// <summary>
    /// Undoes the drag-start changes, but only after the tutorial, the same condition under which
    /// OnInventoryListItemEnable applied them.
    /// </summary>
    private void OnInventoryListItemDisable()
    {
        if (TutorialState.IsDone)
        {
            foreach (Transform inventoryItem in _inventoryScrollableList.GetRowInstances())
            {
                InventoryItemBehaviour inventoryItemBehaviour = inventoryItem.GetComponent<InventoryItemBehaviour>();
                if (inventoryItemBehaviour != _swappingInventoryItem)
                {
                    inventoryItemBehaviour.GoBackToListCamera();
                }
            }

            ScrollableList.StopBlockingCurrentLists();
            EnableBlackLayer(false, null);
        }
    }

    #region Tutorial

    /// <summary>
    /// Tutorial step for dragging the first list row onto slot 5, which needs at least six slots.
    /// The row's position is taken to screen space with the list camera and back to world space
    /// with the scene camera, so the arrow start and end share one space. Both ends are shifted 150
    /// units right.
    /// </summary>
    public void TutorialShowSwapArrow()
    {
        ScrollableList.StopBlockingCurrentLists();
        _teamCreatures[5].EnableCreatureCollider(true);
        // An empty message name stops the slot's button from sending its usual message while the
        // tutorial swap is running.
        _teamCreatures[5].CreatureButton.messageName = string.Empty;

        // Row 0 is the highest-power character, because no broom closet row comes first during the
        // tutorial unless the inventory overflows.
        Transform tutorialFixedInventoryItem =_inventoryScrollableList.GetSpecificRowInstance(0);
        Vector3 inventoryItemPosition = _camera.ScreenToWorldPoint(_inventoryScrollableList.camera.WorldToScreenPoint(tutorialFixedInventoryItem.position)) + new Vector3(150f, 0, 0);
        Vector3 swapCreaturePosition = _creaturePositions[5].transform.position + new Vector3(150f, 0, 0);

        EnableBlackLayer(true);
        _tutorialArrowDragging.Init(inventoryItemPosition, swapCreaturePosition); 
    }

    /// <summary>
    /// Locks the list again and the swap slot's collider after the tutorial swap, then lets the
    /// tutorial continue.
    /// </summary>
    public void TutorialDoSwap()
    {
        ScrollableList.BlockCurrentLists();
        _teamCreatures[5].EnableCreatureCollider(false);
        TutorialState.FinishStep = true;
    }

    /// <summary>
    /// Same camera mapping as the swap arrow, with a 120-unit right shift, pointing from row 0 to
    /// the blender, which is slid into view first.
    /// </summary>
    public void TutorialShowRecycleArrow()
    {
        StartCoroutine(ShowRecycleBlender());
        ScrollableList.StopBlockingCurrentLists();
        Transform tutorialFixedInventoryItem = _inventoryScrollableList.GetSpecificRowInstance(0);

        Vector3 inventoryItemPosition = _camera.ScreenToWorldPoint(_inventoryScrollableList.camera.WorldToScreenPoint(tutorialFixedInventoryItem.position)) + new Vector3(120f, 0, 0);
        Vector3 recyclePosition = _recycleBlender.gameObject.transform.position + new Vector3(120f, 0, 0);
        _tutorialArrowDragging.Init(inventoryItemPosition, recyclePosition);
    }

    public void TutorialDoRecycle()
    {
        ScrollableList.BlockCurrentLists();
    }

    /// <summary>
    /// Enables only slot 0 and hooks its creature button to show the second arrow and advance the
    /// step. Balloon button 0 is disabled and balloon button 3 advances the step, so only that path
    /// moves the tutorial on.
    /// </summary>
    public void TutorialEnableFeedCreature()
    {
        Vector3 feedButtonPosition = _teamCreatures[0].gameObject.transform.position + new Vector3(-50f, 0, 0);
        _tutorialArrow1.SetActive(true);

        Singleton<ButtonManager>.instance.LongPressEnable = true;

        _teamCreatures[0].Enable(true);
        _teamCreatures[0].CreatureButton.ButtonPressedEvent += TutorialAdvanceStep;
        _teamCreatures[0].CreatureButton.ButtonPressedEvent += TutorialPressCreature;
        _teamCreatures[0].BalloonButton.Tkd2Button(0).Enabled(false);
        _teamCreatures[0].BalloonButton.Tkd2Button(3).ButtonPressedEvent += TutorialAdvanceStep;
    }

    /// <summary>
    /// After the creature is pressed, the slot is disabled again and the second arrow guides the
    /// user to its balloon button.
    /// </summary>
    private void TutorialPressCreature(tk2dButton source)
    {
        _tutorialArrow2.SetActive(true);
        _teamCreatures[0].Enable(false);
    }

    /// <summary>
    /// Shared by the creature button and balloon button 3; each press hides both arrows and
    /// finishes the current step.
    /// </summary>
    private void TutorialAdvanceStep(tk2dButton source)
    {
        _tutorialArrow1.SetActive(false);
        _tutorialArrow2.SetActive(false);
        TutorialState.FinishStep = true;
    }

    public void TutorialRemoveBlackLayer()
    {
        EnableBlackLayer(false);
    }

    #endregion

    #region Team

    /// <summary>
    /// Sends the full team in characterTeam enumeration order with the two ids exchanged, keeping
    /// each position's owner id. Example: team [A, B, C] swapping A and C sends [C, B, A]. On error
    /// it leaves through OnBackButton; on success it rebinds the slots without rebuilding them.
    /// </summary>
    private void UpdateTeam(string characterId1, string characterId2)
    {
        int teamSize = Singleton<UserProfileManager>.instance.UserProfile.characterTeam.Count;
        string[] characterIDs = new string[teamSize];
        string[] ownerIDs = new string[teamSize];

        var count = 0;

        foreach (UserCharacter userCharacter in Singleton<UserProfileManager>.instance.UserProfile.characterTeam.Values)
        {
            string userCharacterId = userCharacter.id;

            if (userCharacterId == characterId1)
                userCharacterId = characterId2;
            else if (userCharacterId == characterId2)
                userCharacterId = characterId1;

            characterIDs[count] = userCharacterId;
            ownerIDs[count] = userCharacter.userId;
            count++;
        }

        Singleton<SessionManager>.instance.UpdateTeam(characterIDs, ownerIDs, delegate(BaseResponse resp)
        {

            if (_isDestroyed == true)
            {
                return;
            }

            if (resp.error != null)
            {
                OnBackButton();
            }
            else
            {
                StartCoroutine(InitCreatures(false));
            }
        });
    }

    /// <summary>
    /// Moves an inventory character into a team slot. After the tutorial it sends the team order
    /// with the slot's character replaced, then rebuilds the list from the profile so the displaced
    /// character shows up there. During the tutorial it edits _inventoryList locally and re-enables
    /// the item in the list.
    /// </summary>
    private IEnumerator ChangeCharacterFromInventoryToTeam(TeamCreatureBehaviour teamCreature, InventoryItemBehaviour swappingItem)
    {
        // The slot and the list item show each other's character; the item's init is awaited
        // before the ids are read below.
        StartCoroutine(teamCreature.Init(swappingItem.CharacterInstance, false));
        yield return StartCoroutine(swappingItem.Init(teamCreature.CharacterInstance, false, 0));
        yield return StartCoroutine(swappingItem.GoBackToOriginalPosition());

        // Init shows a character but keeps CharacterInstance, so teamCharacterId is still the
        // slot's character and inventoryCharacterId the one that came from the inventory.
        string teamCharacterId = teamCreature.CharacterInstance.id;
        string inventoryCharacterId = swappingItem.CharacterInstance.id;

        if (TutorialState.IsDone)
        {
            int teamSize = Singleton<UserProfileManager>.instance.UserProfile.characterTeam.Count;
            string[] characterIDs = new string[teamSize];
            string[] ownerIDs = new string[teamSize];

            int count = 0;
            foreach (UserCharacter userCharacter in Singleton<UserProfileManager>.instance.UserProfile.characterTeam.Values)
            {
                // Only the position holding the slot's character changes. Example: team [A, B, C],
                // dropping X onto B's slot sends [A, X, C].
                characterIDs[count] = userCharacter.id == teamCharacterId ? inventoryCharacterId : userCharacter.id;
                ownerIDs[count] = userCharacter.userId;
                count++;
            }

            Singleton<SessionManager>.instance.UpdateTeam(characterIDs, ownerIDs, delegate(BaseResponse resp)
            {
                if (_isDestroyed == true)
                {
                    return;
                }
                if (resp.error != null)
                {
                    OnBackButton();
                }
                else
                {
                    StartCoroutine(InitCreatures(false));
                    ConfigureList();
                }
            });
        }
        else
        {
            //We dont want to get the information from the server so we need to modify the list
            _inventoryList.Remove(swappingItem.CharacterInstance);
            // The displaced team character takes the list entry in place of the one moved into the
            // team; the list is not re-sorted here.
            _inventoryList.Add(teamCreature.CharacterInstance);

            // The item was moved to the scene camera while dragged; pointing both cameras back at
            // the list camera returns it to the list view.
            swappingItem.ViewCamera = _listCamera;
            swappingItem.ListCamera = _listCamera;
            swappingItem.Enable = true;
            TutorialState.FinishStep = true;
        }
    }

    #endregion

    #region Recycle

    /// <summary>
    /// Tweens the blender's local y to RECYCLE_FINAL_POSITION over 0.2 seconds and yields one frame
    /// at a time until the sequence's OnComplete sets finish, so callers can wait for the slide to
    /// end.
    /// </summary>
    private IEnumerator ShowRecycleBlender()
    {
        bool finish = false;

        Vector3 newPosition = new Vector3(_recycleBlender.transform.localPosition.x, RECYCLE_FINAL_POSITION, _recycleBlender.transform.localPosition.z);


        Sequence _seq = new Sequence(new SequenceParms()
                           .OnComplete(() =>
                           {
                               finish = true;
                           })
                           );
        _seq.Append(HOTween.To(_recycleBlender.transform, 0.2f, new TweenParms().Prop("localPosition", newPosition).Ease(EaseType.EaseInExpo)));
        _seq.Play();

        while (!finish)
        {
            yield return 0;
        }

        yield return 1;
    }

    /// <summary>
    /// Slides the blender back to local y 0 over 0.2 seconds. On completion it restarts the
    /// "01_empty" animation, so the blender is reset after a recycle.
    /// </summary>
    private IEnumerator HideRecycleBlender()
    {
        bool finish = false;

        Vector3 newPosition = new Vector3(_recycleBlender.transform.localPosition.x, 0, _recycleBlender.transform.localPosition.z);
        Sequence _seq = new Sequence(new SequenceParms()
                           .OnComplete(() =>
                               {
                                   finish = true;
                                   StartCoroutine(_recycleBlender.PlayAnimationCoroutine("01_empty"));
                               })
                           );
        _seq.Append(HOTween.To(_recycleBlender.transform, 0.2f, new TweenParms().Prop("localPosition", newPosition).Ease(EaseType.EaseInExpo)));
        _seq.Play();

        while (!finish)
        {
            yield return 0;
        }

        yield return 1;
    }

    /// <summary>
    /// Popup-open and balloon-press callback: closes any open balloon and disables every slot, only
    /// after the tutorial.
    /// </summary>
    private void DisableCreatures()
    {
        if (TutorialState.IsDone)
        {
            Log.Warning("DisableCreatures");
            BalloonButtonsBehaviour.CloseActiveComponent();
            foreach (TeamCreatureBehaviour teamCreatureBehaviour in _teamCreatures)
            {
                teamCreatureBehaviour.Enable(false);
            }
        }
    }

    /// <summary>
    /// Popup-close callback: re-enables the slots, rebinds them to the current profile team and
    /// refreshes the list without moving its scroll position, only after the tutorial.
    /// </summary>
    private void EnableCreatures()
    {
        if (TutorialState.IsDone)
        {
            Log.Warning("EnableCreatures");
            foreach (TeamCreatureBehaviour teamCreatureBehaviour in _teamCreatures)
            {
                teamCreatureBehaviour.Enable(TutorialState.IsDone);
            }
            StartCoroutine(InitCreatures(false));
            ConfigureList(false);
        }
    }

    #endregion

    #region topBarButtons

    private void OverlayButton()
    {
        BalloonButtonsBehaviour.CloseActiveComponent();
    }

    private void AchievementButton()
    {
        PopupManager.ShowPopup(PopupDataModel.Achievement(null), SceneTransitionManager.Scene.AchievementPopUpScene);
    }

    private void MobageButton()
    {
        StartCoroutine(MobageCoroutine());
    }

    /// <summary>
    /// Blocks input for 0.4 seconds before opening the community UI, then unblocks input.
    /// </summary>
    private IEnumerator MobageCoroutine()
    {
        UIBlocker.StartBlockingInput();
        yield return new WaitForSeconds(0.4f);
        Ixdalor.SocialService.showCommunityUI();
        UIBlocker.StopBlockingInput();
    }

    #endregion

    /// <summary>
    /// Ends the drag state first so the dark layer and list blocking are undone while the popup is
    /// open. The shown reward is power * recycleGrowthPerPower + recycleBaseReturn; for example,
    /// power 10, growth 5 and base 20 give 70. Cancelling sends the item back and hides the
    /// blender.
    /// </summary>
    private void ShowRecyclePopUp(UserCharacter userCharacter, InventoryItemBehaviour swappingInventoryItem)
    {
        OnInventoryListItemDisable();

        PopupManager.ShowPopup(PopupDataModel.Recycle(userCharacter.id, userCharacter.power * CacheManager.constantsDM.recycleGrowthPerPower + CacheManager.constantsDM.recycleBaseReturn, RecycleCallback, () =>
            {
                StartCoroutine(swappingInventoryItem.GoBackToOriginalPosition());
                StartCoroutine(HideRecycleBlender());
            }), SceneTransitionManager.Scene.RecyclePopupScene);
    }

    /// <summary>
    /// Confirm action of the recycle popup. It disables the slots, asks the server to sell the
    /// character and re-enables the slots on error. On success it applies the returned removals and
    /// food, then plays the recycle animation.
    /// </summary>
    private void RecycleCallback(string creatureId)
    {
        DisableCreatures();
        Singleton<SessionManager>.instance.PurchaseSellCharacter(creatureId, delegate(PurchaseResponse resp)
        {

            if (resp.error != null)
            {
                EnableCreatures();
            }
            else
            {
                int foodReward = 0;
                int coinsReward = 0;
                // If the response holds several update entries, the last one enumerated sets the
                // rewards.
                foreach (string key in resp.Update.Keys)
                {
                    foodReward = resp.Update[key].Foodresouces;
                    coinsReward = resp.Update[key].Moneyresouces;
                }

                // Removing the character from the profile is what keeps it out of the list when
                // ConfigureList rebuilds it at the end of recycleAnimation.
                foreach (string key in resp.Remove.Keys)
                {
                    Singleton<UserProfileManager>.instance.UserProfile.characterInventory.Remove(resp.Remove[key].instanceId);
                }

                Singleton<UserProfileManager>.instance.UpdateFoodCount(foodReward);
                StartCoroutine(recycleAnimation(foodReward.ToString()));
            }
        });
    }

    /// <summary>
    /// Blocks input for the whole sequence and clears the list rows. The blender rises to local y
    /// 640 over 0.4 seconds, then it plays the looping blend animation and sound. After 2.6 seconds
    /// it plays the full animation and slides back down. After the tutorial it flies the food to
    /// the top bar if the menu exists, then rebuilds the list and slots; during the tutorial it
    /// finishes the step instead.
    /// </summary>
    private IEnumerator recycleAnimation(string foodAmount)
    {
        UIBlocker.StartBlockingInput();

        // The list stays empty during the tutorial, because ConfigureList is called again here
        // only after the tutorial.
        _inventoryScrollableList.ReloadData(0);

        bool moveReady = false;

        Sequence _seq = new Sequence(new SequenceParms()
                           .OnComplete(() =>
                           {
                               moveReady = true;
                           })
                           );

        Vector3 newPosition = new Vector3(_recycleBlender.transform.localPosition.x, 640f, _recycleBlender.transform.localPosition.z);

        _seq.Append(HOTween.To(_recycleBlender.transform, 0.4f, new TweenParms().Prop("localPosition", newPosition).Ease(EaseType.EaseInExpo)));
        _seq.Play();

        while (!moveReady)
        {
            yield return 0;
        }

        _recycleBlender.PlayAnimation("02_blend",true);

        Singleton<AudioManager>.instance.PlaySfx(_blenderSound);

        yield return new WaitForSeconds(2.6f);

        yield return StartCoroutine(_recycleBlender.PlayAnimationCoroutine("03_full"));
        
        yield return StartCoroutine(HideRecycleBlender());

        if (TutorialState.IsDone)
        {
            if(BasicMenuController.Instantiated)
            {
                yield return StartCoroutine(BasicMenuController.instance.AddResource(_camera.WorldToScreenPoint(_recycleBlender.gameObject.transform.position), ShopDataModel.ShopItemType.Food,int.MaxValue, true));
            }
            ConfigureList();
            EnableCreatures();
        }

        if (TutorialState.IsDone == false)
        {
            TutorialState.FinishStep = true;
        }

        UIBlocker.StopBlockingInput();
    }

    /// <summary>
    /// Runs its cleanup once: it drops the popup callbacks set in _OnEndTransitionIn, destroys the
    /// list object and sets _isDestroyed so pending server callbacks return early.
    /// </summary>
    private void OnDestroy()
    {
        if (!_isDestroyed)
        {
            PopupManager.ResetCallbacks();
            Destroy(_listGameObject);
            _isDestroyed = true;
        }
    }

}
