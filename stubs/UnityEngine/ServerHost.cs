// Stand-in for the network beyond the device: every outside host that the game names is reached on this machine.
using System;

namespace UnityEngine
{
	// Requests to any host but this machine go to the game's server stand-in on 127.0.0.1, at the port that the
	// GAME_SERVER_PORT setting names (8765 by default); the path and query are kept, so no request leaves 127.0.0.1.
	public static class ServerHost
	{
		public static Uri Redirect(Uri uri)
		{
			if (uri.IsLoopback || !uri.Scheme.StartsWith("http"))
			{
				return uri;
			}
			string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765";
			return new Uri("http://127.0.0.1:" + port + uri.PathAndQuery);
		}
	}
}
