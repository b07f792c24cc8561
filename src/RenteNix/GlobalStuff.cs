/*
 * Forwards Unity log messages of type Error or Exception to Google Analytics as events, while the
 * component is enabled. The log handler is subscribed in OnEnable and removed in OnDisable, so a
 * disabled instance reports nothing.
 */
using UnityEngine;
using System;
using System.Text;
using SolvoTix;

namespace RenteNix
{
	[CSingletonAttribute(true)]
	public class GlobalStuff: CSingleton<GlobalStuff>
	{
		#region Build-in

		public GlobalStuff()
		{

		}

		private void OnEnable()
		{
			Application.logMessageReceived += HandleLog;
		}

		private void OnDisable()
		{
			Application.logMessageReceived -= HandleLog;
		}
			
		#endregion // Build-in
			
		#region Public methods

		public void InitGlobalStuff()
		{

		}


		#endregion // Methods


		#region Private

		/// <summary>
		/// Returns at once when the analytics instance is gone. The message and stack trace are
		/// joined with " - " into the event action, with the log type as category and the scene
		/// label as label. Any exception thrown while sending is swallowed.
		/// </summary>
		private void HandleLog(string logString, string stackTrace, LogType type)
		{
			// check if object was destroyed
			if (GoogleAnalyticsV3.instance == null)
			{
				return;
			}
		
			try
			{	
				switch (type)
				{
					case LogType.Error:
					case LogType.Exception:
					{
						StringBuilder sb = new StringBuilder();
						if(!string.IsNullOrEmpty(logString))
							sb.Append(logString);
						if(!string.IsNullOrEmpty(stackTrace))
							sb.Append(" - " + stackTrace);
					
						var hitBuilder = new EventHitBuilder()
							.SetEventCategory(type.ToString())
							.SetEventAction(sb.ToString())
							.SetEventLabel(Utils.GoogleAnalyticsGetSceneLabel())
							.SetEventValue(1);
						GoogleAnalyticsV3.instance.LogEvent(hitBuilder);
					}
					break;
				}
			}
			catch(Exception)
			{
			}
		}

		#endregion // Private
	}
}
