using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads asset bundles one at a time, in the order asked. The game's art is not part of this
/// build, so each load gives a blank bundle; whatever is asked of it comes back as a blank
/// placeholder.
/// </summary>
public class AssetBundleQueue : Singleton<AssetBundleQueue>
{
	private Queue<KeyValuePair<int, Action<string, AssetBundle>>> _requests = new Queue<KeyValuePair<int, Action<string, AssetBundle>>>();
	private bool _running = false;

	public void Enqueue(int bundleId, Action<string, AssetBundle> cb)
	{
		_requests.Enqueue(new KeyValuePair<int, Action<string, AssetBundle>>(bundleId, cb));
		if (!_running)
		{
			StartCoroutine(Run());
		}
	}

	private IEnumerator Run()
	{
		_running = true;
		while (_requests.Count > 0)
		{
			KeyValuePair<int, Action<string, AssetBundle>> request = _requests.Dequeue();
			// A load takes a frame, as a read from storage would.
			yield return 0;
			request.Value(null, new AssetBundle());
		}
		_running = false;
	}
}
