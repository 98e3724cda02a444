using System;
using UnityEngine;

/// <summary>
/// Frees what the scenes no longer hold before a heavy scene comes in.
/// </summary>
public static class MemoryUtility
{
	/// <summary>
	/// Unloads unused assets and collects garbage, then calls callback.
	/// </summary>
	public static void ReleaseMemoryCache(Action callback)
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
		callback();
	}
}
