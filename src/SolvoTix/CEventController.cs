/*
 * Counts down to an event from a start moment that survives restarts: Awake reads it from player
 * prefs, and quit, destroy and pause write it back. StartEventTimer schedules a callback after the
 * remaining seconds, and IsRunning is true while that timer is held.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SolvoTix
{
	public class CEventController : MonoBehaviour
	{
		[Tooltip("Cas, mezi udalostmi")]
		[SerializeField]
		protected long timeBetweenEvent = 3600 * 3;

		[Tooltip("Retezec, skrz ktery se ukladaji data na disk")]
		[SerializeField]
		protected string eventTimeData = "CEventControllerEventTime";

		private DateTime eventStartTime;
		private IEnumerator eventTimer;

		public long GetRemainingTime
		{
			get
			{
				// Start plus timeBetweenEvent minus now, in whole seconds, negative once elapsed:
				// with the default 10800 and a start one hour ago, 7200.
				return (long)(eventStartTime.AddSeconds((int)timeBetweenEvent) - UnbiasedTime.Instance.Now()).TotalSeconds;
			}
		}

		public bool IsRunning 
		{
			get 
			{
				return (eventTimer != null);
			}
		}

		protected virtual void Awake()
		{
			eventStartTime = ReadTimestamp(eventTimeData, UnbiasedTime.Instance.Now());
		}

		private void OnApplicationQuit()
		{
			SaveEventTime();
		}

		private void OnDestroy()
		{
			SaveEventTime();
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				SaveEventTime();
			}
		}

		protected void SaveEventTime()
		{
			WriteTimestamp(eventTimeData, eventStartTime);
		}

		protected void ResetEventTime(bool pResetAlways = false)
		{
			// Without pResetAlways, a countdown still in progress keeps its start, so restarting
			// after a relaunch fires at the original moment.
			if (pResetAlways || GetRemainingTime <= 0)
			{
				eventStartTime = UnbiasedTime.Instance.Now();
			}
		}

		public void StartEventTimer(Action pUserFunc, bool pResetTime = true)
		{
			// A countdown still running is replaced, not left to fire as well.
			StopEventTimer();
			if (pResetTime)
			{
				ResetEventTime();
			}
			eventTimer = this.Timer(() =>
			{
				// Cleared before the callback, so IsRunning is false inside it and a timer started
				// from there is kept.
				eventTimer = null;
				if (pUserFunc != null)
				{
					pUserFunc.Invoke();
				}
			}, GetRemainingTime, false);
		}

		public void StopEventTimer()
		{
			if (eventTimer != null)
			{
				this.StopTimer(eventTimer);
				eventTimer = null;
			}
		}

		private DateTime ReadTimestamp(string key, DateTime defaultValue)
		{
			long data = Convert.ToInt64(CPlayerPrefsX.GetString(key, "0"));
			// A missing key reads as "0", so a first launch starts the countdown from now.
			if (data == 0)
			{
				return defaultValue;
			}
			return DateTime.FromBinary(data);
		}

		private void WriteTimestamp(string key, DateTime time)
		{
			CPlayerPrefsX.SetString(key, time.ToBinary().ToString());
		}
	}
}
