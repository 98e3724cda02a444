using UnityEngine;

/// <summary>
/// One object of T for the whole run: instance finds it in the scene, or creates a GameObject
/// holding it that survives level loads. Instantiate() only makes sure it exists.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T));
				if (_instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	public static void Instantiate()
	{
		T created = instance;
	}
}
