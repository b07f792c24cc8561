using System;
using UnityEngine;

namespace SolvoTix
{
	// Logging wrapper over UnityEngine.Debug; calls are serialised so worker threads may log.
	public static class CDebug
	{
		private static readonly object sync = new object();

		public static void Log(string pMessage)
		{
			lock (sync)
			{
				Debug.Log(pMessage);
			}
		}

		public static void LogWarning(string pMessage)
		{
			lock (sync)
			{
				Debug.LogWarning(pMessage);
			}
		}

		public static void LogError(string pMessage)
		{
			lock (sync)
			{
				Debug.LogError(pMessage);
			}
		}

		public static void LogError(Exception pException)
		{
			LogError(pException.ToString());
		}
	}
}
