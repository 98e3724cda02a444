/*
 * Builds the data that describes a popup: text, button labels, button callbacks and presentation
 * flags, mostly through static factory methods. Simple one- and two-button dialogs all funnel into
 * Full, which fills the title, message and the left and right buttons. CancelOk, NoYes, both Ok
 * overloads and OkCannotClose first make sure the shared static cache of button labels has been
 * filled by OnLocalize. Error and notice factories build on these and switch off the back and
 * close buttons when the user must answer through a button, often one that quits. Feature popups
 * instead create a controller-specific nested Model, set its fields and flags, and return it as a
 * PopupDataModel; ShowCurrencyPopup is the only member that also shows a popup, through
 * PopupManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupDataModel
{
	/// <summary>
	/// Becomes true on the first OnLocalize call; while it is false OnLocalize fills the label
	/// cache with Add, and once it is true later calls skip that block and only rewrite the
	/// fallback strings.
	/// </summary>
	public static bool localized = false;

	/// <summary>
	/// Label cache keyed by localization key and shared by every instance; filled lazily by
	/// OnLocalize and read by CancelOk, NoYes, both Ok overloads and OkCannotClose.
	/// </summary>
	private static Dictionary<string, string> _textStrings = new Dictionary<string, string>();

	/// <summary>
	/// Title and body of the popup; Full copies both straight from its arguments.
	/// </summary>
	public string title;

	public string message;

	/// <summary>
	/// No factory in this class sets inputText, confirmNameAction, afterRemoveAction, id, _destroy,
	/// isHelpPopup or hasToDisableList, so they keep their defaults unless a caller assigns them.
	/// </summary>
	public string inputText;

	/// <summary>
	/// Left button label and callback; One, both Ok overloads and OkCannotClose leave both null, so
	/// those popups carry data for the right-hand button only.
	/// </summary>
	public string leftLabel;

	/// <summary>
	/// Right button label and callback; single-button factories put their one button on this side,
	/// and its action may be null, as in the two-argument Ok.
	/// </summary>
	public string rightLabel;

	public Action leftAction;

	public Action rightAction;

	public Action<string> confirmNameAction;

	public Action afterRemoveAction;

	public int id;

	public bool _destroy;

	public bool isHelpPopup;

	public bool hasToDisableList = true;

	/// <summary>
	/// Presentation switches that start out true; factories that change them mostly turn them off,
	/// while MaxCoffeeReached and ErrorClaimingCrystals set the button flags to true again,
	/// GachaResult copies allowBack into enableBackButton and Recycle forwards its two callback
	/// flags.
	/// </summary>
	public bool fadeInAnimation = true;

	public bool fadeOutAnimation = true;

	public bool callOpenCallback = true;

	public bool callCloseCallback = true;

	public bool enableBackButton = true;

	/// <summary>
	/// enableCloseButton and enableBackButton are switched off together when the popup must be left
	/// through its own button, as in OkCannotClose, NetworkError and the popups whose OK quits.
	/// </summary>
	public bool enableCloseButton = true;

	public bool enableOverlay = true;

	public bool playOpenSound = true;

	public bool playCloseSound = true;

	public PopupDataModel()
	{
	}

	/// <summary>
	/// Fills the label cache from LocalizationManager for fourteen keys, then overwrites six of
	/// them with fixed English text through DefaultStrings. The localized flag keeps the Add calls
	/// from running twice, because Dictionary.Add throws on a key already present; on a repeat call
	/// only DefaultStrings runs, so ui_cancel, ui_no, ui_yes and the other looked-up keys keep the
	/// values read the first time.
	/// </summary>
	private static void OnLocalize()
	{
		if (!localized)
		{
			_textStrings.Add("ui_cancel", LocalizationManager.instance.Get("ui_cancel"));
			_textStrings.Add("ui_no", LocalizationManager.instance.Get("ui_no"));
			_textStrings.Add("ui_ok", LocalizationManager.instance.Get("ui_ok"));
			_textStrings.Add("ui_yes", LocalizationManager.instance.Get("ui_yes"));
			_textStrings.Add("ui_popup_cannot_connect", LocalizationManager.instance.Get("ui_popup_cannot_connect"));
			_textStrings.Add("ui_popup_try_again", LocalizationManager.instance.Get("ui_popup_try_again"));
			_textStrings.Add("ui_quit", LocalizationManager.instance.Get("ui_quit"));
			_textStrings.Add("ui_popup_try_later", LocalizationManager.instance.Get("ui_popup_try_later"));
			_textStrings.Add("ui_retry", LocalizationManager.instance.Get("ui_retry"));
			_textStrings.Add("ui_popup_title_sync", LocalizationManager.instance.Get("ui_popup_title_sync"));
			_textStrings.Add("ui_popup_body_sync", LocalizationManager.instance.Get("ui_popup_body_sync"));
			_textStrings.Add("ui_popup_maintenance", LocalizationManager.instance.Get("ui_popup_maintenance"));
			_textStrings.Add("ui_error", LocalizationManager.instance.Get("ui_error"));
			_textStrings.Add("ui_disconnected", LocalizationManager.instance.Get("ui_disconnected"));
		}
		// Set after the block whether or not the block ran, so every call leaves the flag true.
		localized = true;
		// Runs after the lookups so the fixed strings win: for example ui_ok always ends up as
		// "OK", whatever LocalizationManager returned for it.
		PopupDataModel.DefaultStrings();
	}

	/// <summary>
	/// Writes through the indexer, which adds a missing key or replaces an existing one, so it
	/// works whether or not the Add block ran; only these six keys are fixed and the rest keep
	/// their looked-up values.
	/// </summary>
	private static void DefaultStrings()
	{
		_textStrings["ui_popup_cannot_connect"] = "Cannot Connect";
		_textStrings["ui_popup_try_again"] = "Would you like to try again?";
		_textStrings["ui_popup_try_later"] = "Please try again later.";
		_textStrings["ui_retry"] = "Retry";
		_textStrings["ui_quit"] = "Quit";
		_textStrings["ui_ok"] = "OK";
	}

	/// <summary>
	/// Shared builder for the button dialogs: copies the six arguments into a new model and leaves
	/// every flag at its default, so the popup stays closable, can be backed out of and fades in
	/// and out unless the caller changes that.
	/// </summary>
	public static PopupDataModel Full(string title, string message, string leftLabel, Action leftAction, string rightLabel, Action rightAction)
	{
		return new PopupDataModel{ 
			title = title, 
			message = message, 
			leftLabel = leftLabel, 
			leftAction = leftAction, 
			rightLabel = rightLabel, 
			rightAction = rightAction
		};
	}

	/// <summary>
	/// Cancel goes on the left and OK on the right; cancelAction may be null, in which case the
	/// left button has a label but no callback.
	/// </summary>
	public static PopupDataModel CancelOk(string title, string message, Action okAction, Action cancelAction = null)
	{
		// Refills the cache when it is empty or when ui_ok still starts with "ui_"; after a first
		// OnLocalize ui_ok is the fixed "OK", so this test is false from then on.
		if (PopupDataModel._textStrings.Count == 0 || PopupDataModel._textStrings["ui_ok"].StartsWith("ui_"))
		{
			PopupDataModel.OnLocalize();
		}
		return PopupDataModel.Full(title, message, PopupDataModel._textStrings["ui_cancel"], cancelAction, PopupDataModel._textStrings["ui_ok"], okAction);
	}

	/// <summary>
	/// Same layout as CancelOk, with No on the left and Yes on the right.
	/// </summary>
	public static PopupDataModel NoYes(string title, string message, Action yesAction, Action noAction = null)
	{
		// Tests ui_no rather than ui_ok; if ui_no still starts with "ui_" after the first fill,
		// OnLocalize runs again but only DefaultStrings executes, so ui_no is not read again.
		if (PopupDataModel._textStrings.Count == 0 || PopupDataModel._textStrings["ui_no"].StartsWith("ui_"))
		{
			PopupDataModel.OnLocalize();
		}
		return PopupDataModel.Full(title, message, PopupDataModel._textStrings["ui_no"], noAction, PopupDataModel._textStrings["ui_yes"], yesAction);
	}

	/// <summary>
	/// The label comes from the caller, so no cache check is needed; the left side is passed as
	/// null label and null action.
	/// </summary>
	public static PopupDataModel One(string title, string message, string buttonLabel, Action buttonAction)
	{
		return PopupDataModel.Full(title, message, null, null, buttonLabel, buttonAction);
	}

	/// <summary>
	/// OK button with no callback attached.
	/// </summary>
	public static PopupDataModel Ok(string title, string message)
	{
		if (PopupDataModel._textStrings.Count == 0 || PopupDataModel._textStrings["ui_ok"].StartsWith("ui_"))
		{
			PopupDataModel.OnLocalize();
		}
		return PopupDataModel.Full(title, message, null, null, PopupDataModel._textStrings["ui_ok"], null);
	}

	/// <summary>
	/// Same as the two-argument Ok but attaches okAction to the OK button.
	/// </summary>
	public static PopupDataModel Ok(string title, string message, Action okAction)
	{
		if (PopupDataModel._textStrings.Count == 0 || PopupDataModel._textStrings["ui_ok"].StartsWith("ui_"))
		{
			PopupDataModel.OnLocalize();
		}
		return PopupDataModel.Full(title, message, null, null, PopupDataModel._textStrings["ui_ok"], okAction);
	}

	/// <summary>
	/// OK dialog that can only be left through its button: close and back are both disabled after
	/// Full builds it.
	/// </summary>
	public static PopupDataModel OkCannotClose(string title, string message, Action okAction)
	{
		if (PopupDataModel._textStrings.Count == 0 || PopupDataModel._textStrings["ui_ok"].StartsWith("ui_"))
		{
			PopupDataModel.OnLocalize();
		}
		PopupDataModel popupModel = PopupDataModel.Full(title, message, null, null, PopupDataModel._textStrings["ui_ok"], okAction);
		popupModel.enableCloseButton = false;
		popupModel.enableBackButton = false;
		return popupModel;
	}

	/// <summary>
	/// Reads its strings from LocalizationManager directly instead of the cache, so it does not
	/// depend on OnLocalize having run. Quit sits on the left with QuitUtility.Quit and Retry on
	/// the right with the caller's callback; back and close are off, leaving those two buttons as
	/// the only way out.
	/// </summary>
	public static PopupDataModel NetworkError(Action retry)
	{
		PopupDataModel popupModel = PopupDataModel.Full(LocalizationManager.instance.Get("ui_popup_cannot_connect"), LocalizationManager.instance.Get("ui_popup_try_again"), LocalizationManager.instance.Get("ui_quit"), new Action(QuitUtility.Quit), LocalizationManager.instance.Get("ui_retry"), retry);
		popupModel.enableBackButton = false;
		popupModel.enableCloseButton = false;
		return popupModel;
	}

	public static PopupDataModel CannotLoginWithMobagePopup(Action okAction)
	{
		PopupDataModel popupModel = PopupDataModel.OkCannotClose(LocalizationManager.instance.Get("ui_new_mobage_in_game_alert_title"), LocalizationManager.instance.Get("ui_new_mobage_in_game_alert_body"), okAction);
		return popupModel;
	}

	public static PopupDataModel ErrorDownloadingAssetBundlePopup(Action okAction)
	{
		PopupDataModel popupModel = PopupDataModel.OkCannotClose(LocalizationManager.instance.Get("ui_error_downloading_ab_title"), LocalizationManager.instance.Get("ui_error_downloading_ab_body"), okAction);
		return popupModel;
	}

	public static PopupDataModel DisconnectedPopup(Action cb)
	{
		PopupDataModel popupModel = PopupDataModel.OkCannotClose(LocalizationManager.instance.Get("ui_error"), LocalizationManager.instance.Get("ui_disconnected"), cb);
		return popupModel;
	}

	/// <summary>
	/// Non-fatal counterpart of NetworkError: one OK button with the caller's callback instead of
	/// Quit and Retry, still with close and back disabled.
	/// </summary>
	public static PopupDataModel NetworkErrorNonFatal(Action okAction)
	{
		PopupDataModel popupModel = PopupDataModel.OkCannotClose(LocalizationManager.instance.Get("ui_popup_cannot_connect"), LocalizationManager.instance.Get("ui_popup_try_later"), okAction);
		return popupModel;
	}

	/// <summary>
	/// Only the close button is disabled; enableBackButton keeps its default of true, unlike
	/// OkCannotClose.
	/// </summary>
	public static PopupDataModel ASCPursaceSuccess(Action okAction)
	{
		PopupDataModel popupModel = PopupDataModel.Ok(LocalizationManager.instance.Get("ui_popup_asc_success_title"), LocalizationManager.instance.Get("ui_popup_asc_success_description"), okAction);
		popupModel.enableCloseButton = false;
		return popupModel;
	}

	/// <summary>
	/// One-button popup whose button opens config.url and then quits; the lambda captures config
	/// itself, so url is read when the button fires, not when the popup is built.
	/// </summary>
	public static PopupDataModel BinaryUpdateRequired(PopupDataModel.BinaryUpdateRequiredConfig config)
	{
		PopupDataModel popupModel = PopupDataModel.One(config.title, config.message, config.button, () => {
			Application.OpenURL(config.url);
			QuitUtility.Quit();
		});
		popupModel.enableBackButton = false;
		popupModel.enableCloseButton = false;
		return popupModel;
	}

	/// <summary>
	/// The title is localized but the body is the caller's message as given; OK quits through
	/// QuitUtility.Quit and back and close are off, so quitting is the only path offered.
	/// </summary>
	public static PopupDataModel Maintenance(string message)
	{
		PopupDataModel popupModel = PopupDataModel.Ok(LocalizationManager.instance.Get("ui_popup_maintenance"), message, new Action(QuitUtility.Quit));
		popupModel.enableBackButton = false;
		popupModel.enableCloseButton = false;
		return popupModel;
	}

	/// <summary>
	/// Same quit-only pattern as Maintenance, with both texts localized.
	/// </summary>
	public static PopupDataModel InvalidSession()
	{
		PopupDataModel popupModel = PopupDataModel.Ok(LocalizationManager.instance.Get("ui_popup_invalid_session_title"), LocalizationManager.instance.Get("ui_popup_invalid_session_message"), new Action(QuitUtility.Quit));
		popupModel.enableBackButton = false;
		popupModel.enableCloseButton = false;
		return popupModel;
	}

	/// <summary>
	/// Sets both button flags to true, matching their defaults, so this popup stays freely
	/// dismissable and its OK has no callback.
	/// </summary>
	public static PopupDataModel MaxCoffeeReached()
	{
		PopupDataModel popupModel = PopupDataModel.Ok(LocalizationManager.instance.Get("ui_popup_max_coffee_reached_title"), LocalizationManager.instance.Get("ui_popup_max_coffee_reached_message"), null);
		popupModel.enableBackButton = true;
		popupModel.enableCloseButton = true;
		return popupModel;
	}

	/// <summary>
	/// Same dismissable, callback-free OK popup as MaxCoffeeReached.
	/// </summary>
	public static PopupDataModel ErrorClaimingCrystals()
	{
		PopupDataModel popupModel = PopupDataModel.Ok(LocalizationManager.instance.Get("ui_popup_error_claiming_crystals_title"), LocalizationManager.instance.Get("ui_popup_error_claiming_crystals_message"), null);
		popupModel.enableBackButton = true;
		popupModel.enableCloseButton = true;
		return popupModel;
	}

	/// <summary>
	/// Quit-only OK popup; its two keys go straight to LocalizationManager even though OnLocalize
	/// also caches them.
	/// </summary>
	public static PopupDataModel OutOfSync()
	{
		PopupDataModel popupModel = PopupDataModel.Ok(LocalizationManager.instance.Get("ui_popup_title_sync"), LocalizationManager.instance.Get("ui_popup_body_sync"), new Action(QuitUtility.Quit));
		popupModel.enableBackButton = false;
		popupModel.enableCloseButton = false;
		return popupModel;
	}

	/// <summary>
	/// Builds the body by alternating three localized labels with the three arguments: debug label,
	/// errorCode, description label, errorDescription, message label, errorMessage. With errorCode
	/// "500" the text shows the debug label immediately followed by 500, so any spacing or line
	/// breaks must come from the labels; a null argument concatenates as an empty string.
	/// </summary>
	public static PopupDataModel OutOfSyncVervose(string errorCode, string errorDescription, string errorMessage)
	{
		string errorString = LocalizationManager.instance.Get("ui_network_error_debug") + errorCode + LocalizationManager.instance.Get("ui_network_error_description") + errorDescription + LocalizationManager.instance.Get("ui_network_error_message") + errorMessage;
		PopupDataModel popupModel = PopupDataModel.Ok(LocalizationManager.instance.Get("ui_network_error"), errorString, new Action(QuitUtility.Quit));
		popupModel.enableBackButton = false;
		popupModel.enableCloseButton = false;
		return popupModel;
	}

	/// <summary>
	/// Uses the tutorial controller's own model and switches off back, open and close callbacks,
	/// both fades, the overlay and both sounds.
	/// </summary>
	public static PopupDataModel TutorialDialogue(Action finishCb)
	{
		TutorialDialoguePopUpController.Model tutorialDialogueEditorModel = new TutorialDialoguePopUpController.Model();
		tutorialDialogueEditorModel.finishCB = finishCb;
		tutorialDialogueEditorModel.enableBackButton = false;
		tutorialDialogueEditorModel.callOpenCallback = false;
		tutorialDialogueEditorModel.callCloseCallback = false;
		tutorialDialogueEditorModel.fadeInAnimation = false;
		tutorialDialogueEditorModel.fadeOutAnimation = false;
		tutorialDialogueEditorModel.enableOverlay = false;
		tutorialDialogueEditorModel.playOpenSound = false;
		tutorialDialogueEditorModel.playCloseSound = false;
		return tutorialDialogueEditorModel;
	}

	/// <summary>
	/// transitionFrom defaults to the default value of TransitionFrom; fades and the back button
	/// are off while the close button keeps its default.
	/// </summary>
	public static PopupDataModel WebView(string url, WebViewPopUpController.TransitionFrom transitionFrom = default(WebViewPopUpController.TransitionFrom), Action dismissCB = null)
	{
		WebViewPopUpController.Model webViewEditorModel = new WebViewPopUpController.Model();
		webViewEditorModel.url = url;
		webViewEditorModel.transitionFrom = transitionFrom;
		webViewEditorModel.dismissCB = dismissCB;
		webViewEditorModel.fadeInAnimation = false;
		webViewEditorModel.fadeOutAnimation = false;
		webViewEditorModel.enableBackButton = false;
		return webViewEditorModel;
	}

	/// <summary>
	/// Wraps the notice data and its two callbacks in the notice controller's model; every flag
	/// keeps its default.
	/// </summary>
	public static PopupDataModel Notice(Action<NoticeManager.Actions> goCallback, Action closeCallback, NoticeManager.NoticeDataModel notice)
	{
		PopupDataModel popupModel = new NoticePopupController.Model{ 
			goCallback = goCallback, 
			closeCallback = closeCallback, 
			notice = notice
		};
		return popupModel;
	}

	public static PopupDataModel SelectBoost(Action goCallback = null, Action dismissCallback = null)
	{
		PopupDataModel popupModel = new SelectBoostPopupController.Model{ 
			goCallback = goCallback, 
			dismissCallback = dismissCallback
		};
		return popupModel;
	}

	/// <summary>
	/// Back is off while searching; callback may be null.
	/// </summary>
	public static PopupDataModel SearchingOpponent(Action callback = null)
	{
		SearchingOpponentPopupController.Model searchingOpponentEditorModel = new SearchingOpponentPopupController.Model();
		searchingOpponentEditorModel.callback = callback;
		searchingOpponentEditorModel.enableBackButton = false;
		return searchingOpponentEditorModel;
	}

	/// <summary>
	/// Only the dismiss callback is set, so every flag keeps its default.
	/// </summary>
	public static PopupDataModel Settings(Action dismissCB = null)
	{
		PopupDataModel popupModel = new SettingsPopUpController.Model{ dismissCB = dismissCB };
		return popupModel;
	}

	public static PopupDataModel Shop(Action dismissCB = null)
	{
		PopupDataModel popupModel = new ShopPopUpController.Model{ dismissCB = dismissCB };
		return popupModel;
	}

	/// <summary>
	/// Unlike most factories, lets the caller choose callOpenCallback and callCloseCallback, both
	/// true unless passed otherwise; processCB is stored as the model's callback.
	/// </summary>
	public static PopupDataModel Recycle(string creatureId, int foodValue, Action<string> processCB, Action dismissCB, bool callOpenCallback = true, bool callCloseCallback = true)
	{
		PopupDataModel popupModel = new RecyclePopupController.Model{ 
			creatureId = creatureId, 
			foodValue = foodValue, 
			callback = processCB, 
			dismissCallback = dismissCB, 
			callOpenCallback = callOpenCallback, 
			callCloseCallback = callCloseCallback
		};
		return popupModel;
	}

	/// <summary>
	/// Keeps fades and buttons at their defaults but mutes the open and close sounds.
	/// </summary>
	public static PopupDataModel AnimationScene(int bundleId, string animationName, Action finishCallback)
	{
		AnimationPopupController.Model animationEditorModel = new AnimationPopupController.Model();
		animationEditorModel.bundleId = bundleId;
		animationEditorModel.animationName = animationName;
		animationEditorModel.finishCallback = finishCallback;
		animationEditorModel.playOpenSound = false;
		animationEditorModel.playCloseSound = false;
		return animationEditorModel;
	}

	/// <summary>
	/// Disables back, the open and close callbacks and both sounds; fades stay on.
	/// </summary>
	public static PopupDataModel GachaAnimation(string definitionId, Action initCallback, Action finishCallback)
	{
		GachaAnimationController.Model gachaAnimationEditorModel = new GachaAnimationController.Model();
		gachaAnimationEditorModel.definitionId = definitionId;
		gachaAnimationEditorModel.initCallback = initCallback;
		gachaAnimationEditorModel.finishCallback = finishCallback;
		gachaAnimationEditorModel.enableBackButton = false;
		gachaAnimationEditorModel.callOpenCallback = false;
		gachaAnimationEditorModel.callCloseCallback = false;
		gachaAnimationEditorModel.playOpenSound = false;
		gachaAnimationEditorModel.playCloseSound = false;
		return gachaAnimationEditorModel;
	}

	/// <summary>
	/// Back is off; everything else stays at its default.
	/// </summary>
	public static PopupDataModel BattleResults(ResultsPopupController.Result result)
	{
		ResultsPopupController.Model battleResultsEditorModel = new ResultsPopupController.Model();
		battleResultsEditorModel.result = result;
		battleResultsEditorModel.enableBackButton = false;
		return battleResultsEditorModel;
	}

	/// <summary>
	/// Copies all nine arguments into the boss results model, storing battleScore as score and
	/// foodScore as food, and disables back.
	/// </summary>
	public static PopupDataModel BossBattleResults(BossResultsPopupController.Result result, int battleScore, int foodScore, MatchManager.MatchPuzzleType typeOfBoss, string levelId, List<int> thresholds, string bossInstructionsKey, Action rematchCallback, Action buyMoreTImeCallback)
	{
		BossResultsPopupController.Model bossResult = new BossResultsPopupController.Model();
		bossResult.result = result;
		bossResult.score = battleScore;
		bossResult.food = foodScore;
		bossResult.typeOfBoss = typeOfBoss;
		bossResult.levelId = levelId;
		bossResult.thresholds = thresholds;
		bossResult.rematchCB = rematchCallback;
		bossResult.buyMoreTimeCB = buyMoreTImeCallback;
		bossResult.enableBackButton = false;
		bossResult.bossInstructionsKey = bossInstructionsKey;
		return bossResult;
	}

	public static PopupDataModel SearchFriend(Action callback)
	{
		PopupDataModel model = new SearchFriendPopUpController.Model{ dismissCB = callback };
		return model;
	}

	public static PopupDataModel Inbox(Action dismissCB, Action acceptCB)
	{
		PopupDataModel model = new InboxPopUpController.Model{ 
			dismissCB = dismissCB, 
			acceptCB = acceptCB
		};
		return model;
	}

	public static PopupDataModel Gift(Action dismissCB, Action acceptCB)
	{
		PopupDataModel model = new GiftPopUpController.Model{ 
			dismissCB = dismissCB, 
			acceptCB = acceptCB
		};
		return model;
	}

	/// <summary>
	/// allowBack decides enableBackButton; isPlayFadeOut is a field of the gacha model, separate
	/// from the inherited fadeOutAnimation, which stays true.
	/// </summary>
	public static PopupDataModel GachaResult(bool allowBack, string characterId, string instanceId, GachaResultPopUpController.SetByScene scene, Action onDismiss = null, Action recycle = null, Action keep = null, bool isPlayFadeOut = true)
	{
		return new GachaResultPopUpController.Model
		{
			characterId = characterId,
			instanceId = instanceId,
			recycleCB = recycle,
			keepCB = keep,
			isPlayFadeOut = isPlayFadeOut,
			dismissCB = onDismiss,
			scene = scene,
			enableBackButton = allowBack
		};
	}

	public static PopupDataModel Swap(string creatureId, Action<string> changeCallback, Action dismissCalback)
	{
		PopupDataModel model = new SwapPopupController.Model{ 
			creatureId = creatureId, 
			changeCallback = changeCallback, 
			dismissCallback = dismissCalback
		};
		return model;
	}

	public static PopupDataModel BuyResources(ShopDataModel.ShopItemType shopType, Action callback, Action dismissCallback)
	{
		PopupDataModel model = new BuyResourcesPopUpController.Model{ 
			shopType = shopType, 
			callback = callback, 
			dismissCallback = dismissCallback
		};
		return model;
	}

	public static PopupDataModel BuyASC(Action callback, Action dismissCallback)
	{
		PopupDataModel model = new BuyASCPopUpController.Model{ 
			callback = callback, 
			dismissCallback = dismissCallback
		};
		return model;
	}

	public static PopupDataModel Feed(UserCharacter userCharacter, Action<int, int> processCB, Action dismissCB)
	{
		PopupDataModel model = new FeedPopupController.Model{ 
			userCharacter = userCharacter, 
			callback = processCB, 
			dismissCallback = dismissCB
		};
		return model;
	}

	public static PopupDataModel Achievement(Action dismissCB = null)
	{
		PopupDataModel model = new AchievementPopUpController.Model{ dismissCB = dismissCB };
		return model;
	}

	public static PopupDataModel AchievementNotification(string achievementName, string achievementDescription, Action dismissCB)
	{
		AchievementNotificationPopUpController.Model achievementNotificationModel = new AchievementNotificationPopUpController.Model();
		achievementNotificationModel.achivementName = achievementName;
		achievementNotificationModel.achivementDescription = achievementDescription;
		achievementNotificationModel.dismissCB = dismissCB;
		achievementNotificationModel.callOpenCallback = false;
		achievementNotificationModel.callCloseCallback = false;
		achievementNotificationModel.enableOverlay = false;
		achievementNotificationModel.playOpenSound = false;
		achievementNotificationModel.playCloseSound = false;
		return achievementNotificationModel;
	}

	public static PopupDataModel BossBoost(Action dismissCB)
	{
		PopupDataModel model = new SelectBossBoostPopUpController.Model{ dismissCallback = dismissCB };
		return model;
	}

	public static PopupDataModel RankingReward(string giftId, Dictionary<string, ServerUtilities.FriendBasicInfoDM> rankreward, Action dismissCB)
	{
		PopupDataModel model = new RankingRewardPopUpController.Model{ 
			giftId = giftId, 
			rankreward = rankreward, 
			dismissCallback = dismissCB
		};
		return model;
	}

	public static PopupDataModel CoffeShop(Action callback, Action dismissCB)
	{
		PopupDataModel model = new CoffeShopPopUpController.Model{ 
			dismissCallback = dismissCB, 
			callback = callback
		};
		return model;
	}

	public static PopupDataModel PlayerLevelUp(Action dismissCB, List<ServerUtilities.RewardDataModel> LevelUpRewards)
	{
		PopupDataModel model = new PlayerLevelUpPopUpController.Model{ 
			dismissCallback = dismissCB, 
			levelUpRewards = LevelUpRewards
		};
		return model;
	}

	public static PopupDataModel HeadToHeadChallenge(string friendId, string friendName, HeadToHeadChallengeController.H2HChallenger challenger, Action callback = null)
	{
		PopupDataModel model = new HeadToHeadChallengeController.Model{ 
			friend_id = friendId, 
			challenger = challenger, 
			friend_nickname = friendName, 
			callback = callback
		};
		return model;
	}

	/// <summary>
	/// Builds and shows a purchase popup in one call: Crystal goes to the BuyASC model and scene,
	/// and every other item type goes to BuyResources with the type passed on; both callbacks reach
	/// whichever model is built.
	/// </summary>
	public static void ShowCurrencyPopup(ShopDataModel.ShopItemType currencyType, Action callback = null, Action dismissCallback = null)
	{
		if (currencyType == ShopDataModel.ShopItemType.Crystal)
		{
			PopupManager.ShowPopup(PopupDataModel.BuyASC(callback, dismissCallback), SceneTransitionManager.Scene.BuyASCPopUpScene, true, true);
		}
		else
		{
			PopupManager.ShowPopup(PopupDataModel.BuyResources(currencyType, callback, dismissCallback), SceneTransitionManager.Scene.BuyResourcesPopUpScene, true, true);
		}
	}

	public static PopupDataModel Narrative(NarrativeDataModel narrativeData, Action finishCB)
	{
		PopupDataModel model = new NarrativePopUpController.Model{ 
			narrativeData = narrativeData, 
			finishCB = finishCB
		};
		return model;
	}

	/// <summary>
	/// Holds the four values BinaryUpdateRequired needs; the constructor stores them as given,
	/// without checks.
	/// </summary>
	public class BinaryUpdateRequiredConfig
	{
		public string title;

		public string message;

		public string button;

		public string url;

		public BinaryUpdateRequiredConfig(string title, string message, string button, string url)
		{
			this.title = title;
			this.message = message;
			this.button = button;
			this.url = url;
		}
	}
}
