using System;
using System.Collections;
using UnityEngine;

namespace RenteNix
{
	public partial class TournamentWindow
	{
		// Counts the time left down each second as mm:ss, on the panel and on the bonus game clock;
		// the game is done when it reaches zero. The polls set the time left anew.
		IEnumerator RefreshTime()
		{
			while (true)
			{
				if (remainingSecs > 0)
				{
					TimeSpan ts = TimeSpan.FromSeconds(remainingSecs);
					string time = String.Format("{0:00}:{1:00}", (int)ts.TotalMinutes, ts.Seconds);
					timeText.text = time;
					timeText.Activate();
					if (wannaShowBonusClocks)
						tournamentBonusGameClocksText.text = time;
				}
				yield return new WaitForSeconds(1f);
				if (remainingSecs > 0 && --remainingSecs == 0)
					gameDone = true;
			}
		}
	}
}
