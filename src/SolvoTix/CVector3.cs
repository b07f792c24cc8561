/*
 * Read-only fields set once when the class loads, with the same values as Vector3.zero,
 * Vector3.one and Vector3.forward.
 */
using UnityEngine;

namespace SolvoTix
{
	// Cached Vector3 constants.
	public static class CVector3
	{
		public static readonly Vector3 zero = new Vector3(0f, 0f, 0f);
		public static readonly Vector3 one = new Vector3(1f, 1f, 1f);
		public static readonly Vector3 forward = new Vector3(0f, 0f, 1f);
	}
}
