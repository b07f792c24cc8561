// Stand-in for Prime31's Facebook event hub: the share dialog's outcome events.
using System;

namespace Prime31
{
	public static class FacebookManager
	{
		public static event Action<string> shareDialogSucceededEvent;
		public static event Action<P31Error> shareDialogFailedEvent;

		// The host ends an open share dialog: with the post's id, or failed when null.
		public static void EndShareDialog(string postId)
		{
			if (postId != null && shareDialogSucceededEvent != null)
				shareDialogSucceededEvent(postId);
			else if (postId == null && shareDialogFailedEvent != null)
				shareDialogFailedEvent(new P31Error());
		}
	}
}
