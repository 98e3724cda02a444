/*
 * Copies a file by fetching it with WWW and writing its bytes to a path. The callback gets null on
 * success or an error string, once on each path. UnbundleBlocking drives the same coroutine by
 * hand.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Threading;

public static class UnbundleUtility {

	public delegate void UnbundleCallback(string error);

	public static IEnumerator UnbundleCoroutine(string from, string to, UnbundleCallback cb) {
		var download = new WWW(from);
		yield return download;

		if (download.error != null) {
			cb(download.error);
			yield break;
		}

		try {
			File.WriteAllBytes(to, download.bytes);
		} catch(System.Exception e) {
			cb("Exception: " + e.ToString());
			yield break;
		}
		cb(null);
	}

	public static string UnbundleBlocking(string from, string to) {
		string error = null;
		var coroutine = UnbundleCoroutine(from, to, delegate (string err) {
				error = err;
		});
		// The first MoveNext runs up to the yield, so Current is the WWW; the sleep loop waits on
		// it, then the drain loop runs the write and the callback that sets error.
		coroutine.MoveNext();
		var download = coroutine.Current as WWW;
		while (!download.isDone) {
			Thread.Sleep(1);
		}
		while (coroutine.MoveNext()) {
		}
		return error;
	}

}
