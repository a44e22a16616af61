// Stand-in for the engine's Random: the game's random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_Random = new System.Random();

		static float Next01()
		{
			lock (s_Random)
				return (float)s_Random.NextDouble();
		}

		// max exclusive; a max not above min gives min
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			lock (s_Random)
				return s_Random.Next(min, max);
		}

		// both ends inclusive
		public static float Range(float min, float max)
		{
			return min + (max - min) * Next01();
		}

		public static float value { get { return Next01(); } }

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				float m;
				do
				{
					v = new Vector3(Next01() * 2f - 1f, Next01() * 2f - 1f, Next01() * 2f - 1f);
					m = v.sqrMagnitude;
				} while (m > 1f || m < 1e-6f);
				return v / (float)System.Math.Sqrt(m);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * (float)System.Math.Pow(Next01(), 1.0 / 3.0); }
		}
	}
}
