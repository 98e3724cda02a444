/*
 * Runs scene navigation one transition at a time over a history of SceneModel entries, each linked
 * to the one before it through _previous. PushToScene and PopToScene edit that history and start a
 * transition at once, or park it as pending while a transition or popup is active. GotoScene
 * creates a temporary GameObject holding this component as the static instance, blocks input and
 * shows a loading popup. Old SceneController roots animate out, then the shared background, the
 * basic menu and the target scene load additively, and new roots animate in. AllTransitionInDone
 * tears the instance down and then runs any parked navigation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneTransitionManager : MonoBehaviour
{
	/// <summary>
	/// Set once the background scene has loaded additively and cleared when a BackGroundController
	/// destroys it, so CreateBackGroundScene loads it at most once while it exists.
	/// </summary>
	static bool backgroundCreated 	   = false;
	/// <summary>
	/// Raised by CreateBackGroundScene when the target scene is in destroyBackGroundScenes, then
	/// acted on and reset by DestroyBackGroundScene near the end of the transition.
	/// </summary>
	static bool haveToDestroyBackground = false;
	
	/* BASIC MENU JUST CREATE ONCE IN ALL THE GAME - don't be scared about memory problems, all the resources are common between scenes */
	static bool basicMenuCreated 	  = false;
	/// <summary>
	/// Same role as haveToDestroyBackground, but for the basic menu and destroyBasicMenuScenes.
	/// </summary>
	static bool haveToDestroyBasicMenu = false;
	
	
	/// <summary>
	/// Cleared by the first Create call of any kind, so any later call with fromStartingGame true
	/// returns without doing anything.
	/// </summary>
	static bool firstBackgroundUpdate = true;
	static bool firstBasicMenuUpdate = true;
	/// <summary>
	/// Non-null only while a transition runs; each entry point checks it to decide between starting
	/// now and queueing.
	/// </summary>
	static SceneTransitionManager instance = null;
	//Scenes
	public enum Scene{
		/// <summary>
		/// Member names must match Unity level names, because CurrentScene parses
		/// Application.loadedLevelName into this enum and loadLevelAsync loads scene.ToString();
		/// push and pop replace Default with AppConfig.defaultScene.
		/// </summary>
		Default = 0,
		BackGroundScene,
		BasicMenuScene,
		TitleScene,
		MapScene,
		WorldMapScene,
		PuzzleGameScene,
		BattleScene,
		LoadingPopupScene,
		PopupScene,
		CollectionScene,
		InventoryScene,
		IntroTutorialScene,
		/// <summary>
		/// Used as the outgoing scene when there is no current model, and AllTransitionOutDone
		/// skips memory cleaning for it.
		/// </summary>
		_NULL,
		NoticePopUpScene,
		WebViewPopUpScene,
		TutorialDialoguePopUpScene,
		SelectBoostPopupScene,
		SearchingOpponentPopupScene,
		RivalFoundPopupScene,
		ResultsPopupScene,
		BossResultsPopupScene,
		SettingsPopUpScene,
		SearchFriendsPopUpScene,
		ShopPopUpScene,
		InboxPopUpScene,
		GiftPopUpScene,
		GachaResultPopUpScene,
		BuyResourcesPopUpScene,
		RecyclePopupScene,
		SwapPopupScene,
		FeedPopupScene,
		AchievementPopUpScene,
		AchievementNotificationPopUpScene,
		SelectBossBoostPopUpScene,
		BetaPopUpScene,
		NoticeHistoryPopupScene,
		RankingRewardPopUpScene,
		CoffeShopPopUpScene,
		PlayerLevelUpPopUpScene,
		HeadToHeadChallengeScene,
		NarrativePopUpScene,
		RecycleAnimationPopupScene,
		GachaAnimationScene,
		BuyASCPopUpScene,
		LoginScene
	}

	/// <summary>
	/// Each handler returns a coroutine; AllTransitionOutDone starts them all together and waits
	/// for every one before the new scene transitions in.
	/// </summary>
	public delegate IEnumerator TransitionInPrepareDelegate();

	/// <summary>
	/// Empty, so RemoveDuplicateScenes trims the history for every scene.
	/// </summary>
	static Scene[] allowDuplicatesInHistory = new Scene[] { };

	/// <summary>
	/// Entering one of these scenes marks the background for destruction, which happens after the
	/// new roots begin transitioning in.
	/// </summary>
	static Scene[] destroyBackGroundScenes =
	{
		Scene.MapScene,
		Scene.WorldMapScene
	};

	/// <summary>
	/// Entering one of these skips loading the background, unless the call comes with
	/// fromStartingGame.
	/// </summary>
	static Scene[] avoidCreatingBackGroundScenes =
	{
		Scene.TitleScene,
		Scene.MapScene,
		Scene.CollectionScene,
		Scene.InventoryScene,
		Scene.IntroTutorialScene,
		Scene.WorldMapScene
	};
	//BasicMenu scenes lists
	static Scene[] destroyBasicMenuScenes = 
	{
		Scene.PuzzleGameScene,
		Scene.BattleScene,
		Scene.WorldMapScene,
		Scene.CollectionScene,
		Scene.TitleScene
	};
	/// <summary>
	/// Basic menu counterpart of avoidCreatingBackGroundScenes.
	/// </summary>
	static Scene[] avoidCreatingBasicMenuScenes = 
	{
		Scene.PuzzleGameScene,
		Scene.TitleScene,
		Scene.BattleScene,
		Scene.IntroTutorialScene,
		Scene.WorldMapScene,
		Scene.CollectionScene,
		Scene.TitleScene
	};

	/// <summary>
	/// When the current scene is one of these, a push does not link it into the history, so a later
	/// pop skips over it.
	/// </summary>
	static Scene[] avoidHistoryScenes =
	{
		Scene.PuzzleGameScene,
		Scene.TitleScene,
		Scene.BattleScene,
		Scene.IntroTutorialScene
	};
	
	/// <summary>
	/// Scenes in which CanShowNotificationPopUp returns true.
	/// </summary>
	static Scene[] allowShowNotificationPopUp =
		
	{
		Scene.MapScene,
		Scene.InventoryScene,
		Scene.CollectionScene,
		Scene.WorldMapScene
	};

    /// <summary>
    /// Once the tutorial is done, entering one of these unlocks asset bundles and releases the
    /// memory cache before the new roots warm up.
    /// </summary>
    static Scene[] cleanBeforeScenes =
    {
        Scene.MapScene
    };

	/// <summary>
	/// Each NextMultiScene call decrements this until it reaches zero, and only a call made at zero
	/// navigates; for example, a value of 2 means the third call navigates.
	/// </summary>
	public static int multiSceneCounter = 0; 
	public static Scene sceneAfterMultiScene = Scene.Default;

	/// <summary>
	/// Filled when a push or pop starts from an existing scene. The readyToTransitionIn setter logs
	/// them with the elapsed server time and then clears the scene names, so each transition is
	/// reported once.
	/// </summary>
	static string reportFromScene;
	static string reportToScene;
	static SceneTransition.Type reportTransitionType;
	static long reportTimeToLoad;

	static Scene backGroundScene = Scene.BackGroundScene;
	static Scene basicMenuScene = Scene.BasicMenuScene;
	/// <summary>
	/// Parked navigation. A pending pop wins over a pending push in ProcessPendingScenes, and
	/// running either one clears both; a newer request replaces an older one of the same kind.
	/// </summary>
	static SceneModel pendingPopScene;
	static SceneModel pendingPushScene;
	/// <summary>
	/// Head of the history; following _previous walks back through earlier scenes.
	/// </summary>
	static SceneModel currentSceneDM;
	
	/// <summary>
	/// sceneLoaded turns true when the additive loads finish; startedTransitionIn makes sure
	/// AllTransitionOutDone starts only once.
	/// </summary>
	bool sceneLoaded = false;
	bool startedTransitionIn = false;
	SceneTransition.Type transitionType;
	Scene inScene;
	/// <summary>
	/// The "all" lists keep every root for the phase callbacks, while the "pending" lists shrink as
	/// roots report that they finished. Both are nulled when their phase ends, which Update checks
	/// for.
	/// </summary>
	List<SceneController> allOldSceneRoots = new List<SceneController>();
	List<SceneController> pendingOldSceneRoots = new List<SceneController>();
	List<SceneController> allNewSceneRoots = new List<SceneController>();
	List<SceneController> pendingNewSceneRoots = new List<SceneController>();

	static bool _readyToTransitionIn = false; 	//for Transition out popup
	static bool _readyToTransitionOut = false; 	//for Transition in popup
	/// <summary>
	/// Reset to true after each transition, so setting it to false keeps the loading popup up for
	/// one transition only.
	/// </summary>
	public static bool hasToDestroyTransitionPopup = true;

	/// <summary>
	/// A handler added while no transition is running is dropped, because only the running
	/// transition reads this list.
	/// </summary>
	public static event TransitionInPrepareDelegate TransitionInPrepare
	{
		add
		{
			if (instance != null)
			{
				transitionInPrepareHandlers.Add(value);
			}
		}
		
		remove
		{
			transitionInPrepareHandlers.Remove(value);
		}
	}
	
	/// <summary>
	/// With no transition running the handler is called immediately instead of being stored; stored
	/// handlers run once and are then cleared.
	/// </summary>
	public static event System.Action TransitionInDone
	{
		add
		{
			if (instance == null)
			{
				value();
			} else
			{
				transitionInDoneHandlers.Add(value);
			}
		}
		
		remove
		{
			transitionInDoneHandlers.Remove(value);
		}
	}
	
	/// <summary>
	/// Same immediate-or-store rule; stored handlers run in AllTransitionOutDone after the prepare
	/// coroutines finish.
	/// </summary>
	public static event System.Action TransitionOutDone
	{
		add
		{
			if (instance == null)
			{
				value();
			} else
			{
				transitionOutDoneHandlers.Add(value);
			}
		}
		
		remove
		{
			transitionOutDoneHandlers.Remove(value);
		}
	}
	
	/// <summary>
	/// Always stored, even with no transition running; the next transition that moves old roots out
	/// calls these handlers and clears them.
	/// </summary>
	public static event System.Action TransitionOutBegin
	{
		add
		{
			transitionOutBeginHandlers.Add(value);
		}
		
		remove
		{
			transitionOutBeginHandlers.Remove(value);
		}
	}
	
	public static bool transitionActive = false;
	
	public static bool readyToTransitionIn 
	{
		get
		{
			return _readyToTransitionIn;
		}
		set
		{
			// Outside code sets this to let AllTransitionOutDone go on to transition in; GotoScene
			// resets it to false at the start of each transition.
			_readyToTransitionIn = value;
            if(_readyToTransitionIn)
            {
                if(reportFromScene != null)
                {
                    Log.Debug("SceneTransitionManager: Transition Ready:  {0}, {1}, {2}, {3}", reportFromScene, reportToScene, reportTransitionType.ToString(), TimeUtility.ServerTs - reportTimeToLoad);
                    reportFromScene = null;
                    reportToScene = null;
                } else {
                    Log.Debug("SceneTransitionManager: No Scene to finish Transition");
                }
            }
		}
	}

	public static bool readyToTransitionOut
	{
		get
		{
			return _readyToTransitionOut;
		}
		set
		{
			_readyToTransitionOut = value;
		}
	}
	
	static List<TransitionInPrepareDelegate> transitionInPrepareHandlers = new List<TransitionInPrepareDelegate>();
	static List<System.Action> transitionInDoneHandlers = new List<System.Action>();
	static List<System.Action> transitionOutDoneHandlers = new List<System.Action>();
	static List<System.Action> transitionOutBeginHandlers = new List<System.Action>();

	public static SceneModel CurrentSceneDM 
	{
		get { return currentSceneDM; }
		set { currentSceneDM = value;}
	}	
	/// <summary>
	/// The new model takes over the current entry's scene and its history link, so the history is
	/// unchanged. With no current entry, the scene comes from the loaded level name.
	/// </summary>
	public static void ReplaceCurrentSceneModel(SceneModel newModel)
	{
		if(currentSceneDM != null)
		{
			newModel._previous = currentSceneDM._previous;
			newModel._scene = currentSceneDM._scene;
		}
		else
			newModel._scene = (Scene)ParseUtility.ParseEnum(typeof(Scene), Application.loadedLevelName);
		
		currentSceneDM = newModel;
	}
	public static Scene CurrentScene
	{
		get 
		{ 
			// Before any navigation has happened, the name of the loaded level stands in for the
			// history head.
			return (currentSceneDM == null) ? (Scene)System.Enum.Parse(typeof(Scene), Application.loadedLevelName) : currentSceneDM._scene;
		}
	}
	
	/// <summary>
	/// Drops every earlier entry; PopScene then falls back to the default scene.
	/// </summary>
	public static void ClearHistory ()
	{
		if(currentSceneDM != null)
			currentSceneDM._previous = null;
	}

	public static void ProcessPendingScenes()
	{
		// Does nothing while a transition, a popup or popup activity is in progress;
		// AllTransitionInDone calls this again when it finishes.
		if (instance != null || PopupManager.PopupCount != 0 || PopupManager.Acting)
		{
			return;
		}
		
		if (pendingPopScene != null)
		{
			var oldScene = currentSceneDM != null ? currentSceneDM._scene : Scene._NULL;
			currentSceneDM = pendingPopScene;
			pendingPushScene = (SceneModel) null;
			pendingPopScene = (SceneModel) null;
			GotoScene(oldScene, currentSceneDM._scene, SceneTransition.Type.Pop);
		} else if (pendingPushScene != null)
		{
			var oldScene = currentSceneDM != null ? currentSceneDM._scene : Scene._NULL;
			currentSceneDM = pendingPushScene;
			pendingPushScene = (SceneModel) null;
			pendingPopScene = (SceneModel) null;
			GotoScene(oldScene, currentSceneDM._scene, SceneTransition.Type.Push);
		}
	}
	
	/// <summary>
	/// The callback runs on the ToolManager singleton instead of the transition object, and waits
	/// until readyToTransitionIn is set and the loading popup is gone.
	/// </summary>
	public static void TutorialPushToScene (Scene scene, System.Action callback)
	{
		PushToScene (scene);
		Singleton<ToolManager>.instance.StartCoroutine(TutorialPushToSceneCoroutine(scene,callback));
	}
	
	static IEnumerator TutorialPushToSceneCoroutine(Scene scene, System.Action callback)
	{
		while(!readyToTransitionIn )
		{
			yield return 0;
		}
		while(LoadingPopupManager.Displayed)
		{
			yield return 0;
		}
		callback();
		yield return 1;
	}
	
	public static void PushToScene(Scene scene)
	{
		PushToScene(scene, (SceneModel)null, true );
	}

	public static void PushToScene(Scene scene, SceneModel sceneDM)
	{
		PushToScene(scene, sceneDM, true );
	}

	public static void PushToScene(Scene scene, SceneModel sceneDM, bool keepOnHistory)
	{
		Log.Debug("SceneTransitionManager.PushToScene: " + scene);

		// Default is resolved to AppConfig.defaultScene here, before the scene is stored or
		// compared anywhere.
		if (scene == Scene.Default)
			scene = AppConfig.defaultScene;

		if(sceneDM == null)
			sceneDM = new SceneModel();
		// This overrides the argument. For example, pushing Map from BattleScene gives the new
		// model Battle's _previous, leaving Battle out of the history.
		for(int i = 0; i < avoidHistoryScenes.Length; i++)
		{
			if(currentSceneDM != null && avoidHistoryScenes[i] == currentSceneDM._scene)
				keepOnHistory = false;
		}
		
		if(currentSceneDM != null)
		{
			reportFromScene = currentSceneDM._scene.ToString();
			reportToScene = scene.ToString();
			reportTransitionType = SceneTransition.Type.Push;
			reportTimeToLoad = TimeUtility.ServerTs;
			
			Log.Debug("SceneTransitionManager: Transition Start: {0}, {1}, {2}", reportFromScene, reportToScene, reportTransitionType.ToString());
		}
		
		if(currentSceneDM != null)
		{			
			if(keepOnHistory)
			{
				// Runs before the new model is linked. With a history of Inventory, Map,
				// Collection, Map (newest first), pushing Map unlinks the older Map, and after the
				// push the history is Map, Inventory, Map, Collection.
				RemoveDuplicateScenes(scene);
			}
			sceneDM._previous = keepOnHistory ? currentSceneDM : currentSceneDM._previous;
		}
		sceneDM._scene = scene;
		// Otherwise the model waits as pendingPushScene and replaces any earlier pending push;
		// currentSceneDM changes only when the transition actually starts.
		if (instance == null && PopupManager.PopupCount == 0 && !PopupManager.Acting)
		{
			var oldScene = currentSceneDM != null ? currentSceneDM._scene : Scene._NULL;
			currentSceneDM = sceneDM;
			Log.Debug("SceneTransitionManager.PushToScene->GotoScene: " + scene);
			GotoScene(oldScene, scene, SceneTransition.Type.Push);
		} else
		{
			Log.Debug("SceneTransitionManager.PushToScene->pendingPushScene: " + scene);
			pendingPushScene = sceneDM;
		}
	}
	
	/// <summary>
	/// Walks from the head and unlinks only the second match found, by pointing the node before it
	/// past it. lastModel cannot be null at that point, because a first match was already passed.
	/// </summary>
	static void RemoveDuplicateScenes(Scene scene)
	{
		if(currentSceneDM == null)
			return;
		
		for(int i = 0; i < allowDuplicatesInHistory.Length; i++)
		{
			if(allowDuplicatesInHistory[i] == scene)
				return;
		}
		
		SceneModel lastModel = null;
		int counter = 0;
		
		for(SceneModel current = currentSceneDM; current != null; current = current._previous)
		{
			if(current._scene == scene)
			{
				counter++;
				if(counter == 2)
				{
					lastModel._previous = current._previous;
					break;
				}
			}
			
			lastModel = current;
		}
	}

	/// <summary>
	/// Returns false only when the current scene is already the default and it has no history.
	/// </summary>
	public static bool PopScene()
	{
		if(currentSceneDM != null && currentSceneDM._previous != null)
		{
			PopToScene (currentSceneDM._previous._scene);
			return true;
		}

		if (currentSceneDM == null || currentSceneDM._scene != AppConfig.defaultScene)
		{
			PopToScene(AppConfig.defaultScene);
			return true;
		}

		return false;
	}
	
	public static void PopToScene (Scene scene)
	{	
		PopToScene(scene, null);
	}
	/// <summary>
	/// Search starts at _previous, so the current entry never matches itself. If the scene is not
	/// in the history, a fresh model with no history is used, which empties the history. A
	/// replacement model keeps the found entry's history link.
	/// </summary>
	public static void PopToScene (Scene scene, SceneModel replacementDataModel)
	{
		Log.Debug("SceneTransitionManager.PopToScene: " + scene);

		if (scene == Scene.Default)
			scene = AppConfig.defaultScene;

		if(currentSceneDM != null)
		{
			reportFromScene = currentSceneDM._scene.ToString();
			reportToScene = scene.ToString();
			reportTransitionType = SceneTransition.Type.Pop;
			reportTimeToLoad = TimeUtility.ServerTs;

			Log.Debug("SceneTransitionManager: Transition Start: {0}, {1}, {2}", reportFromScene, reportToScene, reportTransitionType.ToString());
		}

		SceneModel model = null;
		if(currentSceneDM != null)
		{
			for(var i = currentSceneDM; (i = i._previous) != null; )
			{
				if(i._scene == scene)
				{	
					model = i;
					break;
				}
			}
		}

		if (model == null)
		{
			Log.Warning("SceneTransitionManager.PopToScene: Scene {0} was not found on the Stack.", scene.ToString());
			model = new SceneModel(){
				_scene = scene
			};
		}
		
		if(replacementDataModel != null)
		{
			replacementDataModel._previous = model._previous;
			replacementDataModel._scene = scene;
			model = replacementDataModel;
		}

		// Like a push, this either starts now or parks the model as pendingPopScene.
		if (instance == null && PopupManager.PopupCount == 0 && !PopupManager.Acting)
		{
			var oldScene = currentSceneDM != null ? currentSceneDM._scene : Scene._NULL;
			currentSceneDM = model;
			Log.Debug("SceneTransitionManager.PopToScene->GoToScene: " + scene);
			GotoScene(oldScene, scene, SceneTransition.Type.Push );
		} else
		{
			Log.Debug("SceneTransitionManager.PopToScene->pendingPopScene: " + scene);
			pendingPopScene = model;
		}
	}

	static void GotoScene(Scene outScene, Scene inScene, SceneTransition.Type type)
	{	
		// Callers check instance first; reaching this throw means a caller started a transition
		// without that check.
		if (instance != null)
		{
			throw new System.Exception("Scene transition already taking place");
		}
		
		GameObject go = new GameObject("SceneTransitionManager");
		instance = go.AddComponent<SceneTransitionManager>();
		instance.inScene = inScene;
		
		Log.Info("GotoScene: outScene: {0}, inScene: {1}, navigation: {2}", outScene, inScene, GetNavigationHistory());
		instance.transitionType = type;
		
		// Reset so that code waiting on readyToTransitionIn waits for this transition's own
		// signal.
		readyToTransitionIn = false;
		transitionActive = true;

		UIBlocker.StartBlockingInput();

		// LoadLevelCoroutine waits on this flag. For the thingies popup it stays false until
		// outside code sets readyToTransitionOut; the other loading types set it immediately
		// below.
		_readyToTransitionOut = false;
		instance.StartCoroutine(LoadLevelCoroutine(inScene));
		LoadingPopupManager.LoadingType loadingType = GetLoadingType(outScene, inScene);
		// Hidden first, so a popup left over from an earlier transition is replaced and not
		// stacked.
		LoadingPopupManager.HideSceneTransitionPopUp();
		LoadingPopupManager.ShowSceneTransitionPopUp(loadingType);

		if(loadingType != LoadingPopupManager.LoadingType.thingies)
			_readyToTransitionOut = true;		//Ready to transition out if it doesn't need a transition out popup.
	}
	
	/// <summary>
	/// Example: Puzzle to Battle gives puzzleToBattle, Battle to Puzzle gives invisible, any entry
	/// into IntroTutorialScene gives invisible, and every other pair gives thingies.
	/// </summary>
	static LoadingPopupManager.LoadingType GetLoadingType(Scene outScene, Scene inScene)
	{
		if(outScene == Scene.PuzzleGameScene && inScene == Scene.BattleScene)
		{
			return LoadingPopupManager.LoadingType.puzzleToBattle;
		} 
		else if(outScene == Scene.BattleScene && inScene == Scene.PuzzleGameScene)
		{
			return LoadingPopupManager.LoadingType.invisible;
		}
		else if(inScene == Scene.IntroTutorialScene)
		{
			return LoadingPopupManager.LoadingType.invisible;
		}
		else
		{
			return LoadingPopupManager.LoadingType.thingies;
		}
	}
	
	static IEnumerator LoadLevelCoroutine(Scene inScene)
	{	
		while(!_readyToTransitionOut)
		{
			yield return 0;
		}
		// An extra frame passes after the ready signal before unloading starts.
		yield return 0;
		
		instance.StartCoroutine(instance.loadLevelAsync(inScene));
	}
	
	/// <summary>
	/// Returns the history from oldest to newest, for example "Map-&gt;Inventory-&gt;Shop"; with no
	/// current model it returns an empty string.
	/// </summary>
	static string GetNavigationHistory()
	{
		SceneModel sceneDM = currentSceneDM;
		if(sceneDM == null)
			return string.Empty;

		List<string> list = new List<string>();
		list.Add(sceneDM._scene.ToString());
		while((sceneDM = sceneDM._previous) != null)
		{
			list.Add(sceneDM._scene.ToString());
		}
		
		list.Reverse();
		string[] sList = new string[list.Count];
		list.CopyTo(sList);
		return string.Join("->",sList);
	}

	/// <summary>
	/// New scene roots call this while they load. Outside a transition the call is ignored; inside
	/// one the root is queued and told the transition type at once.
	/// </summary>
	public static void RegisterSceneRoot(SceneController o)
	{		
		if (!instance){
			return;
		}

		instance.allNewSceneRoots.Add(o);
		instance.pendingNewSceneRoots.Add(o);
		o.OnPrepareTransitionIn(instance.transitionType);
	}
	
	IEnumerator loadLevelAsync (Scene scene)
	{
		SceneTransition.Type outType;
		// The outgoing roots animate in the opposite direction: a Push in plays Pop on the old
		// roots, and the reverse. Overlay leaves the old roots untouched, so there is nothing to
		// wait for.
		switch (transitionType)
		{
		case SceneTransition.Type.Pop:
			outType = SceneTransition.Type.Push;
			break;
			
		case SceneTransition.Type.Push:
			outType = SceneTransition.Type.Pop;
			break;
			
		case SceneTransition.Type.Overlay:
			outType = SceneTransition.Type.None;
			break;
			
		default:
			throw new System.Exception("Invalid transition type");
		}
		
		if (outType != SceneTransition.Type.None)
		{
			// Roots with DestroyOnTransition false, such as audio that persists between scenes,
			// and roots already destroyed are left out of the transition.
			var oldObjects = GameObject.FindObjectsOfType(typeof(SceneController));
			foreach (SceneController o in oldObjects)
			{
				// Skip  objects that don't get destroyed on transition (ex: audio controller will persist between scenes)
				if (!o.DestroyOnTransition) {
					continue;
				}

				if (o.Destroyed) {
					// Object destroyed but hasn't process OnDestroy yet
					continue;
				}

				allOldSceneRoots.Add(o);
				pendingOldSceneRoots.Add(o);
				o.OnPrepareTransitionOut(outType);
			}
			
			foreach (SceneController o in allOldSceneRoots)
			{
				o.OnBeginTransitionOut();
			}

			foreach (System.Action d in transitionOutBeginHandlers)
			{
				d();
			}
			transitionOutBeginHandlers.Clear();
		}
		
		yield return 0;
		
		// Update pumps these roots every frame until each one removes itself through
		// FinishedTransitionOut.
		while(pendingOldSceneRoots != null && pendingOldSceneRoots.Count != 0)
		{
			yield return 0;
		}

		float realtimeSinceStartup = Time.realtimeSinceStartup;
		
		// The background and basic menu come before the scene, so they exist by the time the
		// scene's roots register.
		yield return StartCoroutine( CreateBackGroundScene (scene.ToString(),false) );
		yield return StartCoroutine( CreateBasicMenuScene (scene.ToString(),false) );
		yield return Application.LoadLevelAdditiveAsync( scene.ToString());
		Log.Info("LoadAsync in: {0}ms", ((Time.realtimeSinceStartup - realtimeSinceStartup) * 1000f));
		
		// Together with an empty pending-old list, this lets Update start AllTransitionOutDone.
		sceneLoaded = true;
		
	}
	
	/// <summary>
	/// Phase one pumps the old roots until all have reported and the scene has loaded, then starts
	/// AllTransitionOutDone once. Phase two pumps the new roots and calls AllTransitionInDone when
	/// none is pending and transition in has started. Both loops run backward because roots may
	/// remove themselves while they are pumped.
	/// </summary>
	void Update ()
	{	
		if (pendingOldSceneRoots != null)
		{
			if (pendingOldSceneRoots.Count == 0 && sceneLoaded && !startedTransitionIn)
			{
				startedTransitionIn = true;
				StartCoroutine(AllTransitionOutDone());
			} else {
				for (int i = pendingOldSceneRoots.Count - 1; i >= 0; i--)
				{
					pendingOldSceneRoots[i].PumpTransitions();
				}
			}
		}
		
		if (pendingNewSceneRoots != null)
		{
			if (pendingNewSceneRoots.Count == 0 && sceneLoaded && startedTransitionIn)
			{
				AllTransitionInDone();
			} else
			{
				for (int i = pendingNewSceneRoots.Count - 1; i >= 0; i--)
				{
					pendingNewSceneRoots[i].PumpTransitions();
				}
			}
		}
	}
	
	/// <summary>
	/// Throws outside a transition, or once transition in has started; removing a root that is not
	/// in the list changes nothing.
	/// </summary>
	public static void FinishedTransitionOut (SceneController o)
	{
		if (!instance)
		{
			throw new System.Exception("Not transitioning");
		}
		
		if (instance.startedTransitionIn)
		{
			throw new System.Exception("FinishedTransitionOut before starting transition in");
		}
		
		instance.pendingOldSceneRoots.Remove(o);
	}
	
	/// <summary>
	/// The steps run in order: end the old roots, clean memory, warm the new roots, run the prepare
	/// handlers, call out-done, wait for readyToTransitionIn, begin transition in, then hide the
	/// popup and tear down the background and menu.
	/// </summary>
	IEnumerator AllTransitionOutDone ()
	{
		foreach (SceneController o in allOldSceneRoots)
		{
			o.OnEndTransitionOut();
		}
		// Nulled so that Update stops pumping the old roots.
		allOldSceneRoots = null;
		pendingOldSceneRoots = null;

        var inScene = instance.inScene;
        if (inScene != Scene._NULL)
        {
            bool cleanReady = false;
            // Waits until the callback runs; CleanMemoryIfNeeded calls it immediately unless
            // memory has to be released.
            CleanMemoryIfNeeded(inScene, () => { cleanReady = true; });
            while (!cleanReady) yield return 0;
        }

        foreach (SceneController o in allNewSceneRoots)
		{
			o.OnWarmTransitionIn();
		}
		
		yield return 0;
		
		// The handler coroutines are all started before any is waited on, so they run at the same
		// time; yielding on each in turn returns only after all of them have completed.
		Coroutine[] coroutines = new Coroutine[transitionInPrepareHandlers.Count];
		for (int i = 0; i < coroutines.Length; i++)
		{
			coroutines[i] = StartCoroutine(transitionInPrepareHandlers[i]());
		}
		transitionInPrepareHandlers.Clear();
		
		foreach (Coroutine c in coroutines)
		{
			yield return c;
			yield return 0;
		}
		
		for (int i = 0; i < transitionOutDoneHandlers.Count; i++)
		{
			transitionOutDoneHandlers[i]();
		}
		transitionOutDoneHandlers.Clear();
		
		while (!readyToTransitionIn)
		{
			yield return 0;
		}

		foreach (SceneController o in allNewSceneRoots)
		{
			o.OnBeginTransitionIn();
		}
		
		if(hasToDestroyTransitionPopup)
			LoadingPopupManager.HideSceneTransitionPopUp();
		
		hasToDestroyTransitionPopup = true;
		
		// Torn down only after the new roots begin transitioning in, so the new scene is already
		// showing.
		DestroyBackGroundScene();
		DestroyBasicMenuScene();
	}
	
	/// <summary>
	/// Throws outside a transition, or before transition in has started.
	/// </summary>
	public static void FinishedTransitionIn (SceneController o)
	{
		if (!instance)
		{
			throw new System.Exception("Not transitioning");
		}
		
		if (!instance.startedTransitionIn)
		{
			throw new System.Exception("FinishedTransitionIn when already started transition in");
		}

		instance.pendingNewSceneRoots.Remove(o);
	}
	
	/// <summary>
	/// instance is cleared before the done handlers and ProcessPendingScenes run, so a handler may
	/// start a new transition. Unity defers Destroy until the end of the frame.
	/// </summary>
	void AllTransitionInDone ()
	{	
		foreach (SceneController o in allNewSceneRoots)
		{
			o.OnEndTransitionIn();
		}
		
		transitionActive = false;
		
		allNewSceneRoots = null;
		pendingNewSceneRoots = null;
		
		Destroy(gameObject);
		instance = null;

		UIBlocker.StopBlockingInput();

		for (int i = 0; i < transitionInDoneHandlers.Count; i++)
		{
			transitionInDoneHandlers[i]();
		}
		transitionInDoneHandlers.Clear();
		
		ProcessPendingScenes();
	}
	
	public static IEnumerator CreateBackGroundScene( string toSceneName,bool fromStartingGame )
	{
		// With fromStartingGame true, only the very first call does any work. The destroy list is
		// checked before the avoid list and only sets a flag, so no scene is removed here.
		if(fromStartingGame && !firstBackgroundUpdate)
			yield break;

		firstBackgroundUpdate = false;
		
		for(int i = 0;i < destroyBackGroundScenes.Length; i++)
		{
			if(toSceneName == destroyBackGroundScenes[i].ToString())
			{
				haveToDestroyBackground = true;
				yield break;
			}
		}
		if(!fromStartingGame)
		{
			for(int i = 0;i < avoidCreatingBackGroundScenes.Length; i++)
			{
				if(toSceneName == avoidCreatingBackGroundScenes[i].ToString())
					yield break;			
			}
		}
		
		var newScene = backGroundScene;
		if(!backgroundCreated)
		{
			yield return Application.LoadLevelAdditiveAsync(newScene.ToString());
			backgroundCreated = true;
		}
	}
	
	/// <summary>
	/// The flag is reset even when no BackGroundController is found; backgroundCreated is cleared
	/// only when a controller is found.
	/// </summary>
	static void DestroyBackGroundScene()
	{
		if(haveToDestroyBackground)
		{
			var bgScene = GameObject.FindObjectsOfType(typeof(BackGroundController));
			foreach(BackGroundController bg in bgScene)
			{
				bg.DestroyScene();
				backgroundCreated = false;
			}
		}
		haveToDestroyBackground = false;
	} 
	
	/// <summary>
	/// True only once transition in has been allowed and the background is not about to be
	/// destroyed.
	/// </summary>
	public static bool IsBackgroundReady()
	{
		return readyToTransitionIn && !haveToDestroyBackground;
	}
	
		//BasicMenu methods
	public static IEnumerator CreateBasicMenuScene( string toSceneName,bool fromStartingGame )
	{
		// Mirrors CreateBackGroundScene, with the basic menu lists and flags.
		if(fromStartingGame && !firstBasicMenuUpdate)
			yield break;
		
		firstBasicMenuUpdate = false;
		
		for(int i = 0;i < destroyBasicMenuScenes.Length; i++)
		{
			if(toSceneName == destroyBasicMenuScenes[i].ToString())
			{
				haveToDestroyBasicMenu = true;
				yield break;
			}
		}
		if(!fromStartingGame)
		{
			for(int i = 0;i < avoidCreatingBasicMenuScenes.Length; i++)
			{
				if(toSceneName == avoidCreatingBasicMenuScenes[i].ToString())
					yield break;			
			}
		}
		
		var newScene = basicMenuScene;
		if(!basicMenuCreated)
		{
			yield return Application.LoadLevelAdditiveAsync(newScene.ToString());
			basicMenuCreated = true;
		}
	}
	
	static void DestroyBasicMenuScene()
	{
		if(haveToDestroyBasicMenu)
		{
			var bmScene = GameObject.FindObjectsOfType(typeof(BasicMenuController));
			foreach(BasicMenuController bm in bmScene)
			{
				bm.DestroyScene();
				basicMenuCreated = false;
			}
		}
		haveToDestroyBasicMenu = false;
	} 
	
	/// <summary>
	/// Destroys the basic menu immediately instead of waiting for the end of a transition.
	/// </summary>
	public static void TutorialDestroyBasicMenuScene()
	{
		haveToDestroyBasicMenu = true;
		DestroyBasicMenuScene ();
	}
	
	//MULTI SCENE - GO TO HOME
	public static void NextMultiScene()
	{
		NextMultiScene(sceneAfterMultiScene);
	}
	
	/// <summary>
	/// At zero, a scene other than MapScene pushes the stored scene without keeping the current one
	/// in history, then resets the stored scene to Default. On MapScene nothing happens and the
	/// stored scene remains.
	/// </summary>
	public static void NextMultiScene(Scene scene)
	{
		sceneAfterMultiScene = scene;
		
		if(multiSceneCounter == 0)
		{
			if( CurrentSceneDM._scene != Scene.MapScene )
			{
				PushToScene (sceneAfterMultiScene, null, false);
				sceneAfterMultiScene = Scene.Default;
			}
		}else
		{
			multiSceneCounter--;
		}
	}

	public static void GoToHome()
	{
		PushToScene(AppConfig.defaultScene);
	}
	
	/// <summary>
	/// Calls cb synchronously with the first T found, or with null when none exists.
	/// </summary>
	public static void GetCurrentSceneController<T>( System.Action<T> cb ) where T : SceneController {
	
		var obj = GameObject.FindObjectsOfType(typeof(T));
		
		foreach( T o in obj) {
			cb(o);
			return;
		}
		
		cb(null);
	}

	public static bool CanShowNotificationPopUp()
	{
		for(int i = 0; i < allowShowNotificationPopUp.Length; i++)
		{
			if(CurrentScene == allowShowNotificationPopUp[i])
				return true;
		}
		
		return false;
	}

    /// <summary>
    /// AllTransitionOutDone waits for cb. Before the tutorial is done, and for scenes not in
    /// cleanBeforeScenes, cb runs immediately; for listed scenes it is handed to
    /// MemoryUtility.ReleaseMemoryCache after the asset bundles are unlocked.
    /// </summary>
    private static void CleanMemoryIfNeeded(Scene inScene, System.Action cb)
    {
        if (!TutorialState.IsDone)
        {
            cb();
            return;
        }

        for (int i = 0; i < cleanBeforeScenes.Length; ++i)
        {
            if (cleanBeforeScenes[i] == inScene)
            {
                Singleton<AssetBundleManager>.instance.UnlockLoadedBundles();
                MemoryUtility.ReleaseMemoryCache(cb);
                return;
            }
        }

        cb();
    }
}
