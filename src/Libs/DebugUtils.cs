using UnityEngine;

namespace Libs
{
	// The game's debug log, written only in debug mode.
	public static class DebugUtils
	{
		public static void Log(string message)
		{
			if (RenteNix.ConfigDebug.Instance.debugMode)
			{
				Debug.Log(message);
			}
		}

		public static void LogError(string message)
		{
			Debug.LogError(message);
		}
	}
}
