using GaldaLin.Notifications.Interfaces;

namespace GaldaLin.Notifications.Implementation.NONE
{
	// Backend for platforms without notifications: drops every request.
	public class NONEAPIImpl : AGNotificationAPI
	{
		public void FireNotification(AGNotificaiton pNotification)
		{
		}
	}
}
