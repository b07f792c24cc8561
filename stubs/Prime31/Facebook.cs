// Stand-in for Prime31's Facebook plug-in: no account is signed in unless a test's own call puts one on the device.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class P31Error
	{
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<P31Error> gameDialogFailedEvent;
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

		internal static void OnLogin(FacebookMeResult user)
		{
			if (user != null && sessionOpenedEvent != null)
			{
				sessionOpenedEvent();
			}
			else if (user == null && loginFailedEvent != null)
			{
				loginFailedEvent(new P31Error());
			}
		}
	}

	public static class FacebookCombo
	{
		// The account on the device, which the login dialog would sign in: none unless a test sets one.
		public static FacebookMeResult deviceUser;
		// The share dialogs opened, with their arguments.
		public static readonly List<Dictionary<string, object>> shareDialogs = new List<Dictionary<string, object>>();
		internal static FacebookMeResult session;

		public static void init() { }

		public static void login()
		{
			session = deviceUser;
			FacebookManager.OnLogin(session);
		}

		public static void logout() { session = null; }

		public static bool isSessionValid() { return session != null; }

		public static void showFacebookShareDialog(Dictionary<string, object> parameters) { shareDialogs.Add(parameters); }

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
			FacebookMeResult me = FacebookCombo.session;
			completionHandler(me == null ? new P31Error() : null, me);
		}

		// The picture is fetched for real (from the server stand-in); null when it fails.
		public IEnumerator fetchImageAtUrl(string url, Action<Texture2D> completionHandler)
		{
			WWW www = new WWW(url);
			yield return www;
			completionHandler(string.IsNullOrEmpty(www.error) ? www.texture : null);
		}

		public void checkSessionValidityOnServer(Action<bool> completionHandler)
		{
			completionHandler(FacebookCombo.isSessionValid());
		}
	}
}
