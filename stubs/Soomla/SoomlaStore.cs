// Stands in for the Soomla Store SDK (billing): SoomlaStore, StoreEvents, StoreInventory, StoreInfo, SoomlaUtils,
// CoreEvents, IStoreAssets and the economy's item classes. There is no market: a purchase answers unpaid and
// ends in OnMarketPurchaseCancelled, nothing given; restoring finds nothing. Events arrive as the market's
// answers would, on the StoreEvents object's next Update. Only a test may make a purchase paid, by calling
// SoomlaStore.PayNextPurchase(): the next market purchase then goes through and its pack's currency is given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla
{
	public class CoreEvents : MonoBehaviour
	{
	}

	public static class SoomlaUtils
	{
		public static void LogDebug(string tag, string message)
		{
			Debug.Log(tag + ": " + message);
		}
	}
}

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		VirtualCurrency[] GetCurrencies();
		VirtualCurrencyPack[] GetCurrencyPacks();
	}

	public class VirtualItem
	{
		public string Name;
		public string Description;
		public string ItemId;
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;

		public VirtualCategory(string name, List<string> goodItemIds)
		{
			Name = name;
			GoodItemIds = goodItemIds;
		}
	}

	public abstract class PurchaseType
	{
	}

	public class MarketItem
	{
		public string ProductId;
		public double Price;
		// Filled by the market's answer; there is no market here.
		public string MarketPriceAndCurrency = string.Empty;
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem { ProductId = productId, Price = price };
		}
	}

	public class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
			PurchaseType = purchaseType;
		}
	}

	public class VirtualGood : PurchasableVirtualItem
	{
	}

	public class EquippableVG : VirtualGood
	{
	}

	public class UpgradeVG : VirtualGood
	{
	}

	public class StoreEvents : MonoBehaviour
	{
		private static readonly Queue<Action> s_pending = new Queue<Action>();

		public static Action OnSoomlaStoreInitialized = delegate { };
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketRefund = delegate { };
		public static Action<EquippableVG> OnGoodEquipped = delegate { };
		public static Action<EquippableVG> OnGoodUnEquipped = delegate { };
		public static Action<VirtualGood, UpgradeVG> OnGoodUpgrade = delegate { };
		public static Action OnBillingSupported = delegate { };
		public static Action OnBillingNotSupported = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted = delegate { };
		public static Action<PurchasableVirtualItem> OnItemPurchaseStarted = delegate { };
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate { };
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
		public static Action<int> OnUnexpectedStoreError = delegate { };
		public static Action OnRestoreTransactionsStarted = delegate { };
		public static Action<bool> OnRestoreTransactionsFinished = delegate { };

		internal static void _Post(Action storeEvent)
		{
			s_pending.Enqueue(storeEvent);
		}

		// Only what was posted before this frame: answers to these answers come a frame later.
		private void Update()
		{
			for (int i = s_pending.Count; i > 0; i--)
				s_pending.Dequeue()();
		}
	}

	public static class SoomlaStore
	{
		private static bool s_transactionsRestored = false;
		internal static bool s_payNextPurchase = false;

		// Test hook: the next market purchase is paid. Nothing in the game or the example calls it.
		public static void PayNextPurchase()
		{
			s_payNextPurchase = true;
		}

		public static void Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.s_assets = storeAssets;
			StoreEvents._Post(() => StoreEvents.OnSoomlaStoreInitialized());
		}

		/// <summary>
		/// Empty, as is StopIabServiceInBg: there is no billing service to bind or release.
		/// Soomla's starts or stops the market's in-app billing service in the background.
		/// </summary>
		public static void StartIabServiceInBg()
		{
		}

		public static void StopIabServiceInBg()
		{
		}

		public static bool TransactionsAlreadyRestored()
		{
			return s_transactionsRestored;
		}

		public static void RestoreTransactions()
		{
			StoreEvents._Post(() => StoreEvents.OnRestoreTransactionsStarted());
			StoreEvents._Post(() =>
			{
				s_transactionsRestored = true;
				StoreEvents.OnRestoreTransactionsFinished(true);
			});
		}

		public static void RefreshInventory()
		{
			RestoreTransactions();
		}
	}

	public static class StoreInfo
	{
		internal static IStoreAssets s_assets;

		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			// Only currency packs are searched, and each is taken as bought with the market.
			// Soomla's lookup covers every purchasable item, goods included.
			foreach (VirtualCurrencyPack pack in s_assets.GetCurrencyPacks())
				if (((PurchaseWithMarket)pack.PurchaseType).MarketItem.ProductId == productId)
					return pack;
			return null;
		}
	}

	// Balances are kept in memory.
	public static class StoreInventory
	{
		private static readonly Dictionary<string, int> s_balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId)
		{
			int balance;
			// An id never credited gives 0, with no check that the item exists, where Soomla
			// throws VirtualItemNotFoundException for an unknown id.
			s_balances.TryGetValue(itemId, out balance);
			return balance;
		}

		public static void BuyItem(string itemId)
		{
			// Only currency packs are looked up, so a good's id or an unknown id leaves pack null
			// and the events are still posted. Soomla's BuyItem buys goods too and throws
			// VirtualItemNotFoundException for an unknown id.
			VirtualCurrencyPack pack = Array.Find(StoreInfo.s_assets.GetCurrencyPacks(), p => p.ItemId == itemId);
			StoreEvents._Post(() => StoreEvents.OnMarketPurchaseStarted(pack));
			if (!SoomlaStore.s_payNextPurchase)
			{
				StoreEvents._Post(() => StoreEvents.OnMarketPurchaseCancelled(pack));
				return;
			}

			SoomlaStore.s_payNextPurchase = false;
			StoreEvents._Post(() =>
			{
				StoreEvents.OnMarketPurchase(pack, string.Empty, new Dictionary<string, string>());
				s_balances[pack.CurrencyItemId] = GetItemBalance(pack.CurrencyItemId) + pack.CurrencyAmount;
				StoreEvents.OnCurrencyBalanceChanged(Array.Find(StoreInfo.s_assets.GetCurrencies(), c => c.ItemId == pack.CurrencyItemId), s_balances[pack.CurrencyItemId], pack.CurrencyAmount);
				StoreEvents.OnItemPurchased(pack, string.Empty);
			});
		}
	}
}
