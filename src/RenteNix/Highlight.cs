using UnityEngine;

namespace RenteNix
{
	public enum HighlightMode
	{
		highlight3
	}

	// Makes a button glow to draw the eye.
	public class Highlight : MonoBehaviour
	{
		public HighlightMode mode;

		public void StartEffect(HighlightMode effect)
		{
			mode = effect;
		}
	}
}
