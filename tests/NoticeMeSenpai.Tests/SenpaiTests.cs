/*
 * Drives the game through its own screens with taps, drags and frame waits, then checks the scene,
 * on-screen texts and saved values. Most tests begin with _StartWithSenpai, which writes a save
 * through DataManager, DatabaseManager and PlayerPrefs and then restarts the game on that folder.
 * The order matters: anything written after the restart, or before a later Game.Start, takes
 * effect only when the game is started again on the same folder. _Menu and _InteractAndRub hold
 * the tap chains that several tests share.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The senpai: interactions, collection, CG and notes, events, birthdays, photos, referral.</summary>
public class SenpaiTests
{
    /// <summary>
    /// Default character index. The "Character_Nerd/0" button and every SHIRO-keyed DataManager
    /// call refer to this same seat.
    /// </summary>
    private const int SHIRO = 0;

    /// <summary>
    /// A played save, made through the game's own calls: tutorial done and the senpai sitting in the café's
    /// first place (on his favourite item) with the visits given; then the game starts again on it.
    /// </summary>
    private static void _StartWithSenpai(int visits, int charIndex = SHIRO, bool eventsSeen = true)
    {
        // The folder this returns is reopened at the end, so the writes in between are loaded as
        // an existing save.
        string folder = Game.Start();
        DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
        DataManager.Instance.Save(DataManager.DataID.PlayerName, "Hana");
        Character c = CharacterManager.Instance.CharacterList[charIndex];
        Area[] areas = GameManager.Instance.GetCafe.CurrentAreaArray;
        // Seats the character in area 0 on his favourite item. SaveArea then persists the whole
        // array.
        areas[0].ItemInArea = GameManager.Instance.GetCafe.ItemList[c.FavoriteItemIndex];
        areas[0].CharacterIndexInArea = charIndex;
        DataManager.Instance.SaveArea(areas);
        // The visits count is the third argument and the state is Inside; the remaining values are
        // passed as 0 or -1 as shown.
        DatabaseManager.Instance.SetCharData(charIndex, 0, visits, (int)Character.State.Inside, 0, -1, -1);
        // When this is false, the auto-play state and the note flag are left unset. The events
        // test relies on that to make the restart open the date and then the note.
        if (eventsSeen)
        {
            // Setting the state one past CGNum, together with the note flag, keeps the hub from
            // opening a date or a note scene on the restart.
            DataManager.Instance.SetAutoPlayState(charIndex, c.CGNum + 1);
            PlayerPrefs.SetInt("hasSeenNote" + charIndex, 1);
            PlayerPrefs.Save();
        }
        Game.Start(folder);
    }

    /// <summary>
    /// Opens the menu and then taps the named button under "info root", waiting 20 and 60 frames.
    /// </summary>
    private static void _Menu(string button)
    {
        Game.Tap("UPPER_RIGHT/menu button", 20);
        Game.Tap("info root/" + button, 60);
    }

    #region Interactions
    [Fact]
    public void TappingASenpaiInLoveStartsTheFirstInteractionsTutorial()
    {
        // 25 visits opens the interaction, whereas the locked test uses 24 visits for a second
        // senpai.
        _StartWithSenpai(25);
        Game.Tap("interaction button", 30);
        Assert.IsType<InteractionHUD>(Game.Current);
        Game.Tap("Character_Nerd/0", 30);

        Assert.IsType<InteractionsScene>(Game.Current);
        Assert.Equal(1, PlayerPrefs.GetInt("hasLoveTutorial"));
        Assert.Equal("Level 1 of 8", Game.Text("header/level/text"));
        Assert.True(Game.Exists("UPPER_CENTER/MakeDokiDoki"));
        // The tutorial hides the back button, so it has to be played through to the end.
        Assert.False(Game.Exists("Interaction Root/UPPER_LEFT/back button"));

        // the tutorial to its end: rub the heart, three oks, the café special at 0 gems, the cake carried to his head
        foreach (Transform heart in Game.Find("MIDDLE_CENTER/hearts_root").transform)
            if (heart.gameObject.activeSelf)
            {
                PlayerLoop.Drag(heart.gameObject, 400);
                break;
            }
        Game.Frames(90);
        for (int i = 0; i < 3; i++)
            Game.Tap("buttons/ok_pressed", 30);
        Game.Tap("buttons/buy button", 30);
        // The tutorial's café special costs 0 gems, shown on the popup's buy button.
        Assert.Equal("0", Game.Text("Popup/buy button/text"));
        Game.Tap("Popup/buy button", 30);
        PlayerLoop.Drag(Game.Find("cake/cake"), 90, Game.Find("senpai_spot/glow"));
        Game.Frames(120);
        Game.Tap("Complete/continue button", 60);
        Game.Tap("Senpai Root/UPPER_LEFT/back button", 60);
        Assert.IsType<GameScene>(Game.Current);
        // Completing the tutorial leaves one saved heart segment.
        Assert.Equal(1, DataManager.Instance.GetSenpaiHeartSegments(SHIRO));

        // a feed: the café special for 80 gems, carried to his head, fills a heart
        DataManager.Instance.IncreaseGems(100);
        Game.Tap("interaction button", 30);
        Game.Tap("Character_Nerd/0", 30);
        Game.Tap("buttons/buy button", 30);
        Game.Tap("Popup/buy button", 30);
        PlayerLoop.Drag(Game.Find("cake/cake"), 90, Game.Find("senpai_spot/glow"));
        Game.Frames(120);
        Assert.Equal("Level 2 of 8", Game.Text("header/level/text"));
        // The feed lifts the segments from 1 to 4. The asserts in this class fit three segments
        // per level: 3 and 4 read level 2, 18 reads level 7, and 21 switches to the love-mode
        // header.
        Assert.Equal(4, DataManager.Instance.GetSenpaiHeartSegments(SHIRO));
        // Gems are stored as SecureInt and read back through a cast to int.
        Assert.Equal(50, (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems));
    }

    [Fact]
    public void BelowFiveHeartsTheInteractionIsLocked()
    {
        // Shiro in love opens the interactions; Minato beside him has four hearts
        _StartWithSenpai(25);
        // The second senpai is seated in area 1 with 24 visits, one fewer than Shiro's 25, which
        // is what produces the locked popup.
        Area[] areas = GameManager.Instance.GetCafe.CurrentAreaArray;
        areas[1].ItemInArea = GameManager.Instance.GetCafe.ItemList[38];
        areas[1].CharacterIndexInArea = 1;
        DataManager.Instance.SaveArea(areas);
        DatabaseManager.Instance.SetCharData(1, 0, 24, (int)Character.State.Inside, 0, -1, -1);
        // Without this flag the restart would open his note scene instead of the café.
        PlayerPrefs.SetInt("hasSeenNote1", 1);
        // Restarts on the same folder so the new area and character data are loaded.
        Game.Start(Application.persistentDataPath);
        Game.Tap("interaction button", 30);
        Game.Tap("Character_Young/1", 30);

        Assert.IsType<GenericScene>(Game.Current);
        Assert.Equal("Feature Locked", Game.Text("popup/title"));
        // Taking the locked path must not start or mark the interactions tutorial.
        Assert.False(PlayerPrefs.HasKey("hasLoveTutorial"));
    }

    /// <summary>Opens the interaction with Shiro from the café and rubs the heart shown until its bar fills.</summary>
    private static void _InteractAndRub()
    {
        // Performs the same taps as the tutorial test but without the feed. The break limits the
        // drag to the first visible heart.
        Game.Tap("interaction button", 30);
        Game.Tap("Character_Nerd/0", 30);
        foreach (Transform heart in Game.Find("MIDDLE_CENTER/hearts_root").transform)
            if (heart.gameObject.activeSelf)
            {
                PlayerLoop.Drag(heart.gameObject, 400);
                break;
            }
        Game.Frames(90);
    }

    [Fact]
    public void RubbingTheHeartFillsALevelAndTheLastBringsSuperLoveModeToRub()
    {
        _StartWithSenpai(25);
        // Marking the tutorial as done makes the interaction go straight to rubbing.
        PlayerPrefs.SetInt("hasLoveTutorial", 1);
        // Two segments plus one rub makes 3, which crosses into level 2.
        DataManager.Instance.SetSenpaiHeartSegments(SHIRO, 2);
        _InteractAndRub();
        Assert.Equal("Level 2 of 8", Game.Text("header/level/text"));
        Assert.Equal(3, DataManager.Instance.GetSenpaiHeartSegments(SHIRO));
        Game.Tap("LOWER_CENTER/text_space", 30);
        Assert.IsType<GameScene>(Game.Current);

        // a later visit, one segment from the last level: super love mode, rubbed at the bottom of the screen
        DataManager.Instance.SetSenpaiHeartSegments(SHIRO, 20);
        // Both values are set before the rub, which then raises 20 segments to 21, the last level.
        DataManager.Instance.SetSenpaiInteractionHeart(SHIRO, false);
        DataManager.Instance.SetSenpaiLastVisitNum(SHIRO, 24);
        _InteractAndRub();
        Assert.Equal(21, DataManager.Instance.GetSenpaiHeartSegments(SHIRO));
        Game.Frames(60);
        // Reaching super love mode stamps today's date on the character.
        Assert.Equal(DateTime.Today, DatabaseManager.Instance.GetCharTimeStamp(SHIRO).Date);
        PlayerLoop.Drag(Game.Find("LOWER_CENTER/cg_spot"), 200);
        Game.Frames(60);
        Assert.EndsWith("you.", Game.Text("text_space/text")); // one of his three confessions
        Game.Tap("LOWER_CENTER/cg_spot");
        // The first super love mode is recorded per character.
        Assert.Equal(1, PlayerPrefs.GetInt("FirstSLM" + SHIRO));
        Game.Tap("LOWER_CENTER/cg_spot", 30);
        Assert.IsType<GameScene>(Game.Current);
    }

    [Fact]
    public void SavedHeartsGiveTheLevelAndSuperLoveModeLastsWhileTalkedToDaily()
    {
        _StartWithSenpai(25);
        PlayerPrefs.SetInt("hasLoveTutorial", 1);
        // 21 segments with a fresh timestamp shows the love-mode header instead of the level
        // header.
        DataManager.Instance.SetSenpaiHeartSegments(SHIRO, 21);
        DatabaseManager.Instance.SetCharTimeStamp(SHIRO, DateTime.Now);
        Game.Tap("interaction button", 30);
        Game.Tap("Character_Nerd/0", 30);
        Assert.True(Game.Exists("UPPER_CENTER/headerLoveMode"));
        Assert.False(Game.Exists("UPPER_CENTER/header"));

        // no talk for two days: love mode drops back to level 7
        DatabaseManager.Instance.SetCharTimeStamp(SHIRO, DateTime.Now.AddDays(-2));
        Game.Start(Application.persistentDataPath);
        Game.Tap("interaction button", 30);
        Game.Tap("Character_Nerd/0", 30);
        // Two days without a talk takes 21 down to 18, one level of three segments.
        Assert.Equal(18, DataManager.Instance.GetSenpaiHeartSegments(SHIRO));
        Assert.Equal("Level 7 of 8", Game.Text("header/level/text"));
    }
    #endregion

    #region Collection
    [Fact]
    public void CollectionShowsAlbumNotesAndProfileAndCutsALongName()
    {
        _StartWithSenpai(25);
        _Menu("progress button");
        Assert.IsType<CollectionScene>(Game.Current);
        // Shiro at 25 visits has one of the 36 dates unlocked.
        Assert.Equal("1/36", Game.Text("cg/count"));

        Game.Tap("cg/info button", 60);
        Assert.Equal("Shiro", Game.Text("Album Root/MIDDLE_CENTER/name"));
        Assert.Equal("Nerd_cg", Game.Find("cg 0/image").GetComponent<SpriteRenderer>().sprite.name);
        Game.Tap("Album Root/UPPER_LEFT/back button", 60);

        Game.Tap("notes/info button", 60);
        Assert.Equal(GameParam.s_noteTexts[SHIRO], Game.Text("note/text"));
        Game.Tap("Notes Root/UPPER_LEFT/back button", 60);

        Game.Tap("change button", 30);
        // The name is typed with 15 letters and saved as its first 12, "Hanakoyamada". The first
        // ok confirms the name, the second the café name, and the third closes the change.
        Game.Tap("input root/input", 2);
        TouchScreenKeyboard.Type("Hanakoyamadasan");
        Game.Frames(5);
        Game.Tap("ok button", 5);
        Game.Tap("input root/input", 2);
        TouchScreenKeyboard.Type("Sakura");
        Game.Frames(5);
        Game.Tap("ok button", 5);
        Game.Tap("ok button", 60);
        Assert.Equal("Hanakoyamada", DataManager.Instance.Get(DataManager.DataID.PlayerName));
        // The café name is shown with " Cafe" appended.
        Assert.Equal("Sakura Cafe", Game.Text("MIDDLE_CENTER/cafe name"));

        Game.Tap("senpai/info button", 60);
        Assert.IsType<SenpaiScene>(Game.Current);
        Assert.Equal("Visits: 25", Game.Text("MIDDLE_CENTER/visits"));
    }

    [Fact]
    public void HeartsUnlockNotesThenTheFirstAndLastDates()
    {
        // Sendou has two dates: the first at 3 hearts, the second at 5; his note after 2 hearts
        int[][] visitsAndCounts = { new[] { 3, 0, 0 }, new[] { 8, 1, 1 }, new[] { 25, 2, 1 } };
        foreach (int[] v in visitsAndCounts)
        {
            // Every row starts a fresh save for character 15.
            _StartWithSenpai(v[0], 15);
            _Menu("progress button");
            Assert.Equal(v[1] + "/36", Game.Text("cg/count"));
            Assert.Equal(v[2] + "/26", Game.Text("notes/count"));
        }
    }
    #endregion

    #region Events
    [Fact]
    public void TheHubShowsAnUnlockedDateOnceThenTheNoteOnce()
    {
        // Events are left unseen, so the restart opens the unlocked date first.
        _StartWithSenpai(25, SHIRO, false);
        string folder = Application.persistentDataPath;
        Assert.IsType<CGEventScene>(Game.Current);
        // Taps through the date text, capped at 20 taps, until the scene changes.
        for (int i = 0; i < 20 && Game.Current is CGEventScene; ++i)
            Game.Tap("next button", 5);
        Game.Frames(30);
        Assert.IsType<GameScene>(Game.Current);

        // The next start shows the note once; the start after that shows neither.
        Game.Start(folder);
        Assert.IsType<NoteEventScene>(Game.Current);
        Assert.Equal("A note from\nShiro", Game.Text("note event root/MIDDLE_CENTER/title"));
        Game.Tap("MIDDLE_CENTER/ok button");

        Game.Start(folder);
        Assert.IsType<GameScene>(Game.Current);
    }

    [Fact]
    public void TheBirthdayCakeLeadsToTheBirthdayDate()
    {
        // the hub opens it so when Jouga (18) sits in the café on May 30; the test cannot set the clock
        _StartWithSenpai(0, 18);
        // The birthday scene is opened directly because the date check cannot be reached from a
        // test.
        SceneManager.Instance.SetCurrentSceneChild<BirthdayScene>(18);
        Game.Frames(5);
        Assert.Equal("It's Jouga's\nBirthday!", Game.Text("ribbon/text"));
        Game.Tap("Birthday Root/MIDDLE_CENTER/ok button", 30);

        Assert.IsType<CGEventScene>(Game.Current);
        // Confirming the birthday cake unlocks the birthday date and opens it.
        Assert.True(DatabaseManager.Instance.GetCanSeeBdayCG(18));
        Assert.StartsWith("Today, May 30, is Jouga", Game.Text("text box/text"));
    }
    #endregion

    #region Pictures
    [Fact]
    public void APictureIsSavedToTheSenpaisAlbumAndPostedToTwitterAndFacebook()
    {
        _StartWithSenpai(25);
        // The counts are taken first so the asserts check only what this test adds.
        int tweets = TwitterService.TwitterAPI.Tweets.Count;
        int posts = FB.Posted.Count;
        _Menu("photo button");
        Game.Tap("profile button");
        Game.Tap("area root/0");
        Game.Tap("capRect", 30);
        Assert.True(Game.Exists("small photo/spriteObj"));
        Game.Tap("LOWER_RIGHT/cancel button", 30);
        // Saving one photo to Shiro's album moves his next free slot to 1.
        Assert.Equal(1, DataManager.Instance.GetNextAvailableSlotIndex(SHIRO));

        Game.Tap("cafe button", 30);
        Game.Tap("social buttons/twitter button", 30);
        Assert.Equal("Login to Twitter", Game.Text("popup/title"));
        Game.Tap("input root/input", 2);
        // The login input succeeds and stores the screen name "LocalPlayer".
        TouchScreenKeyboard.Type("1234567");
        Game.Tap("MIDDLE_CENTER/ok button", 30);
        Assert.Equal("Tweet success!", Game.Text("popup/text"));
        Assert.Equal(tweets + 1, TwitterService.TwitterAPI.Tweets.Count);
        Assert.Equal("LocalPlayer", DataManager.Instance.Get(DataManager.DataID.TwitScreenName));
        Game.Tap("MIDDLE_CENTER/ok button", 30);

        Game.Tap("social buttons/fb button", 30);
        Assert.Equal("You are not logged in to Facebook", Game.Text("popup/text"));
        // The popup's Facebook button logs in and then posts the same picture.
        Game.Tap("MIDDLE_CENTER/fb button", 30);
        Assert.Equal("Photo posted!", Game.Text("popup/text"));
        Assert.Equal(posts + 1, FB.Posted.Count);
    }

    [Fact]
    public void APostWhileLoggedOutAsksToLogInAndPostsNothingWhenDeclined()
    {
        _StartWithSenpai(25);
        int tweets = TwitterService.TwitterAPI.Tweets.Count;
        int posts = FB.Posted.Count;
        _Menu("photo button");
        Game.Tap("cafe button", 30);

        Game.Tap("social buttons/twitter button", 30);
        Game.Tap("MIDDLE_CENTER/cancel button", 30);
        // Declining the Twitter login returns without a popup and stores no user.
        Assert.IsNotType<GenericScene>(Game.Current);
        Assert.False(TwitterManager.Instance.HasTwitterUserInfo());

        Game.Tap("social buttons/fb button", 30);
        Game.Tap("MIDDLE_CENTER/cancel button", 30);
        // Declining Facebook leaves it logged out, and neither service gains a post.
        Assert.False(FB.IsLoggedIn);
        Assert.Equal(tweets, TwitterService.TwitterAPI.Tweets.Count);
        Assert.Equal(posts, FB.Posted.Count);
    }
    #endregion

    #region Referral
    [Fact]
    public void ReferralShowsTheIdAndItsRules()
    {
        _StartWithSenpai(0);
        _Menu("redeem button");
        // The shown referral id is the device's unique identifier.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Game.Text("MIDDLE_CENTER/id/text"));

        Game.Tap("MIDDLE_CENTER/info button", 30);
        Assert.Equal("Friend Rewards", Game.Text("popup/title"));
        Assert.True(Game.Exists("popup/referral info/1"));
        // Ok on the first rules page moves on to the second.
        Game.Tap("MIDDLE_CENTER/ok button", 30);
        Assert.True(Game.Exists("popup/referral info 2"));
    }
    #endregion
}
