using UnityEngine;

namespace RenteNix
{
	// Fades an object's sprites and texts together.
	public class AlphaHelper : MonoBehaviour
	{
		public void SetAlpha(float value)
		{
			foreach (tk2dSprite s in GetComponentsInChildren<tk2dSprite>(true))
			{
				Color c = s.color;
				c.a = value;
				s.color = c;
			}
		}
	}
}
