using System.Collections;
using UnityEngine;

/// <summary>
/// Stands in for an asset of type T that lives in an asset bundle: UpdateAsset fetches the bundle
/// named by bundleId, loads assetName from it and hands it to ProcessAsset.
/// </summary>
public class BaseProxy<T> : MonoBehaviour where T : Object
{
	protected string assetName;

	protected int bundleId;

	protected bool assetReady;

	/// <summary>
	/// Time.realtimeSinceStartup when the current load started, so subclasses can swap an asset
	/// that arrives at once and crossfade one that took a while.
	/// </summary>
	protected float startTime;

	public bool AssetReady
	{
		get { return assetReady; }
	}

	protected IEnumerator UpdateAsset(bool restartTime)
	{
		if (restartTime)
		{
			startTime = Time.realtimeSinceStartup;
		}
		bool done = false;
		T asset = null;
		Singleton<AssetBundleManager>.instance.GetAssetBundle(bundleId, delegate(string error, AssetBundle bundle, AssetBundleDataModel dm)
		{
			if (error != null)
			{
				Log.Warning("{0}: {1} ", assetName, error);
			}
			else
			{
				asset = bundle.Load(assetName, typeof(T)) as T;
			}
			done = true;
		});
		while (!done)
		{
			yield return 0;
		}
		if (asset != null)
		{
			yield return StartCoroutine(ProcessAsset(asset));
		}
	}

	protected virtual IEnumerator ProcessAsset(T asset)
	{
		assetReady = true;
		yield break;
	}

	public virtual void ResetProxy()
	{
		StopAllCoroutines();
		assetName = null;
		assetReady = false;
	}
}
