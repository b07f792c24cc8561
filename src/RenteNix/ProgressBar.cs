using UnityEngine;

namespace RenteNix
{
	// A bar filled from 0 to 1 by scaling its fill along x.
	public class ProgressBar : MonoBehaviour
	{
		public Transform fill;

		public float Progress { get; private set; }

		public void SetProgress(float progress)
		{
			Progress = Mathf.Clamp01(progress);
			if (fill)
				fill.localScale = new Vector3(Progress, 1f, 1f);
		}
	}
}
