namespace Game.Tests
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using MobageTools;
	using UnityEngine;
	using Xunit;
	using Step = TutorialState.Step;

	// A new player plays the tutorial from the start, tapping what the player taps: the secretary's lines once
	// typed, the guest sign-in, the pieces the puzzle's hints leave free, the map's level node, the boost popup's
	// find button, the results' dismiss, the menu's factory button, the shop's gacha, the machine's stop, the
	// keep button, the menu's island button, the team thingie, its balloon's feed button and the feed popup's.
	// Frames run as fast as they can; a tap comes a third of a second after it can.
	public class TutorialTests : Played
	{
		public TutorialTests(GameServerProcess server) : base(server)
		{
		}

		// What the secretary's bubble shows.
		static string Dialogue()
		{
			return Field<tk2dTextMesh>(Find<SecretaryDialogueController>(), "_dialogueText").text;
		}

		// Frames until the step is reached and its line is typed out (or up to 300 s of game time), the player tapping
		// on the way what the step before waits for.
		static void PlayTo(Step step)
		{
			int frame = 0;
			Assert.True(Host.RunUntil(() =>
			{
				bool reached = TutorialState.CurrentStep == step && (TutorialState.FinishShowDialogue || TutorialState.IsDone || TutorialState.CurrentStepType != TutorialState.StepType.Dialogue);
				if (!reached && ++frame % 10 == 0)
					TapNext();
				return reached;
			}, 300), "stopped at " + TutorialState.CurrentStep);
		}

		static void TapNext()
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
				// The current level's node, once the map takes touches.
				MapController map = Find<MapController>();
				if (Field<MapLevelInteraction>(map, "_levelInteraction").IsTouchEnabled)
					Choose(Field<LevelManager>(map, "_levelManager").CurrentLevel.GetComponentInChildren<LevelData>().GetLevelID());
			}
			else if (step == Step.ThirdMapShowShopBtn && BasicMenuController.Instantiated)
				// The basic menu's factory button.
				Tap(Field<UIButton>(BasicMenuController.instance, "_leftButton"));
			else if (step == Step.ThirdMapShowInventoryBtn && BasicMenuController.Instantiated)
				// The basic menu's island button.
				Tap(Field<UIButton>(BasicMenuController.instance, "_rightButton"));
			else if (step == Step.ThirdMapShopBlackLayer && Find<ShopPopUpController>() != null)
				// The shop's gacha button.
				Find<ShopPopUpController>().gameObject.SendMessage("BuyGashaButton");
			else if (step == Step.ThirdMapOpenGachaAnimation && Find<GachaAnimationController>() != null)
				// The machine's stop button.
				Find<GachaAnimationController>().gameObject.SendMessage("StopMachine");
			else if (step == Step.ThirdMapEndGachaAnimation && Find<GachaResultPopUpController>() != null)
				// The result's keep button.
				Find<GachaResultPopUpController>().gameObject.SendMessage("OnKeepButton");
			else if (step == Step.InventoryTapOnThingie && Find<InventoryController>() != null)
				// The first team place's thingie.
				Tap(Team()[0].CreatureButton);
			else if (step == Step.InventoryFeedThingie && Find<InventoryController>() != null)
				// Its balloon's feed button, the one the step waits on.
				Tap(Team()[0].BalloonButton.Tkd2Button(BalloonButtonsBehaviour.ButtonPosition.Feed));
			else if (step == Step.InventoryConfirmFeed && Find<FeedPopupController>() != null)
				// The feed popup's feed button.
				Find<FeedPopupController>().gameObject.SendMessage("FeedButton");
			else if (step == Step.LoseMatchEndBattle && Find<ResultsPopupController>() != null)
				// The results popup's dismiss button.
				Find<ResultsPopupController>().gameObject.SendMessage("OnDismissButton");
			else if ((step == Step.FirstMapSelectBoostPopUp2 || step == Step.SecondMapSelectBoostPopUp2) && Find<SelectBoostPopupController>() != null)
			{
				// The find-opponent button: its message to the popup.
				SelectBoostPopupController boost = Find<SelectBoostPopupController>();
				boost.gameObject.SendMessage(Field<UIButton>(boost, "_findOpponentButton").messageName);
			}
		}

		static List<TeamCreatureBehaviour> Team()
		{
			return Field<List<TeamCreatureBehaviour>>(Find<InventoryController>(), "_teamCreatures");
		}

		// The list's first thingie let go over a team place (null: over the blender), taken as InventoryController's drag
		// check (CheckTeamInventorySwap) takes the drop in the tutorial: the drag itself has no art to aim at.
		static void Drop(TeamCreatureBehaviour place)
		{
			InventoryController inventory = Find<InventoryController>();
			InventoryItemBehaviour row = Field<ScrollableList>(inventory, "_inventoryScrollableList").GetSpecificRowInstance(0).GetComponent<InventoryItemBehaviour>();
			if (place == null)
				TutorialState.FinishStep = true;
			MethodInfo drop = typeof(InventoryController).GetMethod(place != null ? "ChangeCharacterFromInventoryToTeam" : "recycleAnimation", BindingFlags.Instance | BindingFlags.NonPublic);
			inventory.StartCoroutine((IEnumerator)drop.Invoke(inventory, place != null ? new object[] { place, row } : new object[] { row.CharacterInstance.cost.ToString() }));
		}

		[Fact]
		public void NewPlayerIsTaughtThePuzzleBattlesAndGetsAThingie()
		{
			StringWriter log = Logged();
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
			// Quit there and started again on the same folder: the tutorial resumes at its checkpoint, the same server user.
			string user = UserProfileManager.instance.UserProfile.id;
			Assert.Equal(0, Start());
			saved = KeyValueStorage.Instance(KeyValueStorage.Storage.TUTORIAL);
			PlayTo(Step.SecondMapDialog);
			Assert.Equal(SceneTransitionManager.Scene.MapScene, SceneTransitionManager.CurrentScene);
			Assert.Equal(user, UserProfileManager.instance.UserProfile.id);
			PlayTo(Step.ThirdMap);
			Assert.Equal(2, MatchManager.instance.CurrentMatchRound + 1);
			Assert.Equal("GashaTutorial", saved.GetValue<string>("CHECK_POINT"));

			// The factory's gacha machine, stopped, gives the lab's thingie; kept, the island's button is shown.
			PlayTo(Step.ThirdMapEndGachaAnimation);
			Assert.Equal(UserProfileManager.instance.GetTutorialGachaCharacter(), Field<CharacterDataModel>(Find<GachaResultPopUpController>(), "_characterDm").id);
			PlayTo(Step.ThirdMapShowInventoryBtn);
			Assert.True(Host.RunUntil(() => TutorialState.FinishShowDialogue, 5));
			Assert.Equal("Tap here to go to your ISLAND.", Dialogue());

			// The island: the thingie dropped on the team's last place, then in the blender.
			PlayTo(Step.InventoryShowSwapArrow);
			Assert.Equal(SceneTransitionManager.Scene.InventoryScene, SceneTransitionManager.CurrentScene);
			Drop(Team()[5]);
			PlayTo(Step.InventoryShowRecycleArrow);
			Drop(null);
			// The first team thingie tapped, fed from its balloon and the popup.
			PlayTo(Step.InventoryTapOnThingie);
			PlayTo(Step.InventoryDialogue5);
			Assert.Equal(Team()[0].CharacterInstance.GetNextPower().ToString(), Team()[0].PowerText.text);

			// The tutorial's end: stored on the device, told to the server; the server's notice closed, the player is home
			// on the map.
			PlayTo(Step._END);
			Assert.Contains(Home(), (popup) => popup is NoticePopupController.Model);
			Assert.Equal(SceneTransitionManager.Scene.MapScene, SceneTransitionManager.CurrentScene);
			Assert.Equal("_END", saved.GetValue<string>("CURRENT_STEP"));
			Assert.Equal("1", (string)Call<ServerUtilities.StatsResponse>((cb) => SessionManager.instance.GetUserStat(ServerUtilities.StatType.COMPLETED_TUTORIAL, cb)).value);

			// Quit and started again on the same folder: home on the map as the same server user. Nothing on the way logged
			// an exception or an error (the first puzzle's skill gauges, the island's rows).
			Assert.Equal(0, Start());
			Assert.Equal(SceneTransitionManager.Scene.MapScene, SceneTransitionManager.CurrentScene);
			Assert.Equal(user, UserProfileManager.instance.UserProfile.id);
			Assert.Empty(Faults(log));
		}

		// The dialogue's skip button at an early step: the tutorial done on the device and on the server, the player home
		// on the map; started again on the same folder, the map.
		[Fact]
		public void NewPlayerSkipsTheTutorialToTheMap()
		{
			StringWriter log = Logged();
			Assert.Equal(0, Start());
			PlayTo(Step.IntroAssistantTalk4);
			Find<TutorialDialoguePopUpController>().gameObject.SendMessage("SkipTutorialButton");

			Assert.True(Frames(() => TutorialState.IsDone && In(SceneTransitionManager.Scene.MapScene)));
			Home();
			Assert.Equal("_END", KeyValueStorage.Instance(KeyValueStorage.Storage.TUTORIAL).GetValue<string>("CURRENT_STEP"));
			Assert.Equal("1", (string)Call<ServerUtilities.StatsResponse>((cb) => SessionManager.instance.GetUserStat(ServerUtilities.StatType.COMPLETED_TUTORIAL, cb)).value);
			Assert.Equal(0, Start());
			Assert.Equal(SceneTransitionManager.Scene.MapScene, SceneTransitionManager.CurrentScene);
			Assert.Empty(Faults(log));
		}
	}
}
