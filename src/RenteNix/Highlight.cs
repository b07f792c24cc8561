/*
 * An effect that, once started, changes its object every frame in Update and puts back the start
 * position, rotation and sprite colour when stopped or disabled. StartEffect records that start
 * state, so it must run while the object is in its rest pose; starting again first restores the
 * earlier state.
 */
using UnityEngine;

namespace RenteNix
{
	public enum HighlightMode
	{
		rotate,
		lightUp,
		upDown,
		leftRight,
		highlight3,
		highlight,
		pulse,
		lightUpOriginColor
	}

	// Draws the eye to an object: turns it, pulses its sprite's brightness or bounces it by value.
	public class Highlight : MonoBehaviour
	{
		public float value = 1f;
		public bool playOnEnable;
		public HighlightMode mode;

		private bool running;
		private float t;
		private Vector3 startPos;
		private Quaternion startRot;
		private tk2dBaseSprite sprite;
		private Color startColor;

		public bool IsRunning { get { return running; } }

		void OnEnable()
		{
			// OnEnable runs after the object's saved pose is back from OnDisable, so the new start
			// state is the rest pose.
			if (playOnEnable)
				StartEffect(mode);
		}

		public void StartEffect(HighlightMode m)
		{
			if (running)
				StopEffect();
			mode = m;
			t = 0f;
			startPos = transform.localPosition;
			startRot = transform.localRotation;
			sprite = GetComponent<tk2dBaseSprite>();
			// The colour is recorded only when a sprite is there; the colour mode then does
			// nothing without one.
			if (sprite != null)
				startColor = sprite.color;
			running = true;
		}

		public void StopEffect()
		{
			if (!running)
				return;
			running = false;
			transform.localPosition = startPos;
			transform.localRotation = startRot;
			if (sprite != null)
				sprite.color = startColor;
		}

		void Update()
		{
			if (!running)
				return;
			t += Time.deltaTime;
			// sin(2πt) completes one cycle a second; with Abs in the bounce modes that makes two
			// bounces a second, peaking at value units at t = 0.25 and 0.75.
			float wave = Mathf.Sin(t * Mathf.PI * 2f);
			switch (mode)
			{
				case HighlightMode.rotate:
					// 90 degrees a second about z, in the negative direction.
					transform.Rotate(0f, 0f, -90f * Time.deltaTime);
					break;
				case HighlightMode.lightUp:
					if (sprite != null)
						sprite.color = Color.Lerp(startColor, Color.white, (wave + 1f) * 0.5f * Mathf.Clamp01(value));
					break;
				case HighlightMode.upDown:
					transform.localPosition = startPos + Vector3.up * (Mathf.Abs(wave) * value);
					break;
				case HighlightMode.leftRight:
					transform.localPosition = startPos + Vector3.right * (Mathf.Abs(wave) * value);
					break;
			}
		}

		void OnDisable()
		{
			// Restores the rest pose so a disabled object is not left mid-bounce or tinted.
			StopEffect();
		}
	}
}
