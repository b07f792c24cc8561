namespace GaldaLin.Notifications
{
	// Notification backends AGNotifications can pick. NONE comes first, so an asset that names
	// none (the editor, or a platform without a backend) sends nothing.
	public enum NotificationAPITypes
	{
		NONE,
		Android_IMPL,
	}
}
