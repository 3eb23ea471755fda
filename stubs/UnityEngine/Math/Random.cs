// A stand-in for the Unity engine (not Unity itself): the engine's shared random number source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_Rand = new System.Random();

		// 0..1 (両端を含む)
		public static float value { get { return (float)(s_Rand.Next(0, 16777217) / 16777216.0); } }

		// 浮動小数: min..max 両端を含む
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// 整数: min 以上 max 未満 (max <= min なら min)
		public static int Range(int min, int max) { return max <= min ? min : s_Rand.Next(min, max); }
	}
}
