// Stand-in for Soomla Store: billing that answers unpaid; only a test's own CompletePurchase pays.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		VirtualGood[] GetGoods();
	}

	public class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public PurchaseWithMarket(string productId, double price)
		{
		}
	}

	public class PurchasableVirtualItem
	{
		public string ItemId;
	}

	public class VirtualGood : PurchasableVirtualItem
	{
	}

	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
		{
			ItemId = itemId;
		}
	}

	public class VirtualCurrency
	{
	}

	public class VirtualCurrencyPack
	{
	}

	public class VirtualCategory
	{
	}

	public static class StoreEvents
	{
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<PurchasableVirtualItem> OnMarketRefund;
		public static event Action<bool> OnRestoreTransactionsFinished;
		public static event Action<int> OnUnexpectedStoreError;

		internal static void MarketPurchase(PurchasableVirtualItem item, Dictionary<string, string> extras)
		{
			if (OnMarketPurchase != null)
				OnMarketPurchase(item, string.Empty, extras);
		}
	}

	public static class SoomlaStore
	{
		internal static IStoreAssets assets;

		public static void Initialize(IStoreAssets storeAssets)
		{
			assets = storeAssets;
		}
	}

	public static class StoreInventory
	{
		// Items whose purchase flow is open: the market has not been paid.
		public static readonly List<string> Pending = new List<string>();

		public static void BuyItem(string itemId)
		{
			if (SoomlaStore.assets == null || Array.Find(SoomlaStore.assets.GetGoods(), g => g.ItemId == itemId) == null)
				throw new InvalidOperationException("unknown item " + itemId);
			Pending.Add(itemId);
		}

		// Stand-in only: the test pays the open purchase of itemId; the market reports it with the token.
		public static bool CompletePurchase(string itemId, string orderId, string token)
		{
			if (!Pending.Remove(itemId))
				return false;
			StoreEvents.MarketPurchase(new PurchasableVirtualItem { ItemId = itemId },
				new Dictionary<string, string> { { "orderId", orderId }, { "token", token } });
			return true;
		}
	}
}
