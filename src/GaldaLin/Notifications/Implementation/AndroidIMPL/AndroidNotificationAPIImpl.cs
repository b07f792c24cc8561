using System;
using GaldaLin.Notifications.Interfaces;
using UnityEngine;

namespace GaldaLin.Notifications.Implementation.AndroidIMPL
{
	// Schedules notifications through the Java plug-in in the Android build.
	public class AndroidNotificationAPIImpl : AGNotificationAPI
	{
		private const string PluginClass = "com.galdalin.notifications.NotificationPlugin";

		public void FireNotification(AGNotificaiton pNotification)
		{
			// The plug-in takes a delay from now; a time already past fires at once.
			long delayMs = (long)Math.Max(0.0, (pNotification.FireTime - DateTime.Now).TotalMilliseconds);

			var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");

			var plugin = new AndroidJavaClass(PluginClass);
			plugin.CallStatic("scheduleNotification", activity, pNotification.ID, pNotification.Title, pNotification.Text, delayMs);
		}
	}
}
