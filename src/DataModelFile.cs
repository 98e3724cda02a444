using System.IO;
using UnityEngine;

/// <summary>
/// The data model file the game reads: a copy of StreamingAssets/dataModel.db in the persistent
/// data path, made on first launch (or after it was discarded).
/// </summary>
public class DataModelFile : Singleton<DataModelFile>
{
	const string FILE_NAME = "dataModel.db";

	public string GetPath()
	{
		return Path.Combine(Application.persistentDataPath, FILE_NAME);
	}

	public bool UnbundleNeeded()
	{
		return !File.Exists(GetPath());
	}

	/// <summary>
	/// Copies the bundled file to GetPath(); the callback gets null, or the error.
	/// </summary>
	public void UnbundleDynamic(UnbundleUtility.UnbundleCallback callback)
	{
		StartCoroutine(UnbundleUtility.UnbundleCoroutine(Path.Combine(Application.streamingAssetsPath, FILE_NAME), GetPath(), callback));
	}

	/// <summary>
	/// Deletes the copy, so the next launch unbundles a fresh one.
	/// </summary>
	public void DiscardDynamic()
	{
		if (File.Exists(GetPath()))
			File.Delete(GetPath());
	}
}
