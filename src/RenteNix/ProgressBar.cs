using UnityEngine;

namespace RenteNix
{
	// A bar whose clipped sprite shows a fraction from 0 to 1.
	public class ProgressBar : MonoBehaviour
	{
		public tk2dClippedSprite bar;

		public float Progress { get; private set; }

		public void SetProgress(float p)
		{
			Progress = Mathf.Clamp01(p);
			if (bar != null)
				bar.ClipRect = new Rect(0, 0, Progress, 1);
		}
	}
}
