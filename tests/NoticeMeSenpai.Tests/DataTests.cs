/*
 * Drives the game through Game.Start on a save folder, then reads state back through DataManager,
 * DatabaseManager and direct SQL on NMS.db. A start on a new folder must create NMS.db holding a
 * new player's values. Calling Game.Start again on the same folder acts as a restart, so values
 * written before it must come back from the file. The time-stamp test moves the recorded time by
 * writing DATE_TIME directly. The upgrade test builds an older-shaped database before the first
 * start, so start-up must add the missing tables, columns and rows while keeping existing values.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using PRIRORA.Security;
using UnityEngine;
using Xunit;

/// <summary>NMS.db, DatabaseManager's start and updates, DataManager's saved values.</summary>
public class DataTests
{
    /// <summary>
    /// Coins are stored as a SecureInt, so the stored object is first unboxed to SecureInt and then
    /// converted to int; an object of any other type throws InvalidCastException here.
    /// </summary>
    private static int _Coins()
    {
        return (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins);
    }

    /// <summary>
    /// Opens its own connection to the folder's NMS.db, runs the text and returns the first column
    /// of the first row, or null if there is none. SQLite integers come back as long, which is why
    /// the callers compare with values such as 190L. Pooling=False makes disposing the connection
    /// close the file, so the game can open and change it afterwards.
    /// </summary>
    private static object _Query(string folder, string sql)
    {
        using (SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(folder, "NMS.db") + ";Pooling=False"))
        {
            conn.Open();
            SqliteCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteScalar();
        }
    }

    [Fact]
    public void AFirstStartCopiesTheDatabaseAndHoldsANewPlayer()
    {
        // With no folder, Game.Start makes a fresh temporary one, so this is a first start with no
        // save at all.
        string folder = Game.Start();

        Assert.True(File.Exists(Path.Combine(folder, "NMS.db")));
        Assert.True(DatabaseManager.Instance.HasInitialized());
        // The first start leaves a popup open over the hub, so the current scene is a child whose
        // parent is the GameScene.
        Assert.Equal(1000, _Coins());
        Assert.Equal(30, (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems));
        Assert.True((bool)DataManager.Instance.Get(DataManager.DataID.BGM_On));
        Assert.True((bool)DataManager.Instance.Get(DataManager.DataID.SFX_On));
        Assert.False((bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial));
        Assert.IsType<GameScene>(Game.Current.Parent);
        Assert.Equal("Welcome!", Game.Text("popup/title"));
    }

    [Fact]
    public void SavedValuesSurviveARestart()
    {
        // Starts with the tutorial flag already saved, so no tutorial popup covers the hub while
        // the values below are changed.
        string folder = FrameworkTests.StartReturningPlayer();
        Cafe cafe = GameManager.Instance.GetCafe;
        // 1000 starting coins minus 150 gives the 850 expected after the restart.
        DataManager.Instance.DecreaseCoins(150);
        DataManager.Instance.BuyTheme(3);
        DataManager.Instance.SetEquippedTheme(3);
        // Puts coffee 2 into slot 0, so slot 0's CoffeeIndex must read 2 after reloading.
        cafe.SetCoffee(cafe.CoffeeList[2], 0);
        cafe.SetItemInArea(5, cafe.ItemList[27]);
        DataManager.Instance.Save(DataManager.DataID.TwitScreenName, "senpai_fan");

        // Restarting on the same folder rebuilds every object, so the café is fetched again
        // instead of reusing the old reference.
        Game.Start(folder);
        cafe = GameManager.Instance.GetCafe;
        Assert.Equal(850, _Coins());
        Assert.True(DataManager.Instance.IsThemeBought(3));
        Assert.False(DataManager.Instance.IsThemeBought(4));
        Assert.Equal(3, DataManager.Instance.GetEquippedTheme());
        Assert.Equal(2, cafe.CoffeeSet[0].CoffeeIndex);
        Assert.Equal(27, cafe.CurrentAreaArray[5].ItemInArea.ItemIndex);
        // Area 6 was never set, so only area 5 may come back holding an item.
        Assert.Null(cafe.CurrentAreaArray[6].ItemInArea);
        Assert.Equal("senpai_fan", DataManager.Instance.Get(DataManager.DataID.TwitScreenName));
    }

    [Fact]
    public void TheTimeStampCountsDaysAndTellsAClockSetBack()
    {
        Game.Start();
        DataManager data = DataManager.Instance;
        DataManager.Instance.SetTimeStamp();
        // SetTimeStamp records the current time; allowing five seconds tolerates slow test
        // machines.
        Assert.InRange((DateTime.Now - data.GetRecordedTime()).TotalSeconds, 0, 5);
        Assert.False(data.IsTimeNegative());

        int days = data.GetDaysPlaying();
        // Moving the stored time one day back makes the next SetTimeStamp count one more day. The
        // second call on the same day must not count again.
        DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME, DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
        data.SetTimeStamp();
        Assert.Equal(days + 1, data.GetDaysPlaying());
        data.SetTimeStamp();
        Assert.Equal(days + 1, data.GetDaysPlaying());

        // A stored time one hour ahead of the clock looks like a clock that was set back, and
        // IsTimeNegative must report it.
        DateTime later = DateTime.Now.AddHours(1);
        DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME, later.ToString(CultureInfo.InvariantCulture));
        Assert.True(data.IsTimeNegative());
        data.SetTimeStamp();                     // the later time is kept until the clock reaches it
        Assert.True(data.IsTimeNegative());
        // Compared as invariant-culture strings because that format keeps only whole seconds,
        // which is all the string stored in DATE_TIME holds.
        Assert.Equal(later.ToString(CultureInfo.InvariantCulture), data.GetRecordedTime().ToString(CultureInfo.InvariantCulture));
    }

    [Fact]
    public void AnOlderDatabaseIsBroughtUpToDate()
    {
        string folder = Game.NewFolder();
        // The full schema script is run first and then cut down. ExecuteScalar runs every
        // statement in the batch, and its result is ignored.
        string shipped = File.ReadAllText(Path.Combine(Application.dataPath, "NMS.sql"));
        // an early save: no costumes, no later senpai columns, 20 senpai, 56 items, 12 areas, 50 log lines
        _Query(folder, shipped + @"
            DROP TABLE costumes;
            DROP TABLE characters;
            CREATE TABLE characters (C_id INTEGER PRIMARY KEY NOT NULL, nameIndex INTEGER, visitCountVal INTEGER,
                stateIndex INTEGER, intervalVal INTEGER, favPhotoIndexOne INTEGER, favPhotoIndexTwo INTEGER);
            WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 19)
            INSERT INTO characters SELECT i, 4, 0, 0, 0, -1, -1 FROM n;
            UPDATE characters SET visitCountVal = 7 WHERE C_id = 3;
            DELETE FROM photos WHERE C_id >= 20;
            DELETE FROM items WHERE I_id >= 56;
            DELETE FROM areas WHERE A_id >= 12;
            DELETE FROM logvalues WHERE L_id >= 50;
            DELETE FROM integersandbooleans WHERE IB_id >= 11;
            UPDATE integersandbooleans SET val = 1 WHERE IB_id = 2;
            UPDATE integersandbooleans SET val = 4321 WHERE IB_id = 5;");

        // The first start on this folder must bring the database up to date instead of creating a
        // new one.
        Game.Start(folder);

        Assert.True(DatabaseManager.Instance.HasInitialized());
        // The current scene is the hub itself, not a popup child of it.
        Assert.IsType<GameScene>(Game.Current);
        // Values written into the old database survive the upgrade: coins 4321, and senpai 3's
        // visit count of 7.
        Assert.Equal(4321, _Coins());
        Assert.Equal(7, DataManager.Instance.GetVisitCount(3));
        Assert.Equal(190L, _Query(folder, "SELECT COUNT(*) FROM costumes"));
        // The upgrade adds rows: 20 senpai grow to 26, 56 items to 70, 12 areas to 14, and 50 log
        // lines to 100. The costumes table is created again.
        Assert.Equal(26L, _Query(folder, "SELECT COUNT(*) FROM characters"));
        Assert.Equal(-1L, _Query(folder, "SELECT cosIndexTwo FROM characters WHERE C_id = 25"));
        // Senpai 3's row already existed, so heartCountVal is a column added to it, and the new
        // column reads 0.
        Assert.Equal(0L, _Query(folder, "SELECT heartCountVal FROM characters WHERE C_id = 3"));
        Assert.Equal(520L, _Query(folder, "SELECT COUNT(*) FROM photos"));
        Assert.Equal(70L, _Query(folder, "SELECT COUNT(*) FROM items"));
        Assert.Equal(14L, _Query(folder, "SELECT COUNT(*) FROM areas"));
        Assert.Equal(100L, _Query(folder, "SELECT COUNT(*) FROM logvalues"));
        Assert.Equal(1L, _Query(folder, "SELECT val FROM integersandbooleans WHERE IB_id = 11"));
    }
}
