using UnityEngine;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

public class SoomlaIAPManager : Manager
{
	// == Public Methods

	public delegate void OnRestorePurchaseStarted();
	public delegate void OnRestorePurchaseSuccess(List<ProductID> restoredItems);
	public delegate void OnRestorePurchaseFailed();

	public delegate void OnPurchaseStarted(ProductID item);
	public delegate void OnPurchaseSuccess(ProductID item);
	public delegate void OnPurchaseCancelled();
	public delegate void OnPurchaseFailed();

	[HideInInspector]
	private OnRestorePurchaseStarted   m_onRestoreStarted   = null;
	[HideInInspector]
	private OnRestorePurchaseSuccess   m_onRestoreSuccess   = null;
	[HideInInspector]
	private OnRestorePurchaseFailed    m_onRestoreFailed    = null;

	[HideInInspector]
	private OnPurchaseStarted          m_onPurchaseStarted    = null;
	[HideInInspector]
	private OnPurchaseSuccess          m_onPurchaseSuccess    = null;
	[HideInInspector]
	private OnPurchaseCancelled        m_onPurchaseCancelled  = null;
	[HideInInspector]
	private OnPurchaseFailed           m_onPurchaseFailed     = null;
	[HideInInspector]
	private OnPurchaseSuccess          m_onPurchaseRestore    = null;
	[HideInInspector]
	private OnPurchaseFailed           m_onPurchaseRestricted = null;

	private bool m_isBillingSupported = true;
	
	private const string ACCOUNT_KEY = "theme";

	/// <summary>
	/// Instantiate.
	///
	/// NOTE: Any variables you will give to the class should be initialized in Initialize
	/// function ABOVE the _InitializeStore()'s invoking.
	/// </summary>
	protected override void _Initialize(params object[] param)
	{
		s_instance = this;

		_InitializeStore();
	}

	protected override bool _HasInitialized()
	{
		return true;
	}

	protected override void _Dispose()
	{
		s_instance = null;
	}
	
	/// <summary>
	/// SOOMLA
	/// Here we initialize the SOOMLA store.
	/// 
	/// This function also prepares all the event listeners for Store events.
	/// </summary>
	private void _InitializeStore()
	{
		GameObject coreEventsObj = new GameObject("CoreEvents");
		coreEventsObj.AddComponent<CoreEvents>();
		
		GameObject storeEventsObj = new GameObject("StoreEvents");
		storeEventsObj.AddComponent<StoreEvents>();
		
		StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitializedListener;
		StoreEvents.OnMarketPurchase += OnMarketPurchaseListener;
		StoreEvents.OnItemPurchased += OnItemPurchasedListener;
		StoreEvents.OnMarketRefund += OnMarketRefundListener;
		StoreEvents.OnGoodEquipped += OnGoodEquippedListener;
		StoreEvents.OnGoodUnEquipped += OnGoodUnequippedListener;
		StoreEvents.OnGoodUpgrade += OnGoodUpgradeListener;
		StoreEvents.OnBillingSupported += OnBillingSupportedListener;
		StoreEvents.OnBillingNotSupported += OnBillingNotSupportedListener;
		StoreEvents.OnMarketPurchaseStarted += OnMarketPurchaseStartedListener;
		StoreEvents.OnItemPurchaseStarted += OnItemPurchaseStartedListener;
		StoreEvents.OnCurrencyBalanceChanged += OnCurrencyBalanceChangedListener;
		StoreEvents.OnGoodBalanceChanged += OnGoodBalanceChangedListener;
		StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelledListener;
		StoreEvents.OnUnexpectedStoreError += OnUnexpectedStoreErrorListener;
		StoreEvents.OnRestoreTransactionsStarted += OnRestoreTransactionsStartedListener;
		StoreEvents.OnRestoreTransactionsFinished += OnRestoreTransactionsFinishedListener;

		SoomlaStore.Initialize(new SoomlaStoreAssets());
	}

	/*
	 * Starts up the Android Service element.
	 */
	public void StartStoreService()
	{
		SoomlaStore.StartIabServiceInBg();
		SoomlaUtils.LogDebug("SOOMLA LocalStoreEventHandler", "StartStoreService called!");
	}

	/*
	 * Shuts down the Android Service element.
	 */
	public void EndStoreService()
	{
		SoomlaStore.StopIabServiceInBg();
		SoomlaUtils.LogDebug("SOOMLA LocalStoreEventHandler", "EndStoreService called!");
	}
	
	/// <summary>
	/// SOOMLA
	/// Listens to SOOMLA initial startup.
	/// </summary>
	public void OnSoomlaStoreInitializedListener()
	{
	}

