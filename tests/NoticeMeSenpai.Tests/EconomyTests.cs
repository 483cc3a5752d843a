/*
 * Plays the café by tapping named objects and checks the results through on-screen TextMesh texts,
 * sprite names and DataManager values. _PlayTutorial runs a new player's tutorial once and keeps
 * that save folder in s_tutorialDone. Every other test copies that folder to a fresh one and
 * starts there, so each test begins from the same save without changing it. Many tests then
 * restart on Application.persistentDataPath, which is the copy, to check that the save holds the
 * change. The coin and gem figures follow from the tutorial's end state of 750 coins and 30 gems.
 */
using System.IO;
using PRIRORA.Security;
using UnityEngine;
using Xunit;

/// <summary>The café's economy: the tutorial, shop, inventory, coffee, themes, sales and the ad offer.</summary>
public class EconomyTests
{
    /// <summary>
    /// Whichever test runs first fills this: the tutorial test or _StartAfterTutorial. It is static
    /// because xUnit creates a new class instance for every test, and the folder must outlive each
    /// instance.
    /// </summary>
    private static string s_tutorialDone;

    #region Helpers
    /// <summary>
    /// Converts the stored SecureInt to int; a stored value of another type throws
    /// InvalidCastException.
    /// </summary>
    private static int Coins { get { return (SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins); } }
    private static int Gems { get { return (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems); } }

    private static string _ItemSprite(string area)
    {
        Sprite sprite = Game.Find(area + "/item").GetComponent<SpriteRenderer>().sprite;
        // A null result means the area shows no item.
        return sprite == null ? null : sprite.name;
    }

    /// <summary>
    /// The first tap selects a tile, and the second tap on the same tile opens its popup. Only the
    /// second tap waits the given number of frames.
    /// </summary>
    private static void _TapTwice(string pathEnd, int frames = 30)
    {
        Game.Tap(pathEnd);
        Game.Tap(pathEnd, frames);
    }

    private static void _Type(string text)
    {
        // Focuses the input field, types through the on-screen keyboard, and confirms with the ok
        // button.
        Game.Tap("input root/input", 5);
        TouchScreenKeyboard.Type(text);
        Game.Tap("ok button", 60);
    }

    /// <summary>A new player's tutorial, tap by tap as the player's script plays it, to the hub.</summary>
    private static string _PlayTutorial()
    {
        // The taps follow the tutorial's popups in order. The shop step buys the tea set (decor
        // page two, tile 8), the inventory step places it on BG1/large1, and the coffee step fills
        // coffee1.
        string folder = Game.Start();
        Game.Tap("ok button", 30);
        Game.Tap("menu button", 30);
        Game.Tap("shop button", 60);
        Game.Tap("ok button", 30);
        Game.Tap("decor tab", 30);
        Game.Tap("right arrow", 30);
        _TapTwice("photo root/8");
        Game.Tap("Popup/buy button", 30);
        Game.Tap("ok button", 30);
        Game.Tap("UPPER_LEFT/back button", 60);
        Game.Tap("inventory button", 60);
        Game.Tap("ok button", 30);
        Game.Tap("decor tab", 30);
        _TapTwice("photo root/0", 60);
        Game.Tap("ok button", 30);
        Game.Tap("BG1/large1", 90);
        Game.Tap("ok button", 30);
        Game.Tap("coffee tab", 30);
        _TapTwice("photo root/2", 60);
        Game.Tap("BG1/coffee1", 60);
        Assert.Equal("Waiting Game", Game.Text("popup/title"));

        // The waiting step is passed by pausing and resuming the app. After the resume, 120 frames
        // must bring up the Congratulations popup.
        PlayerLoop.Pause();
        Game.Frames(10);
        PlayerLoop.Resume();
        Game.Frames(120);
        Assert.Equal("Congratulations!", Game.Text("popup/title"));
        Game.Tap("ok button", 60);
        Game.Tap("ok button", 60); // the coffee starter pack
        _Type("Hana");
        // The second typed entry is the café name, which the tutorial test reads back after a
        // restart.
        _Type("Senpai");
        Game.Tap("ok button", 60);
        return folder;
    }

    /// <summary>A copy of a save whose tutorial is done, started: the hub, as after a restart.</summary>
    private static void _StartAfterTutorial()
    {
        if (s_tutorialDone == null)
            s_tutorialDone = _PlayTutorial();
        // Every file is copied so the shared save is never changed. Game.Start points
        // persistentDataPath at the copy, and the tests' later restarts use that path.
        string folder = Game.NewFolder();
        foreach (string file in Directory.GetFiles(s_tutorialDone))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        Game.Start(folder);
    }

