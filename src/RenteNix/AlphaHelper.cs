using System;
using UnityEngine;

namespace RenteNix
{
	// Fades an object's sprites and texts in to an alpha, or sets it at once.
	public class AlphaHelper : MonoBehaviour
	{
		public float Alpha { get; private set; }

		public void Show(Action onEnd, float t)
		{
			Show(1f, onEnd, t);
		}

		public void Show(float alpha, Action onEnd, float t)
		{
			gameObject.SetActive(true);
			SetAlpha(0f);
			LeanTween.value(gameObject, SetAlpha, 0f, alpha, t).setOnComplete(() =>
			{
				if (onEnd != null)
					onEnd();
			});
		}

		public void SetAlpha(float a)
		{
			Alpha = a;
			foreach (tk2dBaseSprite s in GetComponentsInChildren<tk2dBaseSprite>(true))
			{
				Color c = s.color;
				c.a = a;
				s.color = c;
			}
			foreach (tk2dTextMesh tm in GetComponentsInChildren<tk2dTextMesh>(true))
			{
				Color c = tm.color;
				c.a = a;
				tm.color = c;
			}
		}
	}
}
