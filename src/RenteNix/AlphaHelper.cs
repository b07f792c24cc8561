using UnityEngine;

namespace RenteNix
{
	// Fades the sprites and texts under its object together.
	public class AlphaHelper : MonoBehaviour
	{
		public void SetAlpha(float a)
		{
			foreach (tk2dBaseSprite s in GetComponentsInChildren<tk2dBaseSprite>(true))
				s.SetAlpha(a);
			foreach (tk2dTextMesh t in GetComponentsInChildren<tk2dTextMesh>(true))
				t.SetAlpha(a);
		}

		public void Show()
		{
			LeanTween.value(gameObject, SetAlpha, 0f, 1f, 0.3f);
		}
	}
}
