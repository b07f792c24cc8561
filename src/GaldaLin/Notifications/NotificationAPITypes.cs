namespace GaldaLin.Notifications
{
	// Notification backends AGNotifications can pick.
	public enum NotificationAPITypes
	{
		Android_IMPL,
		NONE,
	}
}
