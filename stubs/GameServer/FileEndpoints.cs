// Stand-in for the game's download and promotion servers: bundles, pictures and the cross-promotion list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;

namespace GameServer
{
	public class PromoApp
	{
		public string Name, BundleId, Url, UrlMoreGames;
	}

	public partial class Server
	{
		// Machine and world bundles by file name.
		public readonly Dictionary<string, byte[]> Bundles = new Dictionary<string, byte[]>();
		// PNG pictures by user id (avatars) or bundle id (promoted apps).
		public readonly Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>();
		public readonly List<PromoApp> PromoApps = new List<PromoApp>();
		// The JSON object of settings that the promotion list carries.
		public string PromoSettings = "{}";

		// /bundles/<file>
		[Route("bundles")]
		private Reply Bundle(Request r)
		{
			byte[] body;
			Bundles.TryGetValue(string.Join("/", r.Segments.Skip(1)), out body);
			return Reply.File(body, "application/octet-stream");
		}

		// /<user id>/picture (an avatar) and /images/<bundle id> (a promoted app's picture)
		[Route("picture")]
		[Route("images")]
		private Reply Picture(Request r)
		{
			byte[] body;
			Images.TryGetValue(r.Segments[0] == "images" ? r.Segments.Last() : r.Segments[0], out body);
			return Reply.File(body, "image/png");
		}

		// /req/apps/list2/<platform>/<bundle id>: the other apps to promote, with pictures where there are any.
		[Route("req")]
		private Reply PromoList(Request r)
		{
			StringBuilder xml = new StringBuilder("<xml><settings>" + SecurityElement.Escape(PromoSettings) + "</settings><list>");
			foreach (PromoApp app in PromoApps.Where(a => a.BundleId != r.Segments.Last()))
			{
				string image = app.BundleId != null && Images.ContainsKey(app.BundleId) ? "http://promo-service.example/images/" + app.BundleId : "";
				xml.Append("<app><name>" + SecurityElement.Escape(app.Name) + "</name><bundleid>" + app.BundleId + "</bundleid>");
				xml.Append("<url>" + SecurityElement.Escape(app.Url) + "</url><urlMoreGames>" + SecurityElement.Escape(app.UrlMoreGames) + "</urlMoreGames>");
				xml.Append("<image>" + image + "</image></app>");
			}
			return Reply.Xml(xml.Append("</list></xml>").ToString());
		}
	}
}
