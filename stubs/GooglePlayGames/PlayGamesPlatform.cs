// Stand-in for Google Play Games: a sign-in that succeeds only for an account a test's own call offers.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
		public static bool DebugLogEnabled;

		private readonly PlayGamesUserProfile user = new PlayGamesUserProfile();

		public ILocalUser localUser { get { return user; } }

		public static void Activate()
		{
			Social.Active = Instance;
		}

		public void SignOut()
		{
			user.authenticated = false;
		}

		// The stand-in's entry: the account that the next sign-in gets (null: sign-ins fail).
		public static void OfferAccount(string name, string id, string avatarUrl)
		{
			Instance.user.offered = name == null ? null : new[] { name, id, avatarUrl };
		}
	}

	public class PlayGamesUserProfile : ILocalUser
	{
		internal string[] offered;

		public string userName { get; private set; }
		public string id { get; private set; }
		public string AvatarURL { get; private set; }
		public bool authenticated { get; internal set; }

		public void Authenticate(Action<bool> callback)
		{
			if (offered != null)
			{
				userName = offered[0];
				id = offered[1];
				AvatarURL = offered[2];
				authenticated = true;
			}
			callback(authenticated);
		}
	}
}
