using UnityEngine;
using System.Collections.Generic;
using System;
using Mono.Data.Sqlite;
using PRIRORA.Security;

#region DatabaseManager
/// <summary>
/// Database manager.
/// </summary>
public class DatabaseManager : Manager
{

    #region DatabaseManager Member Variables, Structs, Enums

    /// <summary>
    /// Database types.  Used to generalize the code if we ever wanted multiple database path per app.
    /// Currently only one type.
    /// </summary>
    private enum DbType
    {
        GAME,               // 0
    }

    /// <summary>
    /// String types IDs.  Probably bad practice but using these IDs to differentiate different view controllers.
    /// </summary>
    public enum StringID
    {
        /// <summary>
        /// Values are the S_id keys and row positions in LoadData, so members must not be reordered
        /// or inserted in the middle. SIZE is the count, not a key.
        /// </summary>
        USER_ID,               // 0
        SCREEN_NAME,           // 1
        TOKEN,                 // 2
        TOKEN_SECRET,          // 3
        OWNER_NAME,            // 4
        CAFE_NAME,             // 5
        DATE_TIME,             // 6
        LATEST_URL,            // 7
        PLAYER_ID,             // 8
        FRIEND_CODES,          // 9
        SIZE                   // 10
    }

    /// <summary>
    /// Integer and boolean types IDs.  Probably bad practice but using these IDs to differentiate different view controllers.
    /// </summary>
    public enum IntBoolID
    {
        /// <summary>
        /// Values are IB_id keys read by position in LoadData. Ids 11 to 16 are added to older
        /// databases through m_updateStrings.
        /// </summary>
        IS_BGM_ON,                  // 0
        IS_SFX_ON,                  // 1
        HAS_DONE_TUTORIAL,          // 2
        HAS_UPGRADED_CAFE ,         // 3
        HAS_COMPLETED_DAILY_REWARDS,// 4
        COINS,                      // 5
        GEMS,                       // 6
        COFFEE_EQUIP_INDEX_1,       // 7
        COFFEE_EQUIP_INDEX_2,       // 8
        THEME_EQUIP_INDEX,          // 9
        DAYS_PLAYING,               // 10
        IS_ADS_ON,                  // 11
        DAYS_EASTER_EVENT,          // 12
        EASTER_NONE_BLUE_PINK,      // 13
        REDEEM_CODE_STATE,          // 14
        HAS_DONE_CLOSET_TUTORIAL,   // 15
        REDEEM_CODE_STATE_2,        // 16
        SIZE                        // 17
    }

    /// <summary>
    /// Floating type IDs.  Probably bad practice but using these IDs to differentiate different view controllers.
    /// </summary>
    public enum FloatingID
    {
        /// <summary>
        /// Values are F_id keys and row positions in LoadData.
        /// </summary>
        COFFEE_EQUIP_AMOUNT_1,     // 0
        COFFEE_EQUIP_AMOUNT_2,     // 1
        SIZE                        // 2
    }

    /// <summary>
    /// Integer array IDs.  Probably bad practice but using these IDs to differentiate different view controllers.
    /// </summary>
    public enum IntArrayID
    {
        /// <summary>
        /// These ids are not stored; they select which table and column SetIntegerValue writes.
        /// </summary>
        FAV_PHOTO_INDEX1,   // 0
        FAV_PHOTO_INDEX2,   // 1
        COFFEE_COUNTS,      // 2
        ITEM_COUNTS,        // 3
        THEME_COUNTS,       // 4
        AREA_ITEMS,         // 5
        AREA_CHARS,         // 6
        VISIT_COUNTS,       // 7
        CHAR_STATES,        // 8
        CHAR_INTERVALS,     // 9
        LOG_ITEMS,          // 10
        LOG_CHARS,          // 11
        LOG_PAYMENT,        // 12
        COSTUME_INDEX_BODY, // 13
        AUTO_PLAY_STATE,    // 14
        AUTO_PLAY_STATE_TWO,// 15
        COSTUME_INDEX_HEAD, // 16
        COSTUME_INDEX_SPECIAL,// 17
        COSTUME_COUNTS,// 18
        SIZE                // 19
    }

    /// <summary>
    /// A structure that is used for batch committing many commands together.  Not sure if this actually helps with the speed of the commits.
    /// </summary>
    private struct CommandStruct
    {
        public string command;
        /// <summary>
        /// Null when the command has no parameter.
        /// </summary>
        public SqliteParameter param;

        #region Class Functions

        /// <summary>
        /// New command variation struct.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="param"></param>
        public CommandStruct(string command, SqliteParameter param)
        {
            this.command = command;
            this.param = param;
        }

        #endregion
    }

    // file paths
    private string[] m_dataPaths = { "NMS.db" };

    // returned path
    private string[] m_perDataPaths = { Application.persistentDataPath + "/NMS.db" };

    /// <summary>
    /// Paired index by index with m_checkUpdateStrings: entry i runs only when check query i found
    /// no row. Both arrays must keep the same length and order. A length mismatch makes
    /// _SetBooleans and _RunUpdates log an error and do nothing.
    /// </summary>
    private readonly string[] m_updateStrings = {   "INSERT INTO areas (A_id, C_id, I_id) VALUES (12, -1, -1)", "INSERT INTO areas (A_id, C_id, I_id) VALUES (13, -1, -1)", 
                                                    "INSERT INTO integersandbooleans (IB_id, val) VALUES (11, 1)", "INSERT INTO integersandbooleans (IB_id, val) VALUES (12, 0)", 
                                                    "INSERT INTO integersandbooleans (IB_id, val) VALUES (13, 0)", "INSERT INTO integersandbooleans (IB_id, val) VALUES (14, 0)",       
                                                    "INSERT INTO integersandbooleans (IB_id, val) VALUES (15, 0)", "INSERT INTO integersandbooleans (IB_id, val) VALUES (16, 0)",       
                                                    "INSERT INTO coffee (Co_id, countVal) VALUES (5, 0)", "INSERT INTO coffee (Co_id, countVal) VALUES (6, 0)",    
                                                    "INSERT INTO strings (S_id, val) VALUES (6, \"\")", "INSERT INTO strings (S_id, val) VALUES (7, \"\")",                              
                                                    "INSERT INTO strings (S_id, val) VALUES (8, \"\")", "INSERT INTO strings (S_id, val) VALUES (9, \"\")"            
    };

    /// <summary>
    /// Each query selects exactly the row the insert at the same index in m_updateStrings would
    /// add.
    /// </summary>
    private readonly string[] m_checkUpdateStrings = {  "SELECT * FROM areas WHERE (A_id=12)", "SELECT * FROM areas WHERE (A_id=13)",
                                                        "SELECT * FROM integersandbooleans WHERE (IB_id=11)",  "SELECT * FROM integersandbooleans WHERE (IB_id=12)",
                                                        "SELECT * FROM integersandbooleans WHERE (IB_id=13)",  "SELECT * FROM integersandbooleans WHERE (IB_id=14)",
                                                        "SELECT * FROM integersandbooleans WHERE (IB_id=15)",  "SELECT * FROM integersandbooleans WHERE (IB_id=16)",
                                                        "SELECT * FROM coffee WHERE (Co_id=5)",  "SELECT * FROM coffee WHERE (Co_id=6)",
                                                        "SELECT * FROM strings WHERE (S_id=6)",  "SELECT * FROM strings WHERE (S_id=7)",
                                                        "SELECT * FROM strings WHERE (S_id=8)",  "SELECT * FROM strings WHERE (S_id=9)"      
    };

    /// <summary>
    /// Static instance of the database manager.
    /// </summary>
    private static DatabaseManager s_instance = null;

    // a bunch of booleans to upgrade database only if necessary
    private bool m_willAddInterHeartColumn = false;
    private bool m_willAddCostumeBodyColumn = false;
    private bool m_willAddCostumeHeadColumn = false;
    private bool m_willAddCostumeSpecialColumn = false;
    private bool m_willAddAutoStateColumn = false;
    private bool m_willAddAutoStateColumn2 = false;
    private bool m_willCreateCostumeTable = false;
    private bool m_willAddNewHeartColumn = false;
    private bool m_willAddNewVisitCount = false;
    private bool m_willAddHeartSegments = false;
    private bool m_willAddBdayCGUnlock = false;
    private bool m_willAddHeartLastVisitNum = false;
    private bool m_willAddInteractionTimeStamp = false;

    // bunch of stuff
    private int m_logCount = 0;
    /// <summary>
    /// Null until the one-time database update starts; then one entry per check query.
    /// </summary>
    private bool[] m_willRunString = null;
    private bool m_hasFinishedUpdating = false;
    private int m_verificationIndex = 0;
    private WWW m_dbWWW = null;
    /// <summary>
    /// Commands collected while m_isBatchCommit is true; replaced with a new list after each batch
    /// run.
    /// </summary>
    private List<CommandStruct> m_commandQueue = null;
    private bool m_isBatchCommit = false;
    #endregion