    private static void _OpenAdOffer()
    {
        Game.Tap("menu button", 30);
        // Tries at most 30 times. If the offer never shows, the tap below fails because Game.Find
        // finds no match.
        for (int i = 0; i < 30 && !Game.Exists("LOWER_RIGHT/ad button"); ++i)
        {
            Game.Tap("menu popup/UPPER_LEFT/back button", 30); // the offer shows on one opening in two
            Game.Tap("menu button", 30);
        }
        Game.Tap("LOWER_RIGHT/ad button", 30);
        Game.Tap("LOWER_RIGHT/ad button", 60);
    }
    #endregion

    #region Jobs
    [Fact]
    public void TutorialLeadsThroughShopAndInventoryAndEndsSavedAfterTheRestart()
    {
        string folder = _PlayTutorial();
        s_tutorialDone = s_tutorialDone ?? folder;

        // Restarting on the finished tutorial's folder shows what the save kept. The 750 on screen
        // is what the tutorial left of the new player's 1000 coins.
        Game.Start(folder);
        Assert.IsType<GameScene>(Game.Current);
        Assert.True((bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial));
        Assert.Equal("750", Game.Text("GameRoot/LOWER_LEFT/coin/text"));
        Assert.Equal("teaset_cute", _ItemSprite("BG1/large1"));
        Assert.Equal("Senpai", DataManager.Instance.Get(DataManager.DataID.CafeName));
    }

    [Fact]
    public void ShopBuysCoffeeWithCoinsAndWithGemsAndTheSaveKeepsThem()
    {
        _StartAfterTutorial();
        Game.Tap("menu button", 30);
        Game.Tap("shop button", 60);
        // 750 coins minus 100 leaves the 650 checked below.
        _TapTwice("photo root/3"); // Premium Beans, 100 coins
        Game.Tap("Popup/buy button", 60);
        _TapTwice("photo root/6"); // Golden Beans, 10 gems
        // Raising the quantity to 2 doubles the price to 20 gems, so 30 gems drop to 10.
        Game.Tap("bar/right button");
        Assert.Equal("20", Game.Text("Popup/buy button/text"));
        Game.Tap("Popup/buy button", 60);
        Assert.Equal("650", Game.Text("Shop Root/LOWER_LEFT/coin/text"));
        Assert.Equal("10", Game.Text("Shop Root/LOWER_LEFT/gem/text"));

        Game.Tap("decor tab", 30);
        Game.Tap("right arrow", 30);
        // The tea set, already owned, is still listed in the shop's decor page.
        Assert.Equal("Cute Tea Set", Game.Text("photo root/8/name"));

        // Restarts on the copy this test has been using, so both purchases must be read back from
        // the save.
        Game.Start(Application.persistentDataPath);
        Assert.Equal(650, Coins);
        Assert.Equal(4, GameManager.Instance.GetCafe.CoffeeList[1].Count);
        Assert.Equal(5, GameManager.Instance.GetCafe.CoffeeList[3].Count);
    }

    [Fact]
    public void InventoryEquipsCoffeeInBothSlotsAndTakesOutAnItemAcrossARestart()
    {
        _StartAfterTutorial();
        Game.Tap("menu button", 30);
        Game.Tap("inventory button", 60);
        // Premium Beans go to counter coffee1 and Gourmet Beans to coffee2; after the restart,
        // equipped slot 0 and slot 1 must hold them in that order.
        _TapTwice("photo root/3", 60); // Premium Beans
        Game.Tap("BG1/coffee1", 90);
        _TapTwice("photo root/4", 60); // Gourmet Beans
        Game.Tap("BG1/coffee2", 90);
        Game.Tap("decor tab", 30);
        _TapTwice("photo root/0"); // the Cute Tea Set, in the café
        Assert.Equal("Unequip Cute Tea Set?", Game.Text("Popup/popup/label"));
        Game.Tap("unequip button", 60);
        Game.Tap("UPPER_LEFT/back button", 60);
        // Unequipping empties BG1/large1 at once. After the restart the area must still be empty.
        Assert.Null(_ItemSprite("BG1/large1"));

        Game.Start(Application.persistentDataPath);
        Coffee[] equipped = DataManager.Instance.GetEquippedCoffeeIndex();
        Assert.Equal("Premium Beans", equipped[0].CoffeeName);
        Assert.Equal("Gourmet Beans", equipped[1].CoffeeName);
        // coffee1's sprite shows the equipped beans at full, so the hub's counter was redrawn from
        // the save.
        Assert.Equal("premium_full", Game.Find("coffee1/coffeeSet/huffer").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics.name);
        Assert.Null(_ItemSprite("BG1/large1"));
    }

