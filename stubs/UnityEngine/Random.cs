// Plain stand-in for the Unity engine: random numbers (UnityEngine.Random).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(System.Environment.TickCount);

		// Setting the seed restarts the sequence.
		public static int seed { set { rng = new System.Random(value); } }
		// Max is exclusive; returns min when max <= min.
		public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
		// Both ends inclusive.
		public static float Range(float min, float max) => min + (max - min) * value;
		public static float value => rng.Next(0x1000001) / (float)0x1000000;
	}
}
