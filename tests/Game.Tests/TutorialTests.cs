namespace Game.Tests
{
	using System;
	using System.Linq;
	using System.Reflection;
	using MobageTools;
	using UnityEngine;
	using Xunit;
	using Step = TutorialState.Step;

	// Job 2: a new player plays the tutorial from the start, tapping what the player taps: the secretary's lines once
	// typed, the guest sign-in, the pieces the puzzle's hints leave free, the map's level node, the boost popup's
	// find button, the results' dismiss, the menu's factory button, the shop's gacha, the machine's stop and the
	// keep button. Frames run as fast as they can; a tap comes a third of a second after it can. The island's
	// steps (swap, recycle, feed) and the tutorial's end do not play yet.
	public class TutorialTests : Played
	{
		public TutorialTests(GameServerProcess server) : base(server)
		{
		}

		static T Find<T>() where T : UnityEngine.Object
		{
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		// What the secretary's bubble shows.
		static string Dialogue()
		{
			return ((tk2dTextMesh)Field(Find<SecretaryDialogueController>(), "_dialogueText")).text;
		}

		// Frames until the step is reached and its line is typed out (or up to 300 s of game time), the player tapping
		// on the way what the step before waits for.
		static void PlayTo(Step step)
		{
			int frame = 0;
			Assert.True(Host.RunUntil(() =>
			{
				bool reached = TutorialState.CurrentStep == step && (TutorialState.FinishShowDialogue || TutorialState.CurrentStepType != TutorialState.StepType.Dialogue);
				if (!reached && ++frame % 10 == 0)
					Tap();
				return reached;
			}, 300), "stopped at " + TutorialState.CurrentStep);
		}

		static void Tap()
		{
			Step step = TutorialState.CurrentStep;
			SecretaryDialogueController secretary = Find<SecretaryDialogueController>();
			if (secretary != null && secretary.TapIcon.activeSelf)
				// The dialogue's overlay: its tap sends HurryUpFinish to the popup.
				Find<TutorialDialoguePopUpController>().gameObject.SendMessage("HurryUpFinish");
			else if (step == Step.TiredMobageLogin && Find<LoginController>() != null && !MobageHelper.Instance.LoggedIn)
				// The login scene's guest button.
				Find<LoginController>().gameObject.SendMessage("SkipButton");
			else if (SceneTransitionManager.CurrentScene == SceneTransitionManager.Scene.PuzzleGameScene && Find<PuzzleManager>() != null)
			{
				// The pieces a hint leaves free: a touch on each (TouchTap selects, the next one swaps or fires).
				PuzzleManager pieces = Find<PuzzleManager>();
				PieceBaseBehaviour[] free = pieces.PiecesMatrix.Cast<PieceBaseBehaviour>().Where(p => p != null && !p.IsLocked).ToArray();
				if (free.Length <= 2)
					foreach (PieceBaseBehaviour piece in free)
						pieces.SelectPiece(piece);
			}
			else if ((step == Step.FirstMapTabVs || step == Step.SecondMapDialog) && Find<MapController>() != null)
			{
				// A touch on the current level's node: MapLevelInteraction's touch began, then its release.
				MapController map = Find<MapController>();
				MapLevelInteraction levels = (MapLevelInteraction)Field(map, "_levelInteraction");
				GameObject node = ((LevelManager)Field(map, "_levelManager")).CurrentLevel.GetComponentInChildren<LevelData>().gameObject;
				if (levels.IsTouchEnabled)
					foreach (string handler in new[] { "HandleTouchedObject", "HandleSelectedObject" })
						typeof(MapLevelInteraction).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(levels, new object[] { node });
			}
			else if (step == Step.ThirdMapShowShopBtn && BasicMenuController.Instantiated)
				// The basic menu's factory button.
				BasicMenuController.instance.gameObject.SendMessage("ShopButtonFunction");
			else if (step == Step.ThirdMapShopBlackLayer && Find<ShopPopUpController>() != null)
				// The shop's gacha button.
				Find<ShopPopUpController>().gameObject.SendMessage("BuyGashaButton");
			else if (step == Step.ThirdMapOpenGachaAnimation && Find<GachaAnimationController>() != null)
				// The machine's stop button.
				Find<GachaAnimationController>().gameObject.SendMessage("StopMachine");
			else if (step == Step.ThirdMapEndGachaAnimation && Find<GachaResultPopUpController>() != null)
				// The result's keep button.
				Find<GachaResultPopUpController>().gameObject.SendMessage("OnKeepButton");
			else if (step == Step.LoseMatchEndBattle && Find<ResultsPopupController>() != null)
				// The results popup's dismiss button.
				Find<ResultsPopupController>().gameObject.SendMessage("OnDismissButton");
			else if ((step == Step.FirstMapSelectBoostPopUp2 || step == Step.SecondMapSelectBoostPopUp2) && Find<SelectBoostPopupController>() != null)
			{
				// The find-opponent button: its message to the popup.
				SelectBoostPopupController boost = Find<SelectBoostPopupController>();
				boost.gameObject.SendMessage(((UIButton)Field(boost, "_findOpponentButton")).messageName);
			}
		}

		[Fact]
		public void NewPlayerIsTaughtThePuzzleBattlesAndGetsAThingie()
		{
			Assert.Equal(0, Start());
			Assert.Equal(SceneTransitionManager.Scene.IntroTutorialScene, SceneTransitionManager.CurrentScene);
			KeyValueStorage saved = KeyValueStorage.Instance(KeyValueStorage.Storage.TUTORIAL);

			PlayTo(Step.IntroAssistantTalk1);
			Assert.Equal("We don't have much time so let's get right down to it.", Dialogue());
			// Past the sign-in, the secretary calls the player by the server profile's name.
			PlayTo(Step.IntroAssistantTalk4);
			Assert.StartsWith(UserProfileManager.instance.UserProfile.nickname + " huh?", Dialogue());
			Assert.Equal(SessionManager.ConnectedState.Connected, SessionManager.instance.connectedState);

			// The first puzzle: the guided swaps, the special piece, two timed plays; the score is told.
			PlayTo(Step.FirstPuzzleSecondAfterPlay);
			int score = Find<PuzzleManager>().Score;
			Assert.True(score > 0);
			Assert.StartsWith("You scored " + MatchManager.instance.CurrentBattleScore + "!", Dialogue());
			Assert.Equal("None", saved.GetValue<string>("CHECK_POINT"));

			// The map: its first checkpoint saved; VS, the boost popup, the scripted search.
			PlayTo(Step.LandilandIntro);
			Assert.Equal(SceneTransitionManager.Scene.MapScene, SceneTransitionManager.CurrentScene);
			Assert.Equal("FistViewMap", saved.GetValue<string>("CHECK_POINT"));
			PlayTo(Step.FirstMapSearchOpponent3);
			Assert.Equal("Digit", MatchManager.instance.matchEnemy.name);

			// The PVP round and the battle after it, won.
			PlayTo(Step.OneRoundMatchBattleDialogue4);
			Assert.Equal(SceneTransitionManager.Scene.BattleScene, SceneTransitionManager.CurrentScene);
			Assert.Equal(1, MatchManager.instance.playerRoundWin);
			Assert.Equal("You kicked ass! Now, here is where you take names.", Dialogue());

			// Back on the map for the second match: the next checkpoint saved. The match is lost over two rounds.
			PlayTo(Step.SecondMapDialog);
			Assert.Equal(SceneTransitionManager.Scene.MapScene, SceneTransitionManager.CurrentScene);
			Assert.Equal("FirstPvpComplete", saved.GetValue<string>("CHECK_POINT"));
			PlayTo(Step.ThirdMap);
			Assert.Equal(2, MatchManager.instance.CurrentMatchRound + 1);
			Assert.Equal("GashaTutorial", saved.GetValue<string>("CHECK_POINT"));

			// The factory's gacha machine, stopped, gives the lab's thingie; kept, the island's button is shown.
			PlayTo(Step.ThirdMapEndGachaAnimation);
			Assert.Equal(UserProfileManager.instance.GetTutorialGachaCharacter(), ((CharacterDataModel)Field(Find<GachaResultPopUpController>(), "_characterDm")).id);
			PlayTo(Step.ThirdMapShowInventoryBtn);
			Assert.True(Host.RunUntil(() => TutorialState.FinishShowDialogue, 5));
			Assert.Equal("Tap here to go to your ISLAND.", Dialogue());
		}
	}
}