	/// <summary>
	/// SOOMLA
	/// Listens to attempting to purchase a lifetime item (non-consumable and consumable).
	/// </summary>
	/// <param name='pvi'>
	/// The purchased (attempted) item.
	/// </param>
	/// <param name='payload'>
	/// The validation payload, currently used only in Android.
	/// </param>
	public void OnMarketPurchaseListener(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		if(pvi != null)
		{
			if(m_onPurchaseSuccess != null)
			{
				m_onPurchaseSuccess(GetProductID(pvi.ItemId));
			}
		}
		else
		{
			if(m_onPurchaseFailed != null)
			{
				m_onPurchaseFailed();
			}
		}
	}

	/// <summary>
	/// SOOMLA
	/// Listens to an item being purchased. Currently unused.
	/// </summary>
	/// <param name='pvi'>
	/// The purchased (attempted) item.
	/// </param>
	/// <param name='payload'>
	/// The validation/purchase payload.
	/// </param>
	public void OnItemPurchasedListener(PurchasableVirtualItem pvi, string payload)
	{
	}
	
	/// <summary>
	/// SOOMLA
	/// Listens to a market refund. Currently unused.
	/// </summary>
	/// <param name='pvi'>
	/// The attempted purchased item.
	/// </param>
	public void OnMarketRefundListener(PurchasableVirtualItem pvi) 
	{
	}
	
	/// <summary>
	/// SOOMLA
	/// Listens to a good being equipped.
	/// 
	/// NOTE: Currently unused.
	/// </summary>
	/// <param name='good'>
	/// The equipped good.
	/// </param>
	public void OnGoodEquippedListener(EquippableVG good) 
	{
	}
	
	/// <summary>
	/// SOOMLA
	/// Listens to a good being unequipped. Currently unused.
	/// </summary>
	/// <param name='good'>
	/// The unequipped good.
	/// </param>
	public void OnGoodUnequippedListener(EquippableVG good) 
	{
	}
	
	/// <summary>
	/// SOOMLA
	/// Kept unused.
	/// </summary>
	/// <param name='good'>
	/// Good.
	/// </param>
	/// <param name='currentUpgrade'>
	/// Current upgrade.
	/// </param>
	public void OnGoodUpgradeListener(VirtualGood good, UpgradeVG currentUpgrade) 
	{
	}
	
	/// <summary>
	/// Triggers when store should showthe fact that IAP services are enabled and running.
	/// </summary>
	public void OnBillingSupportedListener() 
	{
		m_isBillingSupported = true;
	}
	
	/// <summary>
	/// Triggers when store should show the fact that IAP services are not accessible.
	/// </summary>
	public void OnBillingNotSupportedListener() 
	{
		m_isBillingSupported = false;
	}

	/// <summary>
	/// SOOMLA
	/// Fires up when a purchasing of a certain cached or non-cached item has been initiated.
	/// Currently unused.
	/// </summary>
	/// <param name='pvi'>
	/// The purchased (attempted) item.
	/// </param>
	public void OnMarketPurchaseStartedListener(PurchasableVirtualItem pvi)
	{
	}

	/// <summary>
	/// [Not used anymore]
	/// Listens to an item purchase being started.
	/// </summary>
	/// <param name="pvi">
	/// The purchased (attempted) item.
	/// </param>
	public void OnItemPurchaseStartedListener(PurchasableVirtualItem pvi)
	{
	}

	/// <summary>
	/// SOOMLA
	/// Is triggered when transaction payment has been cancelled.
	/// </summary>
	/// <param name='pvi'>
	/// The purchased (attempted) item.
	/// </param>
	public void OnMarketPurchaseCancelledListener(PurchasableVirtualItem pvi) 
	{
		if(m_onPurchaseCancelled != null)
		{
			m_onPurchaseCancelled();
		}
	}

	/// <summary>
	/// SOOMLA
	/// Listens to unexpected store errors. Currently unused.
	/// </summary>
	/// <param name='error'>
	/// Error code.
	/// </param>
	public void OnUnexpectedStoreErrorListener(int error) 
	{
	}

	/// <summary>
	/// This function is kept unused.
	/// </summary>
	/// <param name='virtualCurrency'>
	/// Virtual currency.
	/// </param>
	/// <param name='balance'>
	/// Balance.
	/// </param>
	/// <param name='amountAdded'>
	/// Amount added.
	/// </param>
	public void OnCurrencyBalanceChangedListener(VirtualCurrency virtualCurrency, int balance, int amountAdded) 
	{
	}

	/// <summary>
	/// This function is kept unused.
	/// </summary>
	/// <param name='good'>
	/// Good.
	/// </param>
	/// <param name='balance'>
	/// Balance.
	/// </param>
	/// <param name='amountAdded'>
	/// Amount added.
	/// </param>
	public void OnGoodBalanceChangedListener(VirtualGood good, int balance, int amountAdded) 
	{
	}

	public void OnRestoreTransactionsStartedListener()
	{
	}
	
