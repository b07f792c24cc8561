namespace SolvoTix
{
	using UnityEngine;
	using System.Diagnostics;

	[CSingleton( false )]
	[DebuggerStepThrough]
    public class CGizmos : CSingleton<CGizmos>
    {
        /// <summary>
        /// Vykreslení sféry v prostoru
        /// </summary>
        [Conditional("UNITY_ASSERTIONS")]
		public static void DrawSphere( Vector3 pPos, Color pColor, string pLabel, float pRadius = 0.1f, float? pDelay = null, Matrix4x4? pCustomMatrix = null )
		{
		}

		/// <summary>
		/// Vykreslení paprsku v prostoru
		/// </summary>
		[Conditional("UNITY_ASSERTIONS")]
		public static void DrawRay( Vector3 pPos, Vector3 pDir, Color pColor, string pLabel, float? pDelay = null, Matrix4x4? pCustomMatrix = null )
		{
		}

		/// <summary>
		/// Vykreslení kostky v prostoru
		/// </summary>
		[Conditional("UNITY_ASSERTIONS")]
		public static void DrawCube( Vector3 pPos, Vector3 pSize, Color pColor, string pLabel, float? pDelay = null, Matrix4x4? pCustomMatrix = null )
		{
		}

		/// <summary>
		/// Vykreslení kostky s pouze hranami v prostoru
		/// </summary>
		[Conditional("UNITY_ASSERTIONS")]
		public static void DrawWireCube( Vector3 pPos, Vector3 pSize, Color pColor, string pLabel, float? pDelay = null, Matrix4x4? pCustomMatrix = null )
		{
		}
	}
}