    [Fact]
    public void HubsCoffeeCounterReplacesTheBeans()
    {
        _StartAfterTutorial();
        Game.Tap("BG1/coffee1", 30);
        // Tapping a counter first offers a refill of its current beans. The right arrow steps to
        // other beans and turns the offer into a replacement.
        Assert.Equal("Refill Basic Beans?", Game.Text("equip popup/popup/label"));
        Game.Tap("equip popup/right arrow");
        Assert.Equal("Replace with Premium Beans?", Game.Text("equip popup/popup/label"));
        Game.Tap("equip button", 60);

        Assert.IsType<GameScene>(Game.Current);
        Assert.Equal("premium_full", Game.Find("coffee1/coffeeSet/huffer").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics.name);
        Assert.Equal(2, GameManager.Instance.GetCafe.CoffeeList[1].Count);
    }

    [Fact]
    public void ThemeIsUnlockedBoughtAndEquippedWithGems()
    {
        _StartAfterTutorial();
        // 30 gems plus 250 gives 280. The 200-gem unlock leaves 80, and the theme bought next
        // takes all of them, so gems end at 0.
        DataManager.Instance.IncreaseGems(250);
        Game.Tap("menu button", 30);
        Game.Tap("theme button", 60);
        Game.Tap("lock popup/buy button", 60); // 200 gems: the café is upgraded and the menu closes
        Game.Tap("menu button", 30);
        Game.Tap("theme button", 60);
        _TapTwice("Theme Root/MIDDLE_CENTER/photo root/1");
        Game.Tap("Popup/buy button", 30);
        Assert.Equal(0, Gems);
        Game.Tap("Popup/buy button", 60); // "Use now!"
        // Theme 1 shows as BG2 in place of BG1.
        Assert.True(Game.Exists("BGRoot/BG2"));
        Assert.False(Game.Exists("BGRoot/BG1"));
        Assert.Equal(1, DataManager.Instance.GetEquippedTheme());
    }

    [Fact]
    public void SalesLogOfAVisitIsCollectedIntoCoins()
    {
        _StartAfterTutorial();
        Game.Tap("menu button", 30);
        Game.Tap("inventory button", 60);
        Game.Tap("decor tab", 30);
        _TapTwice("photo root/0");
        Game.Tap("unequip button", 60); // the senpai at the tea set leaves and pays
        Game.Tap("UPPER_LEFT/back button", 60);
        Game.Tap("menu popup/UPPER_LEFT/back button", 30);
        // The unequip produced a sale, so the hub's sales button is now there to open.
        Game.Tap("exclamation/sales button", 60);

        Assert.Equal("nerd head", Game.Find("Scroll Root/panel/head").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics.name);
        // Reads the visit's price from the panel, so the coins must grow by exactly that amount
        // from 750, and the sales list must then be empty.
        int paid = int.Parse(Game.Text("Scroll Root/panel/cost"));
        Game.Tap("MIDDLE_CENTER/buy button", 60);
        Assert.Equal(750 + paid, Coins);
        Assert.Empty(GameManager.Instance.GetCafe.SalesListArea);
    }

    [Fact]
    public void TheAdOfferPaysCoinsOnlyAfterTheRewardedVideo()
    {
        _StartAfterTutorial();
        _OpenAdOffer();
        Assert.Equal(" View ad for coins?", Game.Text("askPart/prompt"));
        Assert.False(Game.Exists("winPart/okButton")); // the prize shows after the video only
        // Declining the offer pays nothing, so coins stay at 750.
        Game.Tap("askPart/cancel button", 60);
        Assert.Equal(750, Coins);

        _OpenAdOffer();
        // Watching the video sets FinishedVideoAd, and only then does the ok button pay; 750 plus
        // 100 gives 850.
        Game.Tap("watchButton", 30);
        Assert.True(PRIRORA.Ads.AdManager.Instance.FinishedVideoAd);
        Game.Tap("winPart/okButton", 60);

        Assert.Equal(850, Coins);
        Assert.IsType<GameScene>(Game.Current);
    }