    /// <summary>
    /// Grab the singleton instance of DatabaseManager.
    /// </summary>
    public static DatabaseManager Instance
    {
        get { return s_instance; }
    }

    public string DataPath
    {
        get
        {
            return m_perDataPaths[0];
        }
    }

    #region Manager Virtual Functions
    /// <summary>
    /// Initializes the manager.
    /// </summary>
    /// <param name="param"></param>
    protected override void _Initialize(params object[] param)
    {
        // Set before anything else so Instance is usable as soon as initialization starts.
        s_instance = this;
        m_commandQueue = new List<CommandStruct>();

        // Replaces the initializer's path array with an empty one of m_dataPaths' length. Until
        // DbAccess.VerifyDatabases writes it, DataPath returns null.
        m_perDataPaths = new string[m_dataPaths.Length];
        m_verificationIndex = 0;
    }
    /// <summary>
    /// Update the manager every frame.
    /// </summary>
    /// <param name="dt"></param>
    protected override void _Update(float dt)
    {

    }
    /// <summary>
    /// Called when the game app is quit.
    /// </summary>
    protected override void _Dispose()
    {
        s_instance = null;
        m_dbWWW.Dispose();
    }

    protected override void _Unpause() { }

    /// <summary>
    /// Has the database manager initialized yet.  Verifies the database file and runs the database updates once.
    /// </summary>
    /// <returns></returns>
    protected override bool _HasInitialized()
    {
        // checking if the file exists
        if(!DbAccess.VerifyDatabases(ref m_dbWWW, ref m_verificationIndex, m_dataPaths, ref m_perDataPaths))
        {
            return false;
        }

        // need to update everything 
        if (m_willRunString == null)
        {
            m_willRunString = new bool[m_checkUpdateStrings.Length];
            _UpdateDatabase();
        }

        // updating
        if (!m_hasFinishedUpdating)
        {
            return false;
        }

        return true;
    }
    #endregion

    #region Load Data

