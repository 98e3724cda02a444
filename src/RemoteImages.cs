using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Images fetched by URL (player thumbnails, notice pictures) through WWW and kept for as long as
/// something shows them: every CacheFromUrl counts one user of the URL, every RemoveFromCache
/// lets one go, and the image is dropped when none is left.
/// </summary>
public class RemoteImages : Singleton<RemoteImages>
{
	private Dictionary<string, Texture2D> _images = new Dictionary<string, Texture2D>();
	private Dictionary<string, int> _users = new Dictionary<string, int>();
	private HashSet<string> _fetching = new HashSet<string>();

	public static IEnumerator CacheFromUrl(string url)
	{
		RemoteImages cache = instance;
		int users;
		cache._users.TryGetValue(url, out users);
		cache._users[url] = users + 1;

		// Another user's fetch of the same URL is waited for, not repeated.
		while (cache._fetching.Contains(url))
			yield return 0;
		if (cache._images.ContainsKey(url))
			yield break;

		cache._fetching.Add(url);
		WWW www = new WWW(url);
		yield return www;
		cache._fetching.Remove(url);

		if (www.error != null)
		{
			Log.Warning("RemoteImages: {0} failed: {1}", url, www.error);
			yield break;
		}
		// Everyone let go during the fetch.
		if (!cache._users.ContainsKey(url))
			yield break;
		cache._images[url] = www.texture;
	}

	/// <summary>
	/// The image of url, or null when it is not cached.
	/// </summary>
	public static Texture2D GetFromCache(string url)
	{
		Texture2D image;
		instance._images.TryGetValue(url, out image);
		return image;
	}

	public static void RemoveFromCache(string url)
	{
		RemoteImages cache = instance;
		int users;
		if (!cache._users.TryGetValue(url, out users))
			return;
		if (users > 1)
		{
			cache._users[url] = users - 1;
			return;
		}
		cache._users.Remove(url);
		cache._images.Remove(url);
	}
}
