using UnityEngine;

namespace SolvoTix
{
	// Pulses the transform's scale up and back while started.
	public class CScaleAnimationComponent : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("Relative growth at the top of a pulse (0.1 = +10 %)")]
		private float amplitude = 0.1f;

		[SerializeField]
		[Tooltip("Pulses per second")]
		private float frequency = 1f;

		private bool pulsing = false;
		private float elapsed;
		private Vector3 baseScale;

		public void StartPulse()
		{
			if (pulsing)
				return;
			baseScale = transform.localScale;
			elapsed = 0f;
			pulsing = true;
		}

		// Puts the scale back to where the pulse started.
		public void StopPulse()
		{
			if (!pulsing)
				return;
			pulsing = false;
			transform.localScale = baseScale;
		}

		private void Update()
		{
			if (!pulsing)
				return;
			// Unscaled, like the UI animators, so the pulse runs while the game is paused.
			elapsed += Time.unscaledDeltaTime;
			// 0 -> 1 -> 0 once per period, so every pulse starts and ends at the base scale.
			float wave = 0.5f - 0.5f * Mathf.Cos(elapsed * frequency * 2f * Mathf.PI);
			transform.localScale = baseScale * (1f + amplitude * wave);
		}
	}
}
