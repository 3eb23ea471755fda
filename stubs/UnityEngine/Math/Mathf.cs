// A stand-in for the Unity engine (not Unity itself): float math helpers.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		/// <summary>
		/// This is always float.Epsilon here. Unity uses the smallest normal float instead on
		/// platforms that flush denormals to zero, which changes the thresholds in Approximately
		/// and in the Quaternion checks that read this value.
		/// </summary>
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Exp(float power) { return (float)Math.Exp(power); }
		public static float Log(float f) { return (float)Math.Log(f); }
		public static float Log10(float f) { return (float)Math.Log10(f); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int Min(params int[] values)
		{
			if (values.Length == 0) return 0;
			int m = values[0];
			foreach (int v in values) if (v < m) m = v;
			return m;
		}

		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		/// <summary>
		/// This is private here, while Unity's Mathf.LerpUnclamped is public.
		/// </summary>
		static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
		public static float LerpAngle(float a, float b, float t)
		{
			float d = Repeat(b - a, 360f);
			if (d > 180f) d -= 360f;
			return a + d * Clamp01(t);
		}

		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		}

		public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }
		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Math.Abs(t - length);
		}
		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360f);
			if (d > 180f) d -= 360f;
			return d;
		}

		// 臨界減衰ばねで目標へ近づける
		static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			// Unity exposes SmoothDamp and the six-argument SmoothDampAngle publicly. Here both
			// are private and reached only through the four-argument SmoothDampAngle, though the
			// steps match Unity's.
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float original = target;
			float maxChange = maxSpeed * smoothTime;
			change = Clamp(change, -maxChange, maxChange);
			target = current - change;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (original - current > 0f == output > original)
			{
				output = original;
				currentVelocity = (output - original) / deltaTime;
			}
			return output;
		}

		public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDampAngle(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
		}
		static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			target = current + DeltaAngle(current, target);
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
		}

		// 2D パーリンノイズ (おおむね 0..1)
		static int[] s_Perm;
		/// <summary>
		/// This permutation table is the stub's own, so the same point gives different values than
		/// Unity's PerlinNoise. The result here is also clamped to 0..1, whereas Unity's may fall
		/// slightly below 0 or above 1.
		/// </summary>
		public static float PerlinNoise(float x, float y)
		{
			if (s_Perm == null)
			{
				int[] p = new int[512];
				for (int i = 0; i < 256; i++) p[i] = i;
				uint s = 0x9E3779B9u;
				for (int i = 255; i > 0; i--)
				{
					s = s * 1664525u + 1013904223u;
					int j = (int)(s % (uint)(i + 1));
					int t = p[i]; p[i] = p[j]; p[j] = t;
				}
				for (int i = 0; i < 256; i++) p[256 + i] = p[i];
				s_Perm = p;
			}
			int xi = FloorToInt(x) & 255, yi = FloorToInt(y) & 255;
			float xf = x - Floor(x), yf = y - Floor(y);
			float u = Fade(xf), v = Fade(yf);
			int[] P = s_Perm;
			int aa = P[P[xi] + yi], ab = P[P[xi] + yi + 1], ba = P[P[xi + 1] + yi], bb = P[P[xi + 1] + yi + 1];
			float x1 = LerpUnclamped(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u);
			float x2 = LerpUnclamped(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u);
			return Clamp01((LerpUnclamped(x1, x2, v) + 1f) * 0.5f);
		}
		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }
		static float Grad(int hash, float x, float y)
		{
			switch (hash & 3)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				default: return -x - y;
			}
		}
	}
}