	public void OnRestoreTransactionsFinishedListener(bool success)
	{
		if(success)
		{
			List<ProductID> items = new List<ProductID>();
			for(int i = 0; i < (int)ProductID.Size; ++i)
			{
				ProductID id = (ProductID)i;
				if(StoreInventory.GetItemBalance(GetPurchaseID(id)) > 0)
				{
					items.Add(id);
				}
			}

			if(m_onRestoreSuccess != null)
			{
				m_onRestoreSuccess(items);
			}
		}
		else
		{
			if(m_onRestoreFailed != null)
			{
				m_onRestoreFailed();
			}
			else if(m_onPurchaseRestricted != null)
			{
				m_onPurchaseRestricted();
			}
		}
	}
	
	public bool IsBillingSupported
	{
		get
		{
			return m_isBillingSupported;
		}
	}
	
	public void PurchaseItem(ProductID id, OnPurchaseStarted onStarted, OnPurchaseSuccess onSuccess, OnPurchaseCancelled onCancelled, OnPurchaseFailed onFailed, OnPurchaseSuccess onRestore, OnPurchaseFailed onRestricted)
	{
		m_onPurchaseStarted    = onStarted;
		m_onPurchaseSuccess    = onSuccess;
		m_onPurchaseCancelled  = onCancelled;
		m_onPurchaseFailed     = onFailed;
		m_onPurchaseRestore    = onRestore;
		m_onPurchaseRestricted = onRestricted;

		// Setup callback
		m_onRestoreSuccess = delegate(List<ProductID> restoredIDs)
		{
			if(restoredIDs == null)
				return;

			if(restoredIDs.Contains(id))
			{
				if(m_onPurchaseRestore != null)
				{
					m_onPurchaseRestore(id);
				}
			}
			else
			{
				StoreInventory.BuyItem( GetPurchaseID( id ) );
			}
		};

		if(m_onPurchaseStarted != null)
		{
			m_onPurchaseStarted(id);
		}

		// Has transactions already been restored?
		if(SoomlaStore.TransactionsAlreadyRestored())
		{
			if(StoreInventory.GetItemBalance( GetPurchaseID( id )) > 0)
			{
				if(m_onPurchaseRestore != null)
				{
					m_onPurchaseRestore(id);
				}
			}
			else
			{
				StoreInventory.BuyItem( GetPurchaseID( id ) );
			}
		}
		else
		{
			SoomlaStore.RestoreTransactions();
		}
	}

	public void RestorePurchases(OnRestorePurchaseStarted onStarted, OnRestorePurchaseSuccess onSuccess, OnRestorePurchaseFailed onFailed, OnPurchaseFailed onRestricted)
	{
		m_onRestoreStarted     = onStarted;
		m_onRestoreSuccess     = onSuccess;
		m_onRestoreFailed      = onFailed;
		m_onPurchaseRestricted = onRestricted;

		m_onRestoreStarted();

		// Execute restore
		if(!SoomlaStore.TransactionsAlreadyRestored())
		{
			SoomlaStore.RestoreTransactions();
		}
		else
		{
			SoomlaStore.RefreshInventory();
		}
	}

	public bool IsTransactionsRestored
	{
		get
		{
			return SoomlaStore.TransactionsAlreadyRestored();
		}
	}

	public string GetItemPrice(ProductID id)
	{
		string price = string.Empty;

		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			PurchasableVirtualItem pvi = StoreInfo.GetPurchasableItemWithProductId(GetPurchaseID(id));

			if(pvi != null)
			{
				MarketItem marketItem = ((PurchaseWithMarket)pvi.PurchaseType).MarketItem;
				
				if(marketItem != null)
				{
					price = marketItem.MarketPriceAndCurrency;
				}
			}
		}
		if(price == string.Empty)
		{
			price = "$" + GetPrice(id);
		}

		return price;
	}

	public static float GetPrice(ProductID id)
	{
		switch(id)
		{
		case ProductID.FewGems:
			return 0.99f;
		case ProductID.LotsOfGems:
			return 2.99f;
		default:
			return 1.99f;
		}
	}
	public static string GetPurchaseID(ProductID id)
	{
		switch(id)
		{
		case ProductID.FewGems:
			return "noticemesenpai.fewgems";
		case ProductID.LotsOfGems:
			return "noticemesenpai.lotsofgems";
		default:
			return string.Empty;
		}
	}
	public static ProductID GetProductID(string purchaseID)
	{
		ProductID id = ProductID.Size;

		if(purchaseID == "noticemesenpai.fewgems")
		{
			id = ProductID.FewGems;
		}
		else if(purchaseID == "noticemesenpai.lotsofgems")
		{
			id = ProductID.LotsOfGems;
		}
		
		return id;
	}

	public static SoomlaIAPManager Instance
	{
		get
		{
			return s_instance;
		}
	}
	
	private static SoomlaIAPManager s_instance = null;
}
