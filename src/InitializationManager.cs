/*
 * Drives application startup as a chain of coroutines on a singleton: Awake configures the runtime
 * and starts Orchestrator, which copies the bundled databases to persistent storage, waits for the
 * environment config, initializes the SDK and runs BootSequence to create and initialize the
 * managers in order. After boot the state becomes BootReady. Then either OnlineSequence or
 * TutorialSequence waits on SessionManager before the state becomes OnlineReady. currentState is
 * shared by OnStateChanged, GoOnline and ExecuteOnState. StateChanged subscribers are called with
 * the current state as soon as they subscribe, so late subscribers still learn how far startup has
 * gone.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Random = System.Random;

using UnityEngine;


public class InitializationManager : Singleton<InitializationManager> {

	public delegate void DataModelUpdatedHandler();
	public event DataModelUpdatedHandler DataModelUpdated;

	public delegate void StateChangedHandler(State currentState);

	private State currentState;
	private event StateChangedHandler stateChanged;
	
	/// <summary>
	/// The custom add accessor replays the current state to each new subscriber straight away, so a
	/// handler added after BootReady is called once with BootReady and again on every later change.
	/// </summary>
	public event StateChangedHandler StateChanged {
		add {
			stateChanged += value;
			value(currentState); // run initial callback
		}
		
		remove { stateChanged -= value; }
	}

	public State CurrentState{get{return currentState;}}

	public string persistentDataPath;
	public string streamingAssetsPath;

	public int dataModelVersion;
	public string dataModelHash;
	public string dataModelAssetUrl;
		

	public enum StartupStep {
		UnbundleDataModel,
		ConnectDataModel,
		UncacheUserProfile,
		MobageLogin,
		RequestToken,
		UpdateDataModel,
		AuthorizeToken,
		Login,
		Done
	}
	
	/// <summary>
	/// Member order matters: ExecuteOnState compares states with &lt;=, so a later state counts as
	/// having reached every earlier one.
	/// </summary>
	public enum State {
		Booting,
		BootReady,
		OnlineReady,
	}
	
	void Awake() {
		
		Log.Info("WOT startup. Enjoy your stay!");
		Log.Info("CrittercismInit Called.");
		CrittercismInit();
		
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Input.gyro.enabled = false;
		Input.multiTouchEnabled = false;

		// Log all exceptions that aren't caught so as to provide full supportability into production issues.
		// We don't want to do anything beyond logging here, since we can't predict the game state who that
		// client code may be called in.
		AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs e) {
			Log.Error("Unhandled exception thrown from: {0}, Error: {1}", sender.GetType().Name, e.ExceptionObject.ToString());
		};
		
		// The Unity paths are stored in fields during Awake so UnbundleRequiredFiles can build
		// file paths from them later in the coroutine.
		persistentDataPath = Application.persistentDataPath;
		streamingAssetsPath = Application.streamingAssetsPath;
		Log.Info("Environment Selected: " + AppConfig.currentEnvironmentType, this.ToString());
		
		// init managers
		StartCoroutine(Orchestrator());
	}
	
	/// <summary>
	/// currentState is set before subscribers run, so a handler that reads CurrentState or calls
	/// ExecuteOnState sees the new value. The time all callbacks took is logged in milliseconds.
	/// </summary>
	void OnStateChanged(State newState) {
		
		Log.Info("InitializationManager: State changed to: {0}", newState.ToString());
		Log.Info("SessionManager: State : {0}", Singleton<SessionManager>.instance.connectedState.ToString());
		
		currentState = newState;
		if (stateChanged != null) {
			var sw = Stopwatch.StartNew();
			Log.Info("InitializationManager.OnStateChanged: Calling {0} callbacks", newState.ToString());
			stateChanged(currentState);
			Log.Info("InitializationManager.OnStateChanged: {0} callbacks done, took: {1}", newState.ToString(), sw.ElapsedMilliseconds);
		}
	}

	/// <summary>
	/// Each yield return StartCoroutine waits for the nested coroutine to finish, so the steps run
	/// strictly one after another. The title popup opened here stays up until the online or
	/// tutorial branch has finished.
	/// </summary>
	IEnumerator Orchestrator() {
		
		int loadingPopupId = LoadingPopupManager.ShowLoadingPopup(0.0f, LoadingPopupManager.LoadingType.title);

		// Start BootSequence
		
		Log.Info("InitializationManager.Orchestrator: Starting BootSequence");
		TestTimeUtility.AddLoginRequest("START", "Orchestrator: UnbundleRequiredFiles");
		yield return StartCoroutine(UnbundleRequiredFiles());
		TestTimeUtility.AddLoginRequest("READY", "Orchestrator: UnbundleRequiredFiles");

		yield return StartCoroutine(SetEnvironment());

		// Set the number of simultaneous HTTP connections
		ServicePointManager.DefaultConnectionLimit = 10;
		Log.Info("System.Net.ServicePointManager.DefaultConnectionLimit " + ServicePointManager.DefaultConnectionLimit);

		Log.Info ("INIT MOBAGE");
		Ixdalor.Mobage.initializeMobageWithStandardParameters(AppConfig.mobageEnvironment, AppConfig.appId, AppConfig.clientVersion, AppConfig.oauthKey, AppConfig.oauthKeySecret);

		var sw = Stopwatch.StartNew();
		yield return StartCoroutine(BootSequence());
		Log.Info("InitializationManager.Orchestrator: BootSequence took: " + sw.ElapsedMilliseconds);

		// BootReady is announced before the online or tutorial branch starts, so code waiting on
		// BootReady through ExecuteOnState can run while the connection is still being set up.
		OnStateChanged(State.BootReady);

		// Start either Online mode or Tutorial mode
		if (TutorialState.IsDoneLogin) {
			yield return StartCoroutine(GoOnlineCoroutine());
		} else {
			
			// while on the tutorial, we go over to tutorial mode so we can intercept requests that would take longer than expected
			Log.Warning("InitializationManager.Orchestrator: user is in tutorial step: {0}, staying offline.", TutorialState.CurrentStep);
			
			Log.Info("InitializationManager.Orchestrator: Starting TutorialSequence");
			
			yield return StartCoroutine(TutorialSequence());
			// sw is not restarted, so this logged time covers the boot sequence as well as the
			// tutorial sequence.
			Log.Info("InitializationManager.Orchestrator: TutorialSequence took: " + sw.ElapsedMilliseconds);
			
			OnStateChanged(State.OnlineReady);
		}
		
		LoadingPopupManager.ClearLoadingPopup(loadingPopupId);
	}

	/// <summary>
	/// After loading starts, the loop polls environmentConfigReady once per frame with no time
	/// limit.
	/// </summary>
	IEnumerator SetEnvironment() {
		AppConfig.InitEnvironment();
		AppConfig.LoadCurrentEnvironment();

		while (!AppConfig.environmentConfigReady) {
			// Wait for the environment configs to finish loading.
			yield return 0;
		}
		yield return 1;
	}

	
	/// <summary>
	/// Resetting currentState to BootReady without raising the event means a later ExecuteOnState
	/// call for OnlineReady subscribes and waits. The OnlineReady change at the end of
	/// GoOnlineCoroutine then counts as a fresh transition.
	/// </summary>
	public void GoOnline() {
		// set state back to boot ready so that callbacks know what happened
		currentState = State.BootReady;
		StartCoroutine(GoOnlineCoroutine(true));
	}
	
	// startup when we want to go online, sometimes we stay offline after bootsequence
	IEnumerator GoOnlineCoroutine(bool showLoadingPopup = false) {
		// -1 means no popup was shown. It is only passed to ClearLoadingPopup when
		// showLoadingPopup is true.
		int loadingPopupId = -1;
		if (showLoadingPopup) {
			Log.Warning("GoOnlineCoroutine 1");
			loadingPopupId = LoadingPopupManager.ShowLoadingPopup(0.0f, LoadingPopupManager.LoadingType.transparent);
		}
		
		Log.Info("InitializationManager.Orchestrator: Starting OnlineSequence");
		var sw = Stopwatch.StartNew();
		
		// Start OnlineSequence
		yield return StartCoroutine(OnlineSequence());
		
		CrittercismSetUserName();
		Log.Info("InitializationManager.Orchestrator: OnlineSequence took: " + sw.ElapsedMilliseconds);
		
		if (showLoadingPopup) {
			Log.Warning("GoOnlineCoroutine 2");
			LoadingPopupManager.ClearLoadingPopup(loadingPopupId);
		}
		
		// now wait until the loading popup is gone
		if (showLoadingPopup) {
			while (LoadingPopupManager.Displayed) {
				yield return 0;
			}
		}
		
		// Done
		OnStateChanged(State.OnlineReady);
	}
	
	
	
	// UNBUNDLING
	
	IEnumerator UnbundleRequiredFiles() {

		string error = null;
		// keyValue.db is copied from streaming assets only when no persistent copy exists; an
		// existing file is kept. An error reported through the callback becomes an exception.
		string persistentPath = Path.Combine(persistentDataPath, "keyValue.db");
		if (!File.Exists(persistentPath)) {
			string streamingPath = Path.Combine(streamingAssetsPath, "keyValue.db");
			Log.Debug("Unbundling file: " + streamingPath);
			yield return StartCoroutine(UnbundleUtility.UnbundleCoroutine(streamingPath, persistentPath, (inError) => error = inError));
			if (!string.IsNullOrEmpty(error))
				throw new Exception("Error unbundling keyValue.db: " + error);
		}
		
		KeyValueStorage.Init();
		
		if (Singleton<DataModelFile>.instance.UnbundleNeeded()) {
			bool done = false;
			// UnbundleDynamic reports completion through a callback, so the flag is polled once
			// per frame. A null or empty error counts as success.
			Singleton<DataModelFile>.instance.UnbundleDynamic((outError) => {done = true; error = outError;});
			while (!done) yield return 0;
			if (!string.IsNullOrEmpty(error))
				throw new Exception("Error unbundling dataModel.db: " + error);
		}
	}
	
	IEnumerator OnlineSequence() {
		TestTimeUtility.AddLoginRequest("START", "Orchestrator: OnlineSequence");
		
		Singleton<SessionManager>.instance.Init();

		// Polls once per frame, with no time limit, until SessionManager reports Connected.
		while (Singleton<SessionManager>.instance.connectedState != SessionManager.ConnectedState.Connected) {
			yield return 0;
		}
		
		TestTimeUtility.AddLoginRequest("READY", "Orchestrator: OnlineSequence");
		
	}
	
	IEnumerator TutorialSequence() {
		
		Singleton<SessionManager>.instance.InitOnTutorial();

		while (Singleton<SessionManager>.instance.connectedState != SessionManager.ConnectedState.Tutorial) {
			yield return 0;
		}
		
	}
	
	
	/// <summary>
	/// Runs cb at once if currentState has already reached state. Otherwise it adds a one-shot
	/// handler. Example: with currentState BootReady and a request for OnlineReady, the immediate
	/// replay of BootReady fails the test. The later OnlineReady change then removes the handler
	/// and runs cb.
	/// </summary>
	public void ExecuteOnState(State state, System.Action cb) {
		if (state <= currentState) {
			cb();
			return;
		}
		// handler is set to null first so the lambda can refer to itself when removing its own
		// subscription.
		StateChangedHandler handler = null;
		handler = (State newState) => {
			if (state <= newState) {
				StateChanged -= handler;
				cb();
			}
		};
		StateChanged += handler;
	}

	
	/// <summary>
	/// Enqueues a connect request and polls until its callback fires. On error it discards the
	/// dynamic data model and throws. On success it stores the version, hash and asset URL and
	/// raises DataModelUpdated.
	/// </summary>
	public IEnumerator DataModelConnect () {

		bool done = false;
		string error = null;
		Singleton<DataModelQueue>.instance.Enqueue(DataModelQueue.Request.Connect(Singleton<DataModelFile>.instance.GetPath(), response => {
			if (response.error != null) {
				Singleton<DataModelFile>.instance.DiscardDynamic();
				error = "Error connecting to DataModel: " + response.error.description;
				done = true;
				return;
			}
			
			var data = response.dataModel as ConnectDataModel;
			dataModelVersion = data.version;
			dataModelHash = data.hash;
			dataModelAssetUrl = data.assetUrl;
			done = true;
		}));
		while (!done) yield return 0;
		if (error != null)
			throw new Exception(error);

		if (DataModelUpdated != null)
			DataModelUpdated();
	}

	/// <summary>
	/// Awake calls this before SetEnvironment loads the environment config, so the metadata uses
	/// whatever values AppConfig holds at that point.
	/// </summary>
	void CrittercismInit() {
		CrittercismUtil.Init(AppConfig.clientVersion);
		
		// Add metadata that we want to appear with all reports - no more than 10 metadata entries.
		CrittercismUtil.SetMetadata(
			new string[]{"Build Hash", "Build Date", "Build Environment"}, 
			new string[]{AppConfig.buildHash, AppConfig.buildDate, AppConfig.currentEnvironmentType.ToString()});
	}
			
	/// <summary>
	/// Called after OnlineSequence. It reads the id from the profile held by UserProfileManager.
	/// </summary>
	void CrittercismSetUserName() {
		CrittercismUtil.SetUsername(Singleton<UserProfileManager>.instance.UserProfile.mobageId.ToString());
	}
	
	/// <summary>
	/// Guarantees that non-tutorial base functionality is initialized.
	/// </summary>
	IEnumerator BootSequence() {
		// BootSequence opens its own title popup inside the one Orchestrator opened. Each popup is
		// cleared by its own id.
		int loadingPopupId = LoadingPopupManager.ShowLoadingPopup(0.0f, LoadingPopupManager.LoadingType.title);

		// Reporting
	
		Singleton<Reporting>.Instantiate();

		// Model
	
		Singleton<DataModelQueue>.Instantiate();
			
		Log.Info("InitializationManager.BootSequence: DataModelConnect Start");
		// DataModelQueue is instantiated just above because DataModelConnect enqueues its request
		// on it.
		yield return StartCoroutine(DataModelConnect());
		Log.Info("InitializationManager.BootSequence: DataModelConnect Finish");

		// Localization
	
		Log.Info("InitializationManager.BootSequence: LocalizationManager Start");
		Singleton<LocalizationManager>.Instantiate();
		yield return StartCoroutine(Singleton<LocalizationManager>.instance.Init());
		Log.Info("InitializationManager.BootSequence: LocalizationManager Finish");
	
		// Screen

	
		Log.Info("InitializationManager.BootSequence: ScreenManager Start");
		Singleton<ScreenManager>.Instantiate();

		// Social
		Log.Info("INIT SOCIAL MANAGER");
		Singleton<SocialManagerAndroid>.Instantiate();
	
		// Tutorial
	
		TutorialState.Init();
	
		// UserProfile
	
		Singleton<UserProfileManager>.Instantiate();
	
		// GameStates
	
		Singleton<GameStatesManager>.Instantiate();
		Singleton<GameStatesManager>.instance.Init();

		// TouchKit
		
		Singleton<TouchKitManager>.Instantiate();
		Singleton<TouchKitManager>.instance.Init();
		
		// TouchInput
		
		Singleton<TouchInputManager>.Instantiate();
		Singleton<TouchInputManager>.instance.Init();
		
		// Button
		
		Singleton<ButtonManager>.Instantiate();
		yield return StartCoroutine(Singleton<ButtonManager>.instance.Init());

		// Audio
		
		Singleton<AudioManager>.Instantiate();

		// Notifications

		Singleton<NotificationsPopUpManager>.Instantiate();
		// The notifications init is started but not awaited, so the boot sequence continues while
		// it runs.
		StartCoroutine(Singleton<NotificationsPopUpManager>.instance.Init());



		// Match
	
		Singleton<MatchManager>.Instantiate();


		// must create this before we Init UserProfileManager
		Singleton<PubnubConnection>.Instantiate();
	
		// Networking

		
		Singleton<WorkQueue>.Instantiate();
		Singleton<NetworkQueue>.Instantiate();
		// need to init pubnub before we init user since we need to subscribe to their channel
		// (the channel comes with the profile at login)
		Singleton<SessionManager>.instance.ExecuteOnStateConnected(() => StartCoroutine(Singleton<MatchManager>.instance.Init(Singleton<UserProfileManager>.instance.UserProfile.channelId)));
		
		Singleton<UserProfileManager>.instance.Init();

			
		// AssetBundleManager

		Singleton<AssetBundleQueue>.Instantiate();
		// The boot sequence waits for the asset bundle init to finish before it creates the file
		// storage, remote image and narrative managers.
		yield return StartCoroutine(Singleton<AssetBundleManager>.instance.Init());
	
			


		// Battle materials
		FileStorage.Instantiate();

		// NPC picture loader
		RemoteImages.Instantiate();

		// Narrative
		Singleton<NarrativeManager>.Instantiate();
		Singleton<NarrativeManager>.instance.Init();

		// Clears only the popup opened at the start of BootSequence. Orchestrator's popup stays
		// until its branch finishes.
		LoadingPopupManager.ClearLoadingPopup(loadingPopupId);
	}
}
