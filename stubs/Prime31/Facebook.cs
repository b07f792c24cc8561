// Stand-in for Prime31's Facebook plug-in: a signed-out user; nothing reaches Facebook.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class P31Error
	{
		public string message;
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<P31Error> gameDialogFailedEvent;
		public static event Action<string> shareDialogSucceededEvent;
		public static event Action<P31Error> shareDialogFailedEvent;
	}

	public static class FacebookCombo
	{
		public static void init() { }
		public static void login() { }
		public static void logout() { }
		public static bool isSessionValid() { return false; }
		public static void showFacebookShareDialog(Dictionary<string, object> parameters) { }

		public static void logEvent(string eventName, Dictionary<string, object> parameters) { }
	}

	public class FacebookMeResult
	{
		public class Location
		{
			public string name;
		}

		public string id;
		public string name;
		public Location location;
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		public void getMe(Action<P31Error, FacebookMeResult> completionHandler)
		{
			completionHandler(new P31Error { message = "not signed in" }, null);
		}

		public IEnumerator fetchImageAtUrl(string url, Action<Texture2D> completionHandler)
		{
			completionHandler(null);
			yield break;
		}

		public void checkSessionValidityOnServer(Action<bool> completionHandler)
		{
			completionHandler(false);
		}
	}
}
