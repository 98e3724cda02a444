// Stand-in for NGUI's Localization: the key's text in the loaded language; no language file is loaded here, so a key is
// its own text.
using UnityEngine;

public class Localization : MonoBehaviour
{
	private static Localization mInstance;

	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = (Localization)Object.FindObjectOfType(typeof(Localization));
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					Object.DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	public string Get(string key)
	{
		return key;
	}
}
