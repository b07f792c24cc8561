/*
 * Builds the store catalogue from a configuration XML element and answers lookups against it. Load
 * must run first. It fills the shared items list from fixed child elements, keeps the limited and
 * fcbLike entries in their own fields, marks special packs and records a per-level coefficient
 * table. The special-offer methods combine id lookups with a stored purchase flag or a random pick
 * among specials.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;

namespace RenteNix
{
	public class Store : IXmlInfo
	{
		public List<StoreItemInfo> items = new List<StoreItemInfo>();

		public StoreItemInfo limitedOffer;

		public StoreItemInfo fcbLike;

		public List<StoreItemInfo> specials = new List<StoreItemInfo>();

		private  Dictionary<int, float>  levelCoeffs= new  Dictionary<int, float> ();
		
		/// <summary>
		/// Load names each special pack coins_pack_special plus its num attribute, so this id
		/// matches the special element with num="1".
		/// </summary>
		private ObscuredString specialOfferId="coins_pack_special1";
		
		public Store()
		{
		}

		public void Load(XElement xel)
		{
			// A null element, or one without a store child, leaves every list and field as it was.
			if (xel == null) {
				return;
			}

			XElement storeElement=xel.Element("store");

			if (storeElement == null) {
				return;
			}

			// Emptied on every Load, as the coefficient table below is, so a reload replaces the items.
			items.Clear();
			specials.Clear();

			// Packs are added in this array order, and absent elements are skipped. GetItemByID
			// returns the first match, so these packs are found before later entries.
			string[] defPackIds={"mega","huge","big","mostpopular","small2"};
			foreach( string defPackId in defPackIds ) {
				XElement item=storeElement.Element(defPackId);
				if(item!=null){
					StoreItemInfo newItem = new StoreItemInfo(item);
					items.Add(newItem);
					item=null;
				}
			}
			
			var specialOffers=storeElement.Elements("special");
			foreach( XElement item in specialOffers ) {
				StoreItemInfo newItem = new StoreItemInfo(item);
				// A missing num gives 0 and the id coins_pack_special0. Every special goes into
				// items, but only those with random="1" also join the pool that SpecialOfferWanted
				// draws from.
				int val = item.IntAttribute("num", 0);
				newItem.SetItemId("coins_pack_special"+val.ToString());
				newItem.IsSpecial=true;
				int rand = item.IntAttribute("random", 0);
				if (rand == 1) {
					specials.Add(newItem);
				}
				items.Add(newItem);
			}
			specialOffers=null;
			
			
			var limitedElement=storeElement.Element("limited");
			if (limitedElement != null) {
				limitedOffer = new StoreItemInfo(limitedElement);
				items.Add(limitedOffer);
				limitedElement=null;
			}

			var tournamentRebuyElement = storeElement.Element ("tournament_rebuy");
			if (tournamentRebuyElement != null) {
				var newItem= new StoreItemInfo (tournamentRebuyElement, GameManagerStatics.tournamentReBuyItem);
				items.Add(newItem);
				newItem=null;
				tournamentRebuyElement = null;
			}
			
			var tournamentRebuyBigElement = storeElement.Element ("tournament_rebuy_big");
			if (tournamentRebuyBigElement != null) {
				var newItem= new StoreItemInfo (tournamentRebuyBigElement, GameManagerStatics.tournamentReBuyItemBig);
				items.Add(newItem);
				newItem=null;
				tournamentRebuyBigElement = null;
			}
			
			var tournamentRebuyVeryBigElement = storeElement.Element ("tournament_rebuy_verybig");
			if (tournamentRebuyVeryBigElement != null) {
				var newItem = new StoreItemInfo (tournamentRebuyVeryBigElement, GameManagerStatics.tournamentReBuyItemVeryBig);
				items.Add(newItem);
				newItem=null;
				tournamentRebuyVeryBigElement = null;
			}
			
			var doubleXPHourElement = storeElement.Element ("doubleXPHour");
			if (doubleXPHourElement != null) {
				var newItem = new StoreItemInfo (doubleXPHourElement, "boost_doublexp_hour");
				items.Add(newItem);
				newItem=null;
				doubleXPHourElement = null;
			}
			
			var doubleXPDayElement = storeElement.Element ("doubleXPDay");
			if (doubleXPDayElement != null) {
				var newItem = new StoreItemInfo (doubleXPDayElement, "boost_doublexp_day");
				items.Add(newItem);
				newItem=null;
				doubleXPDayElement = null;
			}
			
			var fcbLikeElement = storeElement.Element("fcbLike");
			if (fcbLikeElement != null) {
				// fcbLike is never added to items, so GetItemByID cannot return it.
				fcbLike = new StoreItemInfo (fcbLikeElement);
				fcbLikeElement = null;
			}
			
			
			var actualGame = storeElement.Element("coeffs");
			// The table is cleared even when no coeffs element exists. num defaults to 0 and cf to
			// 1, and a repeated num makes Dictionary.Add throw.
			levelCoeffs.Clear ();
			if (actualGame != null) {
				var subElems=actualGame.Elements("lvl");
				foreach( XElement item in subElems ) {
					var k = item.IntAttribute("num", 0);
					var v = item.FloatAttribute("cf", 1);
					levelCoeffs.Add(k,v);
				}
				actualGame=null;
			}

		}

		public bool SpecialOfferPurchased()
		{
			// Reads a stored flag keyed purch_ plus the special offer id, defaulting to false.
			return Utils.GetBoolPref("purch_" + (string)specialOfferId,false);
		}
		
		/// <summary>
		/// With randomWanted false, it returns the fixed special pack, or null once IsPurchased
		/// reports it bought. With true, it returns an entry from the random pool without any
		/// purchase check.
		/// </summary>
		public StoreItemInfo SpecialOfferWanted(bool randomWanted) {
			StoreItemInfo specialPack = null;
			if (!randomWanted) {
				specialPack=GetItemByID(specialOfferId);
				if(specialPack.IsPurchased()){
					specialPack=null;
				}
			}else {
				specialPack=specials.RandomValue();
			}
			return specialPack;
		}
		
		/// <summary>
		/// Linear scan in insertion order: the first equal itemId wins, and null comes back when
		/// none matches.
		/// </summary>
		public StoreItemInfo GetItemByID(string id ){
			StoreItemInfo item = null;
			
			foreach (StoreItemInfo r in items) {
				if (r.itemId == id) {
					item = r;
					break;
				}
			}
			
			return item;
		}

		// ReSharper disable once InconsistentNaming
		public long GetItemTotalValue(string itemId,float cf) {
			StoreItemInfo item=GetItemByID(itemId);
			return item.Total(cf);
		}
		
		public float GetActualLevelCoefficient() {
			return GetLevelCoefficient ((int)CSingleton<GameManager>.Instance.ActualLevel);
		}
		
		public  float  GetLevelCoefficient( int lvl ) {
			
			float cf = 1f;
			// Level 0 returns 1 without querying the game manager.
			if (lvl == 0) {
				return cf;
			}
			
			// The int cast drops the fraction of the max bet before the float division. A max bet
			// of 750 gives 2.5, and 150 gives 0.5, which the clamp below raises to 1.
			cf = (int)CSingleton<GameManager>.Instance.GetOldMaxBetForLevel(lvl)/ 300f;
			
			if (cf < 1f) {
				cf = 1f;
			}
			
			return  cf;
		}
	}
}
