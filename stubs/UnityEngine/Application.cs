// Stand-in for UnityEngine.Application and AsyncOperation: a level load creates the root the host registered for that name.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction, IWaitable
	{
		internal bool done;

		public bool isDone
		{
			get { return done; }
		}

		public float progress
		{
			get { return done ? 1f : 0f; }
		}

		bool IWaitable.Ready
		{
			get { return done; }
		}
	}

	public enum SystemLanguage
	{
		English = 10,
		Japanese = 22,
		Spanish = 34
	}

	public static class Application
	{
		static string levelName = "";

		public static string persistentDataPath = "";
		public static string streamingAssetsPath = "";
		public static int targetFrameRate = -1;
		public static bool isPlaying = true;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		// Set by Quit: the host ends its frame loop.
		public static bool quitRequested;

		public static string loadedLevelName
		{
			get { return levelName; }
		}

		public static void LoadLevel(string name)
		{
			Load(name, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Load(name, true);
		}

		// The load completes at the end of the frame: the old level's objects go (unless kept), the registered root comes.
		static AsyncOperation Load(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			Action load = delegate
			{
				if (!additive)
				{
					foreach (GameObject go in Engine.objects.ToArray())
						if (go.transform.parentRef == null && !go.dontDestroyOnLoad && !go.isAsset)
							Engine.DestroyNow(go);
				}
				levelName = name;
				Type root;
				if (Engine.levels.TryGetValue(name, out root))
					Host.Create(root);
				op.done = true;
			};
			// Before the first frame it is the engine's first scene, there when the scripts start.
			if (Time.frameCount == 0)
				load();
			else
				Engine.endOfFrame.Add(load);
			return op;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		public static void Quit()
		{
			quitRequested = true;
		}

		internal static void Reset()
		{
			levelName = "";
			quitRequested = false;
		}
	}
}
