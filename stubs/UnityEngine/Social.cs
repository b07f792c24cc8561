// Stand-in for Unity's Social API: the active platform and its local user, signed out by default.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string userName { get; }
		string id { get; }
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	// The engine's own platform: nobody can sign in.
	public class Local : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser { get { return this; } }
		public string userName { get { return ""; } }
		public string id { get { return "0"; } }
		public bool authenticated { get { return false; } }
		public void Authenticate(Action<bool> callback) { callback(false); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active = new Local();

		public static ILocalUser localUser { get { return Active.localUser; } }
	}
}
