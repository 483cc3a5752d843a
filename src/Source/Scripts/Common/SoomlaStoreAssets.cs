using System.Collections.Generic;
using Soomla.Store;


/// <summary>
/// This class defines our game's economy and the Soomla params
/// that we use for In-App-Purchases
/// </summary>

// ## SOOMLA ## Define our in-game Virtual Economy documents ## SOOMLA ##
public class SoomlaStoreAssets : IStoreAssets {
	
	/**
	 * Virtual categories of goods in the game. These are categories defined in the Economy tab
	 * of the Editor.
	 *
	 * Here we initialize our :class:`SoomlaCategory` class instance with a name and a list of
	 * virtual-good item ids that identifies goods that will be assigned to this category.
     *
     * The item ids link to SoomlaIAPManager's purchasable items by
     * SoomlaIAPManager.GetPurchaseID(ProductID.[InsertFurtherItemNameAdditionHere])
	 */
	public static VirtualCategory GENERAL = new VirtualCategory 
	("General", new List<string>{
        SoomlaIAPManager.GetPurchaseID(ProductID.FewGems),
        SoomlaIAPManager.GetPurchaseID(ProductID.LotsOfGems),
    });

	/**
	 * Virtual currency is a currency that is used to pay for other things in the game (a.k.a soft-currency).
	 * This can be in-game coins or any other kind of currency you can imagine.
	 *
	 * Here we initialize our own currency. For this example we choose the generic name
	 * "Gems" and identify it with the 'prirora_gem' item id. Note that you SHOULD keep this
	 * item id unchanged througout the game, since that is the id by which SOOMLA identifies the
	 * item in the database. If you change the item id, it will be as if it was a new item and
	 * it won't be recognized.
     *
     * If ids have to be changed via Soomla for troubleshooting, please make sure the ids
     * are the same within the Soomla online database, and SoomlaIAPManager.GetPurchaseID's
     * in-app purchasable consumables etc.
	 */
    public static VirtualCurrency PRIRORA_GEM = new VirtualCurrency(
        "Gems",
        "Shiny",
        "prirora_gem"
    );

	// ## SOOMLA ## Define PacksWorth ## SOOMLA ##
	/**
	 * Packs are the way your players use to buy virtual currency with real money. For example:
	 * 1000 Magic Coins will cost $4.99, or 5000 Magic Coins for the price of $20.00. Packs are
	 * also a great way to introduce your players to using real money to buy virtual games within
	 * your game.
	 *
	 * In the following section, we will define two packs, one for 50 gems defined by the
	 * productId 'noticemesenpai.fewgems' which means that googleplay will have this as an item
	 * which means that we can buy it using this productId reference.
	 */
	public static VirtualCurrencyPack PRIRORA_CURRENCY_PACK_50 = new VirtualCurrencyPack(
		"50 Gems",                                        // name
		"Get 50 Gems.",                                   // description
		"noticemesenpai.fewgems",                         // item id
		50,                                               // number of currencies in the pack
		"prirora_gem",                                        // the currency associated with this pack
	 
		// purchase type
        new PurchaseWithMarket(
            "noticemesenpai.fewgems",
            0.99
        )
	);

	/**
	 * The second pack references the same associated currency 'prirora_gem',
	 * with its item on the market (Google Play for instance).
	 */
    public static VirtualCurrencyPack PRIRORA_CURRENCY_PACK_250 = new VirtualCurrencyPack(
        "250 Gems",
        "Get 250 Gems.",
        "noticemesenpai.lotsofgems",
        250,                                             
        "prirora_gem",                                      

        // purchase type
        new PurchaseWithMarket(
            "noticemesenpai.lotsofgems",
            2.99
        )
    );

    public int GetVersion() {
        return 3;
    }

    /**
     * Here you create a list of the currencies in your economy.
     * All the currencies that are defined in your class above need to be translated
     * into VirtualCurrency objects and packed together as an array.
     *
     * This function will be called on every boot-up of the game.
     *
     * @return the array of VirtualCurrency objects in your economy
     */
    public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[] {PRIRORA_GEM};
    }

    /**
     * Here you create a list of the virtual goods in your economy.
     * All the virtual goods that are defined in your class above need to be translated
     * into VirtualGood objects and packed together as an array.
     *
     * This function will be called on every boot-up of the game.
     *
     * @return the array of VirtualGood objects in your economy
     */
    public VirtualGood[] GetGoods()
    {
        return new VirtualGood[] {};
    }

    /**
     * Here you create a list of the currency packs in your economy.
     * All the packs that are defined in your class above need to be translated
     * into VirtualCurrencyPack objects and packed together as an array.
     *
     * This function will be called on every boot-up of the game.
     *
     * @return the array of VirtualCurrencyPack objects in your economy
     */
    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return new VirtualCurrencyPack[] {PRIRORA_CURRENCY_PACK_50, PRIRORA_CURRENCY_PACK_250};
    }

    /**
     * Here you create a list of the game categories in your economy.
     * All the categories that are defined in your class above need to be translated
     * into VirtualCategory objects and packed together as an array.
     *
     * This function will be called on every boot-up of the game.
     *
     * @return the array of VirtualCategory objects in your economy
     */
    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[] {GENERAL};
    }
}
