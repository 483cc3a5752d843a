/*
 * Tests the menus and screens that open from the hub's menu, its notification buttons and the
 * calendar. Most tests start from a played save built by _StartPlayed and then tap through the
 * menu; screens with no route are pushed directly with _Push. Each check reads on-screen texts,
 * the current scene's type or saved values. To reach a new day, a test writes DATE_TIME one day
 * back before a restart. The constructor sends Console.Error to a buffer, and Dispose restores it
 * and requires that nothing was written during the test.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus and the calendar: options, cloud save, daily rewards, announcements, GenericScene's
/// popups, Main's pause and resume, and the screens that no route opens.
/// </summary>
public class MenuTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test collects errors in its own buffer.
    /// </summary>
    private readonly StringWriter m_errors = new StringWriter();
    /// <summary>
    /// Keeps the process's error stream so Dispose can put it back before asserting.
    /// </summary>
    private readonly TextWriter m_stderr = Console.Error;

    public MenuTests()
    {
        Console.SetError(m_errors);
    }

    public void Dispose()
    {
        Console.SetError(m_stderr);
        // the engine logs each exception to the error stream: none may have been thrown
        Assert.Equal("", m_errors.ToString());
    }

    /// <summary>A player who has done the tutorial; a day after the last play when newDay.</summary>
    private static string _StartPlayed(bool newDay = false)
    {
        string folder = Game.Start();
        DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
        DataManager.Instance.Save(DataManager.DataID.PlayerName, "Ann");
        // Moving the stored time one day back makes the restart count a new day, which brings up
        // that day's popups and rewards.
        if (newDay)
            DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME,
                DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
        return Game.Start(folder);
    }

    private static void _Push<T>(params object[] param) where T : Scene, new()
    {
        // Pushes the scene as a child of the current scene without any menu route, then gives it
        // 60 frames to load and open.
        SceneManager.Instance.SetCurrentSceneChild<T>(param);
        Game.Frames(60);
    }

    /// <summary>Taps the hub's menu button, then the menu's button of that name.</summary>
    private static void _Menu(string button)
    {
        // The UPPER_RIGHT prefix picks the hub's own menu button, because Game.Find needs exactly
        // one match.
        Game.Tap("UPPER_RIGHT/menu button");
        Game.Tap("info root/" + button, 60);
    }

    private static object _Data(DataManager.DataID id)
    {
        return DataManager.Instance.Get(id);
    }

    #region Options
    [Fact]
    public void OptionsTogglesTurnSoundOffAndTheSaveKeepsIt()
    {
        string folder = _StartPlayed();
        _Menu("options button");
        // Each tap on a slider frame turns that sound off; tapping it again turns it back on.
        Game.Tap("musicBar/sliderFrame");
        Game.Tap("soundBar/sliderFrame");
        Assert.False(SoundManager.Instance.IsBGMOn);
        Assert.False(SoundManager.Instance.IsSFXOn);

        Game.Start(folder);
        // The restart shows that the settings were written to the save, not only to SoundManager.
        Assert.False((bool)_Data(DataManager.DataID.BGM_On));
        Assert.False((bool)_Data(DataManager.DataID.SFX_On));
        Assert.False(SoundManager.Instance.IsBGMOn);
    }

    [Fact]
    public void FaqPagesTurnAndTheTutorialLinkOpensTheCloset()
    {
        _StartPlayed();
        _Menu("options button");
        Game.Tap("faqButton", 30);
        Game.Tap("how to play button");
        Game.Tap("MIDDLE_CENTER/0/0");
        Assert.Equal("1/8", Game.Text("arrows/page number"));
        // Taps right only while the arrow exists, and makes at most eight tries, so the loop stops
        // on the last page.
        for (int i = 0; i < 8; i++)
            if (Game.Exists("right arrow"))
                Game.Tap("right arrow");
        Assert.Equal("8/8", Game.Text("arrows/page number"));
        Assert.Equal("8", Game.Find("MIDDLE_CENTER/1/Child0").GetComponent<SpriteRenderer>().sprite.name);

        // Two presses of the back key return from the open page to the FAQ's list, where the
        // tutorial link is.
        PlayerLoop.Back();
        PlayerLoop.Back();
        Game.Tap("tutorial button", 60);
        Assert.IsType<GenericScene>(Game.Current);
        Assert.Equal("Closet", Game.Text("popup/title"));
        Game.Tap("ok button", 30);
        Assert.IsType<SenpaiScene>(Game.Current);
        // Each back press goes up one scene: from the closet to its popup, then to the options
        // screen, then to the hub.
        PlayerLoop.Back();
        Game.Frames(60);
        PlayerLoop.Back();
        Game.Frames(10);
        Assert.IsType<OptionsScene>(Game.Current);
        PlayerLoop.Back();
        Game.Frames(60);
        Assert.IsType<GameScene>(Game.Current);
    }

    [Fact]
    public void FaqInteractionsTutorialLinkOpensTheTutorial()
    {
        _StartPlayed();
        _Menu("options button");
        Game.Tap("faqButton", 30);
        Game.Tap("tutorial2 button", 90);
        Assert.IsType<InteractionsScene>(Game.Current);
    }

    [Fact]
    public void RedeemCodeIsCutToEightLettersAndRefused()
    {
        _StartPlayed();
        _Menu("options button");
        Game.Tap("redeemButton", 30);
        Assert.Equal("Input Code Here", Game.Text("input root/text"));
        Game.Tap("input root/input");
        // Eleven characters are typed, but the field keeps only the first eight.
        TouchScreenKeyboard.Type("SENPAI2016X");
        Game.Frames(2);
        Assert.Equal("SENPAI20", Game.Text("input root/text"));

        Game.Tap("MIDDLE_CENTER/ok button");
        // The code is refused, and the gems shown and saved stay at 30.
        Assert.Equal("\nRedeem code failed. Error code - 1", Game.Text("popup/text"));
        Assert.Equal("30", Game.Text("Generic Root/LOWER_LEFT/gem/text"));
        Game.Tap("MIDDLE_CENTER/ok button", 30);
        Assert.IsType<OptionsScene>(Game.Current);
        Assert.Equal(30, (int)(PRIRORA.Security.SecureInt)_Data(DataManager.DataID.Gems));
        // After the refusal the two stored values must read 0 and 1.
        Assert.Equal(0, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.REDEEM_CODE_STATE));
        Assert.Equal(1, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.IS_ADS_ON));
    }

    [Fact]
    public void FacebookLogsInAndOut()
    {
        _StartPlayed();
        _Menu("options button");
        // The same button logs in and then logs out, and its label changes to match the next
        // action.
        Game.Tap("MIDDLE_CENTER/fb button", 30);
        Assert.Equal("Login success!", Game.Text("popup/text"));
        Assert.Equal("Logout", Game.Text("OptionsRoot/MIDDLE_CENTER/fb button/text"));
        Game.Tap("MIDDLE_CENTER/ok button", 30);
        Game.Tap("MIDDLE_CENTER/fb button", 30);
        Assert.Equal("Logout success!", Game.Text("popup/text"));
        Assert.Equal("Login", Game.Text("OptionsRoot/MIDDLE_CENTER/fb button/text"));
    }
    #endregion

    #region Cloud save
    [Fact]
    public void CloudSaveBacksUpAndRestoresWithARestart()
    {
        _StartPlayed();
        _Menu("save button");
        // The buy button opens a confirmation popup, and its ok button makes the backup.
        Game.Tap("back up/buy button");
        Game.Tap("3/ok button", 60);
        Assert.Equal("Save Data was successfully backed up!", Game.Text("2/text"));
        Game.Tap("2/ok button", 60);
        Assert.IsType<GameScene>(Game.Current);

        // Coins go from 1000 to 1500 after the backup, so after the restore and restart the hub
        // must show the backed-up 1000.
        DataManager.Instance.IncreaseCoins(500);
        _Menu("save button");
        Game.Tap("recover/buy button");
        Game.Tap("3/ok button", 60);
        Assert.Equal("Save Data was successfully recovered!\nThe app will now restart.", Game.Text("2/text"));
        // The back key on the final message must not leave SaveDataScene, so the only way on is
        // the ok button that restarts the app.
        PlayerLoop.Back();
        Assert.IsType<SaveDataScene>(Game.Current);
        Game.Tap("2/ok button", 120);
        Assert.Equal("1000", Game.Text("LOWER_LEFT/coin/text"));
    }

    [Fact]
    public void RestoreWithoutABackupFailsAndGoesBack()
    {
        _StartPlayed();
        _Menu("save button");
        Game.Tap("recover/buy button");
        // Cancelling closes the confirmation popup without trying to restore.
        Game.Tap("3/cancel button");
        Assert.False(Game.Exists("3/text"));
        Game.Tap("recover/buy button");
        Game.Tap("3/ok button", 60);
        // With no backup made, the restore ends in this message, and the back key then returns to
        // the hub.
        Assert.Equal("No Save data found.", Game.Text("Save Data/1/text"));
        Game.Tap("1/ok button");
        PlayerLoop.Back();
        Game.Frames(60);
        Assert.IsType<GameScene>(Game.Current);
    }
    #endregion

    #region Daily rewards
    [Fact]
    public void DailyRewardIsOnceADayAndTheMenuShowsTheDays()
    {
        // A start on a new day counts the first day played.
        string folder = _StartPlayed(true);
        Assert.Equal(1, DataManager.Instance.GetDaysPlaying());
        Game.Start(folder);                      // not taken before a restart that day: still due
        Game.Tap("exclamation/daily button", 60);
        Assert.IsType<DailyScene>(Game.Current);
        // Waits 200 frames for the reward to be revealed before its count is read.
        Game.Tap("MIDDLE_CENTER/0/ok button", 200);
        Assert.Equal("150", Game.Text("MIDDLE_CENTER/2/count"));
        Game.Tap("MIDDLE_CENTER/2/ok button", 60);
        // The reward adds 150 to the 1000 coins, giving 1150.
        Assert.Equal("1150", Game.Text("LOWER_LEFT/coin/text"));

        Game.Start(folder);
        // Once the reward is taken, a restart on the same day shows no daily button over the hub,
        // but the calendar can still be opened from the menu.
        Assert.False(Game.Exists("exclamation/daily button"));
        _Menu("daily button");
        Assert.IsType<DailyMenuScene>(Game.Current);
        Assert.Equal("1/2", Game.Text("menu/page number"));
        Assert.False(Game.Exists("root1/1/closed"));
        Assert.Equal("3", Game.Text("root1/2/closed/page number"));
        Game.Tap("menu/right arrow");
        Assert.Equal("2/2", Game.Text("menu/page number"));
        PlayerLoop.Back();
        Game.Frames(60);
        Assert.IsType<GameScene>(Game.Current);

        // One day later the second reward is due, and taking it brings gems from 30 to 60.
        DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME,
            DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
        Game.Start(folder);
        Game.Tap("exclamation/daily button", 60);
        Game.Tap("MIDDLE_CENTER/0/ok button", 200);
        Game.Tap("MIDDLE_CENTER/2/ok button", 60);
        Assert.Equal(2, DataManager.Instance.GetDaysPlaying());
        Assert.Equal("60", Game.Text("LOWER_LEFT/gem/text"));
    }

    [Fact]
    public void ABirthdaySoonOpensItsCountdownOnceADay()
    {
        // Jouga's birthday (May 30) two days from now: the test cannot set the clock
        var birthdays = (System.Collections.Generic.Dictionary<int, DateTime>)typeof(Character)
            .GetField("s_birthdays", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        // Game.Start puts the saved object back into a static field but does not undo changes made
        // inside that object, so this entry must be restored in the finally block.
        DateTime real = birthdays[18];
        birthdays[18] = DateTime.Today.AddDays(2);
        try
        {
            // A new day with a birthday two days away opens BirthdayScene first. A second start on
            // the same day goes straight to the hub.
            string folder = _StartPlayed(true);
            Assert.IsType<BirthdayScene>(Game.Current);
            Assert.Equal("2 days left before\nJouga's Birthday!", Game.Text("ribbon/text"));
            Game.Start(folder);
            Assert.IsType<GameScene>(Game.Current);
        }
        finally
        {
            birthdays[18] = real;
        }
    }
    #endregion

    #region Announcements
    [Fact]
    public void NewsOfANewDayLightTheMailAndShowTheFeedsImage()
    {
        // Requests to the news feed's host are answered from the local NewsFeed folder.
        WWW.MapHost("game-news-feed.example", Path.Combine(AppContext.BaseDirectory, "NewsFeed"));
        string folder = _StartPlayed(true);
        Game.Tap("UPPER_RIGHT/menu button");
        // On a new day the mail icon shows new mail until the news has been opened.
        Assert.Equal("mail_new", Game.Find("news button").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics.name);
        Game.Tap("news button", 90);
        Assert.Equal(500, Game.Find("scroll root/sprite").GetComponent<SpriteRenderer>().sprite.texture.width);
        Assert.Equal(1, PlayerPrefs.GetInt("hasViewedNews"));
        // The stored latest URL is the image the news screen showed.
        Assert.Equal("http://game-news-feed.example/media/news_1002.png",
            DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.LATEST_URL));
        PlayerLoop.Back();
        Game.Frames(10);
        Assert.Equal("mail", Game.Find("news button").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics.name);

        // Opening the news again on the same day keeps the same latest URL.
        Game.Start(folder);                      // seen again on a later start of the day: still the latest
        Game.Tap("UPPER_RIGHT/menu button");
        Game.Tap("news button", 90);
        Assert.Equal("http://game-news-feed.example/media/news_1002.png",
            DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.LATEST_URL));
    }

    [Fact]
    public void UnreachableFeedShowsTheConnectionError()
    {
        _StartPlayed();
        // Maps the host to a folder that does not exist, so the request fails.
        WWW.MapHost("game-news-feed.example", Path.Combine(Game.NewFolder(), "none"));
        Game.Tap("UPPER_RIGHT/menu button");
        Game.Tap("news button", 90);
        Assert.Equal("Connection Error", Game.Text("popup/title"));
        Game.Tap("MIDDLE_CENTER/ok button", 30);
        Assert.IsType<GameScene>(Game.Current);
        // Maps the host back to the NewsFeed folder.
        WWW.MapHost("game-news-feed.example", Path.Combine(AppContext.BaseDirectory, "NewsFeed"));
    }
    #endregion

    #region Popups, back key, pause
    [Fact]
    public void ResumeReloadsTheSaveIntoAFreshHubWithTheMusicSetting()
    {
        _StartPlayed();
        _Menu("options button");
        Game.Tap("musicBar/sliderFrame");
        PlayerLoop.Pause();
        // Writes coins into the database while paused. After the resume the hub shows 4321, which
        // proves the save was reloaded into a new hub.
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.COINS, 4321);
        PlayerLoop.Resume();
        Game.Frames(90);
        Assert.IsType<GameScene>(Game.Current);
        Assert.Equal("4321", Game.Text("LOWER_LEFT/coin/text"));
        Assert.False(SoundManager.Instance.IsBGMOn);

        _Menu("options button");
        Game.Tap("musicBar/sliderFrame");
        PlayerLoop.Pause();
        // While paused, the music stays off. After the resume it is on again because the saved
        // setting was turned back on before the pause.
        Assert.False(SoundManager.Instance.IsBGMOn);
        PlayerLoop.Resume();
        Game.Frames(90);
        Assert.True(SoundManager.Instance.IsBGMOn);
    }
    #endregion

    #region Screens that no route opens
    [Fact]
    public void TitleSceneTurnsIntoTheHub()
    {
        _StartPlayed();
        _Push<TitleScene>();
        // Tapping the title's text replaces the title with the hub.
        Game.Tap("LOWER_CENTER/text", 60);
        Assert.IsType<GameScene>(Game.Current);
    }

    [Fact]
    public void AprilFoolsPieEndsWithItsOkButton()
    {
        _StartPlayed();
        _Push<AprilFoolsPopUpScene>(1, 8);
        // The popup's text joins two names with " and ".
        Assert.Contains(" and ", Game.Text("MIDDLE_CENTER/text"));
        Game.Tap("MIDDLE_CENTER/ok button");
        Assert.IsType<GameScene>(Game.Current);
    }

    [Fact]
    public void ValentineSceneOpensItsInfoAndPopup()
    {
        _StartPlayed();
        _Push<ValentineScene>();
        Game.Tap("UPPER_RIGHT/info button", 30);
        Assert.IsType<ValentineInfoScene>(Game.Current);
        Game.Tap("next button");
        Game.Tap("next button");
        Game.Tap("next button", 30);
        Assert.IsType<ValentineScene>(Game.Current);
        // Pushing the popup for senpai 3 records that this senpai was given chocolate.
        _Push<ValentinePopupScene>(3);
        Assert.True(DataManager.Instance.HasGivenSenpaiChoco(3));
        Game.Tap("MIDDLE_CENTER/ok button");
        Game.Tap("UPPER_LEFT/back button");
        Assert.IsType<GameScene>(Game.Current);
    }

    [Fact]
    public void EggMinigameChoosesAnEggThatIsWipedOnceADay()
    {
        string folder = _StartPlayed();
        _Push<EggMinigameScene>();
        Game.Tap("MIDDLE_CENTER/egg_bunny_big");
        // Confirming the chosen egg stores the value 2 in the database.
        Game.Tap("yes_btn_group/btn_blue_med_pressed");
        Assert.Equal(2, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.EASTER_NONE_BLUE_PINK));
        Game.Tap("UPPER_LEFT/btn_egg_bunny_HUD", 60);
        Assert.True(Game.Exists("MIDDLE_CENTER/wipe_instruction"));
        // the wipe: a finger across the egg, up the screen
        PlayerLoop.Drag(Game.Find("MIDDLE_CENTER/egg_bunny_big"), 45, Game.Find("EggGameRoot/UPPER_RIGHT"));
        // The wipe sets the PlayerPrefs flag and counts day 1 of the event.
        Assert.Equal(1, PlayerPrefs.GetInt("hasWipedEgg"));
        Assert.Equal(1, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.DAYS_EASTER_EVENT));
        Game.Frames(90);
        Assert.True(Game.Exists("MIDDLE_CENTER/take_care"));
        Game.Tap("ok_btn_group/btn_blue_med_pressed");
        Assert.IsType<GameScene>(Game.Current);

        // the wipe is a rub (moving touches): later that day the egg ends with the ok button
        Game.Start(folder);
        _Push<EggMinigameScene>();
        // On a later start the same day, the egg is already wiped, so the screen opens on day 1
        // and closes with its ok button.
        Assert.Equal("Day 1 of 7", Game.Text("frame_header_small/text"));
        Game.Tap("ok_btn_group/btn_blue_med_pressed");
        Assert.IsType<GameScene>(Game.Current);

        DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME,
            DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
        // Moving the stored time one day back lets the egg be wiped again, so the header moves to
        // day 2.
        Game.Start(folder);                      // the next day it is wiped again
        _Push<EggMinigameScene>();
        Assert.Equal("Day 2 of 7", Game.Text("frame_header_small/text"));
    }

    #endregion
}
