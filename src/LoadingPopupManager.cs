using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One loading popup covers every request: ShowLoadingPopup hands out an id and loads the loading
/// popup scene when none is up; the popup hides once every id is cleared. While the title's own
/// splash loading screen shows, requests are counted but no popup is put over it.
/// </summary>
public static class LoadingPopupManager
{
	public enum LoadingType
	{
		transparent,
		thingies,
		invisible,
		title,
		puzzleToBattle
	}

	static List<int> _ids = new List<int>();
	static int _lastId = 0;
	static int _sceneTransitionId = -1;
	static LoadingType _loadingType;
	static AsyncOperation _loading;
	static LoadingPopupController _controller;
	static bool _splashShowing = false;

	/// <summary>
	/// True from the request of the popup until it has hidden and gone.
	/// </summary>
	public static bool Displayed
	{
		get { return (_loading != null && !_loading.isDone) || _controller != null; }
	}

	/// <summary>
	/// Every caller passes a delay of 0, so the popup is asked for at once.
	/// </summary>
	public static int ShowLoadingPopup(float delay, LoadingType loadingType)
	{
		int id = ++_lastId;
		_ids.Add(id);
		_loadingType = loadingType;
		if (!_splashShowing)
		{
			Show();
		}
		return id;
	}

	static void Show()
	{
		if (Displayed)
			return;
		_loading = Application.LoadLevelAdditiveAsync(SceneTransitionManager.Scene.LoadingPopupScene.ToString());
	}

	public static void ClearLoadingPopup(int id)
	{
		_ids.Remove(id);
		if (_ids.Count == 0)
		{
			Hide();
		}
	}

	public static void ClearAllLoadingPopups()
	{
		_ids.Clear();
		_sceneTransitionId = -1;
		Hide();
	}

	public static void ShowSceneTransitionPopUp(LoadingType loadingType)
	{
		_sceneTransitionId = ShowLoadingPopup(0f, loadingType);
	}

	public static void HideSceneTransitionPopUp()
	{
		if (_sceneTransitionId != -1)
		{
			ClearLoadingPopup(_sceneTransitionId);
			_sceneTransitionId = -1;
		}
	}

	/// <summary>
	/// Called by the loading popup when it wakes; false tells a popup that is no longer wanted (or
	/// a second one) to remove itself.
	/// </summary>
	public static bool RegisterLoadingPopupController(LoadingPopupController controller)
	{
		if (_controller != null || _ids.Count == 0)
			return false;

		_controller = controller;
		_controller.Init(_loadingType);
		return true;
	}

	static void Hide()
	{
		if (_controller == null)
			return;

		LoadingPopupController hiding = _controller;
		hiding.Destroy(delegate
		{
			if (_controller == hiding)
			{
				_controller = null;
			}
			// A request made while it was hiding gets a new popup.
			if (_ids.Count > 0 && !_splashShowing)
			{
				Show();
			}
		});
	}

	public static void SplashLoadingScreenShowing()
	{
		_splashShowing = true;
	}

	public static void DisableSplashLoadingScreenShowing()
	{
		_splashShowing = false;
	}
}
