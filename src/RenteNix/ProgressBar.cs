using UnityEngine;

namespace RenteNix
{
	// A bar that fills from the left: its bar object is scaled in x to the progress (0..1).
	public class ProgressBar : MonoBehaviour
	{
		public Transform bar;

		public float progress { get; private set; }

		public void SetProgress(float pc)
		{
			progress = Mathf.Clamp01(pc);
			if (bar)
				bar.localScale = new Vector3(progress, bar.localScale.y, bar.localScale.z);
		}
	}
}
