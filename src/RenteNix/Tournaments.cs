using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using SolvoTix;
using UnityEngine;

namespace RenteNix
{
	// Talks to the tournament server through the Hitter: each call is a POST to urls "serverTournaments"
	// whose form field "data" is Crypt("ver=<hitVersion>&uid=<UserId>&action=<action>" + fields):
	//   list     &min=<buy-in from>[&max=<buy-in below>]  (no max: no upper bound)
	//   history
	//   position &tid=<tournament id>
	//   getWin   &tid=<tournament id>&pos=<position>&win=<prize>  (the server marks the prize paid, once)
	// The reply body is Crypt(xml), xml = <r><error>0</error>...</r>; a missing reply, bad XML or a
	// non-zero error is a failure (null or false to the caller). Inside <r>:
	//   list     <t> per tournament: id, automat (asset number), buyIn, maxBet, points (the player's
	//            score if entered), finish (Unix time), position (0 = not entered), beginner (0/1),
	//            users, win (prize pool)
	//   history  <t> per finished tournament: id, automat, finish, hasWin (1 = unclaimed prize),
	//            position, win (the player's prize), users
	//   position users, remaining (seconds), tournamentWin (pool), pos, points, timeLimit (seconds to
	//            the next poll), usersUp/usersDown/top3Users with <user><uid/><fcbid/><name/><points/></user>
	//            (usersUp from the top down), allPrizes with <prize><win/></prize> from the first place,
	//            and once finished <end><position/><prize/><points/></end>
	//   getWin   nothing more
	[CSingleton(true)]
	public class Tournaments : CSingleton<Tournaments>
	{
		public IEnumerator HitForTournaments(Action<List<TournamentInfo>> onDone, float min, float max)
		{
			string range = "&min=" + min.ToString(CultureInfo.InvariantCulture);
			if (!float.IsInfinity(max))
				range += "&max=" + max.ToString(CultureInfo.InvariantCulture);
			yield return Hit("list", range, root => onDone(root == null ? null : ReadList(root, x => new TournamentInfo(x))));
		}

		public IEnumerator HitForTournamentsHistory(Action<List<UserTournamentInfo>> onDone)
		{
			yield return Hit("history", "", root => onDone(root == null ? null : ReadList(root, x => new UserTournamentInfo(x))));
		}

		public IEnumerator HitForUserPosition(string tournamentId, Action<UserTournamentPositionInfo> onDone)
		{
			yield return Hit("position", "&tid=" + WWW.EscapeURL(tournamentId), root =>
			{
				if (onDone != null)
					onDone(root == null ? null : new UserTournamentPositionInfo(root));
			});
		}

		public IEnumerator HitForGetWin(string tournamentId, int position, long win, Action<bool> onDone)
		{
			yield return Hit("getWin", "&tid=" + WWW.EscapeURL(tournamentId) + "&pos=" + position + "&win=" + win, root => onDone(root != null));
		}

		public void AbortRequests()
		{
			Hitter.Instance.AbortRequests();
		}

		private static List<T> ReadList<T>(XElement root, Func<XElement, T> read)
		{
			List<T> list = new List<T>();
			foreach (XElement t in root.Elements("t"))
				list.Add(read(t));
			return list;
		}

		// Sends the action and hands on the reply's root, or null on any failure.
		private IEnumerator Hit(string action, string fields, Action<XElement> onDone)
		{
			string data = "ver=" + GameManagerStatics.hitVersion + "&uid=" + WWW.EscapeURL(GameManager.Instance.onlineInfo.UserId) + "&action=" + action + fields;
			yield return StartCoroutine(Hitter.Instance.Hit(GameManager.Instance.urls.Get("serverTournaments"), new Crypt().GetCrypted(data), true, reply =>
			{
				XElement root = null;
				try
				{
					root = reply == null ? null : XDocument.Parse(reply.Replace("\0", "")).Root;
				}
				catch (System.Xml.XmlException)
				{
				}
				onDone(root != null && root.ChildIntValue("error", -1) == 0 ? root : null);
			}));
		}
	}
}
