using UnityEngine;

namespace RenteNix
{
	// Fades an object's sprites and texts together.
	public class AlphaHelper : MonoBehaviour
	{
		public float alpha { get; private set; }

		public void SetAlpha(float value)
		{
			alpha = value;
			foreach (tk2dSprite s in GetComponentsInChildren<tk2dSprite>(true))
			{
				Color c = s.color;
				c.a = value;
				s.color = c;
			}
		}
	}
}
