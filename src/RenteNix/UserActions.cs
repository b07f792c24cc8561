/*
 * Collects user actions as semicolon-separated records in a memory buffer, and once the buffer
 * reaches SendNum entries sends them in one request and empties it. LogGameAction prepends a
 * tournament flag before passing to LogAction. GetDataForHit joins the buffer into a query string,
 * runs it through Crypt, and HitWithData hands the result to Hitter with the "au" URL. The
 * server's reply can switch logging off or change SendNum, and both are held in stored
 * preferences.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System;
using System.Xml.Linq;
using System.Collections;
using SolvoTix;

namespace RenteNix
{
	[CSingleton(true)]
	public class UserActions : CSingleton<UserActions>
	{
		public enum UserAction
		{
			GAME_START,
			LEVEL_SELECT,
			MACHINE_START,
			MACHINE_END,
			BET_CHANGE,
			AUTOSPIN_START,
			AUTOSPIN_END,
			SPIN,
			SPIN_SPEEDUP,
			WIN,
			RISK_GAME,
			RISK_GAME_TAKE,
			NEW_LEVEL_GAME,
			NEW_LEVEL_HOME,
			WINDOW_OPEN,
			BONUS_GET,
			INAPP,
			TOURNAMENT_START,
			TOURNAMENT_INAPP,
			WIN_FROM_SLOT
		}

		public enum BonusTypes
		{
			timeBonus,
			quest,
			collection,
			fbShare,
			fbLike,
			moreGames,
			advert,
			newLevel
		}

		const int TYPE = 1;
		const int VERSION = 1;

		List<string> buffer = new List<string>();
		int minActions = 25;

		public ObscuredBool LoggingActive
		{
			// Stored under "AUActive" and defaults to true.
			get { return Utils.GetBoolPref("AUActive", true); }
			set { Utils.SetBoolPref("AUActive", value); }
		}

		public int SendNum
		{
			get
			{
				return Storage.GetInt("AUSendNum", 25);
			}
			set
			{
				var v = value;
				// Values under minActions are replaced by 50 rather than clamped: 10 becomes 50,
				// while 30 stays 30.
				if(v < minActions)
					v = 50;
				Storage.SetInt("AUSendNum", v);
			}
		}

		public void InitUserActions()
		{
		}

		public void Save()
		{
		}

		public void LogAction(UserAction action, params object[] contents)
		{
			if(!LoggingActive)
				return;
			
			if(CSingleton<GameManager>.IsNull)
				return;

			long stamp = Utils.DateTimeToTimestamp(DateTime.UtcNow);
			// Each record reads action;timestamp;contents, so a collection bonus of 500 becomes
			// "15;<stamp>;2;500".
			string str = string.Format("{0};{1};", (int) action, stamp.ToString());
			
			for(int i = 0; i < contents.Length; i++)
			{
				str += contents[i];
				if(i < contents.Length - 1)
					str += ';';
			}
			buffer.Add(str);
			
			if(buffer.Count >= SendNum)
			{
				// Unity runs a coroutine up to its first yield inside StartCoroutine, so
				// GetDataForHit reads the buffer before the clear below empties it.
				Hit();
				buffer.ClearItems();
			}
		}

		public void LogGameAction(UserAction action, params object[] contents)
		{
			if(!LoggingActive)
				return;
			
			object[] items = new object[contents.Length + 1];

			// Slot 0 carries 1 in tournament mode and 0 otherwise; the caller's contents follow
			// it.
			items[0] = CSingleton<GameManager>.Instance.TournamentMode ? 1 : 0;

			int ind = 1;
			for(int i = 0; i < contents.Length; i++)
			{
				items[ind] = contents[i];
				ind++;
			}

			LogAction(action, items);
			items = null;
		}

		string GetDataForHit()
		{
			var gm = CSingleton<GameManager>.Instance;
			string uid = gm.onlineInfo.UserId;

			string data = "uid=" + WWW.EscapeURL(uid) +
				"&appVer=" + WWW.EscapeURL(CScriptableSingleton<CVersionAsset>.Instance.GetFullVersion());
			data += "&dver=" + VERSION;

			Crypt finance = new Crypt();

			string crBuffer = string.Empty;

			foreach(var s in buffer)
			{
				// Every record is followed by "|", so two records give "r1|r2|".
				crBuffer += s + "|";
			}

			data += "&dt=" + crBuffer;
			string crData = finance.GetCrypted(data);

			finance = null;
			crBuffer = null;
			gm = null;

			return crData;
		}

		void Hit()
		{
			StartCoroutine(HitWithData());
		}

		IEnumerator HitWithData()
		{
			ObscuredString url = CSingleton<GameManager>.Instance.urls.Get("au");
			string crData = GetDataForHit();
			
			yield return StartCoroutine(CSingleton<Hitter>.Instance.Hit(url, crData, true, OnHitResult));
		}

		void OnHitResult(string rtext)
		{
			if(string.IsNullOrEmpty(rtext))
			{
				return;
			}
			
			bool state = false;

			XDocument xmlDoc = XDocument.Parse(rtext);

			XElement root = xmlDoc.Root;
			
			XElement node = root.Element("state");
			if(node != null)
			{
				state = node.StringValue() == "ok";
				node = null;
			}
			
			node = root.Element("turnOff");
			if(node != null)
			{
				// A turnOff value of 1 disables logging through LoggingActive; any other value
				// leaves it as it is.
				bool needTurn = node.IntValue() == 1;
				if(needTurn)
					LoggingActive = false;
				node = null;
			}
			
			node = root.Element("anum");

			if(node != null)
			{
				// The new batch size goes through the SendNum setter, so a reply below 25 is
				// stored as 50.
				SendNum = node.IntValue(200);
				node = null;
			}
			
			root = null;
			xmlDoc = null;
		}

		protected override void OnDestroy()
		{
			buffer.ClearItems();
			buffer = null;
			
			base.OnDestroy();
		}
	}
}
