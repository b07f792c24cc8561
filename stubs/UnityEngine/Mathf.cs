// Stand-in for UnityEngine's Mathf and Random (Unity engine API).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = MathF.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static int Abs(int v) { return Math.Abs(v); }
		public static float Abs(float v) { return MathF.Abs(v); }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Pow(float f, float p) { return MathF.Pow(f, p); }
		public static float Sin(float f) { return MathF.Sin(f); }
		public static float Cos(float f) { return MathF.Cos(f); }
		public static float Tan(float f) { return MathF.Tan(f); }
		public static float Atan(float f) { return MathF.Atan(f); }

		// Like Unity, halves round to the even neighbour.
		public static int RoundToInt(float f) { return (int)MathF.Round(f); }

		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

		/// <summary>
		/// Internal here, whereas Unity's Mathf.Repeat is public.
		/// </summary>
		internal static float Repeat(float t, float length)
		{
			return Clamp(t - MathF.Floor(t / length) * length, 0f, length);
		}

		// Goes the short way round, e.g. from 350 to 10 through 0.
		public static float LerpAngle(float a, float b, float t)
		{
			float delta = Repeat(b - a, 360f);
			if (delta > 180f)
			{
				delta -= 360f;
			}
			return a + delta * Clamp01(t);
		}

		public static bool Approximately(float a, float b)
		{
			return MathF.Abs(b - a) < Max(1E-06f * Max(MathF.Abs(a), MathF.Abs(b)), float.Epsilon * 8f);
		}

		// Permutation table for the noise, fixed so that the same input always gives the same value.
		private static readonly int[] perm = MakePerm();

		private static int[] MakePerm()
		{
			var p = new int[512];
			var rng = new System.Random(1);
			for (int i = 0; i < 256; i++)
			{
				p[i] = i;
			}
			for (int i = 255; i > 0; i--)
			{
				int j = rng.Next(i + 1);
				(p[i], p[j]) = (p[j], p[i]);
			}
			Array.Copy(p, 0, p, 256, 256);
			return p;
		}

		private static float Grad(int hash, float x, float y)
		{
			return ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);
		}

		private static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }

		// 2D gradient (Perlin) noise mapped from -1..1 to 0..1; 0.5 at whole-number points.
		public static float PerlinNoise(float x, float y)
		{
			float fx = MathF.Floor(x), fy = MathF.Floor(y);
			int xi = (int)fx & 255, yi = (int)fy & 255;
			x -= fx;
			y -= fy;
			float u = Fade(x), v = Fade(y);
			int a = perm[xi] + yi, b = perm[xi + 1] + yi;
			float n0 = LerpUnclamped(Grad(perm[a], x, y), Grad(perm[b], x - 1f, y), u);
			float n1 = LerpUnclamped(Grad(perm[a + 1], x, y - 1f), Grad(perm[b + 1], x - 1f, y - 1f), u);
			return Clamp01((LerpUnclamped(n0, n1, v) + 1f) * 0.5f);
		}
	}

	public static class Random
	{
		/// <summary>
		/// Unseeded, and this stub has no InitState, so draws change from run to run. Unity's
		/// Random can be reseeded with Random.InitState.
		/// </summary>
		private static readonly System.Random rng = new System.Random();

		// 0..1, both ends included.
		public static float value { get { return rng.Next(16777217) / 16777216f; } }

		// The max is excluded; equal bounds give min.
		public static int Range(int min, int max)
		{
			return max > min ? rng.Next(min, max) : min;
		}

		// Both bounds included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
