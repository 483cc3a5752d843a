/*
 * Each test starts a returning player's game, rewrites the saved DATE_TIME stamp back by a chosen
 * span, and starts the game again on the same folder. It then checks what that restart played: the
 * coffee volume, senpai states, sales, gems and popup text. _OpenCafe must run before
 * _ComeBackAfter, because the second helper reuses the folder the first returns. A later restart
 * in a test loads what the earlier ones saved, which is how the tests check that state is kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.Security;
using Xunit;

/// <summary>The café plays the time away from the saved time stamp; its sales and state are kept.</summary>
public class CafeTests
{
    private const int BASIC_BEANS_VOLUME = 300;     // 50 drunk each loop

    /// <summary>Basic beans equipped in full, and the favourite items of Shiro (9) and Mizushima (0) placed.</summary>
    private static string _OpenCafe()
    {
        string folder = FrameworkTests.StartReturningPlayer();
        Cafe cafe = GameManager.Instance.GetCafe;
        cafe.SetCoffee(cafe.CoffeeList[0], 0);
        cafe.SetItemInArea(0, cafe.ItemList[9]);
        cafe.SetItemInArea(1, cafe.ItemList[0]);
        return folder;
    }

    /// <summary>Starts again on the folder as if the player was away so long since the last time stamp.</summary>
    private static Cafe _ComeBackAfter(string folder, TimeSpan away)
    {
        // The stamp is now minus the span, written in the invariant culture, so a negative span
        // puts it in the future.
        DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME,
            (DateTime.Now - away).ToString(CultureInfo.InvariantCulture));
        Game.Start(folder);
        return GameManager.Instance.GetCafe;
    }

    private static Character _Senpai(int index)
    {
        return CharacterManager.Instance.GetCharacterFromIndex(index);
    }

    private static int _Get(DataManager.DataID id)
    {
        // Get returns an object; the first cast unboxes the SecureInt, and the second converts it
        // explicitly to int.
        return (int)(SecureInt)DataManager.Instance.Get(id);
    }

    [Fact]
    public void TimeAwayIsPlayedOneLoopPerFiveMinutes()
    {
        string folder = _OpenCafe();

        Cafe cafe = _ComeBackAfter(folder, TimeSpan.FromMinutes(4));
        Assert.Equal(BASIC_BEANS_VOLUME, cafe.CoffeeSet[0].GetVolume(0));
        Assert.All(CharacterManager.Instance.CharacterList, c => Assert.Equal(Character.State.ToVisit, c.CurrentState));

        // Five minutes makes exactly one loop, so the beans drop once by 50, from 300 to 250. Four
        // minutes made none.
        cafe = _ComeBackAfter(folder, TimeSpan.FromMinutes(5));
        Assert.Equal(BASIC_BEANS_VOLUME - 50, cafe.CoffeeSet[0].GetVolume(0));
        // Only areas with a senpai seated (index not -1) are checked, and each must hold an item
        // that senpai prefers.
        Area[] seated = cafe.CurrentAreaArray.Where(a => a.CharacterIndexInArea != -1).ToArray();
        Assert.NotEmpty(seated);
        Assert.All(seated, a =>
        {
            Assert.Equal(Character.State.Inside, _Senpai(a.CharacterIndexInArea).CurrentState);
            Assert.Contains(a.ItemInArea, _Senpai(a.CharacterIndexInArea).ItemPreferences);
        });
    }

    [Fact]
    public void SenpaiDrinkTheCoffeeAndLeaveSalesThatSurviveARestart()
    {
        string folder = _OpenCafe();
        // Ten hours is 600 / 5 = 120 loops, far more than the 300 / 50 = 6 loops the beans last,
        // so they run out.
        Cafe cafe = _ComeBackAfter(folder, TimeSpan.FromHours(10));

        Assert.Equal(0, cafe.CoffeeSet[0].GetVolume(0));
        Assert.NotEmpty(cafe.SalesListArea);
        Assert.All(cafe.SalesListArea, sale => Assert.Contains(sale.ItemInArea, _Senpai(sale.CharacterIndexInArea).ItemPreferences));
        int[] visits = CharacterManager.Instance.CharacterList.Select(c => c.VisitCount).ToArray();
        // This allows more visits than sales, but never fewer.
        Assert.True(visits.Sum() >= cafe.SalesListArea.Count);
        string sales = string.Join(",", cafe.SalesListArea.Select(s => s.CharacterIndexInArea + ":" + s.CoinsInArea + ":" + s.GemsInArea));

        // A zero span plays no loop, so every value checked after this restart comes from what was
        // saved.
        cafe = _ComeBackAfter(folder, TimeSpan.Zero);
        Assert.Equal(sales, string.Join(",", cafe.SalesListArea.Select(s => s.CharacterIndexInArea + ":" + s.CoinsInArea + ":" + s.GemsInArea)));
        Assert.Equal(visits, CharacterManager.Instance.CharacterList.Select(c => c.VisitCount).ToArray());
        Assert.Equal(new int[] { 9, 0 }, new[] { cafe.CurrentAreaArray[0].ItemInArea.ItemIndex, cafe.CurrentAreaArray[1].ItemInArea.ItemIndex });
        Assert.Equal(0, cafe.CoffeeSet[0].CoffeeIndex);
    }

    [Fact]
    public void CollectedSalesBecomeGemsThatAreSaved()
    {
        string folder = FrameworkTests.StartReturningPlayer();
        Area sale = new Area();                  // a sale that pays gems
        sale.CharacterIndexInArea = 0;
        sale.ItemInArea = GameManager.Instance.GetCafe.ItemList[9];
        sale.GemsInArea = 3;
        // The sale goes straight into the saved area log, and the restart loads it into
        // SalesListArea.
        DataManager.Instance.SaveAreaLog(new List<Area> { sale });
        Cafe cafe = _ComeBackAfter(folder, TimeSpan.Zero);
        // The expected total is read before collecting: the current gems plus the sale's 3.
        int gems = _Get(DataManager.DataID.Gems) + 3;

        cafe.CollectSales();
        Assert.Equal(gems, _Get(DataManager.DataID.Gems));

        // A further restart shows the collected gems were saved, not only held in memory.
        _ComeBackAfter(folder, TimeSpan.Zero);
        Assert.Equal(gems, _Get(DataManager.DataID.Gems));
    }

    [Fact]
    public void AClockSetBackPlaysNothingAndSaysUntilWhen()
    {
        string folder = _OpenCafe();
        DateTime later = DateTime.Now.AddHours(10);
        // DateTime.Now - later is about minus ten hours, so the saved stamp lies ten hours ahead.
        Cafe cafe = _ComeBackAfter(folder, DateTime.Now - later);

        Assert.Equal(BASIC_BEANS_VOLUME, cafe.CoffeeSet[0].GetVolume(0));
        Assert.Empty(cafe.SalesListArea);
        Assert.All(CharacterManager.Instance.CharacterList, c => Assert.Equal(Character.State.ToVisit, c.CurrentState));
        Assert.True(DataManager.Instance.IsTimeNegative());
        Assert.Equal("Error", Game.Text("popup/title"));
        Assert.EndsWith(DataManager.Instance.GetRecordedTime().ToString(), Game.Text("popup/text"));
    }
}
