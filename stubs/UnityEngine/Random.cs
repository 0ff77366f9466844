// Stand-in for UnityEngine.Random: System.Random behind Unity's ranges (float bounds inclusive, int max exclusive).
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
		public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;

		public static float value => (float)random.NextDouble();
	}
}
