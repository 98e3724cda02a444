using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out asset bundles by id, loading each once through AssetBundleQueue and keeping it until
/// UnlockLoadedBundles. The art is missing, so the bundles are blank placeholders and there is no
/// bundle data row to pass with them (the callback's model is null).
/// </summary>
public class AssetBundleManager : Singleton<AssetBundleManager>
{
	private Dictionary<int, AssetBundle> _loaded = new Dictionary<int, AssetBundle>();
	private Dictionary<int, List<Action<string, AssetBundle, AssetBundleDataModel>>> _waiting = new Dictionary<int, List<Action<string, AssetBundle, AssetBundleDataModel>>>();
	private AssetBundleQueue _queue;

	public IEnumerator Init()
	{
		_queue = Singleton<AssetBundleQueue>.instance;
		yield break;
	}

	public void GetAssetBundle(int bundleId, Action<string, AssetBundle, AssetBundleDataModel> cb)
	{
		AssetBundle bundle;
		if (_loaded.TryGetValue(bundleId, out bundle))
		{
			cb(null, bundle, null);
			return;
		}
		// A bundle already on its way is not asked for twice.
		if (_waiting.ContainsKey(bundleId))
		{
			_waiting[bundleId].Add(cb);
			return;
		}
		_waiting[bundleId] = new List<Action<string, AssetBundle, AssetBundleDataModel>>{ cb };
		if (_queue == null)
		{
			_queue = Singleton<AssetBundleQueue>.instance;
		}
		_queue.Enqueue(bundleId, delegate(string error, AssetBundle loadedBundle)
		{
			if (error == null)
			{
				_loaded[bundleId] = loadedBundle;
			}
			List<Action<string, AssetBundle, AssetBundleDataModel>> callbacks = _waiting[bundleId];
			_waiting.Remove(bundleId);
			foreach (Action<string, AssetBundle, AssetBundleDataModel> callback in callbacks)
			{
				callback(error, loadedBundle, null);
			}
		});
	}

	public IEnumerator PreloadAssetBundles(List<int> ids)
	{
		int pending = ids.Count;
		foreach (int id in ids)
		{
			GetAssetBundle(id, delegate(string error, AssetBundle bundle, AssetBundleDataModel dm)
			{
				pending--;
			});
		}
		while (pending > 0)
			yield return 0;
	}

	/// <summary>
	/// Lets go of every loaded bundle, so the memory release that follows can free them.
	/// </summary>
	public void UnlockLoadedBundles()
	{
		foreach (AssetBundle bundle in _loaded.Values)
		{
			bundle.Unload(false);
		}
		_loaded.Clear();
	}
}
