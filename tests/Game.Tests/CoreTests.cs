namespace Game.Tests
{
	using UnityEngine;
	using Xunit;

// PopupManager, SceneTransitionManager and LocalizationManager at work on the engine stand-in.
public class CoreTests
{
	// A scene root that is ready as soon as it wakes, as a scene with nothing to load would be.
	public class ReadyScene : SceneController
	{
		public override void Awake()
		{
			base.Awake();
			SceneTransitionManager.readyToTransitionIn = true;
		}
	}

	[Fact]
	public void PopupShownAndClosedThroughPopupManagerRunsItsCallbacks()
	{
		Host.Reset();
		Host.RegisterLevel("PopupScene", typeof(PopupController));
		int opened = 0, closed = 0;
		bool ok = false;
		PopupManager.OpenPopUpCalback = () => opened++;
		PopupManager.ClosePopUpCalback = () => closed++;

		PopupDataModel model = PopupDataModel.Ok("title", "message", () => ok = true);
		// The overlay's prefab is art this build lacks.
		model.enableOverlay = false;
		PopupManager.ShowPopup(model);
		PopupController shown = null;
		Assert.True(Host.RunUntil(() => { PopupManager.GetCurrentPopUpController<PopupController>(c => shown = c); return shown != null; }, 2f));
		Assert.Equal(1, opened);

		shown.OnRightButton();
		Assert.True(ok);
		Assert.Equal(0, PopupManager.PopupCount);
		Assert.True(Host.RunUntil(() => closed == 1, 5f));
		Assert.False(shown);
		PopupManager.ResetCallbacks();
	}

	[Fact]
	public void PushThenPopReturnsAlongTheBackHistory()
	{
		Host.Reset();
		Host.RegisterLevel("MapScene", typeof(ReadyScene));
		Host.RegisterLevel("InventoryScene", typeof(ReadyScene));

		Go(() => SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene));
		Go(() => SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.InventoryScene));
		Assert.Equal(SceneTransitionManager.Scene.InventoryScene, SceneTransitionManager.CurrentScene);
		Assert.Equal(SceneTransitionManager.Scene.MapScene, SceneTransitionManager.CurrentSceneDM._previous._scene);

		Go(() => Assert.True(SceneTransitionManager.PopScene()));
		Assert.Equal(SceneTransitionManager.Scene.MapScene, SceneTransitionManager.CurrentScene);
		Assert.Null(SceneTransitionManager.CurrentSceneDM._previous);
		Assert.Single(Object.FindObjectsOfType(typeof(ReadyScene)));
	}

	[Fact]
	public void LocalizationManagerGivesTheTableTextOfAKey()
	{
		Host.Reset();
		bool connected = false;
		string path = System.IO.Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets", "dataModel.db");
		Singleton<DataModelQueue>.instance.Enqueue(DataModelQueue.Request.Connect(path, response => connected = response.error == null));
		Assert.True(Threaded(() => connected));

		LocalizationManager localization = Singleton<LocalizationManager>.instance;
		localization.StartCoroutine(localization.Init());
		Assert.True(Threaded(() => localization.Get("ui_ok") == "OK"));
		Assert.Equal("no_such_key", localization.Get("no_such_key"));
	}

	// Frames that leave the data model's own thread real time to answer.
	static bool Threaded(System.Func<bool> answered)
	{
		return Host.RunUntil(() => { System.Threading.Thread.Sleep(10); return answered(); }, 30f);
	}

	// The loading animation that lets the old scene go out is art this build lacks: the test says
	// it has played.
	static void Go(System.Action navigate)
	{
		navigate();
		SceneTransitionManager.readyToTransitionOut = true;
		Assert.True(Host.RunUntil(() => !SceneTransitionManager.transitionActive && !UIBlocker.IsBlockingInput(), 5f));
	}
}
}
