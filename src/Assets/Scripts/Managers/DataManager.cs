/*
 * Keeps the save in two structs, one of single values and one of strings and per-senpai arrays,
 * and copies each change to DatabaseManager right away. _Initialize stores the singleton and calls
 * LoadData. LoadData sizes the arrays, fills new-player defaults on the first load, then lets
 * DatabaseManager.LoadData overwrite them with what the database holds. Getters read memory only;
 * setters write memory first and then the matching database value. Items, areas, coffees and
 * characters reach into GameManager's cafe or CharacterManager, so those must exist before such
 * calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using PRIRORA.Security;

#region DataManager
/// <summary>
/// The player's progress in memory: loaded from the database by DatabaseManager.LoadData, and written
/// back through DatabaseManager's Set functions as it changes.
/// </summary>
public class DataManager : Manager
{
    #region DataManager Member Variables, Structs, Enums

    /// <summary>
    /// Keys for the generic Get and Save. Each maps to one field of Data or ArrayData and one
    /// database value.
    /// </summary>
    public enum DataID
    {
        BGM_On,
        SFX_On,
        Coins,
        Gems,
        HasDoneTutorial,
        HasUpgradedCafe,
        CafeName,
        PlayerName,
        TwitUserID,
        TwitScreenName,
        TwitToken,
        TwitTokenSecret,
    }

    /// <summary>
    /// Single values, filled by DatabaseManager.LoadData.
    /// </summary>
    public struct Data
    {
        public bool bgmOn;
        public bool sfxOn;
        public bool hasDoneTutorial;
        public bool hasUpgradedCafe;
        public bool hasCompletedDailyRewards;
        public SecureInt coins;
        public SecureInt gems;
        public SecureInt coffeeEquip;
        public SecureInt coffeeEquip2;
        public SecureInt themeEquip;
        /// <summary>
        /// Counts the calendar days on which a time stamp was set; SetTimeStamp raises it and
        /// ResetDaysPlaying sets it back to 0.
        /// </summary>
        public int daysPlaying;
        /// <summary>
        /// Volumes left in the two equipped coffees, saved together with their indexes by
        /// SaveEquippedCoffeeIndex.
        /// </summary>
        public float coffeeAmount;
        public float coffeeAmount2;
    }

    /// <summary>
    /// Strings and per character, item, area and log arrays, filled by DatabaseManager.LoadData.
    /// </summary>
    public struct ArrayData
    {
        public string userID;
        public string screenName;
        public string token;
        public string tokenSecret;
        public string ownerName;
        public string cafeName;
        /// <summary>
        /// photoData[senpai][slot] holds a PNG's bytes. actualSizes has the same shape and gives
        /// each slot's byte count, where 0 or less means the slot is empty.
        /// </summary>
        public byte[][][] photoData;
        public int[][] actualSizes;
        /// <summary>
        /// itemUseCounts[senpai][item]: how often each senpai used each item, 70 items per senpai
        /// for a new player.
        /// </summary>
        public int[][] itemUseCounts;
        /// <summary>
        /// Two favourite photo entries per senpai: entries 2i and 2i+1 belong to senpai i.
        /// </summary>
        public int[] favPhotoIndex;
        public int[] nameIndex;
        public int[] visitCounts;
        public int[] charStates;
        public int[] charIntervals;
        public int[] costumeBodyIndex;
        public int[] autoPlayState;
        public int[] costumeHeadIndex;
        public int[] costumeSpecialIndex;
        /// <summary>
        /// This array and the four after it are written through _SaveCharacterTwo. The other
        /// per-senpai values are written through _SaveCharacter.
        /// </summary>
        public bool[] hasDoneHeartCafe;
        public bool[] hasDoneHeartInteraction;
        public int[] visitCountsTwo;
        public int[] heartIntercationLastVisitCount;
        public int[] charHeartSegments;
        public int[] coffeeCounts;
        public int[] itemCounts;
        public int[] costumeCounts;
        public int[] themeCounts;
        /// <summary>
        /// For each cafe place, the item index and the senpai index, with -1 for none; a new player
        /// gets 14 places.
        /// </summary>
        public int[] areaItems;
        public int[] areaChars;
        /// <summary>
        /// The sales log. A -1 in logChars marks an empty slot; logPayment is positive for coins
        /// and negative for gems.
        /// </summary>
        public int[] logChars;
        public int[] logItems;
        public int[] logPayment;
    }

    /// <summary>
    /// Length of the per-senpai arrays, so charIndex runs from 0 to 25.
    /// </summary>
    private const int MAX_SENPAI = 26;

    // characters.nameIndex: 4 until the senpai has been seen in the cafe (the value new senpais get)
    private const int NAME_INDEX_NOT_SEEN = 4;
    /// <summary>
    /// Any value other than NAME_INDEX_NOT_SEEN counts as seen; SetToSeen writes this one.
    /// </summary>
    private const int NAME_INDEX_SEEN = 0;

    private const string TUTORIAL_OWNER_NAME = "\n\n\n\n\n";

    /// <summary>
    /// Appended straight to Application.persistentDataPath, which is why it starts with a slash.
    /// </summary>
    private const string IAP_RECORDS_FILE = "/IAPRecords.txt";

    // the promo codes: not in the first commit, none is made up; codes 0-3 are kept as used in
    // REDEEM_CODE_STATE, codes 4-7 in REDEEM_CODE_STATE_2, one bit each
    private static readonly string[] s_redeemCodes = { };

    private static DataManager s_instance = null;

    /// <summary>
    /// Structs held by value. LoadData passes them by ref so that DatabaseManager fills these very
    /// fields.
    /// </summary>
    private Data m_data;
    private ArrayData m_arrData;
    #endregion

    public static DataManager Instance
    {
        get { return s_instance; }
    }

    public bool HasCompletedDailyRewards
    {
        get { return m_data.hasCompletedDailyRewards; }
        set
        {
            m_data.hasCompletedDailyRewards = value;
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_COMPLETED_DAILY_REWARDS, value);
        }
    }

    #region Manager Virtual Functions
    protected override void _Initialize(params object[] param)
    {
        // Instance points at the most recently initialized DataManager.
        s_instance = this;
        LoadData();
    }
    #endregion

    #region Load and Save
    /// <summary>
    /// Reads the database; true when the whole save was read.
    /// </summary>
    public bool LoadData()
    {
        // arrays that DatabaseManager.LoadData fills but does not make
        m_arrData.costumeBodyIndex = new int[MAX_SENPAI];
        // These are made anew on every call, so an entry the database does not fill reads as 0 or
        // false rather than as an old value.
        m_arrData.autoPlayState = new int[MAX_SENPAI];
        m_arrData.costumeHeadIndex = new int[MAX_SENPAI];
        m_arrData.costumeSpecialIndex = new int[MAX_SENPAI];
        m_arrData.hasDoneHeartCafe = new bool[MAX_SENPAI];
        m_arrData.hasDoneHeartInteraction = new bool[MAX_SENPAI];
        m_arrData.visitCountsTwo = new int[MAX_SENPAI];
        m_arrData.heartIntercationLastVisitCount = new int[MAX_SENPAI];
        m_arrData.charHeartSegments = new int[MAX_SENPAI];

        // New-player arrays are made only on the first load. On a reload the previous arrays stay
        // and the database overwrites them.
        if (m_arrData.logPayment == null)
            _SetNewPlayerArrays();

        // Kept for a reference comparison. The result is true only when DatabaseManager put a new
        // array into logPayment; a load that stops early leaves the same array and gives false.
        int[] lastLog = m_arrData.logPayment;
        DatabaseManager.Instance.LoadData(ref m_data, ref m_arrData);
        return m_arrData.logPayment != lastLog; // the log is read last
    }

    /// <summary>
    /// A new player's cafe, album and senpais, as NMS.db starts them: what LoadData keeps when the
    /// database stops the load before them (tutorial not done, owner name not the tutorial's marker).
    /// </summary>
    private void _SetNewPlayerArrays()
    {
        m_arrData.photoData = new byte[MAX_SENPAI][][];
        m_arrData.actualSizes = new int[MAX_SENPAI][];
        m_arrData.itemUseCounts = new int[MAX_SENPAI][];
        // Each senpai gets 20 photo slots, all marked empty with -1, and 70 item use counts at 0.
        for (int i = 0; i < MAX_SENPAI; ++i)
        {
            m_arrData.photoData[i] = new byte[20][];
            m_arrData.actualSizes[i] = _Filled(20, -1);
            m_arrData.itemUseCounts[i] = new int[70];
        }
        // No favourite photos: -1 in both of each senpai's entries.
        m_arrData.favPhotoIndex = _Filled(MAX_SENPAI * 2, -1);
        m_arrData.nameIndex = _Filled(MAX_SENPAI, NAME_INDEX_NOT_SEEN);
        m_arrData.visitCounts = new int[MAX_SENPAI];
        m_arrData.charStates = new int[MAX_SENPAI];
        m_arrData.charIntervals = new int[MAX_SENPAI];
        m_arrData.coffeeCounts = new int[7];
        m_arrData.itemCounts = new int[70];
        m_arrData.costumeCounts = new int[190];
        m_arrData.themeCounts = new int[11];
        // Theme 0 starts owned, so IsThemeBought(0) is true for a new player.
        m_arrData.themeCounts[0] = 1;
        // -1 leaves every place and every log slot empty; logPayment stays at 0.
        m_arrData.areaItems = _Filled(14, -1);
        m_arrData.areaChars = _Filled(14, -1);
        m_arrData.logChars = _Filled(100, -1);
        m_arrData.logItems = _Filled(100, -1);
        m_arrData.logPayment = new int[100];
    }

    /// <summary>
    /// Returns a new array of the given length with every entry set to value; a length of 0 gives
    /// an empty array.
    /// </summary>
    private static int[] _Filled(int length, int value)
    {
        int[] arr = new int[length];
        for (int i = 0; i < length; ++i)
            arr[i] = value;
        return arr;
    }

    /// <summary>
    /// Callers cast the boxed result. Coins and Gems come back as SecureInt rather than int, and an
    /// id with no case gives null.
    /// </summary>
    public object Get(DataID id, params object[] args)
    {
        switch (id)
        {
            case DataID.BGM_On: return m_data.bgmOn;
            case DataID.SFX_On: return m_data.sfxOn;
            case DataID.Coins: return m_data.coins;
            case DataID.Gems: return m_data.gems;
            case DataID.HasDoneTutorial: return m_data.hasDoneTutorial;
            case DataID.HasUpgradedCafe: return m_data.hasUpgradedCafe;
            case DataID.CafeName: return m_arrData.cafeName;
            case DataID.PlayerName: return m_arrData.ownerName;
            case DataID.TwitUserID: return m_arrData.userID;
            case DataID.TwitScreenName: return m_arrData.screenName;
            case DataID.TwitToken: return m_arrData.token;
            case DataID.TwitTokenSecret: return m_arrData.tokenSecret;
        }
        return null;
    }

    /// <summary>
    /// value is cast to the field's type, so a value of the wrong type throws InvalidCastException.
    /// Coins and Gems have no case and write nothing; the Currency functions handle them.
    /// </summary>
    public void Save(DataID id, object value)
    {
        DatabaseManager db = DatabaseManager.Instance;
        switch (id)
        {
            case DataID.BGM_On:
                m_data.bgmOn = (bool)value;
                db.SetIntegerValue(DatabaseManager.IntBoolID.IS_BGM_ON, m_data.bgmOn);
                break;
            case DataID.SFX_On:
                m_data.sfxOn = (bool)value;
                db.SetIntegerValue(DatabaseManager.IntBoolID.IS_SFX_ON, m_data.sfxOn);
                break;
            case DataID.HasDoneTutorial:
                m_data.hasDoneTutorial = (bool)value;
                db.SetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_TUTORIAL, m_data.hasDoneTutorial);
                break;
            case DataID.HasUpgradedCafe:
                m_data.hasUpgradedCafe = (bool)value;
                db.SetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE, m_data.hasUpgradedCafe);
                break;
            case DataID.CafeName:
                m_arrData.cafeName = (string)value;
                db.SetStringValue(DatabaseManager.StringID.CAFE_NAME, m_arrData.cafeName);
                break;
            case DataID.PlayerName:
                m_arrData.ownerName = (string)value;
                db.SetStringValue(DatabaseManager.StringID.OWNER_NAME, m_arrData.ownerName);
                break;
            case DataID.TwitUserID:
                m_arrData.userID = (string)value;
                db.SetStringValue(DatabaseManager.StringID.USER_ID, m_arrData.userID);
                break;
            case DataID.TwitScreenName:
                m_arrData.screenName = (string)value;
                db.SetStringValue(DatabaseManager.StringID.SCREEN_NAME, m_arrData.screenName);
                break;
            case DataID.TwitToken:
                m_arrData.token = (string)value;
                db.SetStringValue(DatabaseManager.StringID.TOKEN, m_arrData.token);
                break;
            case DataID.TwitTokenSecret:
                m_arrData.tokenSecret = (string)value;
                db.SetStringValue(DatabaseManager.StringID.TOKEN_SECRET, m_arrData.tokenSecret);
                break;
        }
    }

    /// <summary>
    /// Writes the values held in memory to the database, with the volumes left in the cafe's coffees.
    /// </summary>
    public void SaveToDevice()
    {
        DatabaseManager db = DatabaseManager.Instance;
        // the tutorial waits for a restart: its out-of-range owner name lets the next load pass the cafe
        if (!m_data.hasDoneTutorial && GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
            Save(DataID.PlayerName, TUTORIAL_OWNER_NAME);

        // Every single value goes back to the database even if unchanged. The coffee indexes and
        // volumes follow only when a cafe exists.
        db.SetIntegerValue(DatabaseManager.IntBoolID.IS_BGM_ON, m_data.bgmOn);
        db.SetIntegerValue(DatabaseManager.IntBoolID.IS_SFX_ON, m_data.sfxOn);
        db.SetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_TUTORIAL, m_data.hasDoneTutorial);
        db.SetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE, m_data.hasUpgradedCafe);
        db.SetIntegerValue(DatabaseManager.IntBoolID.HAS_COMPLETED_DAILY_REWARDS, m_data.hasCompletedDailyRewards);
        db.SetIntegerValue(DatabaseManager.IntBoolID.COINS, m_data.coins);
        db.SetIntegerValue(DatabaseManager.IntBoolID.GEMS, m_data.gems);
        db.SetIntegerValue(DatabaseManager.IntBoolID.THEME_EQUIP_INDEX, m_data.themeEquip);
        db.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_PLAYING, m_data.daysPlaying);

        // Before the cafe is built, the coffee values already stored stay as they are.
        if (GameManager.Instance != null && GameManager.Instance.GetCafe != null)
        {
            Coffee[] coffeeSet = GameManager.Instance.GetCafe.CoffeeSet;
            // The first two entries of the cafe's CoffeeSet are saved as the two equipped coffees.
            SaveEquippedCoffeeIndex(coffeeSet[0], coffeeSet[1]);
        }
    }

    public void SaveDataToSDcard(string path, byte[] data)
    {
        // Replaces any file at path. WriteAllBytes throws when the directory does not exist.
        System.IO.File.WriteAllBytes(path, data);
    }

    /// <summary>
    /// Appends to the record of purchases kept beside the database; gives the whole record.
    /// </summary>
    public string AppendStringToSave(string record)
    {
        // AppendAllText creates the file on first use.
        System.IO.File.AppendAllText(Application.persistentDataPath + IAP_RECORDS_FILE, record);
        return GetIAPRecords();
    }

    public string GetIAPRecords()
    {
        string path = Application.persistentDataPath + IAP_RECORDS_FILE;
        // When nothing has been recorded yet, the result is an empty string.
        return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : string.Empty;
    }
    #endregion

    #region Time Stamp
    /// <summary>
    /// Records the time now; the first stamp of a new day counts one more day playing, and the news are checked.
    /// </summary>
    public void SetTimeStamp()
    {
        // a clock set back keeps the later stamp: the game does not update until then (GameScene's popup)
        if (IsTimeNegative())
            return;

        // Compared by calendar date only. A stamp at 23:59 followed by one at 00:01 counts a new
        // day, while many stamps on one day count once. With no stamp recorded, GetRecordedTime
        // gives now, so the first stamp counts no day.
        System.DateTime now = System.DateTime.Now;
        if (GetRecordedTime().Date < now.Date)
        {
            m_data.daysPlaying++;
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_PLAYING, m_data.daysPlaying);
            GameParam.IsNewDayRewards = true;
            GameParam.IsNewDayNews = true;
            // the day's reward, birthday notice and egg wipe are due again (the screens write 1 once done)
            PlayerPrefs.SetInt("hasReceivedDaily", 0);
            PlayerPrefs.SetInt("hasSeenBdayNotif", 0);
            PlayerPrefs.SetInt("hasWipedEgg", 0);
            PlayerPrefs.Save();
        }
        // Written with the invariant culture, so GetRecordedTime parses it back the same way
        // whatever the device's locale.
        DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME, now.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The time last recorded; now when none was recorded yet.
    /// </summary>
    public System.DateTime GetRecordedTime()
    {
        // A missing or unparsable stamp falls back to now. That makes IsTimeNegative false and
        // keeps SetTimeStamp from counting a day.
        System.DateTime time;
        if (!System.DateTime.TryParse(DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.DATE_TIME),
            CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
        {
            time = System.DateTime.Now;
        }
        return time;
    }

    /// <summary>
    /// True when the clock is earlier than the time last recorded (turned back).
    /// </summary>
    public bool IsTimeNegative()
    {
        // Strictly later: a stamp equal to now is not counted as negative.
        return GetRecordedTime() > System.DateTime.Now;
    }
    #endregion

    #region Currency
    public void IncreaseCoins(int amount)
    {
        // The new total goes to the database at once, so each change costs one write.
        m_data.coins = m_data.coins + amount;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.COINS, m_data.coins);
    }

    public void DecreaseCoins(int amount)
    {
        // Subtracts whatever amount it is given, so callers check the balance first.
        m_data.coins = m_data.coins - amount;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.COINS, m_data.coins);
    }

    public void IncreaseGems(int amount)
    {
        m_data.gems = m_data.gems + amount;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.GEMS, m_data.gems);
    }

    public void DecreaseGems(int amount)
    {
        m_data.gems = m_data.gems - amount;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.GEMS, m_data.gems);
    }

    /// <summary>
    /// Checks a promo code: its index (the reward the caller gives) the first time, -1 for an unknown
    /// code, -2 for a code already used.
    /// </summary>
    public int ReedemCode(string code)
    {
        // IndexOf gives -1 when the code is not in the list; matching is exact and case-sensitive.
        int index = System.Array.IndexOf(s_redeemCodes, code);
        if (index < 0)
        {
            return -1;
        }

        // For example, code 5 selects REDEEM_CODE_STATE_2 and bit 1 << 1 = 2. If that state is 3,
        // the bit is set and -2 is returned; if it is 1, it becomes 3 and 5 is returned.
        DatabaseManager.IntBoolID stateID = index < 4 ? DatabaseManager.IntBoolID.REDEEM_CODE_STATE : DatabaseManager.IntBoolID.REDEEM_CODE_STATE_2;
        int state = DatabaseManager.Instance.GetIntegerValue(stateID);
        int bit = 1 << (index % 4);
        if ((state & bit) != 0)
        {
            return -2;
        }
        // The code is marked used only after the check, so a second call with the same code gets
        // -2.
        DatabaseManager.Instance.SetIntegerValue(stateID, state | bit);
        return index;
    }
    #endregion

    #region Coffee, Items, Themes
    public int GetCoffeeCount(int index)
    {
        // The index must lie within the array, 7 coffees for a new player; outside it,
        // IndexOutOfRangeException is thrown.
        return m_arrData.coffeeCounts[index];
    }

    public void SetCoffeeCount(int index, int count)
    {
        m_arrData.coffeeCounts[index] = count;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.COFFEE_COUNTS, index, count);
    }

    public int GetItemCount(int index)
    {
        return m_arrData.itemCounts[index];
    }

    public void SetItemCount(int index, int count)
    {
        m_arrData.itemCounts[index] = count;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.ITEM_COUNTS, index, count);
    }

    /// <summary>
    /// The two coffees equipped, from the cafe's coffee list (null where none), with their volumes left.
    /// </summary>
    public Coffee[] GetEquippedCoffeeIndex()
    {
        // Needs GameManager's cafe to exist.
        List<Coffee> coffeeList = GameManager.Instance.GetCafe.CoffeeList;
        int[] indexes = { m_data.coffeeEquip, m_data.coffeeEquip2 };
        float[] amounts = { m_data.coffeeAmount, m_data.coffeeAmount2 };
        Coffee[] coffeeSet = new Coffee[2];
        for (int i = 0; i < coffeeSet.Length; ++i)
        {
            // An index of -1 (none) or one past the end of the list leaves that slot null.
            if (indexes[i] >= 0 && indexes[i] < coffeeList.Count)
            {
                coffeeSet[i] = coffeeList[indexes[i]];
                // The saved volume is set on the cafe list's own Coffee object, in volume slot 0
                // or 1 matching its position.
                coffeeSet[i].SetVolume(i, amounts[i]);
            }
        }
        return coffeeSet;
    }

    public void SaveEquippedCoffeeIndex(Coffee coffee1, Coffee coffee2)
    {
        // A null coffee is saved as index -1 with volume 0, which GetEquippedCoffeeIndex reads
        // back as an empty slot.
        m_data.coffeeEquip = coffee1 != null ? coffee1.CoffeeIndex : -1;
        m_data.coffeeEquip2 = coffee2 != null ? coffee2.CoffeeIndex : -1;
        m_data.coffeeAmount = coffee1 != null ? coffee1.GetVolume(0) : 0;
        m_data.coffeeAmount2 = coffee2 != null ? coffee2.GetVolume(1) : 0;

        DatabaseManager db = DatabaseManager.Instance;
        db.SetIntegerValue(DatabaseManager.IntBoolID.COFFEE_EQUIP_INDEX_1, m_data.coffeeEquip);
        db.SetIntegerValue(DatabaseManager.IntBoolID.COFFEE_EQUIP_INDEX_2, m_data.coffeeEquip2);
        db.SetFloatValue(DatabaseManager.FloatingID.COFFEE_EQUIP_AMOUNT_1, m_data.coffeeAmount);
        db.SetFloatValue(DatabaseManager.FloatingID.COFFEE_EQUIP_AMOUNT_2, m_data.coffeeAmount2);
    }

    public void BuyTheme(int index)
    {
        // Buying marks the theme with 1; buying it again just writes 1 again.
        m_arrData.themeCounts[index] = 1;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.THEME_COUNTS, index, 1);
    }

    public bool IsThemeBought(int index)
    {
        return m_arrData.themeCounts[index] > 0;
    }

    public int GetEquippedTheme()
    {
        return m_data.themeEquip;
    }

    public void SetEquippedTheme(int index)
    {
        m_data.themeEquip = index;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.THEME_EQUIP_INDEX, index);
    }
    #endregion

    #region Areas and Sales Log
    /// <summary>
    /// The cafe's places as saved: the item (from the cafe's item list) and the senpai in each.
    /// </summary>
    public Area[] GetArea()
    {
        // One Area per saved place, 14 for a new player. Index i also selects the area's name.
        Area[] areas = new Area[m_arrData.areaItems.Length];
        for (int i = 0; i < areas.Length; ++i)
        {
            areas[i] = new Area(i, GameDatabase.GetAreaName(i), _GetItem(m_arrData.areaItems[i]));
            areas[i].CharacterIndexInArea = m_arrData.areaChars[i];
        }
        return areas;
    }

    public void SaveArea(Area[] areas)
    {
        // Stops at the shorter of the two lengths. Extra areas are not saved, and places beyond
        // the given areas keep their old values.
        for (int i = 0; i < areas.Length && i < m_arrData.areaItems.Length; ++i)
        {
            m_arrData.areaChars[i] = areas[i].CharacterIndexInArea;
            // An empty place is saved as item -1.
            m_arrData.areaItems[i] = areas[i].ItemInArea != null ? areas[i].ItemInArea.ItemIndex : -1;
            DatabaseManager.Instance.SetAreaValues(i, m_arrData.areaChars[i], m_arrData.areaItems[i]);
        }
    }

    /// <summary>
    /// Saves the sales not collected yet: coins as a positive payment, gems as a negative one.
    /// </summary>
    public void SaveAreaLog(List<Area> sales)
    {
        // Every slot of the log is rewritten. Slots past the end of sales are cleared to -1 with
        // payment 0, so no old sale remains.
        for (int i = 0; i < m_arrData.logPayment.Length; ++i)
        {
            Area sale = (sales != null && i < sales.Count) ? sales[i] : null;
            m_arrData.logChars[i] = sale != null ? sale.CharacterIndexInArea : -1;
            m_arrData.logItems[i] = (sale != null && sale.ItemInArea != null) ? sale.ItemInArea.ItemIndex : -1;
            // A sale with coins stores the coins, otherwise minus its gems: 30 coins gives 30, 5
            // gems gives -5, and neither gives 0.
            m_arrData.logPayment[i] = sale != null ? (sale.CoinsInArea != 0 ? sale.CoinsInArea : -sale.GemsInArea) : 0;
            DatabaseManager.Instance.SetLogValues(i, m_arrData.logChars[i], m_arrData.logItems[i], m_arrData.logPayment[i]);
        }
    }

    public List<Area> LoadAreaLog()
    {
        List<Area> sales = new List<Area>();
        for (int i = 0; i < m_arrData.logPayment.Length; ++i)
        {
            if (m_arrData.logChars[i] == -1) continue; // an empty slot (a sale may pay nothing)

            Area sale = new Area();
            sale.CharacterIndexInArea = m_arrData.logChars[i];
            sale.ItemInArea = _GetItem(m_arrData.logItems[i]);
            // A payment of 0 takes the gems branch and gives 0 gems, so a sale that paid nothing
            // loads with neither; -5 loads as 5 gems.
            if (m_arrData.logPayment[i] > 0)
                sale.CoinsInArea = m_arrData.logPayment[i];
            else
                sale.GemsInArea = -m_arrData.logPayment[i];
            sales.Add(sale);
        }
        return sales;
    }

    private Item _GetItem(int itemIndex)
    {
        // -1 means no item; any other index goes straight into the cafe's ItemList.
        return itemIndex >= 0 ? GameManager.Instance.GetCafe.ItemList[itemIndex] : null;
    }
    #endregion

    #region Characters
    public int GetVisitCount(int charIndex)
    {
        return m_arrData.visitCounts[charIndex];
    }

    public int GetCharacterState(int charIndex)
    {
        return m_arrData.charStates[charIndex];
    }

    public int GetCharacterInterval(int charIndex)
    {
        return m_arrData.charIntervals[charIndex];
    }

    public int GetCostumeBodyIndex(int charIndex)
    {
        return m_arrData.costumeBodyIndex[charIndex];
    }

    public int GetCostumeHeadIndex(int charIndex)
    {
        return m_arrData.costumeHeadIndex[charIndex];
    }

    public int GetCostumeSpecialIndex(int charIndex)
    {
        return m_arrData.costumeSpecialIndex[charIndex];
    }

    public int GetAutoPlayState(int charIndex)
    {
        return m_arrData.autoPlayState[charIndex];
    }

    public void SetAutoPlayState(int charIndex, int state)
    {
        m_arrData.autoPlayState[charIndex] = state;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.AUTO_PLAY_STATE, charIndex, state);
    }

    /// <summary>
    /// Saves every senpai's visits, state and time inside.
    /// </summary>
    public void SaveCharacterData()
    {
        // Each character's own CharacterIndex picks the slot, so the list's order does not matter.
        foreach (Character c in CharacterManager.Instance.CharacterList)
        {
            m_arrData.visitCounts[c.CharacterIndex] = c.VisitCount;
            // The state is stored as its int value, so saved numbers depend on the order of
            // Character.State.
            m_arrData.charStates[c.CharacterIndex] = (int)c.CurrentState;
            m_arrData.charIntervals[c.CharacterIndex] = c.TimeFramesElapsed;
            _SaveCharacter(c.CharacterIndex);
        }
    }

    public void SetCharacterState(int charIndex, Character.State state)
    {
        m_arrData.charStates[charIndex] = (int)state;
        _SaveCharacter(charIndex);
    }

    public void SetCharacterInterval(int charIndex, int interval)
    {
        m_arrData.charIntervals[charIndex] = interval;
        _SaveCharacter(charIndex);
    }

    public bool IsSenpaiSeen(int charIndex)
    {
        return m_arrData.nameIndex[charIndex] != NAME_INDEX_NOT_SEEN;
    }

    public void SetToSeen(int charIndex)
    {
        m_arrData.nameIndex[charIndex] = NAME_INDEX_SEEN;
        _SaveCharacter(charIndex);
    }

    public void IncrementItemUseCount(int charIndex, int itemIndex)
    {
        // Incremented in memory first, then the new count is written.
        m_arrData.itemUseCounts[charIndex][itemIndex]++;
        DatabaseManager.Instance.SetItemUseCounts(charIndex, itemIndex, m_arrData.itemUseCounts[charIndex][itemIndex]);
    }

    private void _SaveCharacter(int i)
    {
        // Rewrites the senpai's whole row, so the other values in memory must already be current
        // whenever any one of them changes.
        DatabaseManager.Instance.SetCharData(i, m_arrData.nameIndex[i], m_arrData.visitCounts[i], m_arrData.charStates[i],
            m_arrData.charIntervals[i], m_arrData.favPhotoIndex[i * 2], m_arrData.favPhotoIndex[i * 2 + 1]);
    }
    #endregion

    #region Senpai Hearts, Chocolates, Interactions
    public int GetSenpaiHeartSegments(int charIndex)
    {
        return m_arrData.charHeartSegments[charIndex];
    }

    public void SetSenpaiHeartSegments(int charIndex, int segments)
    {
        m_arrData.charHeartSegments[charIndex] = segments;
        // Like every setter in this region, this goes through _SaveCharacterTwo and writes all
        // five of the senpai's values.
        _SaveCharacterTwo(charIndex);
    }

    public bool HasSenpaiInteractionHeart(int charIndex)
    {
        return m_arrData.hasDoneHeartInteraction[charIndex];
    }

    public void SetSenpaiInteractionHeart(int charIndex, bool hasDone)
    {
        m_arrData.hasDoneHeartInteraction[charIndex] = hasDone;
        _SaveCharacterTwo(charIndex);
    }

    // the chocolate given is the interaction heart's column, hasGivenChoco
    public bool HasGivenSenpaiChoco(int charIndex)
    {
        return m_arrData.hasDoneHeartInteraction[charIndex];
    }

    public void SetGivenSenpaiChoco(int charIndex, bool hasGiven)
    {
        // Goes through SetSenpaiInteractionHeart, so HasSenpaiInteractionHeart also answers true
        // once chocolate is given.
        SetSenpaiInteractionHeart(charIndex, hasGiven);
    }

    public bool HasSenpaiInteractionCafe(int charIndex)
    {
        return m_arrData.hasDoneHeartCafe[charIndex];
    }

    public void SetSenpaiInteractionCafe(int charIndex, bool hasDone)
    {
        m_arrData.hasDoneHeartCafe[charIndex] = hasDone;
        _SaveCharacterTwo(charIndex);
    }

    public int GetSenpaiLastVisitNum(int charIndex)
    {
        return m_arrData.heartIntercationLastVisitCount[charIndex];
    }

    public void SetSenpaiLastVisitNum(int charIndex, int visitNum)
    {
        m_arrData.heartIntercationLastVisitCount[charIndex] = visitNum;
        _SaveCharacterTwo(charIndex);
    }

    public void SetSenpaiInteractionTimeStamp(int charIndex)
    {
        // This stamp lives only in the database; IsSenpaiConsecutiveInteractionPlayer reads it
        // back.
        DatabaseManager.Instance.SetCharTimeStamp(charIndex, System.DateTime.Now);
    }

    /// <summary>
    /// True when the player's last interaction with the senpai was today or yesterday.
    /// </summary>
    public bool IsSenpaiConsecutiveInteractionPlayer(int charIndex)
    {
        // Counts calendar days. A last interaction at 23:50 yesterday, checked at 00:10, gives 1
        // and true; two days back gives 2 and false; a stamp in the future gives a negative count
        // and true.
        return (System.DateTime.Now.Date - DatabaseManager.Instance.GetCharTimeStamp(charIndex).Date).TotalDays <= 1;
    }

    private void _SaveCharacterTwo(int i)
    {
        DatabaseManager.Instance.SetCharDataTwo(i, m_arrData.hasDoneHeartCafe[i], m_arrData.hasDoneHeartInteraction[i],
            m_arrData.visitCountsTwo[i], m_arrData.charHeartSegments[i], m_arrData.heartIntercationLastVisitCount[i]);
    }
    #endregion

    #region Daily Rewards
    public int GetDaysPlaying()
    {
        return m_data.daysPlaying;
    }

    public void ResetDaysPlaying()
    {
        // Zeroes the count both in memory and in the database.
        m_data.daysPlaying = 0;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_PLAYING, 0);
    }

    public void SetHasGotFirstReward()
    {
        // Receiving the first reward starts the day count again from 0.
        ResetDaysPlaying();
    }
    #endregion

    #region Photos
    /// <summary>
    /// The first empty slot of the senpai's album, -1 when it is full.
    /// </summary>
    public int GetNextAvailableSlotIndex(int charIndex)
    {
        // Slots are checked in order, so an emptied earlier slot is used before later ones. A size
        // of 0 or -1 counts as empty.
        for (int i = 0; i < m_arrData.actualSizes[charIndex].Length; ++i)
        {
            if (m_arrData.actualSizes[charIndex][i] <= 0) return i;
        }
        return -1;
    }

    public void SavePhoto(int charIndex, int slotIndex, Texture2D photo)
    {
        // A slot of -1, which GetNextAvailableSlotIndex returns for a full album, saves nothing.
        if (slotIndex < 0) return;
        byte[] bytes = photo.EncodeToPNG();
        m_arrData.photoData[charIndex][slotIndex] = bytes;
        // The PNG's byte count becomes the slot's size, and that size is what marks the slot as
        // taken.
        m_arrData.actualSizes[charIndex][slotIndex] = bytes.Length;
        DatabaseManager.Instance.SetPhotoSizeData(charIndex, slotIndex, bytes.Length, bytes);
    }
    #endregion
}
#endregion
