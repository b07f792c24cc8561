using UnityEngine;

namespace RenteNix
{
	public enum HighlightMode
	{
		highlight,
		pulse
	}

	// Draws the eye to an object: one flash of its scale, or a pulse until stopped.
	public class Highlight : MonoBehaviour
	{
		public HighlightMode? mode { get; private set; }

		private Vector3 scale = Vector3.one;

		void Awake()
		{
			scale = transform.localScale;
		}

		public void StartEffect(HighlightMode m)
		{
			StopEffect();
			mode = m;
			LeanTween.scale(gameObject, scale * 1.2f, 0.3f).setLoopPingPong(m == HighlightMode.highlight ? 1 : -1);
		}

		public void StopEffect()
		{
			LeanTween.cancel(gameObject);
			transform.localScale = scale;
			mode = null;
		}
	}
}
