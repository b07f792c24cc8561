// Stand-in for LeanTween's LTSpline (LeanTween plug-in): a Catmull-Rom path walked at constant speed.
using System;
using UnityEngine;

public class LTSpline
{
	private const int samplesPerSection = 40;
	private readonly Vector3[] pts;
	private readonly Vector3[] samples;
	private readonly float[] lengths;

	// The first and last points only shape the ends; the path runs from pts[1] to pts[n - 2].
	public LTSpline(params Vector3[] pts)
	{
		this.pts = (Vector3[])pts.Clone();
		int n = (pts.Length - 3) * samplesPerSection;
		samples = new Vector3[n + 1];
		lengths = new float[n + 1];
		for (int i = 0; i <= n; i++)
		{
			samples[i] = Interp(i / (float)n);
			if (i > 0)
			{
				Vector3 d = samples[i] - samples[i - 1];
				lengths[i] = lengths[i - 1] + MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
			}
		}
	}

	// The point at the given fraction of the path's length.
	public Vector3 point(float ratio)
	{
		float want = Math.Clamp(ratio, 0f, 1f) * lengths[lengths.Length - 1];
		int i = Array.FindIndex(lengths, l => l >= want);
		if (i <= 0)
		{
			return samples[0];
		}
		float f = (want - lengths[i - 1]) / (lengths[i] - lengths[i - 1]);
		return samples[i - 1] + (samples[i] - samples[i - 1]) * f;
	}

	private Vector3 Interp(float t)
	{
		int sections = pts.Length - 3;
		int cur = Math.Min((int)MathF.Floor(t * sections), sections - 1);
		float u = t * sections - cur;
		Vector3 a = pts[cur], b = pts[cur + 1], c = pts[cur + 2], d = pts[cur + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}
}
