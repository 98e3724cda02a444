// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject: there is no Java VM here, so fields and calls give their type's default.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public T Get<T>(string fieldName)
		{
			return default(T);
		}

		public T GetStatic<T>(string fieldName)
		{
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
