namespace Game.Tests
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using System.IO;
	using System.Linq;
	using MobageTools;
	using UnityEngine;
	using Xunit;

	// A job's test plays from the start, as the README's start does, in this test process against the server
	// stand-in: a new player (a fresh persistent folder), or a returning one (the tutorial saved done on the device,
	// as TutorialState saves it, and told to the server, as the tutorial's end does; signed in on the login scene).
	public abstract class Played : IClassFixture<GameServerProcess>, IDisposable
	{
		protected readonly GameServerProcess server;
		protected readonly string persistent = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
		readonly TextWriter console = Console.Out;

		protected Played(GameServerProcess server)
		{
			this.server = server;
			Environment.SetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE, server.url);
			// The folder is the device: what it signs in to before a start is kept there, as the start's runs keep it.
			Directory.CreateDirectory(persistent);
			Application.persistentDataPath = persistent;
		}

		public void Dispose()
		{
			Console.SetOut(console);
			Environment.SetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE, null);
			MobageHelper.Instance.Logout();
			Host.Reset();
		}

		// The game's log (the console) from here to the test's end, for a test that reads it.
		protected static StringWriter Logged()
		{
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			return log;
		}

		// The log's lines that tell of an exception, an error or a message that no script receives.
		protected static IEnumerable<string> Faults(StringWriter log)
		{
			return log.ToString().Split('\n').Where(line => line.Contains("Exception") || line.Contains("[Error]") || line.Contains("has no receiver"));
		}

		protected static bool Frames(Func<bool> cond, int seconds = 10)
		{
			return GameServerProcess.Frames(cond, seconds);
		}

		// The start's Main on the folder, after the engine's reset; frames then run as fast as they can again.
		protected int Start(float limit = 30, string level = null)
		{
			Host.Reset();
			int exit = global::Start.Main(level == null ? new[] { persistent, limit.ToString() } : new[] { persistent, limit.ToString(), level });
			Host.RealTime = false;
			return exit;
		}

		// The id the start keeps for this folder's device, which the server knows the player by.
		protected string ThisDevice
		{
			get { return global::Start.Device(persistent); }
		}

		// The returning player's launch: the router takes the player home to the map, as the server user the device saved.
		// With home, the player closes what the map shows first (notices, narrative, rewards) and the map's sequence runs
		// to its end, the map taking taps.
		protected void Returning(bool home = true)
		{
			string user = Saved();
			Assert.Equal(0, Start());
			Assert.Equal(SceneTransitionManager.Scene.MapScene, SceneTransitionManager.CurrentScene);
			Assert.Equal(user, UserProfileManager.instance.UserProfile.id);
			if (home)
				Home();
		}

		// What the map shows first, closed in turn with the back key (a notice's close button is its dismiss, as the
		// back key's), until the map takes taps.
		protected static List<PopupDataModel> Home()
		{
			List<PopupDataModel> seen = new List<PopupDataModel>();
			PopupController last = null;
			Assert.True(Frames(() =>
			{
				if (PopupManager.CurrentPopupDM != null && !PopupManager.Acting)
				{
					PopupManager.GetCurrentPopUpController<PopupController>((popup) =>
					{
						// Once it has started (a frame after it is found).
						if (popup != null && popup == last)
						{
							seen.Add(PopupManager.CurrentPopupDM);
							popup.OnBackButton();
						}
						last = popup;
					});
					Host.Step();
				}
				MapLevelInteraction map = (MapLevelInteraction)UnityEngine.Object.FindObjectOfType(typeof(MapLevelInteraction));
				return map != null && map.IsTouchEnabled && PopupManager.CurrentPopupDM == null && !NotificationsPopUpManager.instance.HasNotification;
			}));
			return seen;
		}

		// The Escape key, then the frames of the back key's pause between two presses.
		protected static void Escape()
		{
			Host.SetKey(KeyCode.Escape, true);
			Host.Step();
			Host.SetKey(KeyCode.Escape, false);
			Host.RunUntil(() => false, 1);
		}

		// What a returning player's device and the server hold: the tutorial done on both, the device's SDK signed in; the
		// server user's id.
		protected string Saved()
		{
			string user = SdkTests.GuestLogin(server, ThisDevice).id;
			Call<ServerUtilities.BaseResponse>((cb) => SessionManager.instance.TutorialDone(cb));
			File.Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "keyValue.db"), Path.Combine(persistent, "keyValue.db"));
			KeyValueStorage.Init();
			KeyValueStorage.Instance(KeyValueStorage.Storage.TUTORIAL).SetValue<string>("CURRENT_STEP", "_END");
			return user;
		}

		// The top popup closed as its close button does: the button sends OnDismissButton to a popup that has it (a
		// notice's, which tells NoticeManager), else OnCloseButton; a narrative is tapped through (its end tells
		// NarrativeManager). Each lets the next notification show.
		protected static void Close()
		{
			PopupManager.GetCurrentPopUpController<PopupController>((popup) => popup.gameObject.SendMessage(popup is NarrativePopUpController ? "HurryUpFinish" : popup.GetType().GetMethod("OnDismissButton", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) != null ? "OnDismissButton" : "OnCloseButton"));
			Host.Step();
		}

		// The popup's controller, once its level has loaded; and the model the top popup shows.
		protected static T Popup<T>() where T : PopupController
		{
			T popup = null;
			Assert.True(Frames(() => (popup = UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(p => p.GetType() == typeof(T))) != null));
			Host.Step();
			return popup;
		}

		// A tap on a button, as its press ends on a release over it: its message to its target and its pressed event,
		// through the button's own press (no pointer held, so it is released at once); then the frames of the press.
		protected static void Tap(tk2dButton button)
		{
			MethodInfo press = typeof(tk2dButton).GetMethod("coHandleButtonPress", BindingFlags.Instance | BindingFlags.NonPublic);
			button.StartCoroutine((IEnumerator)press.Invoke(button, new object[] { -2 }));
			Host.RunUntil(() => false, 0.5f);
		}

		protected static T Shown<T>() where T : PopupDataModel
		{
			return Assert.IsType<T>(PopupManager.CurrentPopupDM);
		}

		protected static T Find<T>() where T : UnityEngine.Object
		{
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		protected static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		protected static bool In(SceneTransitionManager.Scene scene)
		{
			return SceneTransitionManager.CurrentScene == scene && !SceneTransitionManager.transitionActive;
		}

		// A list's row (a friend, a request, a search result) showing a player's name, on screen.
		protected static T Row<T>(string name) where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(r => r.gameObject.activeInHierarchy && Field<tk2dTextMesh>(r, "_playerNameText").text == name);
		}

		// What a level node's tap calls: MapLevelInteraction notes the node's level and asks the map.
		protected static void Choose(string level)
		{
			MapController map = Find<MapController>();
			MapLevelInteraction levels = Field<MapLevelInteraction>(map, "_levelInteraction");
			typeof(MapLevelInteraction).GetField("_selectedLevel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(levels, level);
			map.CheckLevelSelected();
		}

		// What the game logs while the player acts, as the start prints it.
		protected static string Log(Action act)
		{
			TextWriter was = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				act();
			}
			finally
			{
				Console.SetOut(was);
			}
			return log.ToString();
		}

		// The server's answer to one of the session's calls, with no error.
		protected static T Call<T>(Action<Action<T>> send) where T : ServerUtilities.BaseResponse
		{
			T reply = null;
			send((r) => reply = r);
			Assert.True(Frames(() => reply != null));
			Assert.Null(reply.error);
			return reply;
		}

		// The level's board, once its round plays.
		protected static PuzzleManager Board()
		{
			PuzzleGameComponent game = null;
			Assert.True(Frames(() => (game = Find<PuzzleGameComponent>()) != null && game.MgState == PuzzleGameComponent.MiniGameState.Playing));
			return Find<PuzzleManager>();
		}

		// A PVP round on the board: the swaps once it plays, then its time runs out and the battle comes.
		protected static void PlayRound(int swaps)
		{
			PuzzleManager board = Board();
			for (; swaps > 0; swaps--)
				Swap(board);
			Assert.True(Host.RunUntil(() => SceneTransitionManager.CurrentScene == SceneTransitionManager.Scene.BattleScene, 120));
		}

		// After the battle, which waits for the other's score: the next round's board, or the match's results popup.
		protected static ResultsPopupController AfterBattle()
		{
			ResultsPopupController results = null;
			Assert.True(Frames(() => (results = Find<ResultsPopupController>()) != null || In(SceneTransitionManager.Scene.PuzzleGameScene), 60));
			return results;
		}

		// The match's end as its results popup shows it once started: the one header that is up.
		protected static string Outcome()
		{
			ResultsPopupController results = Popup<ResultsPopupController>();
			return new[] { "_winHeader", "_loseHeader", "_drawHeader" }.Single(h => Field<GameObject>(results, h).activeSelf);
		}

		// The player's swap of two neighbours that make a line (one whose line holds a wanted piece, else the first),
		// tapped one after the other as the board's touch handler does; false when none is found.
		static bool SwapForAMatch(PuzzleManager board, Func<PieceBaseBehaviour, bool> wanted)
		{
			PieceBaseBehaviour[,] m = board.PiecesMatrix;
			PieceBaseBehaviour[] swap = null;
			for (int c = 0; c < board.TotalCol; c++)
				for (int r = 0; r < board.TotalRow; r++)
					foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
					{
						int c2 = c + d[0], r2 = r + d[1];
						if (c2 >= board.TotalCol || r2 >= board.TotalRow)
							continue;
						List<PieceBaseBehaviour> lines = Line(m, board, c, r, c2, r2).Concat(Line(m, board, c2, r2, c, r)).ToList();
						if (lines.Count > 0 && (swap == null || lines.Any(wanted)))
							swap = new[] { m[c, r], m[c2, r2] };
					}
			if (swap == null)
				return false;
			// A special piece (a skill, a bomb) is tapped alone: it acts by itself, and a swap with it makes no line.
			PieceBaseBehaviour special = swap.FirstOrDefault(p => p.IsSpecial);
			board.SelectPiece(special ?? swap[0]);
			if (special == null)
				board.SelectPiece(swap[1]);
			return true;
		}

		// A swap once the board has settled, scored as its match is removed; false, with no tap, once the round is over
		// (its time up: the board takes taps only while its round plays).
		protected static bool Swap(PuzzleManager board, Func<PieceBaseBehaviour, bool> wanted = null)
		{
			PuzzleGameComponent game = Find<PuzzleGameComponent>();
			Assert.True(Frames(() => board.NothingHappens() && game.MgState == PuzzleGameComponent.MiniGameState.Playing || game.MgState >= PuzzleGameComponent.MiniGameState.WaitingForEnd));
			if (game.MgState != PuzzleGameComponent.MiniGameState.Playing)
				return false;
			int before = board.Score;
			Assert.True(SwapForAMatch(board, wanted ?? (p => false)));
			Assert.True(Frames(() => board.Score > before));
			return true;
		}

		// The pieces that the piece put at (c, r), coming from (fc, fr), lines up three or more with, itself among them;
		// none when it lines up no three.
		static IEnumerable<PieceBaseBehaviour> Line(PieceBaseBehaviour[,] m, PuzzleManager board, int c, int r, int fc, int fr)
		{
			System.Func<int, int, bool> same = (i, j) => i >= 0 && j >= 0 && i < board.TotalCol && j < board.TotalRow && !(i == fc && j == fr) && m[i, j].Type == m[fc, fr].Type;
			List<PieceBaseBehaviour> h = new List<PieceBaseBehaviour>(), v = new List<PieceBaseBehaviour>();
			for (int i = c - 1; same(i, r); i--) h.Add(m[i, r]);
			for (int i = c + 1; same(i, r); i++) h.Add(m[i, r]);
			for (int j = r - 1; same(c, j); j--) v.Add(m[c, j]);
			for (int j = r + 1; same(c, j); j++) v.Add(m[c, j]);
			List<PieceBaseBehaviour> line = new List<PieceBaseBehaviour>();
			if (h.Count >= 2)
				line.AddRange(h);
			if (v.Count >= 2)
				line.AddRange(v);
			if (line.Count > 0)
				line.Add(m[fc, fr]);
			return line;
		}
	}
}
