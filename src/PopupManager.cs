using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The popup stack. ShowPopup pushes a popup's model and loads its scene; the PopupController
/// there takes the top model and registers. DestroyPopup takes a model off the stack and lets its
/// controller close; the controller reports back once it is gone. Open and close callbacks run
/// once per popup whose model allows them.
/// </summary>
public static class PopupManager
{
	static List<PopupDataModel> _popups = new List<PopupDataModel>();
	static Dictionary<PopupDataModel, PopupController> _controllers = new Dictionary<PopupDataModel, PopupController>();
	static List<AsyncOperation> _loading = new List<AsyncOperation>();
	static int _notificationCount = 0;

	public static Action OpenPopUpCalback;
	public static Action ClosePopUpCalback;

	public static int PopupCount
	{
		get { return _popups.Count; }
	}

	public static PopupDataModel CurrentPopupDM
	{
		get { return _popups.Count > 0 ? _popups[_popups.Count - 1] : null; }
	}

	/// <summary>
	/// True while a popup scene loads or a notification plays. A closing popup, already off the
	/// stack, holds no scene change back: a tutorial step that closes a popup goes on to the next
	/// step's scene at once (TutorialPushToScene needs the transition started).
	/// </summary>
	public static bool Acting
	{
		get
		{
			_loading.RemoveAll(operation => operation.isDone);
			return _loading.Count > 0 || _notificationCount > 0;
		}
	}

	/// <summary>
	/// blockInput keeps taps out until the popup's scene has loaded. pushToStack puts the popup
	/// over the open ones; without it the popup takes the place of the top one, which closes.
	/// </summary>
	public static void ShowPopup(PopupDataModel dm, SceneTransitionManager.Scene scene = SceneTransitionManager.Scene.PopupScene, bool blockInput = true, bool pushToStack = true)
	{
		if (!pushToStack && CurrentPopupDM != null)
		{
			DestroyPopup(CurrentPopupDM);
		}
		// Each popup sits one level above the one under it (PopupController places it by id).
		dm.id = _popups.Count + 1;
		_popups.Add(dm);
		if (dm.callOpenCallback && OpenPopUpCalback != null)
		{
			OpenPopUpCalback();
		}
		AsyncOperation loading = Application.LoadLevelAdditiveAsync(scene.ToString());
		_loading.Add(loading);
		if (blockInput)
		{
			Singleton<WorkQueue>.instance.StartCoroutine(BlockInputWhileLoading(loading));
		}
	}

	static IEnumerator BlockInputWhileLoading(AsyncOperation loading)
	{
		UIBlocker.StartBlockingInput();
		yield return loading;
		UIBlocker.StopBlockingInput();
	}

	/// <summary>
	/// Called by the controller of the top popup when it wakes.
	/// </summary>
	public static void RegisterPopupController(PopupController controller)
	{
		_controllers[CurrentPopupDM] = controller;
	}

	/// <summary>
	/// Takes dm off the stack at once and closes its popup; a model no longer on the stack is
	/// already closing.
	/// </summary>
	public static void DestroyPopup(PopupDataModel dm)
	{
		if (!_popups.Remove(dm))
			return;

		PopupController controller;
		if (_controllers.TryGetValue(dm, out controller))
		{
			controller.Dispose();
		}
		else
		{
			Removed(dm);
		}
	}

	/// <summary>
	/// Called by a popup's controller once its object is gone.
	/// </summary>
	public static void RegisterPopupDisposed(PopupDataModel dm)
	{
		if (_controllers.Remove(dm))
		{
			Removed(dm);
		}
	}

	static void Removed(PopupDataModel dm)
	{
		if (dm.afterRemoveAction != null)
		{
			dm.afterRemoveAction();
		}
		if (dm.callCloseCallback && ClosePopUpCalback != null)
		{
			ClosePopUpCalback();
		}
		SceneTransitionManager.ProcessPendingScenes();
	}

	/// <summary>
	/// Closes the top popup as its close button would.
	/// </summary>
	public static void CloseButtonActualPopUp()
	{
		PopupDataModel dm = CurrentPopupDM;
		if (dm == null)
			return;

		PopupController controller;
		if (_controllers.TryGetValue(dm, out controller))
		{
			controller.OnCloseButton();
		}
		else
		{
			DestroyPopup(dm);
		}
	}

	/// <summary>
	/// Passes the topmost open popup's controller of type T, or null when there is none.
	/// </summary>
	public static void GetCurrentPopUpController<T>(Action<T> cb) where T : PopupController
	{
		for (int i = _popups.Count - 1; i >= 0; i--)
		{
			PopupController controller;
			if (_controllers.TryGetValue(_popups[i], out controller) && controller is T)
			{
				cb((T)controller);
				return;
			}
		}
		cb(null);
	}

	public static void ResetCallbacks()
	{
		OpenPopUpCalback = null;
		ClosePopUpCalback = null;
	}

	/// <summary>
	/// Notification popups count themselves in while they play, so scene changes wait for them.
	/// </summary>
	public static void ModifyNotificationCount(int delta)
	{
		_notificationCount += delta;
	}
}
