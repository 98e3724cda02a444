/*
 * Runs a fixed, linear tutorial whose order is the declaration order of the Step enum. Init loads
 * the saved step and checkpoint from tutorial key-value storage, and Start rewinds to the step
 * just before the saved checkpoint's range, then calls Advance. Each advance increments
 * _currentStep, saves the checkpoint range the new step falls in, moves to that step's scene if
 * needed, runs the step's action and opens or reconfigures the dialogue popup. Six dictionaries
 * keyed by Step give each step its action, dialogue position, scene, secretary animation, text and
 * type, with one entry for every step from Register to InventoryDialogue7. A callback handed to
 * the dialogue popup calls Advance again once initialization reaches OnlineReady, which chains the
 * steps; moving past the last step certifies completion with the session manager, marks the
 * profile done and returns home.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class TutorialState
{
	//Const
	private const string TIME_INIT_KEY = "<t>";
	/// <summary>
	/// Closing tag of the pause marker that TIME_INIT_KEY opens. A number wrapped in these tags,
	/// such as &lt;t&gt;1.5&lt;/t&gt;, is removed from the text by CurrentStepText and stored as a
	/// pause keyed by the character index where the marker stood.
	/// </summary>
	private const string TIME_FINISH_KEY = "</t>";

	/// <summary>
	/// Tutorial-scoped storage, assigned only in Init. GetCheckPoint, SetCheckPoint and
	/// FinishTutorial all read or write through it, so Init must run before Start, Advance or
	/// SkipTutorial's callback reach those methods.
	/// </summary>
	private static KeyValueStorage _tutorialKVS;

	/// <summary>
	/// Handler type for StepChanged. The add accessor calls it with the current step and keeps the
	/// handler only when it returns true.
	/// </summary>
	public delegate bool StepChangedHandler(Step newStep);
	/// <summary>
	/// Holds the handlers that StepChanged's add accessor accepted; the remove accessor takes them
	/// out again.
	/// </summary>
	private static List<StepChangedHandler> _stepHandlers = new List<StepChangedHandler>();
	/// <summary>
	/// Custom event accessors store handlers in _stepHandlers rather than in a compiler-generated
	/// delegate field.
	/// </summary>
	public static event StepChangedHandler StepChanged
	{
		add
		{
			// The handler runs at once with the current step, which is _END until Init or Start
			// sets another. It is stored only if that call returns true, so a handler that returns
			// false runs once and is never added.
			if(value(_currentStep))
			{
				_stepHandlers.Add(value);
			}
		}
		// List.Remove drops the first matching delegate and does nothing when that delegate isn't
		// in the list.
		remove { _stepHandlers.Remove(value); }
	}

	/// <summary>
	/// Copied from AppConfig.skipTutorial in Init. When true, IsDone reports true whatever the
	/// current step.
	/// </summary>
	private static bool _bypassTutorial = false;

	/// <summary>
	/// Current position in the Step sequence. It stays _END until Init or Start sets it, and
	/// FinishTutorial sets it back to _END. The per-step property getters look this value up in the
	/// tables, none of which has an _END entry.
	/// </summary>
	private static Step _currentStep = Step._END;
	/// <summary>
	/// Checkpoint loaded from storage in Init. Start uses it to choose where to resume, and
	/// IsDoneLogin treats any value other than None as past login. SetCheckPoint writes storage but
	/// never updates this field.
	/// </summary>
	private static StepCheckPoint _checkPoint = StepCheckPoint.None;
	/// <summary>
	/// Advance clears both completion flags at the start of every step. The shop popup callback set
	/// up in the ThirdMapOpenShopPopUp action sets FinishStep, and other code can set either flag
	/// through the public properties.
	/// </summary>
	private static bool _finishShowDialogue = false;
	private static bool _finishStep = false;

	/// <summary>
	/// Start rewinds to this step when no checkpoint is stored. Start's Advance then moves one step
	/// past it, so the first step that actually opens is IntroVideo1, not Register.
	/// </summary>
	private static Step _firstStep = Step.Register;
	private static Step _resetStep = Step.IntroVideo2;
	/// <summary>
	/// Advance waits for the session manager's connected state before leaving this step. Start
	/// configures the tutorial user profile only when resuming at a step beyond it.
	/// </summary>
	private static Step _loginStep = Step.TiredMobageLogin;
	/// <summary>
	/// Pause lengths keyed by character index in the cleaned step text. Each read of
	/// CurrentStepText rebuilds it, and it stays null until the first read.
	/// </summary>
	private static Dictionary<int, float> _currentTextPauses;
	/// <summary>
	/// Cached by OpenTutorialDialogue only when it finds an existing dialogue popup controller.
	/// EnableDialogCollider does nothing while this is null.
	/// </summary>
	private static TutorialDialoguePopUpController _tutorialDialoguePopUpController;

	public static bool onlineTutorial = false;
	public static bool LoggedInMobage = false;
	public static bool canHurryUpDialog = true;

	public static bool FinishStep
	{
		get { return _finishStep; }

		set { _finishStep = value; }
	}

	public static bool FinishShowDialogue
	{
		get { return _finishShowDialogue; }

		set { _finishShowDialogue = value; }
	}

	public static Step CurrentStep
	{
		get
		{
			return _currentStep;
		}
	} 

	public static StepCheckPoint CheckPoint
	{
		get
		{
			return _checkPoint;
		}
	} 

	/// <summary>
	/// Looks up the scene for the current step. The dictionary indexer throws KeyNotFoundException
	/// when the step is _END or _PARSE_ERROR, since neither has an entry. CurrentStepType,
	/// CurrentStepText, CurrentStepSecretaryAnimation, CurrentStepActions and
	/// CurrentStepDialoguePosition behave the same way.
	/// </summary>
	public static SceneTransitionManager.Scene CurrentStepScene
	{
		get
		{
			return stepScenes[_currentStep];
		}
	} 

	public static StepType CurrentStepType
	{
		get
		{
			return stepTypes[_currentStep];
		}
	} 

	/// <summary>
	/// Returns the pause stored at a character index of the current step's cleaned text, or 0 when
	/// none was recorded there. It reads the dictionary built by the latest CurrentStepText read,
	/// so that getter must run first for the current step. Before the first read the dictionary is
	/// null.
	/// </summary>
	public static float TextPause(int index)
	{
		if(!_currentTextPauses.ContainsKey(index))
		{
			return 0;
		}
		return _currentTextPauses[index];
	}

	/// <summary>
	/// Builds the text shown for the current step. Pause markers are removed into
	/// _currentTextPauses first, then {username} and {puzzle_score} are filled in. Every read
	/// rebuilds the pause dictionary, so the getter has a side effect that TextPause depends on.
	/// </summary>
	public static string CurrentStepText
	{
		get
		{
			string text = stepTexts[_currentStep];
			_currentTextPauses = new Dictionary<int, float>();
			// Running total of the marker lengths already removed. Matches are found on the
			// original text, so their Index values still count earlier markers. Subtracting this
			// total makes each key point into the text after those markers are gone.
			int offset = 0;
			// The unescaped '.' in the pattern matches any single character, not only a decimal
			// point. float.Parse then receives the text between the tags.
			foreach(Match match in Regex.Matches(text, TIME_INIT_KEY + "([0-9]+).([0-9]+)" + TIME_FINISH_KEY))
			{
				string pause = match.Value.Replace(TIME_INIT_KEY, string.Empty).Replace(TIME_FINISH_KEY, string.Empty);
				float p = float.Parse(pause);
				// Example: in "Hi<t>1.5</t> yo<t>2.0</t>!" the first match is at 2 with length 10,
				// which gives key 2 (the space after "Hi") and pause 1.5. The second match is at
				// 15, and subtracting the offset of 10 gives key 5, the '!' in "Hi yo!". Two
				// markers that meet at the same cleaned index make Add throw ArgumentException.
				_currentTextPauses.Add(match.Index - offset, p);
				offset += match.Length;
				// String.Replace removes every occurrence of this marker text, not just the one at
				// this match.
				text = text.Replace(match.Value, string.Empty);
			}

			// Placeholders are replaced only when a user profile exists. Without a profile, both
			// tokens stay in the text exactly as written. {puzzle_score} takes MatchManager's
			// CurrentBattleScore at the moment of the read.
			if(Singleton<UserProfileManager>.instance.UserProfile != null) {
				text = text.Replace("{username}", Singleton<UserProfileManager>.instance.UserProfile.nickname);
				text = text.Replace("{puzzle_score}", Singleton<MatchManager>.instance.CurrentBattleScore.ToString());
			}
			return text;
		}
	} 

	public static SecretaryAnimationType CurrentStepSecretaryAnimation
	{
		get
		{
			return stepSecretaryAnimation[_currentStep];
		}
	}

	/// <summary>
	/// Null for steps that have no action. OpenTutorialDialogue checks for null before invoking the
	/// action.
	/// </summary>
	public static Action CurrentStepActions
	{
		get
		{
			return stepActions[_currentStep];
		}
	}

	public static DialoguePosition CurrentStepDialoguePosition
	{
		get
		{
			return stepDialoguePosition[_currentStep];
		}
	}

	/// <summary>
	/// Must run before Start. It creates the tutorial storage that every later save uses, restores
	/// the step from CURRENT_STEP and the checkpoint from CHECK_POINT, and reads the bypass
	/// setting.
	/// </summary>
	public static void Init()
	{
		_tutorialKVS = KeyValueStorage.Instance(KeyValueStorage.Storage.TUTORIAL);
		// A missing, empty or unparseable stored step leaves the tutorial at _END.
		SetTutorialState(_tutorialKVS.GetValue<string>("CURRENT_STEP"));
		GetCheckPoint();
		_bypassTutorial = AppConfig.skipTutorial;
	}

	/// <summary>
	/// Restores _checkPoint from its stored name. When the key is missing, the field keeps its
	/// current value, which is None unless something set it earlier.
	/// </summary>
	private static void GetCheckPoint()
	{
		string checkPoint = _tutorialKVS.GetValue<string>("CHECK_POINT");
		if(checkPoint == null)
		{
			return;
		}
		// The stored text is the enum name that SetCheckPoint wrote with ToString, for example
		// FistViewMap.
		_checkPoint = (StepCheckPoint)ParseUtility.ParseEnum(typeof(StepCheckPoint), checkPoint);
	}

	/// <summary>
	/// Picks the step just before the first step of the stored checkpoint's range, because Start
	/// advances once right afterwards. FistViewMap resumes at LandilandIntro, FirstPvpComplete at
	/// SecondMap and GashaTutorial at ThirdMap. These pairs must match the ranges in SetCheckPoint.
	/// The rewind step's own action never runs, because Advance increments before opening a step.
	/// </summary>
	private static void SetStepFromCheckPoint()
	{
		if(_checkPoint == StepCheckPoint.FistViewMap)
		{
			_currentStep = Step.FirstPuzzleSecondAfterPlay;
		}
		else if(_checkPoint == StepCheckPoint.FirstPvpComplete)
		{
			_currentStep = Step.OneRoundMatchEndBattle;
		}
		else if(_checkPoint == StepCheckPoint.GashaTutorial)
		{
			_currentStep = Step.LoseMatchCloseResult;
		}
		else
		{
			// Any other value, including None, restarts the whole tutorial from its beginning.
			_currentStep = _firstStep;
		}
	}

	/// <summary>
	/// Runs after every step change. If the profile already marks the tutorial done, it closes the
	/// current popup and finishes without opening a step. Otherwise it shows the new step,
	/// switching scene first when needed, or, once past the last step, certifies completion with
	/// the server before finishing.
	/// </summary>
	private static void OnStateChanged()
	{
		if(Singleton<UserProfileManager>.instance.TutorialDone)
		{
			PopupManager.DestroyPopup(PopupManager.CurrentPopupDM);
			FinishTutorial();
			return;
		}

		if(_currentStep != Step._END)
		{
			SceneTransitionManager.Scene currentScene = SceneTransitionManager.CurrentScene;
			// When the step's scene differs from the loaded one, the tutorial pushes to that scene
			// and opens the dialogue in the push's completion callback. The step action therefore
			// runs only after the step's own scene is current.
			if(currentScene != CurrentStepScene)
			{
				SceneTransitionManager.TutorialPushToScene(CurrentStepScene, () => 
				                                           {
					OpenTutorialDialogue();	
				});
			}
			else
			{
				OpenTutorialDialogue();
			}
		}
		else
		{
			// Reached after the last step. It tracks the final tutorial event, then asks the
			// server to certify completion. Only in that callback is the local profile flagged
			// done and the tutorial finished, and the response object is not inspected.
			Singleton<Reporting>.instance.TrackTutorialEvent("34");
			Singleton<SessionManager>.instance.TutorialCertifiable(delegate (ServerUtilities.BaseResponse response) {
				Singleton<UserProfileManager>.instance.UserProfile.tutorialDone = true;
				FinishTutorial();
			});
		}
	}

	/// <summary>
	/// Side effect run as each step opens, before the dialogue popup is looked up. A null entry
	/// means the step does nothing beyond its dialogue or wait. Most entries get the current scene
	/// or popup controller through a callback and call a tutorial hook on it, and many also send a
	/// TrackTutorialEvent code.
	/// </summary>
	private static	Dictionary<Step, Action> stepActions = new Dictionary<Step, Action>
	{
		{ Step.Register, null },
		{ Step.IntroVideo1, delegate() {
				// GetCurrentSceneController passes the active scene's controller of the requested
				// type to the callback. All the intro steps map to IntroTutorialScene in
				// stepScenes.
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.PlayMovie1();
				});
			}
		},
		{ Step.IntroAssistantTalk1, delegate() {
				// Each intro talk step sets the intro scene's secretary animation here, while
				// stepSecretaryAnimation gives these steps None.
				Singleton<Reporting>.instance.TrackTutorialEvent("01-1");
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.ChangeIntroSecretaryAnimation(IntroTutorialController.AnimationType.Talking_01);
				});
			} 
		},
		{ Step.IntroAssistantTalk2, delegate() {
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.ChangeIntroSecretaryAnimation(IntroTutorialController.AnimationType.Talking_02);
				});
			} 
		},
		{ Step.IntroAssistantTalk3, delegate() {
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.ChangeIntroSecretaryAnimation(IntroTutorialController.AnimationType.Talking_03);
				});
			} 
		},
		{ Step.TiredMobageLogin, delegate() {
				// Selects the first tutorial puzzle type ahead of the puzzle steps. It goes online
				// only when no user profile is loaded yet. Advance then holds this step until the
				// session is connected.
				Singleton<MatchManager>.instance.PuzzleType = MatchManager.MatchPuzzleType.TutorialPart1;
				if(Singleton<UserProfileManager>.instance.UserProfile == null) {
					Singleton<InitializationManager>.instance.GoOnline();
				}
			} 
		},
		{ Step.ReportStartGame, delegate() {
				// The report is sent with an empty JSON object as its payload.
				Singleton<Reporting>.instance.Report("STARTGAME", "{}", "GAME", false);
				// Marks the user as not new and builds the tutorial user profile. Start does the
				// same when it resumes past the login step, so a fresh run and a resumed run both
				// end up with this configuration.
				SetUserConfig();
			} 
		},
		{ Step.IntroAssistantTalk4, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("01-2");
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.ChangeIntroSecretaryAnimation(IntroTutorialController.AnimationType.Talking_04);
				});
			} 
		},
		{ Step.IntroAssistantTalk5, delegate() {
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.ChangeIntroSecretaryAnimation(IntroTutorialController.AnimationType.Talking_05);
				});
			} 
		},
		{ Step.IntroAssistantTalk6, delegate() {
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.ChangeIntroSecretaryAnimation(IntroTutorialController.AnimationType.Talking_06);
				});
			} 
		},
		{ Step.HiredAnimation, delegate() { 
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.PlayHired();
				});
			} 
		},
		{ Step.IntroAssistantTalk7, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("02-1");
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.ChangeIntroSecretaryAnimation(IntroTutorialController.AnimationType.Talking_01_Hired);
				});
			} 
		},
		{ Step.IntroVideo2, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("02-2");
				SceneTransitionManager.GetCurrentSceneController<IntroTutorialController>(delegate(IntroTutorialController itc) {
					itc.PlayMovie2();
				});
			}
		},
		{ Step.FirstPuzzlePrepareScene, null },
		{ Step.FirstPuzzleIntro, delegate() {
				// The number passed to TutorialStep is a running index of the puzzle controller's
				// tutorial hooks, from 1 to 16, not the Step ordinal. Steps with a null action,
				// such as FirstPuzzleUsingPiece, take no number.
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(1);
				});
			}
		},
		{ Step.FirstPuzzlePlayMatch3, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("03");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(2);
				});
			}
		},
		{ Step.FirstPuzzlePlayMatch4, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("04-1");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(3);
				});
			}
		},
		{ Step.FirstPuzzlePlaySpecialPiece, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("04-2");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(4);
				});
			}
		},
		{ Step.FirstPuzzleFirstPrePlay, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("05-1");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(5);
				});
			}
		},
		{ Step.FirstPuzzleFirstPlay, delegate() {
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(6);
				});
			} 
		},
		{ Step.FirstPuzzleFirstAfterPlay, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("05-2");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(7);
				});
			}  
		},
		{ Step.FirstPuzzleThingiesPopUp1, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("06");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(8);
				});
				// Opens the swap popup on top of the puzzle scene. The FirstPuzzleSkill1 action
				// destroys the current popup two steps later.
				PopupManager.ShowPopup(PopupDataModel.Swap(null, null, null), SceneTransitionManager.Scene.SwapPopupScene);
			}
		},
		{ Step.FirstPuzzleThingiesPopUp2, delegate() {
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(9);
				});
			} 
		},
		{ Step.FirstPuzzleSkill1, delegate() {
				// Removes the popup opened at FirstPuzzleThingiesPopUp1 before the skill
				// explanations begin.
				PopupManager.DestroyPopup(PopupManager.CurrentPopupDM);
				Singleton<Reporting>.instance.TrackTutorialEvent("07-1");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(10);
				});
			} 
		},
		{ Step.FirstPuzzleSkill2, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("07-2");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(11);
				});
			} 
		},
		{ Step.FirstPuzzleSkill3, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("07-3");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(12);
				});
			} 
		},
		{ Step.FirstPuzzlePieceRecreation, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("07-4");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(13);
				});
			} 
		},
		{ Step.FirstPuzzleUsingPiece, null }, 
		{ Step.FirstPuzzleSecondPrePlay, delegate() {
				// Continues at 14 because FirstPuzzleUsingPiece, which sits between hook 13 and
				// this one, has no action.
				Singleton<Reporting>.instance.TrackTutorialEvent("08-1");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(14);
				});
			} 
		},
		{ Step.FirstPuzzleSecondPlay, delegate() {
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(15);
				});
			} 
		},
		{ Step.FirstPuzzleSecondAfterPlay, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("08-2");
				SceneTransitionManager.GetCurrentSceneController<PuzzleGameController>(delegate(PuzzleGameController ptc) {
					ptc.TutorialStep(16);
				});
			} 
		},
		{ Step.LandilandIntro, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("09-1");
				// The first PvP opponent is generated as the map is entered, ahead of the VS tap
				// and the opponent search that follow.
				Singleton<MatchManager>.instance.GenerateFirstPvpTutorialOpponent();
			} 
		},
		{ Step.FirstMapTabVs, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("09-2");
				SceneTransitionManager.GetCurrentSceneController<MapController>(delegate(MapController mc) {
					mc.EnableTutorialInteraction();
				});
			} 
		},
		{ Step.FirstMapSelectBoostPopUp1, delegate() {
				// Opens the boost selection popup. The next step reaches its controller through
				// GetCurrentPopUpController, so this popup must still be the current one when that
				// step opens.
				PopupManager.ShowPopup(PopupDataModel.SelectBoost(), SceneTransitionManager.Scene.SelectBoostPopupScene);
			} 
		},
		{ Step.FirstMapSelectBoostPopUp2, delegate() {
				PopupManager.GetCurrentPopUpController<SelectBoostPopupController>(delegate(SelectBoostPopupController selectBoostPopupController) {
					selectBoostPopupController.TutorialFirstStep();
				});
			}
		},
		{ Step.FirstMapSearchOpponent1, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("10");
				PopupManager.ShowPopup(PopupDataModel.SearchingOpponent(), SceneTransitionManager.Scene.SearchingOpponentPopupScene);
			} 
		},
		{ Step.FirstMapSearchOpponent2, delegate() {
				PopupManager.GetCurrentPopUpController<SearchingOpponentPopupController>(delegate(SearchingOpponentPopupController sopc) {
					// Starts the searching popup's first tutorial search. FirstMapSearchOpponent3
					// then finishes the search on the same popup.
					sopc.TutorialFirstSearchOpponentCoroutine();
				});
			}
		},
		{ Step.FirstMapSearchOpponent3, delegate() {
				PopupManager.GetCurrentPopUpController<SearchingOpponentPopupController>(delegate(SearchingOpponentPopupController sopc) {
					sopc.TutorialFinishSearch();
				});
			}
		},
		{ Step.FirstMapSearchOpponent4, delegate() {
				// Closes the search popup and switches the match to PVP before the puzzle round
				// that follows.
				PopupManager.CloseButtonActualPopUp();
				Singleton<MatchManager>.instance.PuzzleType = MatchManager.MatchPuzzleType.PVP;
			} 
		},
		{ Step.OneRoundMatchPuzzlePlay, null },               
		{ Step.OneRoundMatchPuzzleScore, delegate() {  
				// Generates the round result that the one-round match uses. The arguments are
				// passed to MatchManager as given.
				Singleton<MatchManager>.instance.GenerateWinPuzzleRoundResult(0, -1);
			}				
		},
		{ Step.OneRoundBattleDialogue1, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("11");
			} 
		},
		{ Step.OneRoundMatchBattleDialogue2, null },
		{ Step.OneRoundMatchBattleDialogue3, delegate() {  
				SceneTransitionManager.GetCurrentSceneController<BattleController>(delegate(BattleController battleController) {
					battleController.TutorialInitBattle();
				});
				// Sets one round won by the player, right after the battle controller starts its
				// tutorial battle. The OneRoundMatchEndBattle action sets it back to 0.
				Singleton<MatchManager>.instance.playerRoundWin = 1;
			} 
		},
		{ Step.OneRoundMatchBattlePlay, delegate() {
				SceneTransitionManager.GetCurrentSceneController<BattleController>(delegate(BattleController battleController) {
					battleController.TutorialInBattle();
				});
			}
		},
		{ Step.OneRoundMatchWinAnimation, delegate() { 
				SceneTransitionManager.GetCurrentSceneController<BattleController>(delegate(BattleController battleController) {
					battleController.TutorialResultPopUp();
				});
			} 
		},
		{ Step.OneRoundMatchBattleDialogue4, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("12");
			} 
		},
		{ Step.OneRoundMatchBattleDialogue5, delegate() {
				SceneTransitionManager.GetCurrentSceneController<BattleController>(delegate(BattleController battleController) {
					battleController.TutorialDisableCreatures();
				});
			} 
		},
		{ Step.OneRoundMatchEndBattle, delegate() {
				// When the game resumes from FirstPvpComplete, this step is only the rewind point
				// and its action does not run.
				PopupManager.CloseButtonActualPopUp();
				// Sets the current level score to 3 and clears the player's round win left over
				// from the scripted battle.
				Singleton<UserProfileManager>.instance.SetCurrentLevelScore(3);
				Singleton<MatchManager>.instance.playerRoundWin = 0;
			} 
		},
		{ Step.SecondMap, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("16");
				// Generates the second tutorial opponent as the second map visit begins.
				Singleton<MatchManager>.instance.GenerateSecondPvpTutorialOpponent();
			} 
		},
		{ Step.SecondMapDialog, delegate() {
				SceneTransitionManager.GetCurrentSceneController<MapController>(delegate(MapController mc) {
					mc.EnableTutorialInteraction();
				});
			} 
		},
		{ Step.SecondMapSelectBoostPopUp1, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("17");
				PopupManager.ShowPopup(PopupDataModel.SelectBoost(), SceneTransitionManager.Scene.SelectBoostPopupScene);
			} 
		},
		{ Step.SecondMapSelectBoostPopUp2, delegate() {
				PopupManager.GetCurrentPopUpController<SelectBoostPopupController>(delegate(SelectBoostPopupController sbpc) {
					sbpc.TutorialDisableBlackLayer();
				});
			} 
		},
		{ Step.SecondMapSearchOpponent1, delegate() {
				PopupManager.ShowPopup(PopupDataModel.SearchingOpponent(), SceneTransitionManager.Scene.SearchingOpponentPopupScene);
			} 
		},
		{ Step.SecondMapSearchOpponent2, delegate() {
				PopupManager.GetCurrentPopUpController<SearchingOpponentPopupController>(delegate(SearchingOpponentPopupController sopc) {
					sopc.TutorialSecondSearchOpponentCoroutine();
				});
			}
		},
		{ Step.SecondMapSearchOpponent3, delegate() {
				PopupManager.GetCurrentPopUpController<SearchingOpponentPopupController>(delegate(SearchingOpponentPopupController sopc) {
					sopc.TutorialFinishSearch();
				});
			}
		},
		{ Step.SecondMapSearchOpponent4,  delegate() {
				PopupManager.CloseButtonActualPopUp();
				Singleton<MatchManager>.instance.PuzzleType = MatchManager.MatchPuzzleType.PVP;
			}  
		},
		{ Step.LoseMatchPuzzleRound1, delegate() {   
				// Resets the counters for the scripted loss: round index 0 and no wins on either
				// side. The following steps set enemyRoundWin to 1 and then 2, so the loss builds
				// over two rounds.
				Singleton<MatchManager>.instance.CurrentMatchRound = 0;
				Singleton<MatchManager>.instance.playerRoundWin = 0;
				Singleton<MatchManager>.instance.enemyRoundWin = 0;
			} 
		},
		{ Step.LoseMatchPuzzleRound1Score, delegate() { 
				Singleton<MatchManager>.instance.GenerateLosePuzzleRoundResult(0,1);
			} 
		},
		{ Step.LoseMatchBattlePlayRound1, null },
		{ Step.LoseMatchBattleStartRound1, delegate() {
				SceneTransitionManager.GetCurrentSceneController<BattleController>(delegate(BattleController battleController) {
					battleController.TutorialInitBattle();
				});
				// Round 1 leaves the enemy one round up, with player 0 and enemy 1.
				Singleton<MatchManager>.instance.playerRoundWin = 0;
				Singleton<MatchManager>.instance.enemyRoundWin = 1;
			} 
		},
		{ Step.LoseMatchBattleEndRound1, delegate() {  
				SceneTransitionManager.GetCurrentSceneController<BattleController>(delegate(BattleController battleController) {
					battleController.TutorialEndBattleLikeNormalFlow();
				});
				// Moves the match to round index 1 after round 1's battle ends through the normal
				// flow.
				Singleton<MatchManager>.instance.CurrentMatchRound = 1;
			} 
		},
		{ Step.LoseMatchPuzzleRound2, delegate() {
				// Repeats the 0–1 tally at the start of round 2.
				Singleton<MatchManager>.instance.playerRoundWin = 0;
				Singleton<MatchManager>.instance.enemyRoundWin = 1;
			} 
		},
		{ Step.LoseMatchPuzzleRound2Score, delegate() {
				Singleton<MatchManager>.instance.GenerateLosePuzzleRoundResult(1,-1);
			} 
		},
		{ Step.LoseMatchBattlePlayRound2, null },
		{ Step.LoseMatchBattleStartRound2, delegate() {      
				SceneTransitionManager.GetCurrentSceneController<BattleController>(delegate(BattleController battleController) {
					battleController.TutorialInitBattle();
				});
				Singleton<MatchManager>.instance.playerRoundWin = 0;
				// The enemy now has 2 round wins, the final tally of the scripted loss.
				Singleton<MatchManager>.instance.enemyRoundWin = 2;
			} 
		},
		{ Step.LoseMatchBattleEndRound2, delegate() {        
				SceneTransitionManager.GetCurrentSceneController<BattleController>(delegate(BattleController battleController) {
					battleController.TutorialEndBattleLikeNormalFlow();
				});
			} 
		},
		{ Step.LoseMatchEndBattle, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("18");
				// Shows the results popup as a loss, then clears both win counters.
				PopupManager.ShowPopup(PopupDataModel.BattleResults(ResultsPopupController.Result.Lose), SceneTransitionManager.Scene.ResultsPopupScene);
				Singleton<MatchManager>.instance.playerRoundWin = 0;
				Singleton<MatchManager>.instance.enemyRoundWin = 0;
			} 
		},
		{ Step.LoseMatchCloseResult, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("19");
				// Clears both stored round results and closes the results popup, leaving no round
				// result before the third map visit. When the game resumes from GashaTutorial it
				// rewinds to this step, but this action does not run, because Start advances
				// first.
				Singleton<MatchManager>.instance.matchRoundResult = null;
				Singleton<MatchManager>.instance.TutorialmatchRoundResult = null;
				PopupManager.CloseButtonActualPopUp();
			} 
		},
		{ Step.ThirdMap, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("20");
			} 
		},
		{ Step.ThirdMapDialog, null },
		{ Step.ThirdMapShowShopBtn, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("21");
				// The basic menu may not exist yet, so its black layer is enabled only when the
				// menu is instantiated. Touch input through TouchKitManager is switched off in
				// either case.
				if(BasicMenuController.Instantiated) {
					BasicMenuController.instance.EnableBasicMenuBlackLayer();
				}
				Singleton<TouchKitManager>.instance.TouchEnabled = false;
			}
		},
		{ Step.ThirdMapOpenShopPopUp, delegate() {
				if(BasicMenuController.Instantiated) {
					BasicMenuController.instance.DisableBasicMenuBlackLayer();
				}
				// Opens the shop. Its callback sets FinishStep, which Advance clears again when
				// the next step starts.
				PopupManager.ShowPopup(PopupDataModel.Shop(() => { FinishStep = true; }), SceneTransitionManager.Scene.ShopPopUpScene);
			} 
		},
		{ Step.ThirdMapShopBlackLayer, delegate() { 
				if(BasicMenuController.Instantiated) {
					// Disables the basic menu's buttons while the shop is open, when the menu
					// exists.
					BasicMenuController.instance.EnableButtons(false);
				}
				Singleton<Reporting>.instance.TrackTutorialEvent("22");
			} 
		},
		{ Step.ThirdMapCloseShopStep, delegate() { 
				// The same tutorial gacha character is passed as both arguments of
				// StartTutorialGacha.
				string character = Singleton<UserProfileManager>.instance.GetTutorialGachaCharacter();
				PopupManager.GetCurrentPopUpController<ShopPopUpController>(delegate(ShopPopUpController spc) {
					spc.StartTutorialGacha(character,character);
				});
			} 
		},
		{ Step.ThirdMapOpenGachaAnimation, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("23");
				// The three gacha steps toggle black layers on the gacha animation and result
				// popups. Each popup must be the current popup when its step opens.
				PopupManager.GetCurrentPopUpController<GachaAnimationController>(delegate(GachaAnimationController gac) {
					gac.EnableBlackLayer();
				});
			} 
		},
		{ Step.ThirdMapGachaAnimButton, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("24");
				PopupManager.GetCurrentPopUpController<GachaAnimationController>(delegate(GachaAnimationController gac) {
					gac.DisableBlackLayer();
				});
			} 
		},
		{ Step.ThirdMapEndGachaAnimation, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("25");
				PopupManager.GetCurrentPopUpController<GachaResultPopUpController>(delegate(GachaResultPopUpController grp) {
					grp.EnableBlackLayer();
				});
			} 
		},
		{ Step.ThirdMapCloseGachaResult, delegate() {
				PopupManager.GetCurrentPopUpController<GachaResultPopUpController>(delegate(GachaResultPopUpController grp) {
					grp.DisableBlackLayer();
				});
				// Removes the result screen's black layer before closing the result popup.
				PopupManager.CloseButtonActualPopUp();
			} 
		},
		{ Step.ThirdMapShowInventoryBtn, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("26");
				if(BasicMenuController.Instantiated) {
					BasicMenuController.instance.EnableBasicMenuBlackLayer();
				}
				Singleton<TouchKitManager>.instance.TouchEnabled = false;
			} 
		}, 
		{ Step.ThirdMapGotoInventory, delegate() { 
				// Unlike the earlier menu steps, this one calls BasicMenuController.instance
				// without checking Instantiated, so the menu must exist when this step opens.
				BasicMenuController.instance.DisableBasicMenuBlackLayer();
				BasicMenuController.instance.EnableButtons(false);
			} 
		},
		{ Step.InventoryDialogue1, null },
		{ Step.InventoryDialogue2, null },
		{ Step.InventoryShowSwapArrow, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("27");
				// The swap and recycle steps alternate: the first of each pair shows an arrow
				// while a dialogue line is up, and the next one performs the action on the
				// inventory controller.
				SceneTransitionManager.GetCurrentSceneController<InventoryController>(delegate(InventoryController ic) {
					ic.TutorialShowSwapArrow();
				});
			} 
		},
		{ Step.InventorySwap, delegate() {
				SceneTransitionManager.GetCurrentSceneController<InventoryController>(delegate(InventoryController ic) {
					ic.TutorialDoSwap();
				});
			} 
		},
		{ Step.InventoryShowRecycleArrow, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("28");
				SceneTransitionManager.GetCurrentSceneController<InventoryController>(delegate(InventoryController ic) {
					ic.TutorialShowRecycleArrow();
				});
			} 
		}, 
		{ Step.InventoryRecycle, delegate() {
				SceneTransitionManager.GetCurrentSceneController<InventoryController>(delegate(InventoryController ic) {
					ic.TutorialDoRecycle();
				});
			}  
		},
		{ Step.InventoryDialogue3, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("29");
			} 
		},
		{ Step.InventoryTapOnThingie, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("30");
				SceneTransitionManager.GetCurrentSceneController<InventoryController>(delegate(InventoryController ic) {
					// Enables the inventory's tutorial feed interaction so the player can tap a
					// creature.
					ic.TutorialEnableFeedCreature();
				});
			} 
		},
		{ Step.InventoryFeedThingie, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("31");
			} 
		},
		{ Step.InventoryDialogue4, delegate() {
				Singleton<Reporting>.instance.TrackTutorialEvent("32");
			} 
		},
		{ Step.InventoryConfirmFeed, delegate() {
				PopupManager.GetCurrentPopUpController<FeedPopupController>(delegate(FeedPopupController fpc) {
					// Targets the feed popup, which must be the current popup when this step
					// opens.
					fpc.EnableTutorialArrow();
				});
			} 
		},
		{ Step.InventoryFeedAnimation, delegate() { 
				SceneTransitionManager.GetCurrentSceneController<InventoryController>(delegate(InventoryController ic) {
					ic.TutorialRemoveBlackLayer();
				});
			} 
		},
		{ Step.InventoryDialogue5, null },
		{ Step.InventoryDialogue6, delegate() { 
				Singleton<Reporting>.instance.TrackTutorialEvent("33");
			} 
		},
		{ Step.InventoryDialogue7, null },
	};

	/// <summary>
	/// Gives the dialogue box placement for each step, read through CurrentStepDialoguePosition.
	/// These entries use only Top, Middle, Bottom and None.
	/// </summary>
	private static Dictionary<Step, DialoguePosition> stepDialoguePosition = new Dictionary<Step, DialoguePosition>
	{
		{ Step.Register, DialoguePosition.Bottom },
		{ Step.IntroVideo1, DialoguePosition.None},
		{ Step.IntroAssistantTalk1, DialoguePosition.Top},
		{ Step.IntroAssistantTalk2, DialoguePosition.Top},
		{ Step.IntroAssistantTalk3, DialoguePosition.Top},
		{ Step.TiredMobageLogin, DialoguePosition.None},
		{ Step.ReportStartGame, DialoguePosition.None},
		{ Step.IntroAssistantTalk4, DialoguePosition.Top},
		{ Step.IntroAssistantTalk5, DialoguePosition.Top},
		{ Step.IntroAssistantTalk6, DialoguePosition.Top},
		{ Step.HiredAnimation, DialoguePosition.None},
		{ Step.IntroAssistantTalk7, DialoguePosition.Top},
		{ Step.IntroVideo2, DialoguePosition.Bottom},
		{ Step.FirstPuzzlePrepareScene, DialoguePosition.None},
		{ Step.FirstPuzzleIntro, DialoguePosition.None},
		{ Step.FirstPuzzlePlayMatch3, DialoguePosition.Bottom},
		{ Step.FirstPuzzlePlayMatch4, DialoguePosition.Bottom},
		{ Step.FirstPuzzlePlaySpecialPiece, DialoguePosition.Bottom},
		{ Step.FirstPuzzleFirstPrePlay, DialoguePosition.Bottom},
		{ Step.FirstPuzzleFirstPlay, DialoguePosition.None},
		{ Step.FirstPuzzleFirstAfterPlay, DialoguePosition.Bottom},
		{ Step.FirstPuzzleThingiesPopUp1, DialoguePosition.Bottom},
		{ Step.FirstPuzzleThingiesPopUp2, DialoguePosition.Bottom},
		{ Step.FirstPuzzleSkill1, DialoguePosition.Bottom},
		{ Step.FirstPuzzleSkill2, DialoguePosition.Bottom},
		{ Step.FirstPuzzleSkill3, DialoguePosition.Bottom},
		{ Step.FirstPuzzlePieceRecreation, DialoguePosition.Bottom},
		{ Step.FirstPuzzleUsingPiece, DialoguePosition.Bottom},
		{ Step.FirstPuzzleSecondPrePlay, DialoguePosition.Bottom},
		{ Step.FirstPuzzleSecondPlay, DialoguePosition.None},
		{ Step.FirstPuzzleSecondAfterPlay, DialoguePosition.Bottom},
		{ Step.LandilandIntro, DialoguePosition.Top},
		{ Step.FirstMapTabVs, DialoguePosition.Top},
		{ Step.FirstMapSelectBoostPopUp1, DialoguePosition.None},
		{ Step.FirstMapSelectBoostPopUp2, DialoguePosition.None},
		{ Step.FirstMapSearchOpponent1, DialoguePosition.None},
		{ Step.FirstMapSearchOpponent2, DialoguePosition.Bottom},
		{ Step.FirstMapSearchOpponent3, DialoguePosition.Bottom},
		{ Step.FirstMapSearchOpponent4, DialoguePosition.Bottom},
		{ Step.OneRoundMatchPuzzlePlay, DialoguePosition.None},
		{ Step.OneRoundMatchPuzzleScore, DialoguePosition.None},
		{ Step.OneRoundBattleDialogue1, DialoguePosition.Bottom},
		{ Step.OneRoundMatchBattleDialogue2, DialoguePosition.Bottom},
		{ Step.OneRoundMatchBattleDialogue3, DialoguePosition.Bottom},
		{ Step.OneRoundMatchBattlePlay, DialoguePosition.None},
		{ Step.OneRoundMatchWinAnimation, DialoguePosition.Bottom},
		{ Step.OneRoundMatchBattleDialogue4, DialoguePosition.Bottom},
		{ Step.OneRoundMatchBattleDialogue5, DialoguePosition.Bottom},
		{ Step.OneRoundMatchEndBattle, DialoguePosition.Middle},
		{ Step.SecondMap, DialoguePosition.None},
		{ Step.SecondMapDialog, DialoguePosition.Top},
		{ Step.SecondMapSelectBoostPopUp1, DialoguePosition.None},
		{ Step.SecondMapSelectBoostPopUp2, DialoguePosition.None},
		{ Step.SecondMapSearchOpponent1, DialoguePosition.None},
		{ Step.SecondMapSearchOpponent2, DialoguePosition.None},
		{ Step.SecondMapSearchOpponent3, DialoguePosition.None},
		{ Step.SecondMapSearchOpponent4, DialoguePosition.None},
		{ Step.LoseMatchPuzzleRound1, DialoguePosition.None},
		{ Step.LoseMatchPuzzleRound1Score, DialoguePosition.None},
		{ Step.LoseMatchBattlePlayRound1, DialoguePosition.None},
		{ Step.LoseMatchBattleStartRound1, DialoguePosition.None},
		{ Step.LoseMatchBattleEndRound1, DialoguePosition.None},
		{ Step.LoseMatchPuzzleRound2, DialoguePosition.None},
		{ Step.LoseMatchPuzzleRound2Score, DialoguePosition.None},
		{ Step.LoseMatchBattlePlayRound2, DialoguePosition.None},
		{ Step.LoseMatchBattleStartRound2, DialoguePosition.None},
		{ Step.LoseMatchBattleEndRound2, DialoguePosition.None},
		{ Step.LoseMatchEndBattle, DialoguePosition.None},
		{ Step.LoseMatchCloseResult, DialoguePosition.None},
		{ Step.ThirdMap, DialoguePosition.Bottom},
		{ Step.ThirdMapDialog, DialoguePosition.Bottom},
		{ Step.ThirdMapShowShopBtn, DialoguePosition.Top},
		{ Step.ThirdMapOpenShopPopUp, DialoguePosition.None},
		{ Step.ThirdMapShopBlackLayer, DialoguePosition.Bottom},
		{ Step.ThirdMapCloseShopStep, DialoguePosition.None},
		{ Step.ThirdMapOpenGachaAnimation, DialoguePosition.Top},
		{ Step.ThirdMapGachaAnimButton, DialoguePosition.None},
		{ Step.ThirdMapEndGachaAnimation, DialoguePosition.None},
		{ Step.ThirdMapCloseGachaResult, DialoguePosition.None},
		{ Step.ThirdMapShowInventoryBtn, DialoguePosition.Top},
		{ Step.ThirdMapGotoInventory, DialoguePosition.None},
		{ Step.InventoryDialogue1, DialoguePosition.Top},
		{ Step.InventoryDialogue2, DialoguePosition.Top},
		{ Step.InventoryShowSwapArrow, DialoguePosition.Top},
		{ Step.InventorySwap, DialoguePosition.None},
		{ Step.InventoryShowRecycleArrow, DialoguePosition.Top},
		{ Step.InventoryRecycle, DialoguePosition.None},
		{ Step.InventoryDialogue3, DialoguePosition.Top},
		{ Step.InventoryTapOnThingie, DialoguePosition.Bottom},
		{ Step.InventoryFeedThingie, DialoguePosition.Bottom},
		{ Step.InventoryDialogue4, DialoguePosition.Bottom},
		{ Step.InventoryConfirmFeed, DialoguePosition.Bottom},
		{ Step.InventoryFeedAnimation, DialoguePosition.None},
		{ Step.InventoryDialogue5, DialoguePosition.Bottom},
		{ Step.InventoryDialogue6, DialoguePosition.Bottom},
		{ Step.InventoryDialogue7, DialoguePosition.Bottom},
	};

	/// <summary>
	/// Gives the scene each step runs in. OnStateChanged pushes to this scene when it differs from
	/// the loaded one, and GetStepScene exposes the same mapping to other code.
	/// </summary>
	private static	Dictionary<Step, SceneTransitionManager.Scene> stepScenes = new Dictionary<Step, SceneTransitionManager.Scene>
	{
		{ Step.Register, SceneTransitionManager.Scene.TitleScene }, 
		{ Step.IntroVideo1, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.IntroAssistantTalk1, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.IntroAssistantTalk2, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.IntroAssistantTalk3, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.TiredMobageLogin, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.ReportStartGame, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.IntroAssistantTalk4, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.IntroAssistantTalk5, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.IntroAssistantTalk6, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.HiredAnimation, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.IntroAssistantTalk7, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.IntroVideo2, SceneTransitionManager.Scene.IntroTutorialScene }, 
		{ Step.FirstPuzzlePrepareScene, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleIntro, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzlePlayMatch3, SceneTransitionManager.Scene.PuzzleGameScene },
		{ Step.FirstPuzzlePlayMatch4, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzlePlaySpecialPiece, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleFirstPrePlay, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleFirstPlay, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleFirstAfterPlay, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleThingiesPopUp1, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleThingiesPopUp2, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleSkill1, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleSkill2, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleSkill3, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzlePieceRecreation, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleUsingPiece, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleSecondPrePlay, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleSecondPlay, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.FirstPuzzleSecondAfterPlay, SceneTransitionManager.Scene.PuzzleGameScene },
		{ Step.LandilandIntro, SceneTransitionManager.Scene.MapScene }, 
		{ Step.FirstMapTabVs, SceneTransitionManager.Scene.MapScene }, 
		{ Step.FirstMapSelectBoostPopUp1, SceneTransitionManager.Scene.MapScene }, 
		{ Step.FirstMapSelectBoostPopUp2, SceneTransitionManager.Scene.MapScene }, 
		{ Step.FirstMapSearchOpponent1, SceneTransitionManager.Scene.MapScene }, 
		{ Step.FirstMapSearchOpponent2, SceneTransitionManager.Scene.MapScene }, 
		{ Step.FirstMapSearchOpponent3, SceneTransitionManager.Scene.MapScene }, 
		{ Step.FirstMapSearchOpponent4, SceneTransitionManager.Scene.MapScene },
		{ Step.OneRoundMatchPuzzlePlay, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.OneRoundMatchPuzzleScore, SceneTransitionManager.Scene.PuzzleGameScene },
		{ Step.OneRoundBattleDialogue1, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.OneRoundMatchBattleDialogue2, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.OneRoundMatchBattleDialogue3, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.OneRoundMatchBattlePlay, SceneTransitionManager.Scene.BattleScene },
		{ Step.OneRoundMatchWinAnimation, SceneTransitionManager.Scene.BattleScene },
		{ Step.OneRoundMatchBattleDialogue4, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.OneRoundMatchBattleDialogue5, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.OneRoundMatchEndBattle, SceneTransitionManager.Scene.BattleScene },
		{ Step.SecondMap, SceneTransitionManager.Scene.MapScene }, 
		{ Step.SecondMapDialog, SceneTransitionManager.Scene.MapScene }, 
		{ Step.SecondMapSelectBoostPopUp1, SceneTransitionManager.Scene.MapScene }, 
		{ Step.SecondMapSelectBoostPopUp2, SceneTransitionManager.Scene.MapScene }, 
		{ Step.SecondMapSearchOpponent1, SceneTransitionManager.Scene.MapScene }, 
		{ Step.SecondMapSearchOpponent2, SceneTransitionManager.Scene.MapScene }, 
		{ Step.SecondMapSearchOpponent3, SceneTransitionManager.Scene.MapScene }, 
		{ Step.SecondMapSearchOpponent4, SceneTransitionManager.Scene.MapScene },
		{ Step.LoseMatchPuzzleRound1, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.LoseMatchPuzzleRound1Score, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.LoseMatchBattlePlayRound1, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.LoseMatchBattleStartRound1, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.LoseMatchBattleEndRound1, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.LoseMatchPuzzleRound2, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.LoseMatchPuzzleRound2Score, SceneTransitionManager.Scene.PuzzleGameScene }, 
		{ Step.LoseMatchBattlePlayRound2, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.LoseMatchBattleStartRound2, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.LoseMatchBattleEndRound2, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.LoseMatchEndBattle, SceneTransitionManager.Scene.BattleScene }, 
		{ Step.LoseMatchCloseResult, SceneTransitionManager.Scene.BattleScene },
		{ Step.ThirdMap, SceneTransitionManager.Scene.MapScene }, 
		{ Step.ThirdMapDialog, SceneTransitionManager.Scene.MapScene }, 
		{ Step.ThirdMapShowShopBtn, SceneTransitionManager.Scene.MapScene }, 
		{ Step.ThirdMapOpenShopPopUp, SceneTransitionManager.Scene.MapScene }, 
		{ Step.ThirdMapShopBlackLayer, SceneTransitionManager.Scene.MapScene },
		{ Step.ThirdMapCloseShopStep, SceneTransitionManager.Scene.MapScene }, 
		{ Step.ThirdMapOpenGachaAnimation, SceneTransitionManager.Scene.MapScene }, 
		{ Step.ThirdMapGachaAnimButton, SceneTransitionManager.Scene.MapScene }, 
		{ Step.ThirdMapEndGachaAnimation, SceneTransitionManager.Scene.MapScene },
		{ Step.ThirdMapCloseGachaResult, SceneTransitionManager.Scene.MapScene }, 
		{ Step.ThirdMapShowInventoryBtn, SceneTransitionManager.Scene.MapScene },
		{ Step.ThirdMapGotoInventory, SceneTransitionManager.Scene.MapScene },
		{ Step.InventoryDialogue1, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryDialogue2, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryShowSwapArrow, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventorySwap, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryShowRecycleArrow, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryRecycle, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryDialogue3, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryTapOnThingie, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryFeedThingie, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryDialogue4, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryConfirmFeed, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryFeedAnimation, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryDialogue5, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryDialogue6, SceneTransitionManager.Scene.InventoryScene }, 
		{ Step.InventoryDialogue7, SceneTransitionManager.Scene.InventoryScene },
	};

	/// <summary>
	/// Gives the secretary animation for each step, read through CurrentStepSecretaryAnimation. The
	/// intro talk steps have None here because their actions drive the intro scene's own secretary
	/// animation instead.
	/// </summary>
	private static Dictionary<Step, SecretaryAnimationType> stepSecretaryAnimation = new Dictionary<Step, SecretaryAnimationType>
		{
			{ Step.Register, SecretaryAnimationType.None }, 
			{ Step.IntroVideo1, SecretaryAnimationType.None}, 
			{ Step.IntroAssistantTalk1, SecretaryAnimationType.None}, 
			{ Step.IntroAssistantTalk2, SecretaryAnimationType.None}, 
			{ Step.IntroAssistantTalk3, SecretaryAnimationType.None}, 
			{ Step.TiredMobageLogin, SecretaryAnimationType.None}, 
			{ Step.ReportStartGame, SecretaryAnimationType.None}, 
			{ Step.IntroAssistantTalk4, SecretaryAnimationType.None}, 
			{ Step.IntroAssistantTalk5, SecretaryAnimationType.None}, 
			{ Step.IntroAssistantTalk6, SecretaryAnimationType.None}, 
			{ Step.HiredAnimation, SecretaryAnimationType.None}, 
			{ Step.IntroAssistantTalk7, SecretaryAnimationType.None}, 
			{ Step.IntroVideo2, SecretaryAnimationType.None}, 
			{ Step.FirstPuzzlePrepareScene, SecretaryAnimationType.None}, 
			{ Step.FirstPuzzleIntro, SecretaryAnimationType.None}, 
			{ Step.FirstPuzzlePlayMatch3, SecretaryAnimationType.Normal },
			{ Step.FirstPuzzlePlayMatch4, SecretaryAnimationType.Normal}, 
			{ Step.FirstPuzzlePlaySpecialPiece, SecretaryAnimationType.Normal_Smile}, 
			{ Step.FirstPuzzleFirstPrePlay, SecretaryAnimationType.Normal_Smile}, 
			{ Step.FirstPuzzleFirstPlay, SecretaryAnimationType.None}, 
			{ Step.FirstPuzzleFirstAfterPlay, SecretaryAnimationType.Whisper}, 
			{ Step.FirstPuzzleThingiesPopUp1, SecretaryAnimationType.Normal }, 
			{ Step.FirstPuzzleThingiesPopUp2, SecretaryAnimationType.Whisper}, 
			{ Step.FirstPuzzleSkill1, SecretaryAnimationType.Normal }, 
			{ Step.FirstPuzzleSkill2, SecretaryAnimationType.Normal }, 
			{ Step.FirstPuzzleSkill3, SecretaryAnimationType.Normal }, 
			{ Step.FirstPuzzlePieceRecreation, SecretaryAnimationType.Normal }, 
			{ Step.FirstPuzzleUsingPiece, SecretaryAnimationType.Normal_Smile }, 
			{ Step.FirstPuzzleSecondPrePlay, SecretaryAnimationType.Normal_Smile }, 
			{ Step.FirstPuzzleSecondPlay, SecretaryAnimationType.None}, 
			{ Step.FirstPuzzleSecondAfterPlay, SecretaryAnimationType.Normal_Smile },
			{ Step.LandilandIntro, SecretaryAnimationType.Normal_Smile}, 
			{ Step.FirstMapTabVs, SecretaryAnimationType.Normal }, 
			{ Step.FirstMapSelectBoostPopUp1, SecretaryAnimationType.None},
			{ Step.FirstMapSelectBoostPopUp2, SecretaryAnimationType.None},
			{ Step.FirstMapSearchOpponent1, SecretaryAnimationType.None},
			{ Step.FirstMapSearchOpponent2, SecretaryAnimationType.Normal}, 
			{ Step.FirstMapSearchOpponent3, SecretaryAnimationType.Normal }, 
			{ Step.FirstMapSearchOpponent4,  SecretaryAnimationType.Normal_Smile},
			{ Step.OneRoundMatchPuzzlePlay, SecretaryAnimationType.None}, 
			{ Step.OneRoundMatchPuzzleScore, SecretaryAnimationType.None},
			{ Step.OneRoundBattleDialogue1, SecretaryAnimationType.Normal }, 
			{ Step.OneRoundMatchBattleDialogue2, SecretaryAnimationType.Stern}, 
			{ Step.OneRoundMatchBattleDialogue3, SecretaryAnimationType.Crazed}, 
			{ Step.OneRoundMatchBattlePlay, SecretaryAnimationType.None},
			{ Step.OneRoundMatchWinAnimation, SecretaryAnimationType.None},
			{ Step.OneRoundMatchBattleDialogue4, SecretaryAnimationType.Normal_Smile}, 
			{ Step.OneRoundMatchBattleDialogue5, SecretaryAnimationType.Normal}, 
			{ Step.OneRoundMatchEndBattle, SecretaryAnimationType.Grin},
			{ Step.SecondMap, SecretaryAnimationType.None}, 
			{ Step.SecondMapDialog, SecretaryAnimationType.Normal_Smile }, 
			{ Step.SecondMapSelectBoostPopUp1, SecretaryAnimationType.None},
			{ Step.SecondMapSelectBoostPopUp2, SecretaryAnimationType.None},
			{ Step.SecondMapSearchOpponent1, SecretaryAnimationType.None},
			{ Step.SecondMapSearchOpponent2, SecretaryAnimationType.None},
			{ Step.SecondMapSearchOpponent3, SecretaryAnimationType.None},
			{ Step.SecondMapSearchOpponent4, SecretaryAnimationType.None},
			{ Step.LoseMatchPuzzleRound1, SecretaryAnimationType.None}, 
			{ Step.LoseMatchPuzzleRound1Score, SecretaryAnimationType.None}, 
			{ Step.LoseMatchBattlePlayRound1, SecretaryAnimationType.None}, 
			{ Step.LoseMatchBattleStartRound1, SecretaryAnimationType.None}, 
			{ Step.LoseMatchBattleEndRound1, SecretaryAnimationType.None}, 
			{ Step.LoseMatchPuzzleRound2, SecretaryAnimationType.None}, 
			{ Step.LoseMatchPuzzleRound2Score, SecretaryAnimationType.None}, 
			{ Step.LoseMatchBattlePlayRound2, SecretaryAnimationType.None}, 
			{ Step.LoseMatchBattleStartRound2, SecretaryAnimationType.None}, 
			{ Step.LoseMatchBattleEndRound2, SecretaryAnimationType.None}, 
			{ Step.LoseMatchEndBattle, SecretaryAnimationType.None}, 
			{ Step.LoseMatchCloseResult, SecretaryAnimationType.None},
			{ Step.ThirdMap, SecretaryAnimationType.Normal }, 
			{ Step.ThirdMapDialog, SecretaryAnimationType.Stern}, 
			{ Step.ThirdMapShowShopBtn, SecretaryAnimationType.Normal }, 
			{ Step.ThirdMapOpenShopPopUp, SecretaryAnimationType.None}, 
			{ Step.ThirdMapShopBlackLayer, SecretaryAnimationType.Normal }, 
			{ Step.ThirdMapCloseShopStep, SecretaryAnimationType.None}, 
			{ Step.ThirdMapOpenGachaAnimation, SecretaryAnimationType.Normal}, 
			{ Step.ThirdMapGachaAnimButton, SecretaryAnimationType.None}, 
			{ Step.ThirdMapEndGachaAnimation, SecretaryAnimationType.None}, 
			{ Step.ThirdMapCloseGachaResult, SecretaryAnimationType.None}, 
			{ Step.ThirdMapShowInventoryBtn, SecretaryAnimationType.Normal }, 
			{ Step.ThirdMapGotoInventory, SecretaryAnimationType.None},
			{ Step.InventoryDialogue1, SecretaryAnimationType.Normal }, 
			{ Step.InventoryDialogue2, SecretaryAnimationType.Normal }, 
			{ Step.InventoryShowSwapArrow, SecretaryAnimationType.Normal }, 
			{ Step.InventorySwap, SecretaryAnimationType.None}, 
			{ Step.InventoryShowRecycleArrow, SecretaryAnimationType.Nervous }, 
			{ Step.InventoryRecycle, SecretaryAnimationType.None}, 
			{ Step.InventoryDialogue3, SecretaryAnimationType.Normal_Smile}, 
			{ Step.InventoryTapOnThingie, SecretaryAnimationType.Normal }, 
			{ Step.InventoryFeedThingie, SecretaryAnimationType.Normal }, 
			{ Step.InventoryDialogue4, SecretaryAnimationType.Normal }, 
			{ Step.InventoryConfirmFeed, SecretaryAnimationType.Normal}, 
			{ Step.InventoryFeedAnimation, SecretaryAnimationType.None}, 
			{ Step.InventoryDialogue5, SecretaryAnimationType.Normal}, 
			{ Step.InventoryDialogue6, SecretaryAnimationType.Normal }, 
			{ Step.InventoryDialogue7, SecretaryAnimationType.Crazed} ,
		};

	/// <summary>
	/// Holds the raw dialogue for each step, before CurrentStepText removes pause markers and fills
	/// in placeholders. An empty string marks a step with no line. {username} first appears after
	/// the login step, which may bring the profile online. {puzzle_score} appears only in
	/// FirstPuzzleSecondAfterPlay.
	/// </summary>
	private static Dictionary<Step, string> stepTexts = new Dictionary<Step, string>
	{
		{ Step.Register, string.Empty }, 
		{ Step.IntroVideo1, string.Empty }, 
		{ Step.IntroAssistantTalk1, "We don't have much time so let's get right down to it." }, 
		{ Step.IntroAssistantTalk2, "As our newest employee, your mission is to collect back all the Thingies that were stolen by BOSSY BADSACKS."},
		{ Step.IntroAssistantTalk3, "Sorry, I keep forgetting your name. What was it again?" }, 
		{ Step.TiredMobageLogin, string.Empty }, 
		{ Step.ReportStartGame, string.Empty }, 
		{ Step.IntroAssistantTalk4, "{username} huh? With all the new hires coming through I have trouble remembering names." }, 
		{ Step.IntroAssistantTalk5, "But don't worry...um...Ryan? There'll be plenty of time for us to get to know each other." }, 
		{ Step.IntroAssistantTalk6, "Welcome to THINGIE CORP!" }, 
		{ Step.HiredAnimation, string.Empty }, 
		{ Step.IntroAssistantTalk7, "Please watch this corporate training video." }, 
		{ Step.IntroVideo2, string.Empty }, 
		{ Step.FirstPuzzlePrepareScene, string.Empty }, 
		{ Step.FirstPuzzleIntro, string.Empty }, 
		{ Step.FirstPuzzlePlayMatch3, "Swipe this piece to create a match of 3!" }, 
		{ Step.FirstPuzzlePlayMatch4, "Match more than 3 pieces to get a special material!" }, 
		{ Step.FirstPuzzlePlaySpecialPiece, "Tap to activate it!" }, 
		{ Step.FirstPuzzleFirstPrePlay, "Fun! Now, make as many matches as you can in 15 seconds!" }, 
		{ Step.FirstPuzzleFirstPlay, string.Empty }, 
		{ Step.FirstPuzzleFirstAfterPlay, "Much better than the last guy we hired!" }, 
		{ Step.FirstPuzzleThingiesPopUp1, "When Bossy Badsacks stole the Thingies, he left these beauties behind. I'm giving them to you!" }, 
		{ Step.FirstPuzzleThingiesPopUp2, "Faces only a well paid actor could pretend to love..." },
		{ Step.FirstPuzzleSkill1, "Each Thingie has their own SKILL!"}, 
		{ Step.FirstPuzzleSkill2, "To trigger the skill, make several matches with the same color pieces as your Thingie." },
		{ Step.FirstPuzzleSkill3, string.Empty }, 
		{ Step.FirstPuzzlePieceRecreation, "Tap the Thingie piece to activate its skill!" }, 
		{ Step.FirstPuzzleUsingPiece, "That's it! Let's test what you've learned." }, 
		{ Step.FirstPuzzleSecondPrePlay, "Get as many points as you can in 15 seconds." }, 
		{ Step.FirstPuzzleSecondPlay, string.Empty }, 
		{ Step.FirstPuzzleSecondAfterPlay, "You scored {puzzle_score}! Keep this up and you'll climb the corporate ladder in no time!" }, 
		{ Step.LandilandIntro, "Welcome to Landiland!" }, 
		{ Step.FirstMapTabVs, "Tap VS to find your first opponent." }, 
		{ Step.FirstMapSelectBoostPopUp1, string.Empty }, 
		{ Step.FirstMapSelectBoostPopUp2, string.Empty }, 
		{ Step.FirstMapSearchOpponent1, string.Empty}, 
		{ Step.FirstMapSearchOpponent2, "You're matched against a real person based on your skill level." }, 
		{ Step.FirstMapSearchOpponent3, "But first you'll play against me!" },
		{ Step.FirstMapSearchOpponent4, "Good luck!" }, 
		{ Step.OneRoundMatchPuzzlePlay, string.Empty }, 
		{ Step.OneRoundMatchPuzzleScore, string.Empty },
		{ Step.OneRoundBattleDialogue1, "At the end of the puzzle you see who scored more points."}, 
		{ Step.OneRoundMatchBattleDialogue2, "Naturally, we settle this like gentlemen..." }, 
		{ Step.OneRoundMatchBattleDialogue3, "... with violence!"}, 
		{ Step.OneRoundMatchBattlePlay, string.Empty },
		{ Step.OneRoundMatchWinAnimation, string.Empty },
		{ Step.OneRoundMatchBattleDialogue4, "You kicked ass! Now, here is where you take names." },
		{ Step.OneRoundMatchBattleDialogue5, "Winning gets you 3 name tags, losing gets you 0." }, 
		{ Step.OneRoundMatchEndBattle, "Well, that's pretty much all you need to know. Go get 'em tiger!" },
		{ Step.SecondMap, string.Empty }, 
		{ Step.SecondMapDialog, "Win this next one and you get to fight the boss!" }, 
		{ Step.SecondMapSelectBoostPopUp1, string.Empty},
		{ Step.SecondMapSelectBoostPopUp2, string.Empty},
		{ Step.SecondMapSearchOpponent1, string.Empty},
		{ Step.SecondMapSearchOpponent2, string.Empty}, 
		{ Step.SecondMapSearchOpponent3, string.Empty}, 
		{ Step.SecondMapSearchOpponent4, string.Empty },
		{ Step.LoseMatchPuzzleRound1, string.Empty }, 
		{ Step.LoseMatchPuzzleRound1Score, string.Empty }, 
		{ Step.LoseMatchBattlePlayRound1, string.Empty }, 
		{ Step.LoseMatchBattleStartRound1, string.Empty }, 
		{ Step.LoseMatchBattleEndRound1, string.Empty }, 
		{ Step.LoseMatchPuzzleRound2, string.Empty }, 
		{ Step.LoseMatchPuzzleRound2Score, string.Empty }, 
		{ Step.LoseMatchBattlePlayRound2, string.Empty }, 
		{ Step.LoseMatchBattleStartRound2, string.Empty }, 
		{ Step.LoseMatchBattleEndRound2, string.Empty }, 
		{ Step.LoseMatchEndBattle, string.Empty }, 
		{ Step.LoseMatchCloseResult, string.Empty }, 
		{ Step.ThirdMap, "You lost. Handle it like a grown up and find someone else to blame." }, 
		{ Step.ThirdMapDialog, "It's your Thingies' fault. They're not good enough." },
		{ Step.ThirdMapShowShopBtn, "You can get Thingies in the Factory." },
		{ Step.ThirdMapOpenShopPopUp, string.Empty },
		{ Step.ThirdMapShopBlackLayer, "Tap here to get a Thingie." },
		{ Step.ThirdMapCloseShopStep, string.Empty },
		{ Step.ThirdMapOpenGachaAnimation, "Tap the BUTTON to stop the machine. Hopefully, you get a good one."},
		{ Step.ThirdMapGachaAnimButton, string.Empty },
		{ Step.ThirdMapEndGachaAnimation, string.Empty },
		{ Step.ThirdMapCloseGachaResult, string.Empty },
		{ Step.ThirdMapShowInventoryBtn, "Tap here to go to your ISLAND."},
		{ Step.ThirdMapGotoInventory, string.Empty },
		{ Step.InventoryDialogue1,	"This is where all your Thingies live." },
		{ Step.InventoryDialogue2, "Here you can FEED, and RECYCLE your Thingies." },
		{ Step.InventoryShowSwapArrow, "TAP, HOLD, and DRAG your new Thingie to replace the one you like the least." },
		{ Step.InventorySwap, string.Empty },
		{ Step.InventoryShowRecycleArrow, "Tap and Drag it to the BLENDER to recycle it. You may want to look away." },
		{ Step.InventoryRecycle, string.Empty },
		{ Step.InventoryDialogue3, "Don't worry. It gets easier and easier." },
		{ Step.InventoryTapOnThingie, "Now tap on a Thingie." },
		{ Step.InventoryFeedThingie, "Tap the meat to feed it." },
		{ Step.InventoryDialogue4, "Feeding your Thingie increases it's POWER." },
		{ Step.InventoryConfirmFeed, "The higher the Power, the better your score." },
		{ Step.InventoryFeedAnimation, string.Empty },
		{ Step.InventoryDialogue5, "Mmmm the vicious cycle of life." }, 
		{ Step.InventoryDialogue6, "You know what they say \"What happens on the Island, stays on the Island...\""},
		{ Step.InventoryDialogue7, "\"...unless it escapes. Then you burn this mother down!\""}
	};

	/// <summary>
	/// Gives how each step is handled, read through CurrentStepType. These entries use Dialogue,
	/// Action and WaitAfterDialogue only.
	/// </summary>
	private static Dictionary<Step, StepType> stepTypes = new Dictionary<Step, StepType>
	{
		{ Step.Register, StepType.Dialogue }, 
		{ Step.IntroVideo1, StepType.WaitAfterDialogue}, 
		{ Step.IntroAssistantTalk1, StepType.Dialogue}, 
		{ Step.IntroAssistantTalk2, StepType.Dialogue}, 
		{ Step.IntroAssistantTalk3, StepType.Dialogue}, 
		{ Step.TiredMobageLogin, StepType.Action},
		{ Step.ReportStartGame, StepType.Action},
		{ Step.IntroAssistantTalk4, StepType.Dialogue}, 
		{ Step.IntroAssistantTalk5, StepType.Dialogue}, 
		{ Step.IntroAssistantTalk6, StepType.Dialogue}, 
		{ Step.HiredAnimation, StepType.WaitAfterDialogue}, 
		{ Step.IntroAssistantTalk7, StepType.Dialogue}, 
		{ Step.IntroVideo2, StepType.WaitAfterDialogue}, 
		{ Step.FirstPuzzlePrepareScene, StepType.Action}, 
		{ Step.FirstPuzzleIntro, StepType.WaitAfterDialogue}, 
		{ Step.FirstPuzzlePlayMatch3, StepType.WaitAfterDialogue},
		{ Step.FirstPuzzlePlayMatch4, StepType.WaitAfterDialogue},
		{ Step.FirstPuzzlePlaySpecialPiece, StepType.WaitAfterDialogue},
		{ Step.FirstPuzzleFirstPrePlay, StepType.Dialogue},
		{ Step.FirstPuzzleFirstPlay, StepType.WaitAfterDialogue},
		{ Step.FirstPuzzleFirstAfterPlay, StepType.Dialogue},
		{ Step.FirstPuzzleThingiesPopUp1, StepType.Dialogue},
		{ Step.FirstPuzzleThingiesPopUp2, StepType.Dialogue},
		{ Step.FirstPuzzleSkill1, StepType.Dialogue},
		{ Step.FirstPuzzleSkill2, StepType.WaitAfterDialogue},
		{ Step.FirstPuzzleSkill3, StepType.WaitAfterDialogue},
		{ Step.FirstPuzzlePieceRecreation, StepType.WaitAfterDialogue},
		{ Step.FirstPuzzleUsingPiece, StepType.Dialogue},
		{ Step.FirstPuzzleSecondPrePlay, StepType.Dialogue},
		{ Step.FirstPuzzleSecondPlay, StepType.WaitAfterDialogue},
		{ Step.FirstPuzzleSecondAfterPlay, StepType.Dialogue},
		{ Step.LandilandIntro, StepType.WaitAfterDialogue}, 
		{ Step.FirstMapTabVs, StepType.WaitAfterDialogue},
		{ Step.FirstMapSelectBoostPopUp1, StepType.WaitAfterDialogue},
		{ Step.FirstMapSelectBoostPopUp2, StepType.WaitAfterDialogue},
		{ Step.FirstMapSearchOpponent1, StepType.WaitAfterDialogue},
		{ Step.FirstMapSearchOpponent2, StepType.WaitAfterDialogue},
		{ Step.FirstMapSearchOpponent3, StepType.WaitAfterDialogue},
		{ Step.FirstMapSearchOpponent4, StepType.Dialogue},
		{ Step.OneRoundMatchPuzzlePlay, StepType.WaitAfterDialogue}, 
		{ Step.OneRoundMatchPuzzleScore, StepType.Action},
		{ Step.OneRoundBattleDialogue1, StepType.Dialogue},
		{ Step.OneRoundMatchBattleDialogue2, StepType.Dialogue},
		{ Step.OneRoundMatchBattleDialogue3, StepType.Dialogue},
		{ Step.OneRoundMatchBattlePlay, StepType.WaitAfterDialogue},
		{ Step.OneRoundMatchWinAnimation, StepType.WaitAfterDialogue},
		{ Step.OneRoundMatchBattleDialogue4, StepType.Dialogue},
		{ Step.OneRoundMatchBattleDialogue5, StepType.Dialogue},
		{ Step.OneRoundMatchEndBattle, StepType.Dialogue},
		{ Step.SecondMap, StepType.WaitAfterDialogue},
		{ Step.SecondMapDialog, StepType.WaitAfterDialogue},
		{ Step.SecondMapSelectBoostPopUp1, StepType.WaitAfterDialogue},
		{ Step.SecondMapSelectBoostPopUp2, StepType.WaitAfterDialogue},
		{ Step.SecondMapSearchOpponent1, StepType.WaitAfterDialogue},
		{ Step.SecondMapSearchOpponent2, StepType.WaitAfterDialogue},
		{ Step.SecondMapSearchOpponent3, StepType.WaitAfterDialogue},
		{ Step.SecondMapSearchOpponent4, StepType.Action},
		{ Step.LoseMatchPuzzleRound1, StepType.WaitAfterDialogue}, 
		{ Step.LoseMatchPuzzleRound1Score, StepType.Action}, 
		{ Step.LoseMatchBattlePlayRound1, StepType.WaitAfterDialogue}, 
		{ Step.LoseMatchBattleStartRound1, StepType.WaitAfterDialogue}, 
		{ Step.LoseMatchBattleEndRound1, StepType.WaitAfterDialogue}, 
		{ Step.LoseMatchPuzzleRound2, StepType.WaitAfterDialogue}, 
		{ Step.LoseMatchPuzzleRound2Score, StepType.Action}, 
		{ Step.LoseMatchBattlePlayRound2, StepType.WaitAfterDialogue}, 
		{ Step.LoseMatchBattleStartRound2, StepType.WaitAfterDialogue}, 
		{ Step.LoseMatchBattleEndRound2, StepType.WaitAfterDialogue}, 
		{ Step.LoseMatchEndBattle, StepType.WaitAfterDialogue}, 
		{ Step.LoseMatchCloseResult, StepType.Action}, 
		{ Step.ThirdMap, StepType.Dialogue}, 
		{ Step.ThirdMapDialog, StepType.Dialogue},
		{ Step.ThirdMapShowShopBtn, StepType.WaitAfterDialogue},
		{ Step.ThirdMapOpenShopPopUp, StepType.WaitAfterDialogue}, 
		{ Step.ThirdMapShopBlackLayer, StepType.WaitAfterDialogue}, 
		{ Step.ThirdMapCloseShopStep, StepType.WaitAfterDialogue},
		{ Step.ThirdMapOpenGachaAnimation, StepType.WaitAfterDialogue},
		{ Step.ThirdMapGachaAnimButton, StepType.WaitAfterDialogue}, 
		{ Step.ThirdMapEndGachaAnimation, StepType.WaitAfterDialogue},
		{ Step.ThirdMapCloseGachaResult, StepType.WaitAfterDialogue}, 
		{ Step.ThirdMapShowInventoryBtn, StepType.WaitAfterDialogue}, 
		{ Step.ThirdMapGotoInventory, StepType.Action},
		{ Step.InventoryDialogue1, StepType.Dialogue}, 
		{ Step.InventoryDialogue2, StepType.Dialogue}, 
		{ Step.InventoryShowSwapArrow, StepType.WaitAfterDialogue}, 
		{ Step.InventorySwap, StepType.WaitAfterDialogue}, 
		{ Step.InventoryShowRecycleArrow, StepType.WaitAfterDialogue}, 
		{ Step.InventoryRecycle, StepType.WaitAfterDialogue}, 
		{ Step.InventoryDialogue3, StepType.Dialogue}, 
		{ Step.InventoryTapOnThingie, StepType.WaitAfterDialogue}, 
		{ Step.InventoryFeedThingie, StepType.WaitAfterDialogue}, 
		{ Step.InventoryDialogue4, StepType.Dialogue}, 
		{ Step.InventoryConfirmFeed, StepType.WaitAfterDialogue}, 
		{ Step.InventoryFeedAnimation, StepType.WaitAfterDialogue}, 
		{ Step.InventoryDialogue5, StepType.Dialogue}, 
		{ Step.InventoryDialogue6, StepType.Dialogue}, 
		{ Step.InventoryDialogue7, StepType.Dialogue}
	};

	/// <summary>
	/// Declaration order is the tutorial order. AvdanceStep increments the enum, and SetCheckPoint,
	/// SetStepFromCheckPoint, Start and SkipTutorial compare steps by position. Inserting or
	/// reordering members shifts those ranges, and every new member needs an entry in each of the
	/// six step tables.
	/// </summary>
	public enum Step
	{
		Register,
		IntroVideo1,
		IntroAssistantTalk1,
		IntroAssistantTalk2,
		IntroAssistantTalk3,
		/// <summary>
		/// _loginStep refers to this member, so Advance waits for a connected session before
		/// leaving it.
		/// </summary>
		TiredMobageLogin,
		ReportStartGame,
		IntroAssistantTalk4,
		IntroAssistantTalk5,
		IntroAssistantTalk6,
		HiredAnimation,
		IntroAssistantTalk7,
		IntroVideo2,
		FirstPuzzlePrepareScene,
		FirstPuzzleIntro,
		FirstPuzzlePlayMatch3,
		FirstPuzzlePlayMatch4,
		FirstPuzzlePlaySpecialPiece,
		FirstPuzzleFirstPrePlay,
		FirstPuzzleFirstPlay,
		FirstPuzzleFirstAfterPlay,
		FirstPuzzleThingiesPopUp1,
		FirstPuzzleThingiesPopUp2,
		FirstPuzzleSkill1,
		FirstPuzzleSkill2,
		FirstPuzzleSkill3,
		FirstPuzzlePieceRecreation,
		FirstPuzzleUsingPiece,
		FirstPuzzleSecondPrePlay,
		FirstPuzzleSecondPlay,
		FirstPuzzleSecondAfterPlay,
		LandilandIntro,
		FirstMapTabVs,
		FirstMapSelectBoostPopUp1,
		FirstMapSelectBoostPopUp2,
		FirstMapSearchOpponent1,
		FirstMapSearchOpponent2,
		FirstMapSearchOpponent3,
		FirstMapSearchOpponent4,
		OneRoundMatchPuzzlePlay,
		OneRoundMatchPuzzleScore,
		OneRoundBattleDialogue1,
		OneRoundMatchBattleDialogue2,
		OneRoundMatchBattleDialogue3,
		OneRoundMatchBattlePlay,
		OneRoundMatchWinAnimation,
		OneRoundMatchBattleDialogue4,
		OneRoundMatchBattleDialogue5,
		OneRoundMatchEndBattle,
		SecondMap,
		SecondMapDialog,
		SecondMapSelectBoostPopUp1,
		SecondMapSelectBoostPopUp2,
		SecondMapSearchOpponent1,
		SecondMapSearchOpponent2,
		SecondMapSearchOpponent3,
		SecondMapSearchOpponent4,
		LoseMatchPuzzleRound1,
		LoseMatchPuzzleRound1Score,
		LoseMatchBattlePlayRound1,
		LoseMatchBattleStartRound1,
		LoseMatchBattleEndRound1,
		LoseMatchPuzzleRound2,
		LoseMatchPuzzleRound2Score,
		LoseMatchBattlePlayRound2,
		LoseMatchBattleStartRound2,
		LoseMatchBattleEndRound2,
		LoseMatchEndBattle,
		LoseMatchCloseResult,
		ThirdMap,
		ThirdMapDialog,
		ThirdMapShowShopBtn,
		ThirdMapOpenShopPopUp,
		ThirdMapShopBlackLayer,
		ThirdMapCloseShopStep,
		ThirdMapOpenGachaAnimation,
		ThirdMapGachaAnimButton,
		ThirdMapEndGachaAnimation,
		ThirdMapCloseGachaResult,
		ThirdMapShowInventoryBtn,
		ThirdMapGotoInventory,
		InventoryDialogue1,
		InventoryDialogue2,
		InventoryShowSwapArrow,
		InventorySwap,
		InventoryShowRecycleArrow, 
		InventoryRecycle,
		InventoryDialogue3,
		InventoryTapOnThingie,
		InventoryFeedThingie,
		InventoryDialogue4,
		InventoryConfirmFeed,
		InventoryFeedAnimation,
		InventoryDialogue5,
		InventoryDialogue6,
		InventoryDialogue7,
		/// <summary>
		/// Follows the last real step, so incrementing InventoryDialogue7 reaches it. It stands for
		/// a finished tutorial or no active step, and has no entry in any step table.
		/// </summary>
		_END,
		/// <summary>
		/// ParseStep returns this for text that doesn't parse, and SetTutorialState replaces it
		/// with _END.
		/// </summary>
		_PARSE_ERROR,
	}

	/// <summary>
	/// Placement values read from stepDialoguePosition.
	/// </summary>
	public enum DialoguePosition 
	{
		Top,
		Middle,
		Bottom,
		None,
		New
	};

	public enum SecretaryAnimationType
	{
		None,
		Normal,
		Normal_Smile,
		Normal_Sad,
		Grin,
		Whisper,
		Sleep,
		Crazed,
		Winked,
		Stern,
		Offcam,
		Nervous
	}

	/// <summary>
	/// Progress markers saved in storage by name. Each value is a distinct bit, but SetCheckPoint
	/// stores only one value at a time.
	/// </summary>
	public enum StepCheckPoint
	{
		None = 0,
		/// <summary>
		/// Stored by name through ToString, so renaming a member makes earlier stored values fail
		/// to parse.
		/// </summary>
		FistViewMap = 1 << 0,
		FirstPvpComplete = 1 << 1,
		GashaTutorial = 1 << 2
	}

	/// <summary>
	/// Handling kinds read from stepTypes.
	/// </summary>
	public enum StepType
	{
		None,
		Dialogue,
		Action,
		WaitAfterDialogue
	}

	/// <summary>
	/// Sets the current step from stored text. Null or empty text gives _END, an unknown name logs
	/// a warning and also gives _END, and any other name becomes that step.
	/// </summary>
	private static void SetTutorialState(string step)
	{
		if(string.IsNullOrEmpty(step))
		{
			_currentStep = Step._END;
		}
		else
		{
			_currentStep = ParseStep(step);
			if(_currentStep == Step._PARSE_ERROR)
			{
				_currentStep = Step._END;
				Log.Warning("Unknown tutorial step given: {0}, defaulting to: {1}", step, _currentStep);
			}
		}
	}

	//INIT CONFIG
	public static void Start()
	{
		// Resumes from the stored checkpoint rather than from the _currentStep loaded by Init.
		// SetStepFromCheckPoint overwrites the step, then Advance moves one step forward into the
		// checkpoint's range.
		SetStepFromCheckPoint();
		// A resumed position past the login step skips the login and ReportStartGame steps, so the
		// tutorial user profile is configured here instead. A fresh start at Register is not past
		// it and gets the profile from the ReportStartGame action.
		if(_currentStep > _loginStep)
		{
			SetUserConfig();
		}
		Advance();
	}

	private static void SetUserConfig()
	{
		Singleton<UserProfileManager>.instance.IsNewUser = false;
		Singleton<UserProfileManager>.instance.GenerateTutorialUserProfile();
	}

	//Advance one step into the tutorial
	public static void Advance()
	{
		// Clears both completion flags first, even when the tutorial has already ended.
		_finishStep = false;
		_finishShowDialogue = false;
		// At _END there is no next step. This guard keeps AvdanceStep from stepping past _END
		// through Advance.
		if(_currentStep == Step._END)
		{
			return;
		}
		// Leaving the login step is delayed until the session manager reports a connected state,
		// so the steps after login run with a session.
		if(_currentStep == _loginStep)
		{
			Singleton<SessionManager>.instance.ExecuteOnStateConnected(delegate() 
			{							
				AvdanceStep();
			});
		}
		else
		{
			AvdanceStep();
		}
	}

	/// <summary>
	/// Moves to the next enum member, saves the checkpoint for it and runs OnStateChanged. It has
	/// no _END check of its own; Advance provides that check.
	/// </summary>
	public static void AvdanceStep() 
	{
		_currentStep++;
		// Each advance saves only the checkpoint. CURRENT_STEP is written only by FinishTutorial,
		// so a restart resumes at the start of the checkpoint range rather than at the exact step.
		SetCheckPoint();
		OnStateChanged();
	}
	
	//True if the user already completed the tutorial.
	public static bool IsDone
	{
		get 
		{
			// Apart from the bypass flag, this also reports true while _currentStep still has its
			// initial _END value, before Start has run.
			return (_currentStep == Step._END) || _bypassTutorial;
		}
	}

	//True if the user completed the tutorial or already reached a check point.
	public static bool IsDoneLogin
	{
		get
		{
			if(IsDone)
			{
				return true;
			}
			// A stored checkpoint places the player at or after LandilandIntro, which comes after
			// the login step. This reads the value loaded in Init; checkpoints saved later by
			// SetCheckPoint don't change it.
			return _checkPoint != StepCheckPoint.None;
		}
	}

	public static void SkipTutorial()
	{
		// Skipping is allowed only before OneRoundMatchEndBattle; from that step on the call does
		// nothing.
		if(_currentStep < Step.OneRoundMatchEndBattle)
		{
			// The server is told first. Only its callback sets the profile flag, closes the
			// current popup and finishes the tutorial.
			Singleton<SessionManager>.instance.TutorialDone(delegate(ServerUtilities.BaseResponse response) 
			{
				Singleton<UserProfileManager>.instance.UserProfile.tutorialDone = true;
				PopupManager.DestroyPopup(PopupManager.CurrentPopupDM);
				FinishTutorial();
			});
		}
	}

	//Enables/Disables de interaction on the dialogue box on tutorialpopup.
	public static void EnableDialogCollider(bool enable)
	{
		// Does nothing until OpenTutorialDialogue has cached a dialogue controller.
		if(_tutorialDialoguePopUpController != null)
		{
			_tutorialDialoguePopUpController.EnableOverlayCollider(enable);
		}
	}
				
	/// <summary>
	/// Maps a name to a Step, returning _PARSE_ERROR when ParseUtility returns null.
	/// </summary>
	private static Step ParseStep(string step)
	{
		System.Enum parsed = ParseUtility.ParseEnum(typeof(Step), step);
		return parsed != null ? (Step)parsed : Step._PARSE_ERROR;
	}
				
	/// <summary>
	/// True when the name maps to a Step other than _PARSE_ERROR.
	/// </summary>
	public static bool IsValidStep(string step)
	{
		return ParseStep(step) != Step._PARSE_ERROR;
	}

	/// <summary>
	/// Opens the current step. It runs the step's action first, then creates the dialogue popup or
	/// reconfigures the one already shown.
	/// </summary>
	private static void OpenTutorialDialogue()
	{
		// The action runs before the dialogue popup is looked up or created.
		if(CurrentStepActions != null)
		{
			CurrentStepActions();
		}
		PopupManager.GetCurrentPopUpController<TutorialDialoguePopUpController>(delegate(TutorialDialoguePopUpController tutorialDialoguePopUpController) {
			// When no dialogue popup is current, one is created with a callback that advances the
			// tutorial, but only once InitializationManager is in OnlineReady. The controller is
			// not cached in this branch.
			if(tutorialDialoguePopUpController == null) {
				PopupManager.ShowPopup(PopupDataModel.TutorialDialogue(() => {
					Singleton<InitializationManager>.instance.ExecuteOnState(InitializationManager.State.OnlineReady, Advance);
				}), SceneTransitionManager.Scene.TutorialDialoguePopUpScene);
			} else {
				// Caching here is what lets EnableDialogCollider reach the popup.
				_tutorialDialoguePopUpController = tutorialDialoguePopUpController;
				tutorialDialoguePopUpController.Configure();
			}
		});
	}

	private static void FinishTutorial()
	{
		// The step becomes _END and is saved under CURRENT_STEP, so a later Init restores the
		// finished state.
		_currentStep = Step._END;

		_tutorialKVS.SetValue<string>("CURRENT_STEP", _currentStep.ToString());
		// After saving, it clears all loading popups, destroys the basic menu scene and goes to
		// the home scene.
		LoadingPopupManager.ClearAllLoadingPopups();
		SceneTransitionManager.TutorialDestroyBasicMenuScene();
		SceneTransitionManager.GoToHome();
	}

	/// <summary>
	/// Saves which checkpoint range the new current step is in. LandilandIntro to
	/// OneRoundMatchEndBattle saves FistViewMap, SecondMap to LoseMatchCloseResult saves
	/// FirstPvpComplete, and ThirdMap to InventoryDialogue7 saves GashaTutorial. Every other step,
	/// including the intro, the first puzzle and _END, saves None.
	/// </summary>
	private static void SetCheckPoint()
	{
		StepCheckPoint chechPoint = StepCheckPoint.None;
		if(_currentStep >= Step.LandilandIntro && _currentStep <= Step.OneRoundMatchEndBattle)
		{
			chechPoint = StepCheckPoint.FistViewMap;
		}
		else if(_currentStep >= Step.SecondMap && _currentStep <= Step.LoseMatchCloseResult)
		{
			chechPoint = StepCheckPoint.FirstPvpComplete;
		}
		else if(_currentStep >= Step.ThirdMap && _currentStep <= Step.InventoryDialogue7)
		{
			chechPoint = StepCheckPoint.GashaTutorial;
		}
		// Stored by enum name, which GetCheckPoint parses back. Saving None for the intro steps or
		// at _END overwrites any earlier checkpoint.
		_tutorialKVS.SetValue<string>("CHECK_POINT", chechPoint.ToString());
	}

	/// <summary>
	/// Scene lookup for any step. It throws KeyNotFoundException for _END and _PARSE_ERROR.
	/// </summary>
	public static SceneTransitionManager.Scene GetStepScene(Step step)
	{
		return stepScenes[step];
	}
}
