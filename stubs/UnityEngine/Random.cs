// Stand-in for UnityEngine.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		public static int Range(int min, int max)
		{
			return max <= min ? min : generator.Next(min, max);
		}

		/// <summary>
		/// Scales NextDouble, which is below one, so max comes only through float rounding, where
		/// Unity's float Range includes max.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (float)generator.NextDouble() * (max - min);
		}
	}
}
