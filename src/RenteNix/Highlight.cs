using UnityEngine;

namespace RenteNix
{
	public enum HighlightMode
	{
		lightUpOriginColor,
		pulse,
		upDown
	}

	// Draws the eye to an object: pulses its scale or moves it up and down by value until stopped.
	public class Highlight : MonoBehaviour
	{
		public float value = 0.1f;
		public bool playOnEnable;
		public HighlightMode mode;

		public bool Running { get; private set; }

		private Vector3 origin;

		void OnEnable()
		{
			if (playOnEnable)
				StartEffect(mode);
		}

		public void StartEffect(HighlightMode highlightMode)
		{
			StopEffect();
			mode = highlightMode;
			Running = true;
			if (mode == HighlightMode.upDown)
			{
				origin = transform.localPosition;
				LeanTween.moveLocalY(gameObject, origin.y + value, 0.5f).setLoopPingPong();
			}
			else
			{
				origin = transform.localScale;
				LeanTween.scale(gameObject, origin * (1f + value), 0.5f).setLoopPingPong();
			}
		}

		public void StopEffect()
		{
			if (!Running)
				return;
			Running = false;
			LeanTween.cancel(gameObject);
			if (mode == HighlightMode.upDown)
				transform.localPosition = origin;
			else
				transform.localScale = origin;
		}
	}
}
