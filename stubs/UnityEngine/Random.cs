// Part of the stand-in for the Unity engine: UnityEngine.Random, backed by System.Random.
namespace UnityEngine {
	public static class Random {
		static readonly System.Random rng = new System.Random();

		// 0 to 1, both included.
		public static float value { get { return (float)(rng.Next(0x1000001) / (double)0x1000000); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max is excluded, unless it equals min; a max below min gives (max, min].
		public static int Range(int min, int max) {
			if (min == max) return min;
			return min < max ? min + rng.Next(max - min) : min - rng.Next(min - max);
		}

		public static Vector2 insideUnitCircle {
			get {
				Vector2 v;
				do {
					v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				} while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