    /// <summary>
    /// Read database.
    /// </summary>
    public void LoadData(ref DataManager.Data dataStruct, ref DataManager.ArrayData arrDataStruct)
    {
        // data struct loading

        #region IntBool Data

        // Db Query
        object[][] intBoolDb = _SqlSelectCommand("SELECT val FROM integersandbooleans ORDER BY (IB_id) ASC");

        // no results
        if (intBoolDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        // Rows are indexed by IntBoolID value, which relies on ORDER BY IB_id and ids starting at
        // 0 without gaps. Only a stored 1 reads as true.
        dataStruct.bgmOn = (int)intBoolDb[(int)IntBoolID.IS_BGM_ON][0] == 1;
        dataStruct.sfxOn = (int)intBoolDb[(int)IntBoolID.IS_SFX_ON][0] == 1;
        dataStruct.hasDoneTutorial = (int)intBoolDb[(int)IntBoolID.HAS_DONE_TUTORIAL][0] == 1;
        dataStruct.hasUpgradedCafe = (int)intBoolDb[(int)IntBoolID.HAS_UPGRADED_CAFE][0] == 1;
        dataStruct.hasCompletedDailyRewards = (int)intBoolDb[(int)IntBoolID.HAS_COMPLETED_DAILY_REWARDS][0] == 1;
        dataStruct.coins = new SecureInt((int)intBoolDb[(int)IntBoolID.COINS][0]);
        dataStruct.gems = new SecureInt((int)intBoolDb[(int)IntBoolID.GEMS][0]);
        dataStruct.coffeeEquip = new SecureInt((int)intBoolDb[(int)IntBoolID.COFFEE_EQUIP_INDEX_1][0]);
        dataStruct.coffeeEquip2 = new SecureInt((int)intBoolDb[(int)IntBoolID.COFFEE_EQUIP_INDEX_2][0]);
        dataStruct.themeEquip = new SecureInt((int)intBoolDb[(int)IntBoolID.THEME_EQUIP_INDEX][0]);
        dataStruct.daysPlaying = (int)intBoolDb[(int)IntBoolID.DAYS_PLAYING][0];
        // Goes to GameParam rather than the struct. Ids 12 to 16 are not loaded here.
        GameParam.IsAdsOn = (int)intBoolDb[(int)IntBoolID.IS_ADS_ON][0] == 1; 

        #endregion

        #region String Data

        // Db Query
        object[][] stringDb = _SqlSelectCommand("SELECT val FROM strings ORDER BY (S_id) ASC");

        // no results
        if (stringDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        // DATE_TIME to FRIEND_CODES are not loaded here.
        arrDataStruct.userID = (string)stringDb[(int)StringID.USER_ID][0];
        arrDataStruct.screenName = (string)stringDb[(int)StringID.SCREEN_NAME][0];
        arrDataStruct.token = (string)stringDb[(int)StringID.TOKEN][0];
        arrDataStruct.tokenSecret = (string)stringDb[(int)StringID.TOKEN_SECRET][0];
        arrDataStruct.ownerName = (string)stringDb[(int)StringID.OWNER_NAME][0];
        arrDataStruct.cafeName = (string)stringDb[(int)StringID.CAFE_NAME][0];

        // last minute bug fix hack -- setting out of range value to stop the start of cafe from getting passed if it was saved that way before.
        if (!dataStruct.hasDoneTutorial) 
        {
            if (arrDataStruct.ownerName != "\n\n\n\n\n") 
            {
                return;
            }
        }

        #endregion

        #region Floating Data

        // Db Query
        object[][] floatingDb = _SqlSelectCommand("SELECT val FROM floating ORDER BY (F_id) ASC");

        // no results
        if (floatingDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        dataStruct.coffeeAmount = (float)floatingDb[(int)FloatingID.COFFEE_EQUIP_AMOUNT_1][0];
        dataStruct.coffeeAmount2 = (float)floatingDb[(int)FloatingID.COFFEE_EQUIP_AMOUNT_2][0];

        #endregion

        #region Photo Data

        // Db Query
        object[][] photoDb = _SqlSelectCommand("SELECT C_id, slotIndex, byteData, actualSize FROM photos");

        // no results
        if (photoDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        // parsing
        arrDataStruct.photoData = new byte[CharacterManager.MAX_NUM_SENPAI][][];
        arrDataStruct.actualSizes = new int[CharacterManager.MAX_NUM_SENPAI][];
        for (int i = 0; i < CharacterManager.MAX_NUM_SENPAI; ++i)
        {
            arrDataStruct.actualSizes[i] = new int[20];
            arrDataStruct.photoData[i] = new byte[20][];
        }
        for (int i = 0; i < photoDb.Length; i++)
        {
            object[] row = photoDb[i];
            if (row.Length == 4)
            {
                // parsing
                int charID = (int)row[0];
                int slotIndex = (int)row[1];
                byte[] byteArray = (byte[])row[2];
                int actualSize = (int)row[3];

                if (charID >= 0 && charID < CharacterManager.MAX_NUM_SENPAI && slotIndex >= 0 && slotIndex < 20) 
                {
                    // save data
                    arrDataStruct.actualSizes[charID][slotIndex] = actualSize;

                    // add empty thumbnail if file is set to actual size = -1
                    if (actualSize <= 0) 
                    {
                        arrDataStruct.photoData[charID][slotIndex] = new byte[128 * 128];
                    }
                    else
                    {
                        arrDataStruct.photoData[charID][slotIndex] = byteArray;
                    }
                }
            }
        }

        #endregion

        #region ItemUsage Data

        // Db Query
        object[][] itemUsageDb = 
            _SqlSelectCommand("SELECT C_id, I_id, countVal FROM itemusages");

        // no results
        if (itemUsageDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        // parsing
        arrDataStruct.itemUseCounts = new int[CharacterManager.MAX_NUM_SENPAI][];
        for (int i = 0; i < CharacterManager.MAX_NUM_SENPAI; ++i)
        {
            arrDataStruct.itemUseCounts[i] = new int[70];
        }
        for (int i = 0; i < itemUsageDb.Length; i++)
        {
            object[] row = itemUsageDb[i];
            if (row.Length == 3)
            {
                // parsing
                int charID = (int)row[0];
                int itemID = (int)row[1];
                int countVal = (int)row[2];

                if (charID >= 0 && charID < CharacterManager.MAX_NUM_SENPAI && itemID >= 0 && itemID < 70)
                {
                    arrDataStruct.itemUseCounts[charID][itemID] = countVal;
                }
            }
        }

        #endregion

        #region Character Information Data

        // Db Query
        object[][] characterDb = 
            _SqlSelectCommand("SELECT nameIndex, visitCountVal, stateIndex, intervalVal, " +
                "favPhotoIndexOne, favPhotoIndexTwo, cosIndex, autoPlayState, cosIndexOne, cosIndexTwo " +
                              "FROM characters ORDER BY (C_id) ASC");

        // no results
        if (characterDb == null) 
        {
            Debug.Log("no result");
            return;
        }
            
        // initialize
        arrDataStruct.favPhotoIndex = new int[52]; // two for each character
        arrDataStruct.nameIndex = new int[CharacterManager.MAX_NUM_SENPAI];
        arrDataStruct.visitCounts = new int[CharacterManager.MAX_NUM_SENPAI];
        arrDataStruct.charStates = new int[CharacterManager.MAX_NUM_SENPAI];
        arrDataStruct.charIntervals = new int[CharacterManager.MAX_NUM_SENPAI];

        // parsing
        for (int i = 0; i < CharacterManager.MAX_NUM_SENPAI; i++)
        {
            object[] row_1 = characterDb[i];

            if (row_1 != null)
            {
                arrDataStruct.nameIndex[i] = (int)row_1[0];
                arrDataStruct.visitCounts[i] = (int)row_1[1];
                arrDataStruct.charStates[i] = (int)row_1[2];
                arrDataStruct.charIntervals[i] = (int)row_1[3];
                arrDataStruct.favPhotoIndex[i*2] = (int)row_1[4];
                arrDataStruct.favPhotoIndex[i*2+1] = (int)row_1[5]; 
                arrDataStruct.costumeBodyIndex[i] = (int)row_1[6];
                arrDataStruct.autoPlayState[i] = (int)row_1[7];
                arrDataStruct.costumeHeadIndex[i] = (int)row_1[8];
                arrDataStruct.costumeSpecialIndex[i] = (int)row_1[9];
            }
        }

        #endregion

        #region Character Heart-Choco-Visit Data

        // Db Query
        object[][] characterDb2 = 
            _SqlSelectCommand("SELECT hasCafeSpecial, hasGivenChoco, visitCountValTwo, heartLastVisit, heartCountVal " +
                              "FROM characters ORDER BY (C_id) ASC");

        // no results
        if (characterDb2 == null) 
        {
            Debug.Log("no result");
            return;
        }

        // parsing
        for (int i = 0; i < CharacterManager.MAX_NUM_SENPAI; i++)
        {
            // hasDoneHeartCafe, hasDoneHeartInteraction, visitCountsTwo,
            // heartIntercationLastVisitCount and charHeartSegments are not allocated here; the
            // caller must provide them with at least MAX_NUM_SENPAI entries.
            object[] row_1 = characterDb2[i];
            if (row_1 != null)
            {
                arrDataStruct.hasDoneHeartCafe[i] = (int)row_1[0] == 1;
                arrDataStruct.hasDoneHeartInteraction[i] = (int)row_1[1] == 1;
                arrDataStruct.visitCountsTwo[i] = (int)row_1[2];
                arrDataStruct.heartIntercationLastVisitCount[i] = (int)row_1[3];
                arrDataStruct.charHeartSegments[i] = (int)row_1[4];
            }
        }

        #endregion

        #region Coffee Number Data

        // Db Query
        object[][] coffeeDb = _SqlSelectCommand("SELECT countVal FROM coffee ORDER BY (Co_id) ASC");

        // no results
        if (coffeeDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        // parsing
        arrDataStruct.coffeeCounts = new int[7];
        for (int i = 0; i < 7; i++)
        {
            object[] row_1 = coffeeDb[i];
            if (row_1 != null)
            {
                arrDataStruct.coffeeCounts[i] = (int)row_1[0];
            }
        }

        #endregion

        #region Item Number Data

        // Db Query
        object[][] itemDb = _SqlSelectCommand("SELECT countVal FROM items ORDER BY (I_id) ASC");

        // no results
        if (itemDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        // parsing
        arrDataStruct.itemCounts = new int[70];
        for (int i = 0; i < 70; i++)
        {
            object[] row_1 = itemDb[i];
            if (row_1 != null)
            {
                arrDataStruct.itemCounts[i] = (int)row_1[0];
            }
        }

        #endregion

        #region Costume Number Data

        // Db Query
        object[][] costumeDb = _SqlSelectCommand("SELECT countVal FROM costumes ORDER BY (Cos_id) ASC");

        // no results
        if (costumeDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        // parsing
        arrDataStruct.costumeCounts = new int[190];
        for (int i = 0; i < 190; i++)
        {
            object[] row_1 = costumeDb[i];
            if (row_1 != null)
            {
                arrDataStruct.costumeCounts[i] = (int)row_1[0];
            }
        }

        #endregion

        #region Theme Number Data

        // Db Query
        object[][] themeDb = _SqlSelectCommand("SELECT countVal FROM themes ORDER BY (T_id) ASC");

        // no results
        if (themeDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        // parsing
        arrDataStruct.themeCounts = new int[11];
        for (int i = 0; i < 11; i++)
        {
            object[] row_1 = themeDb[i];
            if (row_1 != null)
            {
                arrDataStruct.themeCounts[i] = (int)row_1[0];
            }
        }

        #endregion

        #region Area Data

        // Db Query
        object[][] areaDb = 
            _SqlSelectCommand("SELECT C_id, I_id FROM areas ORDER BY (A_id) ASC");

        // no results
        if (areaDb == null) 
        {
            Debug.Log("no result");
            return;
        }
        
        // parsing
        arrDataStruct.areaItems = new int[14];
        arrDataStruct.areaChars = new int[14];
        for (int i = 0; i < 14; i++)
        {
            object[] row_1 = areaDb[i];
            if (row_1 != null)
            {
                arrDataStruct.areaChars[i] = (int)row_1[0];
                arrDataStruct.areaItems[i] = (int)row_1[1];
            }
        }

        #endregion

        #region Log Data

        // Db Query
        object[][] logDb = 
            _SqlSelectCommand("SELECT paymentVal, C_id, I_id FROM logvalues ORDER BY (L_id) ASC");

        // no results
        if (logDb == null) 
        {
            Debug.Log("no result");
            return;
        }

        // parsing
        arrDataStruct.logChars = new int[100];
        arrDataStruct.logItems = new int[100];
        arrDataStruct.logPayment = new int[100];
        for (int i = 0; i < 100; i++)
        {
            object[] row_1 = logDb[i];
            if (row_1 != null)
            {
                // paymentVal is the first selected column.
                arrDataStruct.logPayment[i] = (int)row_1[0];
                arrDataStruct.logChars[i] = (int)row_1[1];
                arrDataStruct.logItems[i] = (int)row_1[2];
            }
        }

        #endregion
    }

    #endregion

    #region Other Functions

    /// <summary>
    /// Does a big query to recompute the database.  Only executed if specific changes are made.  For example:  when the data size grow or new columns are added.
    /// </summary>
    public void Defragment()
    {
        SqliteConnection dbcon = new SqliteConnection("URI=file:" + _Dir);

        try
        {
            // open database
            dbcon.Open();

            // VACUUM rebuilds the whole file. Only UnityException is caught, so a SqliteException
            // reaches the caller.
            SqliteCommand cmnd = new SqliteCommand("VACUUM", dbcon);
            cmnd.ExecuteNonQuery(); // executes the command line

        }
        catch (UnityException e)
        {
            Debug.Log(e);
        }
    }

    #endregion

    #region Set Functions

    /// <summary>
    /// Save how often a character has used an item.
    /// </summary>
    /// <param name="charID"></param>
    /// <param name="itemID"></param>
    /// <param name="countVal"></param>
    public void SetItemUseCounts(int charID, int itemID, int countVal)
    {
        // Setters only UPDATE existing rows and never insert. A missing row is left unchanged
        // without error, so rows must come from _RunUpdates or _AddLoopCommands.
        _SqlCommand("UPDATE itemusages SET countVal=" + countVal.ToString() + " WHERE (C_id=" + charID.ToString() + 
                    " AND I_id=" + itemID.ToString() + ")");
    }


    /// <summary>
    /// Save photo thumbnail with a actual size to pull the large texture.
    /// </summary>
    /// <param name="charID"></param>
    /// <param name="photoIndex"></param>
    /// <param name="sizeVal"></param>
    /// <param name="byteVal"></param>
    public void SetPhotoSizeData(int charID, int photoIndex, int sizeVal, byte[] byteVal)
    {
        // The blob goes through a parameter whose name matches @byteArray in the statement.
        var parameter = new SqliteParameter("byteArray", byteVal);
        _SqlCommand("UPDATE photos SET byteData=@byteArray, actualSize=" + sizeVal.ToString() + 
                    " WHERE (C_id=" + charID.ToString() + " AND slotIndex=" + photoIndex.ToString() + ")", parameter);
    }

    /// <summary>
    /// Save photo with just the size.
    /// </summary>
    /// <param name="charID"></param>
    /// <param name="photoIndex"></param>
    /// <param name="sizeVal"></param>
    public void SetActualSizes(int charID, int photoIndex, int sizeVal)
    {
        _SqlCommand("UPDATE photos SET actualSize=" + sizeVal.ToString() + " WHERE (C_id=" + charID.ToString() + 
                    " AND slotIndex=" + photoIndex.ToString() + ")");
    }

    /// <summary>
    /// Set the photo that the player replaced with the camera.
    /// </summary>
    /// <param name="charID"></param>
    /// <param name="photoIndex"></param>
    /// <param name="byteVal"></param>
    public void SetPhotoData(int charID, int photoIndex, byte[] byteVal)
    {
        var parameter = new SqliteParameter("byteArray", byteVal);
        _SqlCommand("UPDATE photos SET byteData=@byteArray WHERE (C_id=" + charID.ToString() + " AND slotIndex=" + photoIndex.ToString() + ")", parameter);
    }
    /// <summary>
    /// Save the name index, visit counts, states, interval index, favIndex 1 and 2.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="nameIndex"></param>
    /// <param name="visitCount"></param>
    /// <param name="stateIndex"></param>
    /// <param name="intervalIndex"></param>
    /// <param name="favIndexOne"></param>
    /// <param name="favIndexTwo"></param>
    public void SetCharData(int index, int nameIndex, int visitCount, int stateIndex, int intervalIndex, int favIndexOne, int favIndexTwo)
    {
        // An out-of-range index is ignored without a message.
        if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
        {
            _SqlCommand("UPDATE characters SET nameIndex=" + nameIndex.ToString() + ", visitCountVal=" + visitCount.ToString() + ", stateIndex=" + stateIndex.ToString() + 
                    ", intervalVal=" + intervalIndex.ToString() + ", favPhotoIndexOne=" + favIndexOne.ToString() + ", favPhotoIndexTwo= " + favIndexTwo.ToString() + 
                    " WHERE (C_id=" + index.ToString() + ")");    
        }
    }

    /// <summary>
    /// Save the extra gallery bday CG unlock.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="hasSeenBdayCG"></param>
    public void SetCanSeeBdayCG(int index, bool hasSeenBdayCG)
    {
        if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
        {
            // Booleans are stored as 0 or 1; loaders treat only 1 as true.
            int stringVal = 0;
            if (hasSeenBdayCG)
            {
                stringVal = 1;
            }
            _SqlCommand("UPDATE characters SET hasUnlockBdayCG=" + stringVal.ToString() + " WHERE (C_id=" + index.ToString() + ")");    
        }
    }

    /// <summary>
    /// Gets the extra gallery bday cg unlock state value.
    /// </summary>
    /// <param name="charIndex"></param>
    /// <returns></returns>
    public bool GetCanSeeBdayCG(int charIndex)
    {
        // Db Query
        object[][] boolDb = _SqlSelectCommand("SELECT hasUnlockBdayCG FROM characters WHERE (C_id=" + charIndex + ")");

        if (boolDb == null)
        {
            Debug.Log("no result");
            return false;
        }

        // success!
        return (int)boolDb[0][0] == 1;
    }

    /// <summary>
    /// Save all valentine's heart state info.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="hasCafeHeart"></param>
    /// <param name="hasInteractHeart"></param>
    /// <param name="newVisitCount"></param>
    /// <param name="heartSegments"></param>
    /// <param name="heartVisitNum"></param>
    public void SetCharDataTwo(int index, bool hasCafeHeart, bool hasInteractHeart, int newVisitCount, int heartSegments, int heartVisitNum)
    {
        if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
        {
            int stringVal = 0;
            if (hasCafeHeart)
            {
                stringVal = 1;
            }
            int stringVal2 = 0;
            if (hasInteractHeart)
            {
                stringVal2 = 1;
            }
            _SqlCommand("UPDATE characters SET hasCafeSpecial=" + stringVal.ToString() + ", hasGivenChoco=" + stringVal2.ToString() + ", visitCountValTwo=" + newVisitCount.ToString() + 
                    ", heartLastVisit=" + heartVisitNum.ToString() + ", heartCountVal=" + heartSegments.ToString() + " WHERE (C_id=" + index.ToString() + ")");    
        }
    }

    /// <summary>
    /// Save character time stamp in string format.
    /// </summary>
    /// <param name="charIndex"></param>
    /// <param name="stringVal"></param>
    public void SetCharTimeStamp(int charIndex, System.DateTime stringVal)
    {
        if (charIndex >= 0 && charIndex < CharacterManager.MAX_NUM_SENPAI)
        {
            // DateTime.ToString uses the current culture. GetCharTimeStamp parses it back with
            // TryParse under whatever culture is active then.
            SqliteParameter parameter = new SqliteParameter("stringValue", stringVal.ToString() );
            _SqlCommand("UPDATE characters SET lastInteraction=@stringValue WHERE (C_id=" + charIndex.ToString() + ")", parameter);
        }
    }

    /// <summary>
    /// Gets the character's last play date time.
    /// </summary>
    /// <param name="charIndex"></param>
    /// <returns></returns>
    public System.DateTime GetCharTimeStamp(int charIndex)
    {
        // Now is returned only for an out-of-range index or a failed query. A null or unparsable
        // stored value makes TryParse set DateTime.MinValue.
        System.DateTime outputTime = System.DateTime.Now;

        if (charIndex >= 0 && charIndex < CharacterManager.MAX_NUM_SENPAI)
        {
            // Db Query
            object[][] timeDb = _SqlSelectCommand("SELECT lastInteraction FROM characters WHERE (C_id=" + charIndex.ToString() + ")");

            if (timeDb == null)
            {
                Debug.Log("no result");
                return outputTime;
            }

            string loadTime = (string)timeDb[0][0];

            // parse and return as time struct
            System.DateTime.TryParse(loadTime, out outputTime);
        }

        return outputTime;
    }

    /// <summary>
    /// Saved the decorations on the cafe map.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="charInt"></param>
    /// <param name="itemInt"></param>
    public void SetAreaValues(int index, int charInt, int itemInt)
    {
        // Out-of-range character or item ids are stored as -1, the empty marker used by areas. The
        // area index itself is not checked.
        if (charInt < 0 || charInt >= CharacterManager.MAX_NUM_SENPAI)
        {
            charInt = -1;
        }
        if (itemInt < 0 || itemInt >= 70)
        {
            itemInt = -1;
        }
        _SqlCommand("UPDATE areas SET I_id= " + itemInt.ToString() + ", C_id=" + charInt.ToString() + " WHERE (A_id=" + index.ToString() + ")");
    }

    /// <summary>
    /// Save the log values with new payments and items and char displayed.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="charInt"></param>
    /// <param name="itemInt"></param>
    /// <param name="paymentInt"></param>
    public void SetLogValues(int index, int charInt, int itemInt, int paymentInt)
    {
        // Only the log index is range-checked; character and item ids are stored as given, unlike
        // the LOG_CHARS and LOG_ITEMS cases.
        if (index >= 0 && index < 100)
        {
            _SqlCommand("UPDATE logvalues SET C_id=" + charInt.ToString() + ", I_id=" + itemInt.ToString() + ", paymentVal=" + paymentInt.ToString() + 
                    " WHERE (L_id=" + index.ToString() + ")");
        }
    }

    /// <summary>
    /// Save the integer value from the integer database prompts.
    /// </summary>
    /// <param name="intArrID"></param>
    /// <param name="index"></param>
    /// <param name="intVal"></param>
    public void SetIntegerValue(IntArrayID intArrID, int index, int intVal)
    {
        // The area cases clamp the value but not the index. The other cases silently skip an
        // out-of-range index. VISIT_COUNTS, CHAR_STATES and CHAR_INTERVALS reach default and write
        // nothing.
        switch (intArrID)
        {
            case IntArrayID.AREA_CHARS:
                if (intVal >= 0 && intVal < CharacterManager.MAX_NUM_SENPAI)
                    _SqlCommand("UPDATE areas SET C_id=" + intVal.ToString() + " WHERE (A_id=" + index.ToString() + ")");
                else
                    _SqlCommand("UPDATE areas SET C_id=-1 WHERE (A_id=" + index.ToString() + ")");
                break;
            case IntArrayID.AREA_ITEMS:
                if (intVal >= 0 && intVal < 70)
                    _SqlCommand("UPDATE areas SET I_id=" + intVal.ToString() + " WHERE (A_id=" + index.ToString() + ")");
                else
                    _SqlCommand("UPDATE areas SET I_id=-1 WHERE (A_id=" + index.ToString() + ")");
                break;
            case IntArrayID.COSTUME_INDEX_BODY:
                if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
                {
                    _SqlCommand("UPDATE characters SET cosIndex=" + intVal.ToString() + " WHERE (C_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.COSTUME_INDEX_HEAD:
                if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
                {
                    _SqlCommand("UPDATE characters SET cosIndexOne=" + intVal.ToString() + " WHERE (C_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.COSTUME_INDEX_SPECIAL:
                if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
                {
                    _SqlCommand("UPDATE characters SET cosIndexTwo=" + intVal.ToString() + " WHERE (C_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.AUTO_PLAY_STATE:
                if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
                {
                    _SqlCommand("UPDATE characters SET autoPlayState=" + intVal.ToString() + " WHERE (C_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.AUTO_PLAY_STATE_TWO:
                if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
                {
                    _SqlCommand("UPDATE characters SET autoPlayStateTwo=" + intVal.ToString() + " WHERE (C_id=" + index.ToString() + ")");
                }
                break;

            case IntArrayID.COFFEE_COUNTS:
                if (index >= 0 && index < 7)
                {
                    _SqlCommand("UPDATE coffee SET countVal=" + intVal.ToString() + " WHERE (Co_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.FAV_PHOTO_INDEX1:
                if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
                {
                    _SqlCommand("UPDATE characters SET favPhotoIndexOne=" + intVal.ToString() + " WHERE (C_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.FAV_PHOTO_INDEX2:
                if (index >= 0 && index < CharacterManager.MAX_NUM_SENPAI)
                {
                    _SqlCommand("UPDATE characters SET favPhotoIndexTwo=" + intVal.ToString() + " WHERE (C_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.COSTUME_COUNTS:
                if (index >= 0 && index < 190)
                {
                    _SqlCommand("UPDATE costumes SET countVal=" + intVal.ToString() + " WHERE (Cos_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.ITEM_COUNTS:
                if (index >= 0 && index < 70)
                {
                    _SqlCommand("UPDATE items SET countVal=" + intVal.ToString() + " WHERE (I_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.THEME_COUNTS:
                if (index >= 0 && index < 11)
                {
                    _SqlCommand("UPDATE themes SET countVal=" + intVal.ToString() + " WHERE (T_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.LOG_CHARS:
                if (intVal < 0 || intVal >= CharacterManager.MAX_NUM_SENPAI)
                {
                    intVal = -1;
                }
                if (index >= 0 && index < 100)
                {
                    _SqlCommand("UPDATE logvalues SET C_id=" + intVal.ToString() + " WHERE (L_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.LOG_ITEMS:
                if (intVal < 0 || intVal >= 70)
                {
                    intVal = -1;
                }
                if (index >= 0 && index < 100)
                {
                    _SqlCommand("UPDATE logvalues SET I_id=" + intVal.ToString() + " WHERE (L_id=" + index.ToString() + ")");
                }
                break;
            case IntArrayID.LOG_PAYMENT:
                if (index >= 0 && index < 100)
                {
                    _SqlCommand("UPDATE logvalues SET paymentVal=" + intVal.ToString() + " WHERE (L_id=" + index.ToString() + ")");
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Gets the integer value.
    /// </summary>
    /// <param name="boolID"></param>
    /// <returns></returns>
    public int GetIntegerValue(IntBoolID boolID)
    {
        // Db Query
        object[][] intDb = _SqlSelectCommand("SELECT val FROM integersandbooleans WHERE (IB_id=" + (int)boolID + ") ORDER BY (IB_id) ASC");

        if (intDb == null)
        {
            Debug.Log("no result");
            return -1;
        }

        int value = (int)intDb[0][0];
        return value;
    }

    /// <summary>
    /// Save the bool value.
    /// </summary>
    /// <param name="boolID"></param>
    /// <param name="boolVal"></param>
    public void SetIntegerValue(IntBoolID boolID, bool boolVal)
    {
        if (boolVal)
        {
            _SqlCommand("UPDATE integersandbooleans SET val=1 WHERE (IB_id=" + (int)boolID + ")");
        }
        else
        {
            _SqlCommand("UPDATE integersandbooleans SET val=0 WHERE (IB_id=" + (int)boolID + ")");
        }
    }

    /// <summary>
    /// Saved the integer value.
    /// </summary>
    /// <param name="boolID"></param>
    /// <param name="intVal"></param>
    public void SetIntegerValue(IntBoolID boolID, SecureInt intVal)
    {
        // The SecureInt is stored as its plain Value.
        SetIntegerValue(boolID, intVal.Value);
    }

    /// <summary>
    /// Save the integer value.
    /// </summary>
    /// <param name="boolID"></param>
    /// <param name="intVal"></param>
    public void SetIntegerValue(IntBoolID boolID, int intVal)
    {
        _SqlCommand("UPDATE integersandbooleans SET val=" + intVal.ToString() + " WHERE (IB_id=" + (int)boolID + ")");
    }

    /// <summary>
    /// Gets the float value.
    /// </summary>
    /// <param name="boolID"></param>
    /// <returns></returns>
    public float GetFloatValue(FloatingID boolID)
    {
        // Db Query
        object[][] intDb = _SqlSelectCommand("SELECT val FROM floating WHERE (F_id=" + (int)boolID + ") ORDER BY (F_id) ASC");

        if (intDb == null)
        {
            Debug.Log("no result");
            return -1;
        }

        float value = (float)intDb[0][0];
        return value;
    }

    /// <summary>
    /// Save the float value.
    /// </summary>
    /// <param name="boolID"></param>
    /// <param name="floatVal"></param>
    public void SetFloatValue(FloatingID boolID, float floatVal)
    {
        // InvariantCulture keeps '.' as the decimal point. A culture writing 0,5 would put a comma
        // into the SET clause.
        _SqlCommand("UPDATE floating SET val=" + floatVal.ToString(System.Globalization.CultureInfo.InvariantCulture) + " WHERE (F_id=" + (int)boolID + ")");
    }

    /// <summary>
    /// Gets the string value.
    /// </summary>
    /// <param name="boolID"></param>
    /// <returns></returns>
    public string GetStringValue(StringID boolID)
    {
        // Db Query
        object[][] stringDb = _SqlSelectCommand("SELECT val FROM strings WHERE (S_id=" + (int)boolID + ") ORDER BY (S_id) ASC");

        if (stringDb == null)
        {
            Debug.Log("no result");
            // A failed query gives an empty string, while a stored NULL gives null.
            return string.Empty;
        }

        string value = (string)stringDb[0][0];
        return value;
    }

    /// <summary>
    /// Save the string value.
    /// </summary>
    /// <param name="boolID"></param>
    /// <param name="stringVal"></param>
    public void SetStringValue(StringID boolID, string stringVal)
    {
        // Passed as a parameter so quotes or newlines in names can't alter the statement.
        SqliteParameter parameter = new SqliteParameter("stringValue", stringVal);
        _SqlCommand("UPDATE strings SET val=@stringValue WHERE (S_id=" + (int)boolID + ")", parameter);
    }

    /// <summary>
    /// Turn on batch commit mode.
    /// </summary>
    public bool IsBatchCommit
    {
        get
        {
            return m_isBatchCommit;
        }
        // Switching on keeps an existing queue. Switching off does not run queued commands;
        // ExecuteBatchCommands does that.
        set
        {
            m_isBatchCommit = value;
            if (m_commandQueue == null)
            {
                m_commandQueue = new List<CommandStruct>();
            }
        }
    }
    /// <summary>
    /// Turn off batch commit mode and execute all of the current updates.
    /// </summary>
    public void ExecuteBatchCommands()
    {
        // Runs the queue, then leaves batch mode.
        _SqlCommand(ref m_commandQueue);
        IsBatchCommit = false;
    }
    #endregion

    #region Update Database

    /// <summary>
    /// Finds a way to make this go away completely.  Want the game to updating the database when the game updates and does everything like it should.
    /// Debug related thingies.
    /// </summary>
    private void _UpdateDatabase()
    {
        // _SetBooleans must inspect the schema and row counts before _RunUpdates changes them.
        // m_hasFinishedUpdating is set even if either step logged an error and returned early.
        _SetBooleans();
        _RunUpdates();
        m_hasFinishedUpdating = true;
    }

    /// <summary>
    /// Does a bunch of query to check if the database has everything it should bee.
    /// </summary>
    private void _SetBooleans()
    {
        // first time
        if (m_checkUpdateStrings == null || m_willRunString == null ||m_checkUpdateStrings.Length != m_willRunString.Length)
        {
            Debug.LogError("cannot update check database manager");
            return;
        }

        // hack note:  this one is a pain in the ass to do right, so just setting it to look for the table doesn't exist.
        m_willCreateCostumeTable = !_HasTableInDatabase("costumes");

        for (int i = 0; i < m_checkUpdateStrings.Length; i++)
        {
            if (m_willCreateCostumeTable && m_checkUpdateStrings[i].Contains("costumes")) // super long winded way of saying doing everything in reverse, should not update this last table's update if it wasn't created.
            {
                m_willRunString[i] = false;
                continue;
            }

            // count < 1 covers both "no row" (0) and a failed count (-1), so a failed check also
            // schedules the insert at the same index.
            int count = _SqlCountCommand(m_checkUpdateStrings[i]);
            if (count < 1)
            {
                m_willRunString[i] = true;
            }   
            else
            {
                m_willRunString[i] = false;
            }
        }

        // count
        m_logCount = _SqlCountCommand("SELECT * FROM logvalues");

        // hack note:  a cheapo way to see if the columns recently added are in the table
        m_willAddInterHeartColumn = !_HasColumnInTable("characters", "hasGivenChoco");
        m_willAddCostumeBodyColumn = !_HasColumnInTable("characters", "cosIndex");
        m_willAddCostumeHeadColumn = !_HasColumnInTable("characters", "cosIndexOne");
        m_willAddCostumeSpecialColumn = !_HasColumnInTable("characters", "cosIndexTwo");
        m_willAddAutoStateColumn = !_HasColumnInTable("characters", "autoPlayState");
        m_willAddAutoStateColumn2 = !_HasColumnInTable("characters", "autoPlayStateTwo");
        m_willAddNewHeartColumn = !_HasColumnInTable("characters", "hasCafeSpecial");
        m_willAddNewVisitCount = !_HasColumnInTable("characters", "visitCountValTwo");
        m_willAddHeartSegments = !_HasColumnInTable("characters", "heartCountVal");
        m_willAddBdayCGUnlock = !_HasColumnInTable("characters", "hasUnlockBdayCG");
        m_willAddHeartLastVisitNum = !_HasColumnInTable("characters", "heartLastVisit");
        m_willAddInteractionTimeStamp = !_HasColumnInTable("characters", "lastInteraction");
    }

    /// <summary>
    /// Checks in the database manager has a table with the matching name.
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    private bool _HasTableInDatabase(string tableName)
    {
        // regular sql query
        bool hasValue = false;
        // 20 sizes the result array without a count query, so at most 20 column rows fit. The
        // characters table already has at least 19 columns: C_id plus those inserted or added in
        // this class.
        object[][] col = _SqlSelectCommand("PRAGMA table_info(" + tableName + ")", 20);
        if (col != null)
        {
            for (int i = 0; i < col.Length; i++)
            {
                object[] row = col[i];
                if (row != null)
                {
                    // table_info returns one row per column and none for an unknown table, so any
                    // populated row means the table exists.
                    hasValue = row.Length > 0;
                }
            }
        }

        return hasValue;
    }

    /// <summary>
    /// Checks if a column in a table in the database is there.
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="columnName"></param>
    /// <returns></returns>
    private bool _HasColumnInTable(string tableName, string columnName)
    {
        // regular sql query
        bool hasValue = false;
        object[][] col = _SqlSelectCommand("PRAGMA table_info(" + tableName + ")", 20);
        if (col != null)
        {
            for (int i = 0; i < col.Length; i++)
            {
                object[] row = col[i];
                if (row != null)
                {
                    for (int j = 0; j < row.Length; j++)
                    {
                        if (row[j] != null && row[j].ToString().Contains(columnName))
                        {
                            hasValue = true;
                            break;
                        }
                    }
                }
            }
        }

        return hasValue;
    }

    /// <summary>
    /// Executes all of the updates.
    /// </summary>
    private void _RunUpdates()
    {
        // if something went wrong
        if (m_willRunString == null || m_updateStrings == null || m_willRunString.Length != m_updateStrings.Length)
        {
            Debug.LogError("cannot update check database manager");
            return;
        }

        // hack note:  tried to get the foreign key table to create it, but I just couldn't get it to create...  Would be better if it did create via a query.
        if (m_willCreateCostumeTable)
        {
            _SqlCommand("CREATE TABLE costumes (Cos_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,countVal INTEGER NOT NULL)");
        }

        // Db command, hack note:  need to have each update go through a queue so that the data can be sync together.
        IsBatchCommit = true;

        // just add all of the new keys for the table
        if (m_willCreateCostumeTable)
        {
            for (int i = 0; i < 190; i++)
            {
                _SqlCommand("INSERT INTO costumes (Cos_id, countVal) VALUES (" + i.ToString() + ", 0)");
            }
        }

        // Only inserts whose matching check found no row are queued.
        for (int i = 0; i < m_updateStrings.Length; i++)
        {
            if (m_willRunString[i])
            {
                _SqlCommand(m_updateStrings[i]);
            }
        }

        // a few loops that just adds to and checks the table against the correct number of key values it should have.
        _AddLoopCommands();

        // adding additional log strings, considering that this thing has been already posted publically for a while
        if (m_logCount < 100)
        {
            for (int i = m_logCount; i < 100; i++)
            {
                int id = i;
                _SqlCommand("INSERT INTO logvalues (L_id, paymentVal, C_id, I_id) VALUES (" + id.ToString() + ", 0, -1, -1)");
            }
        }

        // these are columns added later, below 10/20/2015

        // valentines interaction
        if (m_willAddInterHeartColumn)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN hasGivenChoco INTEGER DEFAULT 0");
        }

        // costume body
        if (m_willAddCostumeBodyColumn)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN cosIndex INTEGER DEFAULT -1");
        }

        // costume head 
        if (m_willAddCostumeHeadColumn)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN cosIndexOne INTEGER DEFAULT -1");
        }

        // costume special
        if (m_willAddCostumeSpecialColumn)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN cosIndexTwo INTEGER DEFAULT -1");

            // Adding the cosIndexTwo column also resets cosIndex, the body costume, to -1 for
            // every character id below MAX_NUM_SENPAI.
            for (int i = 0; i < CharacterManager.MAX_NUM_SENPAI; i++)
            {
                int id = i;
                _SqlCommand("UPDATE characters SET cosIndex=-1 WHERE (C_id=" + id.ToString() + ")");
            }
        }

        // bunch of auto playing save (besides affection sub state)
        if (m_willAddAutoStateColumn)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN autoPlayState INTEGER DEFAULT 1");
        }
        if (m_willAddAutoStateColumn2)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN autoPlayStateTwo INTEGER DEFAULT 1");
        }

        // valentines cafe special 
        if (m_willAddNewHeartColumn)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN hasCafeSpecial INTEGER DEFAULT 0");
        }
        if (m_willAddNewVisitCount)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN visitCountValTwo INTEGER DEFAULT 0");
        }
        if (m_willAddHeartSegments)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN heartCountVal INTEGER DEFAULT 0");
        }
        if (m_willAddBdayCGUnlock)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN hasUnlockBdayCG INTEGER DEFAULT 0");
        }
        if (m_willAddHeartLastVisitNum)
        {
            _SqlCommand("ALTER TABLE characters ADD COLUMN heartLastVisit INTEGER DEFAULT 0");
        }

        if (m_willAddInteractionTimeStamp)
        {
            // No DEFAULT, so existing rows get NULL. That loads as a null string, and
            // GetCharTimeStamp then returns DateTime.MinValue.
            _SqlCommand("ALTER TABLE characters ADD COLUMN lastInteraction TEXT");
        }

        // execute everything in one query!
        ExecuteBatchCommands();
    }

    /// <summary>
    /// Performs a number of checks to check if the database has the core keys that it should have.
    /// </summary>
    private void _AddLoopCommands()
    {
        // better not to touch too much here...

        // photo album generation, 20 images for only the specific characters
        int amount = _SqlCountCommand("SELECT * FROM photos");
        // Only characters 20 to 25 are checked. A character without exactly 20 photo rows has all
        // its rows deleted and recreated with actualSize -1, which drops any stored photo data for
        // it.
        if (amount < 520) // legacy code - should be 546
        {
            int amount2 = _SqlCountCommand("SELECT * FROM photos WHERE (C_id=20)");
            if (amount2 != 20)
            {
                _SqlCommand("DELETE FROM photos WHERE (C_id=20)");
                for (int i = 0; i < 20; i++)
                {
                    _SqlCommand("INSERT INTO photos (C_id, slotIndex, actualSize) VALUES (20, " + i.ToString() + ", -1)");
                }
            }

            amount2 = _SqlCountCommand("SELECT * FROM photos WHERE (C_id=21)");
            if (amount2 != 20)
            {
                _SqlCommand("DELETE FROM photos WHERE (C_id=21)");
                for (int i = 0; i < 20; i++)
                {
                    _SqlCommand("INSERT INTO photos (C_id, slotIndex, actualSize) VALUES (21, " + i.ToString() + ", -1)");
                }
            }

            amount2 = _SqlCountCommand("SELECT * FROM photos WHERE (C_id=22)");
            if (amount2 != 20)
            {
                _SqlCommand("DELETE FROM photos WHERE (C_id=22)");
                for (int i = 0; i < 20; i++)
                {
                    _SqlCommand("INSERT INTO photos (C_id, slotIndex, actualSize) VALUES (22, " + i.ToString() + ", -1)");
                }
            }

            amount2 = _SqlCountCommand("SELECT * FROM photos WHERE (C_id=23)");
            if (amount2 != 20)
            {
                _SqlCommand("DELETE FROM photos WHERE (C_id=23)");
                for (int i = 0; i < 20; i++)
                {
                    _SqlCommand("INSERT INTO photos (C_id, slotIndex, actualSize) VALUES (23, " + i.ToString() + ", -1)");
                }
            }
            amount2 = _SqlCountCommand("SELECT * FROM photos WHERE (C_id=24)");
            if (amount2 != 20)
            {
                _SqlCommand("DELETE FROM photos WHERE (C_id=24)");
                for (int i = 0; i < 20; i++)
                {
                    _SqlCommand("INSERT INTO photos (C_id, slotIndex, actualSize) VALUES (24, " + i.ToString() + ", -1)");
                }
            }
            amount2 = _SqlCountCommand("SELECT * FROM photos WHERE (C_id=25)");
            if (amount2 != 20)
            {
                _SqlCommand("DELETE FROM photos WHERE (C_id=25)");
                for (int i = 0; i < 20; i++)
                {
                    _SqlCommand("INSERT INTO photos (C_id, slotIndex, actualSize) VALUES (25, " + i.ToString() + ", -1)");
                }
            }
        }


        // character data generation
        int characterCount = _SqlCountCommand("SELECT * FROM characters");
        // Only ids from 20 up to MAX_NUM_SENPAI-1 are inserted when missing. New rows start with
        // nameIndex 4, zero counters and favourite photos -1.
        if (characterCount < CharacterManager.MAX_NUM_SENPAI)
        {
            // guy
            for (int i = 20; i < CharacterManager.MAX_NUM_SENPAI; i++)
            {
                int amount2 = _SqlCountCommand("SELECT * FROM characters WHERE (C_id=" + i.ToString() + ")");
                if (amount2 == 0)
                {
                    _SqlCommand("INSERT INTO characters (C_id, nameIndex, visitCountVal, stateIndex, intervalVal, favPhotoIndexOne, favPhotoIndexTwo) VALUES (" + i.ToString() +
                        ", 4, 0, 0, 0, -1, -1)");
                }
            }
        }

        // item data generation
        int itemCount = _SqlCountCommand("SELECT * FROM items");
        // Items 56 to 69 are the only ids added here; lower ids are not checked.
        if (itemCount < 70)
        {
            // next set
            for (int i = 56; i < 70; i++)
            {
                int amount2 = _SqlCountCommand("SELECT * FROM items WHERE (I_id=" + i.ToString() + ")");
                if (amount2 == 0)
                {
                    _SqlCommand("INSERT INTO items (I_id, countVal) VALUES (" + i.ToString() + ", 0)");
                }
            }
        }

        // theme data generation
        int themeCount = _SqlCountCommand("SELECT * FROM themes");
        // Compared with 70 although only themes 0 to 10 exist, so the per-id check runs while the
        // table has fewer than 70 rows. The per-id count keeps it from inserting duplicates.
        if (themeCount < 70)
        {
            // next set
            for (int i = 5; i < 11; i++)
            {
                int amount2 = _SqlCountCommand("SELECT * FROM themes WHERE (T_id=" + i.ToString() + ")");
                if (amount2 == 0)
                {
                    _SqlCommand("INSERT INTO themes (T_id, countVal) VALUES (" + i.ToString() + ", 0)");
                }
            }
        }

        // costume data generation
        if (!m_willCreateCostumeTable)
        {
            int costumeCount = _SqlCountCommand("SELECT * FROM costumes");
            if (costumeCount < 190)
            {
                // next set
                for (int i = 5; i < 190; i++)
                {
                    int amount2 = _SqlCountCommand("SELECT * FROM costumes WHERE (Cos_id=" + i.ToString() + ")");
                    if (amount2 == 0)
                    {
                        _SqlCommand("INSERT INTO costumes (Cos_id, countVal) VALUES (" + i.ToString() + ", 0)");
                    }
                }
            }
        }


        // item usages generation
        int itemUsageCount = _SqlCountCommand("SELECT * FROM itemusages WHERE (C_id=20)");

        // 70
        if (itemUsageCount != 70)
        {
            // due to bad cleaning, just doing a reqset
            if (itemUsageCount < 57)
            {
                int counter = 46;

                _SqlCommand("DELETE FROM itemusages WHERE (C_id=20)");
                for (int i = 0; i < counter; i++)
                {
                    _SqlCommand("INSERT INTO itemusages (C_id, I_id, countVal) VALUES (20, " + i.ToString() + ", 0)");
                }
                _SqlCommand("DELETE FROM itemusages WHERE (C_id=21)");
                for (int i = 0; i < counter; i++)
                {
                    _SqlCommand("INSERT INTO itemusages (C_id, I_id, countVal) VALUES (21, " + i.ToString() + ", 0)");
                }
                _SqlCommand("DELETE FROM itemusages WHERE (C_id=22)");
                for (int i = 0; i < counter; i++)
                {
                    _SqlCommand("INSERT INTO itemusages (C_id, I_id, countVal) VALUES (22, " + i.ToString() + ", 0)");
                }
                for (int i = counter; i < 70; i++)
                {
                    _SqlCommand("DELETE FROM itemusages WHERE (I_id=" + i.ToString() + ")");
                    for (int j = 0; j < CharacterManager.MAX_NUM_SENPAI; j++)
                    {
                        _SqlCommand("INSERT INTO itemusages (C_id, I_id, countVal) VALUES (" + j.ToString() + ", " + i.ToString() + ", 0)");
                    }
                }
            }
            else if (itemUsageCount < 63)
            {
                int count2 = itemUsageCount;
                for (int i = count2; i < 63; i++)
                {
                    _SqlCommand("DELETE FROM itemusages WHERE (I_id=" + i.ToString() + ")");
                    for (int j = 0; j < 23; j++)
                    {
                        _SqlCommand("INSERT INTO itemusages (C_id, I_id, countVal) VALUES (" + j.ToString() + ", " + i.ToString() + ", 0)");
                    }
                }
            }
        }
        else
        {
            // for extra saftey
            int pax = _SqlCountCommand("SELECT * FROM itemusages");
            if (pax < 70 * CharacterManager.MAX_NUM_SENPAI)
            {
                for (int i = 0; i < 70; i++)
                {
                    for (int j = 0; j < CharacterManager.MAX_NUM_SENPAI; j++)
                    {
                        int kax = _SqlCountCommand("SELECT * FROM itemusages WHERE (C_id=" + j.ToString() + " AND I_id=" + i.ToString() + ")");
                        if (kax == 0)
                        {
                            _SqlCommand("INSERT INTO itemusages (C_id, I_id, countVal) VALUES (" + j.ToString() + ", " + i.ToString() + ", 0)");
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region SQL Commands

    /// <summary>
    /// Database string.
    /// </summary>
    private string _Dir
    {
        // Every platform resolves to the same file under persistentDataPath.
        get
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.persistentDataPath + "/NMS.db";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return Application.persistentDataPath + "/NMS.db";
            }

            return Application.persistentDataPath + "/NMS.db";
        }
    }

    /// <summary>
    /// A command used for batching mode using strucs.  Not sure if it helps speed though.
    /// </summary>
    /// <param name="sqlQryList"></param>
    private void _SqlCommand(ref List<CommandStruct> sqlQryList)
    {
        // fail
        if (sqlQryList == null || sqlQryList.Count < 1)
        {
            return;
        }

        bool hasError = false;

        SqliteConnection dbcon = new SqliteConnection("URI=file:" + _Dir);
        dbcon.Open();
        using (SqliteTransaction transaction = dbcon.BeginTransaction())
        {
            try
            {
                for (int i = 0; i < sqlQryList.Count; ++i)
                {
                    string sqlQry = sqlQryList[i].command;
                    using (SqliteCommand com = new SqliteCommand(sqlQry, dbcon, transaction))
                    {
                        if (sqlQryList[i].param != null)
                        {
                            com.Parameters.Add(sqlQryList[i].param);
                        }
                        com.ExecuteNonQuery(); // executes the command line
                        com.Dispose();
                    }
                }
                transaction.Commit();
            }
            catch (SqliteException err)
            {
                Debug.Log("here: " + _Dir);
                Debug.LogError(err);
                transaction.Rollback();
                hasError = true;
            }
            finally
            {
                transaction.Dispose();
            }
        }
        dbcon.Close();
        dbcon = null;

        // I hate this solution...
        if (hasError)
        {
            // Batch mode is switched off before replaying so that each command runs on its own
            // connection instead of being queued again into the list being iterated. Batch mode
            // stays off afterwards.
            m_isBatchCommit = false;
            for (int i = 0; i < sqlQryList.Count; ++i)
            {
                string sqlQry = sqlQryList[i].command;
                SqliteParameter param = sqlQryList[i].param;
                _SqlCommand(sqlQry, param);
            }
        }

        // clear list
        m_commandQueue = new List<CommandStruct>();
    }

    /// <summary>
    /// Regular sql command.
    /// </summary>
    /// <param name="sqlQry"></param>
    /// <param name="SQLparam"></param>
    private void _SqlCommand(string sqlQry, SqliteParameter SQLparam = null)
    {
        // batch mode only
        if (m_isBatchCommit && m_commandQueue != null)
        {
            m_commandQueue.Add(new CommandStruct(sqlQry, SQLparam));
            return;
        }

        SqliteConnection dbcon = new SqliteConnection("URI=file:" + _Dir);
        dbcon.Open();
        using (SqliteTransaction transaction = dbcon.BeginTransaction())
        {
            using (SqliteCommand com = new SqliteCommand(sqlQry, dbcon, transaction))
            {
                try
                {
                    // regular querry command, hack note:  command has a long build up time, but not sure what could be done to fix it...
                    if (SQLparam != null)
                    {
                        com.Parameters.Add(SQLparam);
                    }

                    // Outside batch mode each statement opens its own connection and transaction.
                    // A SqliteException rolls back only that statement.
                    com.ExecuteNonQuery(); // executes the command line
                    transaction.Commit();
                }
                catch (SqliteException err)
                {
                    // send mail and stuff
                    _OnMailErrorButtonPress(err.ToString());

                    Debug.LogError(err);
                    transaction.Rollback();
                }
                finally
                {
                    transaction.Dispose();
                    com.Dispose();
                    dbcon.Close();
                    dbcon = null;
                }
            }
        }
    }

    /// <summary>
    /// Simply counts the query commands.
    /// </summary>
    /// <param name="sqlQry"></param>
    /// <returns></returns>
    private int _SqlCountCommand(string sqlQry)
    {
        // Stays -1 if the count query fails while reading or returns no row.
        int amount = -1;

        SqliteConnection dbcon = new SqliteConnection("URI=file:" + _Dir);
        dbcon.Open();

        // regular sql query
        string queryCountSql = _CreateCountQuery(sqlQry);
        SqliteCommand cmnd_count = new SqliteCommand(queryCountSql, dbcon);
        SqliteDataReader reader = cmnd_count.ExecuteReader();
        try
        {
            while (reader.Read())
            {
                // cannot use reader.FieldCount, only works on int32.
                amount = reader.GetInt32(0);
            }
        }
        catch (SqliteException err)
        {
            // send mail and stuff
            _OnMailErrorButtonPress(err.ToString());

            Debug.LogError(err);
            reader.Close();
            reader = null;
            cmnd_count.Dispose();
            cmnd_count = null;
            dbcon.Close();
            dbcon = null;
            return -1;
        }
        finally
        {
            if (reader != null) reader.Close();
            reader = null;
            if (cmnd_count != null) cmnd_count.Dispose();
            cmnd_count = null;
            if (dbcon != null) dbcon.Close();
            dbcon = null;
        }

        return amount;
    }

    /// <summary>
    /// Main select command.  A few of the variables are dynamically unboxed later...
    /// </summary>
    /// <param name="sqlQry"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    private object[][] _SqlSelectCommand(string sqlQry, int num = 0)
    {
        object[][] results = null;

        SqliteConnection dbcon = new SqliteConnection("URI=file:" + _Dir);

        try
        {
            dbcon.Open();

            // hack note:  possibly a second set of pointers or a certain structure could be added to pass things by reference instead of building an entire array.
            // count out the array size, so that I don't have to reset the array.
            if (num == 0)
            {
                // regular sql query
                string queryCountSql = _CreateCountQuery(sqlQry);
                SqliteCommand cmnd_count = new SqliteCommand(queryCountSql, dbcon);
                SqliteDataReader reader = cmnd_count.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        // cannot use reader.FieldCount, only works on int32.
                        num = reader.GetInt32(0);
                        results = new object[num][];
                    }
                }
                catch (SqliteException err)
                {
                    // send mail and stuff
                    _OnMailErrorButtonPress(err.ToString());

                    Debug.LogError(err);
                    reader.Close();
                    reader = null;
                    cmnd_count.Dispose();
                    cmnd_count = null;
                    dbcon.Close();
                    dbcon = null;
                    return null;
                }
                finally
                {
                    if (reader != null) reader.Close();
                    reader = null;
                    if (cmnd_count != null) cmnd_count.Dispose();
                    cmnd_count = null;
                }
            }
            else
            {
                // A caller-supplied num fixes the array length, so the query must not return more
                // than num rows.
                results = new object[num][];
            }

            // regular querry command, hack note:  command has a long build up time, but not sure what could be done to fix it...
            SqliteCommand cmnd_read = new SqliteCommand(sqlQry, dbcon);
            SqliteDataReader reader2 = cmnd_read.ExecuteReader();
            try
            {
                int count = 0;
                while (reader2.Read())
                {
                    results[count] = new object[reader2.FieldCount];
                    for (int i = 0; i < results[count].Length; ++i)
                    {
                        // Conversion follows the reported type name. NULL becomes -1 for INTEGER,
                        // -1f for REAL and null for TEXT. Unknown types, and BLOBs that are
                        // neither byte[] nor string, leave the slot null.
                        switch (reader2.GetDataTypeName(i) )
                        {
                            case "INTEGER":
                                if (reader2.IsDBNull(i))
                                {
                                    results[count][i] = -1;
                                }
                                else
                                {
                                    results[count][i] = reader2.GetInt32(i);
                                }
                                break;
                            case "REAL":
                                if (reader2.IsDBNull(i))
                                {
                                    results[count][i] = -1f;
                                }
                                else
                                {
                                    results[count][i] = reader2.GetFloat(i);
                                }
                                break;

                            case "TEXT":
                                if (reader2.IsDBNull(i))
                                {
                                    results[count][i] = null;
                                }
                                else
                                {
                                    results[count][i] = reader2.GetString(i);
                                }
                                break;
                            case "BLOB":
                                object valueTest = reader2.GetValue(i);    // rarely used
                                if (valueTest is byte[])
                                {
                                    results[count][i] = (byte[])valueTest;
                                }
                                else if (valueTest is string)
                                {
                                    results[count][i] = (string)valueTest;
                                }
                                break;
                            case "NULL":
                                results[count][i] = null;
                                break;
                            case "Int64":
                                // so many things to get something...
                                if (reader2.IsDBNull(i))
                                {
                                    results[count][i] = -1;
                                }
                                else
                                {
                                    // The cast to int is unchecked, so a stored value outside the
                                    // int range wraps.
                                    long value = reader2.GetInt64(i);    // rarely used
                                    results[count][i] = (int)value;
                                }
                                break;
                            case "String":
                                if (reader2.IsDBNull(i))
                                {
                                    // A NULL here stores the int -1, not null, unlike the TEXT
                                    // case.
                                    results[count][i] = -1;
                                }
                                else
                                {
                                    string value = reader2.GetString(i);    // rarely used
                                    results[count][i] = value;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    count++;
                }
            }
            catch (SqliteException err)
            {
                // send mail and stuff
                _OnMailErrorButtonPress(err.ToString());

                Debug.LogError(err);
                reader2.Close();
                reader2 = null;
                cmnd_read.Dispose();
                cmnd_read = null;
                dbcon.Close();
                dbcon = null;
                return null;
            }
            finally
            {
                if (reader2 != null) reader2.Close();
                reader2 = null;
                if (cmnd_read != null) cmnd_read.Dispose();
                cmnd_read = null;
                if (dbcon != null) dbcon.Close();
                dbcon = null;
            }
        }
        catch (SqliteException err)
        {
            // send mail and stuff
            _OnMailErrorButtonPress(err.ToString());

            Debug.LogError(err);
            dbcon.Close();
            dbcon = null;
            return null;
        }

        return results;
    }
    #endregion

    #region Send Mail

    /// <summary>
    /// Sends an email to the developer about this error.
    /// </summary>
    /// <param name="error"></param>
    private void _OnMailErrorButtonPress(string error)
    {
        string address = _EscapeStringURL("support@studio.example");
        string subject = _EscapeStringURL("Report Error");

        // compute body
        string body = error;
        // Appended directly after the error text with no separator.
        body += "Please do not alter the contents of this email.";

        // Every SqliteException caught by the SQL helpers comes here, so each failure opens a new
        // mail compose window.
        Application.OpenURL("mailto:" + address + "?subject=" + subject + "&body=" + _EscapeStringURL(body));
    }

    #endregion

    #region Helper Functions

    /// <summary>
    /// Escapes the url for using in query and error codes.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private string _EscapeStringURL(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        
        return WWW.EscapeURL(s).Replace("+", "%20");
    }

    /// <summary>
    /// Build the query command.
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    private static string _CreateCountQuery(string query)
    {
        string sql = string.Empty;
            
        sql = sql + "SELECT COUNT(*) FROM (" + query + ") mySubQuery";
            
        return sql;
    }
#endregion
}
#endregion
