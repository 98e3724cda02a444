// Stand-in for Prime31's MonoBehaviour singleton base (Prime31.Singleton<T>): instance finds the one T in the scene, or
// makes a lasting GameObject holding it.
using UnityEngine;

namespace Prime31
{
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
	}
}
