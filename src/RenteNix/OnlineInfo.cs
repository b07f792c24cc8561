using System;
using System.Collections.Generic;
using System.Text;

namespace RenteNix
{
	// The player's identity towards the game's server.
	public class OnlineInfo
	{
		public string UserId
		{
			get
			{
				string id = Storage.GetString("uid", "");
				if (id.Length == 0)
				{
					id = Guid.NewGuid().ToString("N");
					Storage.SetString("uid", id);
				}
				return id;
			}
		}

		// Name, value pairs as an encrypted query "n=v&n=v".
		public string GetStringForHit(List<string> data)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i + 1 < data.Count; i += 2)
			{
				sb.Append(i == 0 ? "" : "&").Append(data[i]).Append('=').Append(data[i + 1]);
			}
			return new Crypt().GetCrypted(sb.ToString());
		}
	}
}
