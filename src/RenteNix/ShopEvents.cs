/*
 * Records store purchases and confirms each one with a server before the player is rewarded. Store
 * callbacks feed OnItemPurchased, which queues the purchase under its token in an in-memory map
 * and in a persisted copy. A coroutine sends one verification hit per queued token once online and
 * while no loading screen is visible. OnVerificationHit parses the reply, drops the token from the
 * persisted copy, grants coins or double-XP time, and reports the sale to analytics and to
 * OnItemPurchasedEvent listeners. Both maps share one static lock, and the persisted copy is
 * reloaded into both on enable so unconfirmed purchases are sent again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolvoTix;
using Soomla.Store;

namespace RenteNix
{
	[CSingletonAttribute(true)]
	public class ShopEvents : CSingleton<ShopEvents>
	{
		/// <summary>
		/// Static, so it outlives any instance; ClearEvents empties each list and then the map, and
		/// OnDestroy sets it to null.
		/// </summary>
		public static Dictionary<string, List<long>> doneEvents = new Dictionary<string, List<long>>();

		/// <summary>
		/// Taken around every read and write of purchases and savedPurchases, by both the
		/// verification coroutine and the reply callback.
		/// </summary>
		private static object _purchasesLockObj = new object();

		/// <summary>
		/// Tokens still to be sent for verification, each mapped to
		/// "itemId|type|amount|priceText|orderId"; the sender removes a token as soon as its hit is
		/// started.
		/// </summary>
		Dictionary<string,string> purchases = new Dictionary<string, string>();
		/// <summary>
		/// Tokens not yet confirmed by the server, with the same value format; this is the map
		/// SavePurchases writes, so it survives restarts.
		/// </summary>
		Dictionary<string,string> savedPurchases = new Dictionary<string, string>();

		// callbacks for outside handle result
		public event System.Action<string, float> OnItemPurchasedEvent;

		bool inited = false;

		#region Public methods

		/// <summary>
		/// Subscribes to the store events; OnMarketPurchase is where the purchase flow starts.
		/// </summary>
		protected override void Init()
		{
			// call soomla events, BillingEvents
			StoreEvents.OnMarketPurchase += OnMarketPurchase;
			StoreEvents.OnMarketRefund += OnPurchaseRefund;
			StoreEvents.OnRestoreTransactionsFinished += OnRestoreTransactionsFinished;
			StoreEvents.OnUnexpectedStoreError += OnUnexpectedErrorInStore;
			CScriptableSingleton<InAppAsset>.Instance.Init();
		}

		public void InitShopEvents()
		{
		}

		#endregion // Methods

		#region Build-in Methods

		/// <summary>
		/// Records the first start date, then starts an analytics heartbeat that runs for the
		/// object's lifetime.
		/// </summary>
		void Start()
		{
			this.CheckStartDate();

			// start time hit if not banner shown
			StartCoroutine(
				this.CorTimeHit()
			);
		}

		/// <summary>
		/// Saved purchases are loaded before the loop starts, so the first pass already sends them
		/// again.
		/// </summary>
		void OnEnable()
		{
			LoadSavedPurchases();

			// save coroutine
			StartCoroutine(CorCheckPurchases());
		}
			
		/// <summary>
		/// Sends a TimeHit event every 60 seconds, but only in intervals when the bottom banner is
		/// not shown.
		/// </summary>
		private IEnumerator CorTimeHit()
		{
			while(true)
			{
				// google static
				if (!AdManager.Instance.AdShowBottomBanner)
				{
					var hitBuilder = new EventHitBuilder()
						.SetEventCategory("Helpers")
						.SetEventAction("TimeHit")
						.SetEventLabel(string.Empty)
						.SetEventValue(1);

					GoogleAnalyticsV3.instance.LogEvent(hitBuilder);
				}

				yield return new WaitForSeconds(60f);
			}
		}

		/// <summary>
		/// Polls every 0.05 s while offline, then handles all queued tokens in one pass if no
		/// loading screen is visible, and waits one fixed update between passes.
		/// </summary>
		private IEnumerator CorCheckPurchases()
		{
			while(true)
			{
				// check internet connection
				while(Utils.IsOffline())
				{
					yield return new WaitForSeconds(0.05f);
				}

				// if purchases not empty
				lock (_purchasesLockObj)
				{
					if (!LoadingController.LoadingVisible && purchases.Count > 0)
					{
						var gm = GameManager.Instance;

						string url = gm.urls.Get("serverVR");

						// get token list
						var keys = purchases.Keys.ToList();


						// Iterates over a copied key list because the loop removes entries from
						// purchases as it goes.
						foreach (string token in keys)
						{
							// Fields by index: 0 item id, 1 type, 2 amount, 3 price text, 4 order
							// id, as written by OnItemPurchased.
							string[] infos = purchases[token].Split('|');


							StoreItemInfo sii = gm.store.GetItemByID(infos[0]);
							// Empty when the store no longer knows the item id.
							string defaultPrice = sii != null ? sii.price.ToString() : string.Empty;
							string info = string.Format("credits: {0}\nto add: {1}\nprice: {2}\ndef: {3}\n\norderId: {4}\napp: {5}",
								gm.ActualCredits,
								infos[2],
								infos[3],
								defaultPrice,
								infos[4],
								CScriptableSingleton<CVersionAsset>.Instance.GetFullVersion()
							);

							// Flat list of alternating names and values, turned into the request
							// data by GetStringForHit.
							List<string> hitData = new List<string>()
							{
								"uid", gm.onlineInfo.UserId,
								"token", token,
								"itemId", infos[0],
								"type", infos[1],
								"hm", infos[2],
								"info", info,
								"def", defaultPrice
							};

							// The tournament id is sent only when one is set; OnVerificationHit
							// rejects replies naming a different tournament.
							if (!string.IsNullOrEmpty(GameManagerStatics.tournamentId))
							{
								hitData.Add("tid");
								hitData.Add(GameManagerStatics.tournamentId);
							}

							// send package name
							hitData.Add("packageName");
							hitData.Add(WWW.EscapeURL(Application.bundleIdentifier));

							string crData = gm.onlineInfo.GetStringForHit(hitData);

							// start check hit
							StartCoroutine(Hitter.Instance.Hit(url, crData, false, OnVerificationHit));


							// Only purchases is cleared here; the token stays in savedPurchases
							// until a valid reply arrives, so a lost reply is sent again after the
							// next reload.
							purchases.Remove(token);
							// Starts at most one verification hit per fixed update.
							yield return new WaitForFixedUpdate();
						}

						gm = null;
					}
						
					yield return new WaitForFixedUpdate();
				}
			}
		}

		/// <summary>
		/// Invalid replies are ignored and leave the token saved. A valid reply always removes it
		/// from savedPurchases, even with a non-zero status; only status 0 with an empty or
		/// matching tournament id grants the reward.
		/// </summary>
		private void OnVerificationHit(string data)
		{
			var result = new XMLResultInApp(data);
			if (!result.IsValid)
				return;
			
			// remove from saved, if token
			lock(_purchasesLockObj)
			{
				if (savedPurchases.ContainsKey(result.token))
				{
					savedPurchases.Remove(result.token);
					SavePurchases();
				}
			}

			// return because not one part of this purchase
			if (result.status != 0)
				return;

			// check tournamentId
			if (!string.IsNullOrEmpty(result.tournamentId) && result.tournamentId != GameManagerStatics.tournamentId)
				return;

			// successfull data received, add
			switch(result.type)
			{
				// Credits the verified amount result.hm through AddCredits.
				case "coins":
				{
					bool addInThisTournament = true;
					if (!string.IsNullOrEmpty(result.tournamentId))
						addInThisTournament = result.tournamentId == GameManagerStatics.tournamentId;

					if (addInThisTournament)
						this.AddCredits(result.hm);
				}
				break;

				// Extends the double-XP window by a length chosen from the item id.
				case "xp":
				{
					this.AddXP(result.itemId);
				}
				break;

				default:
				break;
			}

			// save in gm
			if (!GameManager.IsNull)
				GameManager.Instance.AddPurchasedCoins((long)result.hm);

			// effect, anyway
			var ces = Utils.FindComponentByObjectTag<CoinStore>("coinsStore");
			// The coin store, if found by its tag, shows the win effect and is told which item was
			// bought, for every granted type.
			if (ces)
			{
				ces.ShowWinEffect();
				ces.OnPurchaseDone(result.itemId);
				ces = null;
			}
				
			// send to analytics
			try
			{
				// Any exception from analytics reporting is caught and logged, so the
				// OnItemPurchasedEvent callback below still runs.
				if (!GameManager.IsNull)
				{
					GameManager gm = GameManager.Instance;

					// need to rand purchase id
					string shortItemId = result.itemId;
					// A new id on every call, so each reported transaction is distinct.
					string purchaseId = GetOurOrderId(shortItemId);
					float defaultPrice = (float)result.defaultPrice;
					long hm = (long)result.hm;
					int purchaseSum = (int)(defaultPrice * 100);

					string mode = Utils.FindComponentByObjectTag<Windows>("windows").GetSceneMode();

					// Revenue is the default price from the reply, not the localized price text;
					// the last two values are passed as 0.
					GoogleAnalyticsV3.instance.LogTransaction(
						purchaseId, 
						"InApp", 
						(double)defaultPrice,
						0, 
						0
					);

					ItemHitBuilder itemHit = new ItemHitBuilder()
						.SetTransactionID(purchaseId)
						.SetName(shortItemId)
						.SetSKU(shortItemId)
						.SetPrice((double)defaultPrice)
						.SetQuantity(1);
					GoogleAnalyticsV3.instance.LogItem(itemHit);

					// The label is the player's current level; the value is the price rounded to
					// the nearest integer, e.g. 4.99 gives 5.
					EventHitBuilder eventHit = new EventHitBuilder()
						.SetEventCategory("BuyItem")
						.SetEventAction(shortItemId)
						.SetEventLabel(gm.ActualLevel.ToString())
						.SetEventValue(Mathf.RoundToInt(defaultPrice));
					GoogleAnalyticsV3.instance.LogEvent(eventHit);

					// prime 31 FB
					string FB_purchaseId = purchaseId.Length <= 72 ? purchaseId : purchaseId.Substring(1, 72);
					Dictionary<string,object> fb_purchaseParams = new Dictionary<string,object>();
					// Facebook logging gets only the item id and price.
					fb_purchaseParams["productID"] = shortItemId;
					fb_purchaseParams["price"] = defaultPrice;
					Prime31.FacebookCombo.logEvent("InApp", fb_purchaseParams);

					gm = null;
				}
			}
			catch(System.Exception ex)
			{
				Debug.Log("#### error sending shop analytics" + ex);
			}

			// inited callback
			if (OnItemPurchasedEvent != null)
				OnItemPurchasedEvent(result.itemId, result.defaultPrice);
		}

		/// <summary>
		/// For "boost_doublexp_hour" returns "boost_doublexp_hour_" followed by a fresh GUID
		/// string.
		/// </summary>
		string GetOurOrderId(string itemId)
		{
			Guid g = Guid.NewGuid();
			return itemId + "_" + g.ToString();
		}

		/// <summary>
		/// Works on the double-XP end time stored as ticks. If that end is still ahead, minutes are
		/// added to it, otherwise the window starts now. Unknown ids get 60 minutes. Example: 30
		/// minutes left plus a day boost ends 24 h 30 min from now.
		/// </summary>
		void AddXP(string itemId)
		{
			GameManager gm = GameManager.Instance;
			DateTime dt = new DateTime(gm.DoubleXPTimeTicks);

			bool prevWasAdded = dt > DateTime.Now;

			int minutes = 60;
			switch(itemId)
			{
				case "boost_doublexp_hour":
					minutes = 60;
				break;

				case "boost_doublexp_day":
					minutes = 60 * 24;
				break;
			}

			if (prevWasAdded)
			{
				dt = dt.AddMinutes(minutes);
			}
			else
			{
				// just add from now
				dt = DateTime.Now.AddMinutes(minutes);
			}

			gm.DoubleXPTimeTicks = dt.Ticks;
			gm = null;
		}

		/// <summary>
		/// Credits go to the machine scene if one is loaded, otherwise to the home screen; with
		/// neither present, straight to the player.
		/// </summary>
		public void AddCredits(long amt)
		{
			Machine machine = null;
			GameObject go = GameObject.FindGameObjectWithTag("machine");
			if (go)
			{
				machine = go.GetComponent<Machine>();
				go = null;
			}

			if (machine != null)
			{
				machine.AddCredits(amt, false);
				machine = null;
			}
			else
			{
				// Reached only when no object tagged "machine" has a Machine component.
				GameObject gomb = GameObject.FindGameObjectWithTag("homeController");
				if (gomb)
				{
					HomeController controller = gomb.GetComponent<HomeController>();
					controller.AddCredits(amt, false, false);
					gomb = null;
					controller = null;
				}
				else
					GameManager.Instance.IncActualCredits(amt);
			}
		}

		/// <summary>
		/// Returns the item id followed by "; " and its store price, or the id alone when the store
		/// has no such item.
		/// </summary>
		string GetPurchaseId(string itemId)
		{
			string retVal = itemId;
			StoreItemInfo sii = GameManager.Instance.store.GetItemByID(itemId);
			if (sii != null)
			{
				retVal += "; " + sii.price;
				sii = null;
			}
			return retVal;
		}

		void StartPurchase(string itemId)
		{
		}

		void DonePurchase(string itemId)
		{
		}

		/// <summary>
		/// On a device CHacker flags, a found coin store shows its error and the purchase stops;
		/// without a coin store the purchase goes ahead.
		/// </summary>
		public void BuyItem(string itemId)
		{
			if (CHacker.IsDeviceHacked())
			{
				// show error message
				CoinStore store = Utils.FindComponentByObjectTag<CoinStore>("coinsStore");
				if (store)
				{
					store.ShowErrorMessage();
					store = null;

					return;
				}
			}
				
			StartPurchase(itemId);

			if (ConfigDebug.Instance.debugMode)
				Debug.Log("#### BuyItem: " + itemId);

			try
			{
				// Exceptions are logged, not rethrown; a completed purchase comes back through
				// OnMarketPurchase.
				StoreInventory.BuyItem(itemId);
			}
			catch(Exception ex)
			{
				DebugUtils.LogError("exception in BuyItem: " + ex.Message);
			}
		}

		/// <summary>
		/// The stored value alternates token and data lines as SavePurchases writes them; each pair
		/// goes into both maps so every unconfirmed purchase is queued again.
		/// </summary>
		void LoadSavedPurchases()
		{
			savedPurchases.Clear();

			string saved = Storage.GetString("prch", string.Empty);
			if (!string.IsNullOrEmpty(saved))
			{
				lock (_purchasesLockObj)
				{
					string[] strs = saved.Split('\n');
					for(int i=0;i<strs.Length; i+=2)
					{
						savedPurchases.Add(strs[i], strs[i+1]);
						purchases.Add(strs[i], strs[i+1]);
					}
					strs = null;
				}
			}
		}

		void ClearSavedPurchases()
		{
			savedPurchases.Clear();
			SavePurchases();
		}

		/// <summary>
		/// Writes each entry as a token line then a data line and trims the trailing newline; an
		/// empty map stores an empty string.
		/// </summary>
		void SavePurchases()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> item in savedPurchases)
			{
				sb.Append(item.Key).Append("\n").Append(item.Value).Append("\n");
			}

			string res = sb.ToString();
			res = res.TrimEnd('\n');

			Storage.SetString("prch", res);
			Storage.Save();

			sb = null;
		}

		#endregion // Methods

		#region LOGIC (Market)

		/// <summary>
		/// Updates spend stats and queues the purchase for verification; coins and XP are granted
		/// only after the server reply in OnVerificationHit. The total comes from the store's
		/// coefficient for the player's current level. A missing token falls back to a fixed
		/// placeholder so the purchase is still queued, and a token already in purchases is not
		/// queued twice.
		/// </summary>
		public void OnItemPurchased(string itId, Dictionary<string, string> extras)
		{
			
			//## MAKE SURE TO GIVE THE USER HIS ITEM BEFORE BROADCASTING THE UPDATE
			GameManager gm = GameManager.Instance;
			StoreItemInfo info = gm.store.GetItemByID(itId);
			float coefficient = gm.store.GetLevelCoefficient((int)gm.ActualLevel);
			long total = info.Total(coefficient);

			string orderId = string.Empty;
			string token = string.Empty;
			if (extras != null)
			{
				if (extras.ContainsKey("orderId"))
					orderId = extras["orderId"];

				if (extras.ContainsKey("token"))
					token = extras["token"];
			}

			// add CREDITS_BUY_MONEY for analytics

			// general
			gm.globalStats.CREDITS_BUY_MONEY += (float) info.price;

			switch(info.ItemType)
			{
				// Only normal coin packs also count toward CREDITS_BUY_MONEY_NORMAL.
				case StoreItemInfo.StoreItemType.coins:
				{
					// for normal coins
					if (info.IsNormal)
						gm.globalStats.CREDITS_BUY_MONEY_NORMAL += (float) info.price;
				}
				break;
			}
			
			DonePurchase(itId);
			
			//just check for special items purchased as workaround
			if (info.IsSpecial) 
				info.SetPurchased();

			if (string.IsNullOrEmpty(token))
				token = "__fake__";
			
			if (!string.IsNullOrEmpty (token))
			{
				lock(_purchasesLockObj)
				{
					if (!purchases.ContainsKey(token))
					{
						// Item types other than coins and xp are stored as "coins".
						string hm = "coins";
						switch(info.ItemType)
						{
							case StoreItemInfo.StoreItemType.coins:
							hm = "coins";
							break;

							case StoreItemInfo.StoreItemType.xp:
							hm = "xp";
							break;
						}
						
						// Example: "pack1|coins|5000|0.99|order1", read back by index in
						// CorCheckPurchases.
						string info2store = string.Format("{0}|{1}|{2}|{3}|{4}",
							itId,
							hm,
							total.ToString(),
							info.priceText,
							orderId
						);

						purchases.Add(token, info2store);
						
						// The token may already be saved from an earlier sent but unconfirmed
						// attempt.
						if (!savedPurchases.ContainsKey(token))
							savedPurchases.Add(token, info2store);
						
						// save events
						SavePurchases ();
					}
				}
			}
			
			// gasr log action
			int purchaseSum = (int)(info.price * 100);
			// Price is logged in hundredths, e.g. 0.99 becomes 99, with the credits held now,
			// before verification adds anything.
			UserActions.Instance.LogGameAction(
				UserActions.UserAction.INAPP, 
				new object[] {
					info.itemId,
					purchaseSum,
					gm.ActualCredits
				}
			);

			info = null;

			gm = null;
		}
		
		// market stuff
		public void OnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extras)
		{
			if (ConfigDebug.Instance.debugMode)
				Debug.Log ("#### OnPurchase " + pvi.ItemId);
			
			// success msg goes here
			OnItemPurchased(pvi.ItemId, extras);
		}

		/// <summary>
		/// Refunds are only logged in debug mode; nothing is taken back.
		/// </summary>
		public void OnPurchaseRefund(PurchasableVirtualItem pvi)
		{
			if (ConfigDebug.Instance.debugMode)
				Debug.Log("#### OnPurchaseRefund " + pvi.ItemId);
		}

		public void OnRestoreTransactionsFinished(bool finished)
		{
			if (ConfigDebug.Instance.debugMode)
				Debug.Log("#### OnPurchaseRefund " + finished);
		}

		public void OnUnexpectedErrorInStore(int error)
		{
			if (ConfigDebug.Instance.debugMode)
				Debug.Log("#### OnUnexpectedErrorInStore " + error);
		}
		
		#endregion // LOGIC

		#region Additional methods

		/// <summary>
		/// At level 1 with no start date, stores today's date as yyyyMMdd and saves storage at
		/// once; the start-date analytics hit is sent on every call.
		/// </summary>
		void CheckStartDate()
		{
			GameManager gm = GameManager.Instance;
			if (gm.ActualLevel == 1)
			{
				if (string.IsNullOrEmpty (gm.StartDate))
				{
					string dt = System.DateTime.Now.ToString ("yyyyMMdd");
					gm.StartDate = dt;
					Storage.Save ();
				}
			}

			Utils.GoogleAnalyticCheckStartDateHit(gm.gameLogic.CurentLogic.ToString());
			gm = null;
		}

		/// <summary>
		/// Resuming checks the start date again; pausing schedules the start notifications.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			if (!pauseStatus)
			{
				this.CheckStartDate();
			}
			else
			{
				if (ConfigDebug.Instance.debugMode)
					Debug.Log("### SET NOTIFICATIONS ON PAUSE");

				Utils.SetStartNotifications();
			}
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Lists are cleared before the map, so any list still referenced elsewhere ends up empty
		/// too.
		/// </summary>
		public static void ClearEvents()
		{
			if (doneEvents != null)
			{
				foreach(string key in doneEvents.Keys)
				{
					doneEvents[key].Clear();
				}

				doneEvents.Clear();
			}
		}

		#endregion // Static methods

		#region Cleanup
		/// <summary>
		/// Empties the static event map and drops all purchase listeners before the base cleanup.
		/// </summary>
		protected void OnDestroy()
		{
			ClearEvents();
			doneEvents = null;
			this.OnItemPurchasedEvent = null;
			base.OnDestroy();
		}
		#endregion 
	}
}