    [Fact]
    public void HubMenuOpensEachScreenAndComesBack()
    {
        _StartAfterTutorial();
        Game.Tap("menu button", 30);
        Game.Tap("shop button", 60);
        Assert.IsType<ShopScene>(Game.Current);
        // The shop and theme screens are left with the device back key, and the inventory screen
        // with its own back button. Each way must return to the hub with the menu still open.
        PlayerLoop.Back();
        Game.Frames(60);
        Game.Tap("inventory button", 60);
        Assert.IsType<InventoryScene>(Game.Current);
        Game.Tap("Inventory Root/UPPER_LEFT/back button", 60);
        Game.Tap("theme button", 60);
        Assert.IsType<ThemeScene>(Game.Current);
        PlayerLoop.Back();
        Game.Frames(60);

        Assert.IsType<GameScene>(Game.Current);
        Assert.True(Game.Exists("menu popup/info root/shop button"));
    }
    #endregion

    #region Rules and error paths
    [Fact]
    public void PurchasesThatCannotBePaidForAreRefused()
    {
        _StartAfterTutorial();
        Game.Tap("menu button", 30);
        Game.Tap("shop button", 60);
        // 20 gems cost 1000 coins, more than the 750 held.
        _TapTwice("photo root/1"); // 20 Gems for 1000 coins
        Assert.Equal("You don't have enough to buy 20 Gems", Game.Text("Popup/popup/label"));
        // In a not-enough popup the buy button must do nothing, and cancel closes it.
        Game.Tap("Popup/buy button", 30);
        Game.Tap("Popup/cancel button", 30);
        // Mega Magic Beans cost 40 gems, more than the 30 held.
        _TapTwice("photo root/8"); // Mega Magic Beans, 40 gems
        Assert.Equal("You don't have enough to buy Mega Magic Beans", Game.Text("Popup/popup/label"));
        Game.Tap("Popup/buy button", 30);
        Game.Tap("Popup/cancel button", 30);
        // Neither refused purchase may change coins, gems or the count of the coffee it offered.
        Assert.Equal(750, Coins);
        Assert.Equal(30, Gems);
        Assert.Equal(1, GameManager.Instance.GetCafe.CoffeeList[6].Count);

        Game.Tap("theme tab", 30);
        // With 30 gems, unlocking a theme is refused with its own message.
        Game.Tap("lock popup/buy button", 30);
        Assert.Equal("You do not have enough gems to unlock more themes.", Game.Text("popup/text"));
    }

    [Fact]
    public void GemPackIsUnpaidUnlessTheStoreIsPaid()
    {
        _StartAfterTutorial();
        Game.Tap("menu button", 30);
        Game.Tap("shop button", 60);
        // By default the store does not pay, so the purchase fails and gems stay at 30.
        Game.Tap("LOWER_RIGHT/iap button", 30);
        Game.Tap("few gems/buy button", 60);
        Assert.Equal("Failed", Game.Text("popup/title"));
        Assert.Equal(30, Gems);
        Game.Tap("ok button", 60);

        // Only the next purchase is paid, which brings 30 gems to 80.
        Soomla.Store.SoomlaStore.PayNextPurchase();
        Game.Tap("few gems/buy button", 60);
        Assert.Equal("Success", Game.Text("popup/title"));
        Assert.Equal(80, Gems);
    }

    [Fact]
    public void EquipModeKeepsLargeItemsToLargeAreasAndAFullCounterIsNotRefilled()
    {
        _StartAfterTutorial();
        Game.Tap("menu button", 30);
        Game.Tap("inventory button", 60);
        Game.Tap("decor tab", 30);
        _TapTwice("photo root/0");
        Game.Tap("unequip button", 60);
        Game.Tap("photo root/0", 60); // still selected: back in the café, in equip mode
        // BG1/small1 refuses the large tea set, so it stays empty, while BG1/large1 accepts it.
        Game.Tap("BG1/small1", 60);
        Assert.Null(_ItemSprite("BG1/small1"));
        Game.Tap("BG1/large1", 90);
        Assert.Equal("teaset_cute", _ItemSprite("BG1/large1"));
        Game.Tap("Inventory Root/UPPER_LEFT/back button", 60);
        Game.Tap("menu popup/UPPER_LEFT/back button", 30);

        // The tutorial filled coffee1, so a refill of the same beans is refused.
        Game.Tap("BG1/coffee1", 30);
        Game.Tap("equip button", 30);
        Assert.Equal("This coffee container is already full.", Game.Text("popup/text"));
    }
    #endregion
}
