namespace GaldaLin.Notifications.Interfaces
{
	// A platform backend that shows local notifications.
	public interface AGNotificationAPI
	{
		void FireNotification(AGNotificaiton pNotification);
	}
}
