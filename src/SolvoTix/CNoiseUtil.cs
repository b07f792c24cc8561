/*
 * Classic 3D gradient noise over a fixed permutation table built once from a seeded shuffle, so a
 * given point always gives the same value. GetNoise finds the unit cube around the point, hashes
 * its eight corners through the table, takes each corner gradient's dot product with the offset to
 * the point, and blends the results with a smooth fade curve.
 */
using System;

namespace SolvoTix
{
	// 3D gradient (Perlin) noise.
	public static class CNoiseUtil
	{
		// Shuffled 0..255, repeated once so lookups need no wrapping.
		private static readonly int[] perm = BuildPermutation();

		private static int[] BuildPermutation()
		{
			int[] p = new int[512];
			for (int i = 0; i < 256; i++)
				p[i] = i;
			// A fixed seed gives the same table every time.
			Random rnd = new Random(1337);
			// Fisher-Yates shuffle: each slot swaps with a random slot at or below it.
			for (int i = 255; i > 0; i--)
			{
				int j = rnd.Next(i + 1);
				int t = p[i];
				p[i] = p[j];
				p[j] = t;
			}
			// The highest lookup is perm[510] + 1 = 511, which the copy covers.
			Array.Copy(p, 0, p, 256, 256);
			return p;
		}

		// Smooth noise in 0..1 (0.5 at whole-number coordinates).
		public static float GetNoise(float x, float y, float z)
		{
			float fx = (float)Math.Floor(x), fy = (float)Math.Floor(y), fz = (float)Math.Floor(z);
			// & 255 makes the pattern repeat every 256 units; -1 becomes 255.
			int X = (int)fx & 255, Y = (int)fy & 255, Z = (int)fz & 255;
			// What remains is the point's position inside its cube, from 0 to under 1.
			x -= fx;
			y -= fy;
			z -= fz;
			// 6t⁵ - 15t⁴ + 10t³ gives 0 at 0, 0.5 at 0.5 and 1 at 1, with zero slope at both ends,
			// so cube edges do not show.
			float u = Fade(x), v = Fade(y), w = Fade(z);

			int a = perm[X] + Y, aa = perm[a] + Z, ab = perm[a + 1] + Z;
			int b = perm[X + 1] + Y, ba = perm[b] + Z, bb = perm[b + 1] + Z;

			float n = Lerp(w,
				Lerp(v, Lerp(u, Grad(perm[aa], x, y, z), Grad(perm[ba], x - 1, y, z)),
					Lerp(u, Grad(perm[ab], x, y - 1, z), Grad(perm[bb], x - 1, y - 1, z))),
				Lerp(v, Lerp(u, Grad(perm[aa + 1], x, y, z - 1), Grad(perm[ba + 1], x - 1, y, z - 1)),
					Lerp(u, Grad(perm[ab + 1], x, y - 1, z - 1), Grad(perm[bb + 1], x - 1, y - 1, z - 1))));

			// Maps roughly -1 to 1 onto 0 to 1; the clamp holds results that fall just outside.
			return Math.Clamp((n + 1f) * 0.5f, 0f, 1f);
		}

		private static float Fade(float t)
		{
			return t * t * t * (t * (t * 6f - 15f) + 10f);
		}

		private static float Lerp(float t, float a, float b)
		{
			return a + t * (b - a);
		}

		// Dot product with one of 12 edge directions picked by the hash.
		private static float Grad(int hash, float x, float y, float z)
		{
			// The 16 hash values cover the 12 directions, with four repeated. Example: h = 5 gives
			// u = x and v = z, and bit 1 negates u, so the result is -x + z.
			int h = hash & 15;
			float u = h < 8 ? x : y;
			float v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
			return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
		}
	}
}
