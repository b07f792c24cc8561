using System;

namespace GaldaLin.Notifications
{
	// One local notification: what to show and when.
	public class AGNotificaiton
	{
		public int ID;
		public string Title;
		public string Text;
		// Local clock time at which the notification is shown.
		public DateTime FireTime;
	}
}
