/*
 * Runs the map scene. Once online initialisation is ready it reads the current map from the user
 * profile, loads that map's prefab and walks a fixed chain of coroutines: managers, borders, level
 * nodes, camera position, friend avatars, tutorial, level animations, pending rewards and finally
 * input. Later steps read the managers found in InstantiateManagers, so the chain order matters.
 * Level touch is gated by a counter shared by the popup open and close callbacks, and selections
 * from MapLevelInteraction come back through CheckLevelSelected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class MapController : SceneController
{
	[SerializeField]
	private tk2dCamera Tk2dCamera;
	[SerializeField]
	private MapProxy visualMap;
	[SerializeField]
	private MapLevelInteraction _levelInteraction;
	private MapManager _mapManager;
	private LevelManager _levelManager;

	private VisualMapBehaviour _visualMapInstance;

	private TKPanRecognizer _pan;

	private int _blockMapCounter = 0;
	private Camera TouchCamera;
	private int loadingPopupId;
	private bool _isDestroyed;
	private bool _isFriendsCallDone;

	[SerializeField]
	private BlackLayer _blackLayer;
	private BlackLayer _blayerInstance;
	[SerializeField]
	private GameObject _tutorialArrow;
	private GameObject _arrowInstance;


	/// <summary>
	/// Maps a level id to the friends on that level; CallFriendsList fills it and
	/// HandleFriendsAvatar reads it.
	/// </summary>
	public Dictionary<string, ServerUtilities.LevelFriendsDM> _friendsListCache;
	

	private string _MapId;
	private int _BundleId;
	private bool _isFirstTimeMap;

	private BasicMenuController basicMenu;

	public override void Awake()
	{
		SceneTransitionManager.ClearHistory();
		base.Awake();
		TouchCamera = Tk2dCamera.camera;
		_levelInteraction.TouchCamera = TouchCamera;
	}

	void Start()
	{
		basicMenu = (BasicMenuController)FindObjectOfType(typeof(BasicMenuController));
		basicMenu.EnableButtonsCollider(false);
		// Init waits until initialisation reaches OnlineReady, because SetSceneData reads the user
		// profile and match state.
		InitializationManager.instance.ExecuteOnState(InitializationManager.State.OnlineReady, delegate()
		{
			Init();
		});
		
	}

	protected override void _OnEndTransitionIn()
	{
		// Opening a popup calls SetTouchOFF and closing one calls SetTouchON, which keeps level
		// touches tied to popups.
		PopupManager.OpenPopUpCalback = SetTouchOFF;
		PopupManager.ClosePopUpCalback = SetTouchON;
	}

	public override void OnBackButton ()
	{
		// Back closes the menu slider if it is up; the scene's normal back handling runs only
		// otherwise.
		if(basicMenu.SliderState == BasicMenuController.PopUpState.Up)
		{
			basicMenu.ShowHidePopUp();
		}
		else
		{
			base.OnBackButton ();
		}
	}
	
	void Init()
	{
		SetSceneData();
	}

	void OnLocalize()
	{
	}

	/*--------------------------
	 * SetSceneData:
	 * IN - No params
	 * OUT - No Return
	 * DESC - Grab the info from the singleton store
	---------------------------*/
	void SetSceneData()
	{
		OnLocalize();

		_BundleId = UserProfileManager.instance.UserProfile.mapHistory[UserProfileManager.instance.UserProfile.mapLevelState.mapId].mapDM.bundleId;
		_MapId = UserProfileManager.instance.UserProfile.mapHistory[UserProfileManager.instance.UserProfile.mapLevelState.mapId].id;
		_isFirstTimeMap = UserProfileManager.instance.UserProfile.mapLevelState.isMapFirstUnlock;

		// A map chosen in MatchManager overrides the profile's map, except on the map's first
		// unlock, when the profile's map is kept.
		if (MatchManager.instance.SelectedMapID != string.Empty && 
		    MatchManager.instance.SelectedMapID != null && !_isFirstTimeMap)
		{
			_MapId = MatchManager.instance.SelectedMapID;
		}

		NarrativeManager.instance.CheckTrigger(NarrativeDataModel.Trigger.FIRST_ENTER_MAP, _MapId);

		StartCoroutine(CoroutineSequences());
	}

	private IEnumerator CoroutineSequences()
	{
		//load the correct map to instantiate
		yield return StartCoroutine(visualMap.ChangeAssetCoroutine("Map_" + _MapId + ".prefab", _BundleId));

		yield return StartCoroutine(InstantiateManagers());
		yield return StartCoroutine(SetBorders());
		yield return StartCoroutine(GetLevelsData());
		yield return StartCoroutine(PrepareAnimationsStates());
		yield return StartCoroutine(SetMapFirstPos());
		if (TutorialState.IsDone)
		{
			// The friends request starts without being awaited, so loading continues while it
			// runs; during the tutorial it is not made at all.
			StartCoroutine(CallFriendsList(0));
		}
		yield return StartCoroutine(InitUI());
		if (!TutorialState.IsDone && TutorialState.CurrentStep == TutorialState.Step.LandilandIntro)
		{
			// This is also not awaited, so the tutorial intro runs alongside the level animations
			// and rewards below.
			StartCoroutine(InitTutorialSequence());
		}
		yield return StartCoroutine(HandleAnimationSequence());
		yield return StartCoroutine(PauseAndShowInfo());
		yield return StartCoroutine(EnableUIInteraction());
		yield return StartCoroutine(InitializeGame());

		// After a finished match that was not head-to-head and earned food, the food reward flies
		// from the last played level's screen position before a new match is started.
		if (TutorialState.IsDone && MatchManager.instance.matchRoundResult != null &&
		    MatchManager.instance.MatchVersusType != MatchManager.PVPMatchType.HeadToHead && 
		    MatchManager.instance.matchRoundResult.playerTotalFood > 0)
		{
			if (BasicMenuController.Instantiated && _levelManager.LastPlayedLevel != null)
			{
				yield return StartCoroutine(BasicMenuController.instance.AddResource(
					Tk2dCamera.camera.WorldToScreenPoint(_levelManager.LastPlayedLevel.transform.position), 
					ShopDataModel.ShopItemType.Food, int.MaxValue, true));
			}
			MatchManager.instance.StartNewMatch();
		}
	}
	
	private IEnumerator InstantiateManagers()
	{
		_visualMapInstance = (VisualMapBehaviour)FindObjectOfType(typeof(VisualMapBehaviour));
		_mapManager = visualMap.GetComponent<MapManager>();
		_levelManager = visualMap.GetComponent<LevelManager>();
		yield return 1;
	}



	private IEnumerator SetBorders()
	{
		if(_visualMapInstance != null)
		{
			_visualMapInstance.SetBordersSize();
			_visualMapInstance.InitializeBorders(_mapManager);
			yield return 1;
		}
	}

	private IEnumerator GetLevelsData()
	{
		VisualLevelBehaviour[] AllLevels = _visualMapInstance.GetLevelsArray();
		
		// load level manager infos 
		_levelManager.Init(_MapId);
		_levelManager.SetFirstLevel(_visualMapInstance.GetStartLevel());
		
		// pass the Camera to LevelManager
		_levelManager.ViewCamera = Tk2dCamera.camera;

		_levelManager.UISpriteCollection = _visualMapInstance.GetRewardCollection();

		int Acount = 0;
		foreach (VisualLevelBehaviour alevel in AllLevels)
		{
			// Each level gets [itself, previous, next], with null past either end; with three
			// levels the first gets [L0, null, L1] and the last [L2, L1, null].
			VisualLevelBehaviour[] levelGroup = new VisualLevelBehaviour[3];
			levelGroup[0] = AllLevels[Acount];
			levelGroup[1] = (Acount > 0) ? AllLevels[Acount-1] : null;
			levelGroup[2] = (Acount < AllLevels.Length-1) ? AllLevels[Acount + 1] : null;
			
			_levelManager.InstantiateLevel(levelGroup);
			Acount++;
		}
		yield return 1;
	}

	private IEnumerator PrepareAnimationsStates()
	{
		if(_levelManager.CurrentLevel != null)
		{
			_levelManager.PrepareToAnimate();
		}
		
		yield return 1;
	}

	private IEnumerator SetMapFirstPos()
	{
		_mapManager.MapCamera = TouchCamera.camera;
		// && binds tighter than ||, so the map starts at the default position (null) during the
		// intro tutorial step or on a first unlock. Otherwise it uses the current level if there
		// is one.
		if (!TutorialState.IsDone && TutorialState.CurrentStep == TutorialState.Step.LandilandIntro || _isFirstTimeMap)
		{
			yield return StartCoroutine(_mapManager.SetMapFirstPosition(null));
		}
		else if (_levelManager.CurrentLevel != null)
		{
			yield return StartCoroutine(_mapManager.SetMapFirstPosition(_levelManager.CurrentLevel));
		}
		else{
			yield return StartCoroutine(_mapManager.SetMapFirstPosition(null));
		}
		
		
		_mapManager.InitGame(true);
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// After an error it retries every 5 seconds until a response arrives without one. The
	/// _isDestroyed checks stop both a waiting retry and a late callback once the scene is gone.
	/// </summary>
	private IEnumerator CallFriendsList(float timeBeforeStart)
	{
		if (timeBeforeStart > 0)
		{
			yield return new WaitForSeconds(timeBeforeStart);
		}

		if (_isDestroyed)
		{
			yield break;
		}

		SessionManager.instance.GetAllFriendsForMap(_MapId, delegate(ServerUtilities.FriendsOnMapResponse resp)
		{
			if (_isDestroyed)
			{
				return;
			}
			if(resp.error != null)
			{
				StartCoroutine(CallFriendsList(5));
				return;
			}

			_friendsListCache = resp.MapFriends;
			_isFriendsCallDone = true;
			HandleFriendsAvatar();
		});
	}

	private void HandleFriendsAvatar()
	{
		// With friend data, avatars whose level id is in the cache get that level's id list and
		// are put on layer 28; the rest are hidden. Without data, every avatar is hidden.
		if (_isFriendsCallDone)
		{
			foreach (UIFriendAvatar avatar in _levelManager.AvatarList)
			{
				if(_friendsListCache.ContainsKey(avatar.LevelId))
				{
					avatar.Init(_friendsListCache[avatar.LevelId].idsList);
					avatar.gameObject.SetLayerRecursively(28);
				}
				else
				{
					avatar.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			foreach (UIFriendAvatar avatar in _levelManager.AvatarList)
			{
				avatar.gameObject.SetActive(false);
			}
		}

		StartCoroutine(StartDownloadingPlayerImages());
	}

	private IEnumerator StartDownloadingPlayerImages()
	{
		// Images load one avatar at a time, and only for avatars still active, so hidden ones are
		// skipped.
		if (_isFriendsCallDone)
		{
			foreach (UIFriendAvatar avatar in _levelManager.AvatarList)
			{
				if (avatar.gameObject.activeInHierarchy)
				{
					yield return StartCoroutine(avatar.SetPlayerImage());
				}
			}
		}
	} 


	private IEnumerator InitializeGame()
	{
		// initialize the map touch gesture
		InitializePanTouchGesture();
		
		// This lets MapLevelInteraction start handling touches in its Update.
		_levelInteraction.InitScene = true;
		
		SetTouchON();

		MatchManager.instance.state = MatchManager.State.online;
		basicMenu.EnableButtonsCollider(true);
		yield return 1;
	}

	private IEnumerator InitUI()
	{
		SceneTransitionManager.readyToTransitionIn = true;
		yield return 1;
	}

	private IEnumerator EnableUIInteraction()
	{
		// During the intro tutorial step these flags are left unchanged; EnableTutorialInteraction
		// turns level touch on later.
		if (TutorialState.IsDone || TutorialState.CurrentStep != TutorialState.Step.LandilandIntro)
		{
			ButtonManager.instance.ButtonPress = false;
			TouchKitManager.instance.TouchEnabled = true;
		}


		yield return 1;
	}

	private IEnumerator PauseAndShowInfo()
	{
		// Verify if there is a notification pending
		while (NotificationsPopUpManager.instance.HasNotification)
		{
			yield return 0;
		}

		MatchManager.instance.ResetGameStatus();

		// Verify if there are rewards pending
		yield return StartCoroutine(RewardsManager.instance.ShowRewardsCoroutine());
	}

	private IEnumerator HandleAnimationSequence()
	{
		if (_levelManager.CurrentLevel == null)
		{
			yield break;
		}
		yield return new WaitForSeconds(1.0f);
		// On a first unlock, the map's movement animation plays to its end, followed by a
		// half-second pause, before the level animations start.
		if (_isFirstTimeMap)
		{
			_mapManager.StartMovementAnimation();

			while (_mapManager.IsMapMoving)
			{
				yield return 0;
			}

			yield return new WaitForSeconds(0.5f);
		}
		
		
		yield return StartCoroutine(_levelManager.StartLevelAnimations());
		
		//Tutorial: Tell the player they have finished the first level
		if (!TutorialState.IsDone && TutorialState.CurrentStep == TutorialState.Step.SecondMap)
		{
			TutorialState.FinishStep = true;
		}



	}

	private IEnumerator InitTutorialSequence()
	{
		_mapManager.StartMovementAnimation();
		
		while(_mapManager.IsMapMoving)
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(TutorialBlackscreen());
		
		TutorialState.FinishStep = true;
	}

	public IEnumerator TutorialBlackscreen()
	{
		// The layer sits 7 units in front of the controller in z. The current level's LevelData
		// and friend-avatar objects are passed to AddObjectsOverLayer.
		_blayerInstance = (BlackLayer)Instantiate(_blackLayer);
		_blayerInstance.transform.parent = gameObject.transform;
		_blayerInstance.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 7.0f); 
		List<GameObject> highLight = new List<GameObject>();
		highLight.Add(_levelManager.CurrentLevel.GetComponentInChildren<LevelData>().gameObject);
		highLight.Add(_levelManager.CurrentLevel.GetComponentInChildren<UIFriendAvatar>().gameObject);
		_blayerInstance.AddObjectsOverLayer(highLight);
		
		yield return StartCoroutine(_blayerInstance.ShowLayerCoroutine());
	}
	public void EnableTutorialInteraction()
	{
		StartCoroutine(EnableTutorialInteractionCoroutine());
	}

	private IEnumerator EnableTutorialInteractionCoroutine()
	{
		Transform lvlPos = _levelManager.CurrentLevel.GetComponentInChildren<LevelData>().gameObject.transform;
		_arrowInstance = (GameObject)Instantiate(_tutorialArrow);
		_arrowInstance.transform.parent = lvlPos;
		
		// The arrow is parented to the level node and placed 130 left, 90 up and 10 nearer in z
		// than the node.
		_arrowInstance.transform.position = new Vector3(lvlPos.position.x - 130, lvlPos.position.y + 90, lvlPos.position.z - 10); 
		_levelInteraction.IsTouchEnabled = true;

		yield return 1;
	}

	private IEnumerator EndTutorialBlackscreen()
	{
		// If no layer was created, nothing is hidden or destroyed.
		if (_blayerInstance != null)
		{
			yield return StartCoroutine(_blayerInstance.HideLayerCoroutine());
			_blayerInstance.RestoreObjects();
			Destroy(_blayerInstance);
			Destroy(_arrowInstance);
		}

		yield return 1;
	}

	#region TOUCH GESTURE (Map Move)

	public void InitializePanTouchGesture()
	{
		_pan = new TKPanRecognizer();
		_pan.maximumNumberOfTouches = 1;
		// Pans move the map only while level touch is enabled and no level node is held, so
		// dragging on a node does not scroll the map.
		_pan.gestureRecognizedEvent += ( r => 
		{
			if (_levelInteraction.IsTouchEnabled && !_levelInteraction.IsTouchinNode)
			{
				_mapManager.SetMapPosition(_pan.deltaTranslation);
			}
		});
		
		TouchKitManager.instance.addGestureRecognizer(_pan);
	}

	private void OnDestroy()
	{
		// The flag makes the removal run once, and it stops pending friends requests from acting
		// after destruction.
		if(!_isDestroyed)
		{
		//remove all the map / touch gesture

		TouchKitManager.instance.removeAllGestureRecognizers();
		
		_isDestroyed = true;
		}
	}

	protected override void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			TouchKitManager.maxTouchesToProcess += 10;
			AudioManager.instance.StopMusic();
		}
		else
		{
			PlayBackgroundMusic();
		}
	}


	public void CheckLevelSelected()
	{
		// The level's background bundle id is read from this map's level history in the profile.
		MatchManager.instance.SelectedLevelID = _levelInteraction.SelectedLevel;
		MatchManager.instance.SelectedMapID = _MapId;
		MatchManager.instance.BackgroundAssetBundleID = UserProfileManager.instance.UserProfile.mapHistory[_MapId].gameLevelHistory[_levelInteraction.SelectedLevel].gameLevelDM.bundleId;
		
		// While the tutorial runs, selecting a level ends the blackscreen and finishes the step
		// instead of opening the level.
		if (!TutorialState.IsDone)
		{
			StartCoroutine(EndTutorialBlackscreen());
			TutorialState.FinishStep = true;
			return;
		}
		
		SetTouchOFF();
		ToolManager.instance.MapOpenLevel();
	}
	#endregion

	private void SetTouchON()
	{
		// Each call raises the shared counter, and outside the intro tutorial step it also enables
		// level touch.
		_blockMapCounter++;

		if ((TutorialState.IsDone) || TutorialState.CurrentStep != TutorialState.Step.LandilandIntro)
		{
			_levelInteraction.IsTouchEnabled = true;
		}
	}
	
	private void SetTouchOFF()
	{
		// The counter is clamped at zero, and touch turns off only when it reaches zero; for
		// example, going from 2 to 1 leaves touch unchanged, while 1 to 0 disables it.
		_blockMapCounter--;

		if(_blockMapCounter < 0)
		{
			_blockMapCounter = 0;
		}
		
		if(_blockMapCounter == 0)
		{
			_levelInteraction.IsTouchEnabled = false;
		}
	}
}
