// Stand-in for the game's server: the check of an in-app purchase before its coins are granted.
using System.Collections.Generic;
using System.Security;

namespace GameServer
{
	public partial class Server
	{
		// The store tokens already granted; a token grants once.
		public readonly HashSet<string> UsedTokens = new HashSet<string>();

		// Grants the purchase (status 0) for a new token, else refuses it (status 1); the game drops a refused one.
		[Route("serverVR")]
		private Reply VerifyPurchase(Request r)
		{
			string token = r.Data["token"];
			long hm;
			bool valid = !string.IsNullOrEmpty(r.Data["uid"]) && !string.IsNullOrEmpty(r.Data["itemId"]) && long.TryParse(r.Data["hm"], out hm);
			if (string.IsNullOrEmpty(token) || !valid || !UsedTokens.Add(token))
			{
				return Reply.Encrypted("<r><status>1</status><token>" + SecurityElement.Escape(token) + "</token></r>");
			}
			return Reply.Encrypted("<r><status>0</status><token>" + SecurityElement.Escape(token) + "</token><itemId>" + SecurityElement.Escape(r.Data["itemId"]) +
				"</itemId><type>" + SecurityElement.Escape(r.Data["type"]) + "</type><hm>" + r.Data["hm"] + "</hm><def>" + SecurityElement.Escape(r.Data["def"]) +
				"</def><tid>" + SecurityElement.Escape(r.Data["tid"]) + "</tid></r>");
		}
	}
}
