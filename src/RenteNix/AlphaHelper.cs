/*
 * Keeps one alpha for an object and applies it to every tk2d sprite and text mesh under it,
 * inactive ones included, while keeping their colours. All Show and Hide overloads end in Fade,
 * which cancels any running tween on the object, jumps to the start alpha and tweens to the target
 * with LeanTween; Show also activates the object first.
 */
using System;
using UnityEngine;

namespace RenteNix
{
	// Fades the sprites and texts under its object together.
	public class AlphaHelper : MonoBehaviour
	{
		/// <summary>
		/// The last alpha applied; the overloads that fade from the current value start here.
		/// </summary>
		public float alpha { get; private set; } = 1f;

		public void SetAlpha(float a)
		{
			alpha = a;
			foreach (tk2dBaseSprite s in GetComponentsInChildren<tk2dBaseSprite>(true))
				s.color = new Color(s.color.r, s.color.g, s.color.b, a);
			foreach (tk2dTextMesh t in GetComponentsInChildren<tk2dTextMesh>(true))
				t.color = new Color(t.color.r, t.color.g, t.color.b, a);
		}

		// Shows the object from transparent to opaque.
		public void Show()
		{
			Show(null, 0.3f);
		}

		public void Show(Action onEnd, float time)
		{
			Show(0f, 1f, onEnd, time);
		}

		public void Show(float to, Action onEnd, float time)
		{
			Show(alpha, to, onEnd, time);
		}

		public void Show(float from, float to, Action onEnd, float time)
		{
			gameObject.SetActive(true);
			Fade(from, to, onEnd, time);
		}

		public void Hide(Action onEnd, float from, float to, float time)
		{
			// Leaves the object active even at alpha 0; WannaHide is the one that deactivates it.
			Fade(from, to, onEnd, time);
		}

		public void Hide(float to, float time)
		{
			Fade(alpha, to, null, time);
		}

		// Fades out, then deactivates the object.
		public void WannaHide()
		{
			Fade(alpha, 0f, () => gameObject.SetActive(false), 0.3f);
		}

		private void Fade(float from, float to, Action onEnd, float time)
		{
			// Cancelling first keeps an older fade from writing over this one, and that fade's
			// onEnd does not run.
			LeanTween.cancel(gameObject);
			SetAlpha(from);
			LeanTween.value(gameObject, SetAlpha, from, to, time).setOnComplete(() =>
			{
				if (onEnd != null)
					onEnd();
			});
		}
	}
}
