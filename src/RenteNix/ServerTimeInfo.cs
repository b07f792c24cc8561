using System;
using System.Collections;
using System.Globalization;
using SolvoTix;
using UnityEngine;

namespace RenteNix
{
	// The time by the game's server clock: the Date of its answer, so a changed device clock earns nothing.
	[CSingleton(true)]
	public class ServerTimeInfo : CSingleton<ServerTimeInfo>
	{
		public event Action<DateTime, bool> OnGetServerTime;

		public void GetTimeFromServer()
		{
			StartCoroutine(Fetch());
		}

		private IEnumerator Fetch()
		{
			DateTime time = DateTime.Now;
			bool valid = false;
			if (!Utils.IsOffline())
			{
				WWW www = new WWW(GameManager.Instance.urls.Get("server"));
				yield return www;
				string date;
				DateTime dt;
				if (www.responseHeaders != null && www.responseHeaders.TryGetValue("DATE", out date)
					&& DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
				{
					time = dt;
					valid = true;
				}
			}
			if (OnGetServerTime != null)
				OnGetServerTime(time, valid);
		}
	}
}
