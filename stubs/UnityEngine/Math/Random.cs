// Stand-in for Unity's Random (UnityEngine): Range, value and seed over System.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random rng;
		private static int currentSeed;

		private static System.Random Rng
		{
			get
			{
				if (rng == null)
				{
					currentSeed = System.Environment.TickCount;
					rng = new System.Random(currentSeed);
				}
				return rng;
			}
		}

		public static int seed
		{
			get { _ = Rng; return currentSeed; }
			set { currentSeed = value; rng = new System.Random(value); }
		}

		// Inclusive range [0, 1].
		public static float value { get { return (float)(Rng.Next(0, 16777217) / 16777216.0); } }

		// max is exclusive; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return Rng.Next(min, max);
		}
	}
}
