/*
 * One shared zero Vector2, readonly, so no code can reassign it.
 */
using UnityEngine;

namespace SolvoTix
{
	// Cached Vector2 constants.
	public static class CVector2
	{
		public static readonly Vector2 zero = new Vector2(0f, 0f);
	}
}
