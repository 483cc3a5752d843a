/*
 * Defines the SQLite table and column names as string constants, so every name used for storage is
 * kept in one class. The class holds no state and has no methods. Changing a value changes only
 * the name that code refers to, not a table or column already created under the old name.
 */
using UnityEngine;

namespace Database
{
    public class Str
    {
        #region SQLITE
        /// <summary>
        /// TABLES
        /// </summary>
        public const string TABLE_AREA = "areas";
        /// <summary>
        /// Table names are all lowercase and can differ from the constant's shortened name, as with
        /// TABLE_INTBOOL mapping to "integersandbooleans".
        /// </summary>
        public const string TABLE_CHARACT = "characters";
        public const string TABLE_COFFEE = "coffee";
        public const string TABLE_COSTUME = "costumes";
        public const string TABLE_FLOATIN = "floating";
        public const string TABLE_INTBOOL = "integersandbooleans";
        public const string TABLE_ITEM = "items";
        public const string TABLE_ITEMUSA = "itemusages";
        public const string TABLE_LOGVALU = "logvalues";
        public const string TABLE_PHOTO = "photos";
        public const string TABLE_STRINGS = "strings";
        public const string TABLE_THEME = "themes";
        /// <summary>
        /// GENERIC COLS
        /// </summary>
        public const string COL_COUNT_VAL = "countVal";  //INTEGERS
        public const string COL_NONCOUNT_VAL = "val";  //FLOATS BOOLS
        /// <summary>
        /// TABLE COLS
        /// </summary>
        public const string COL_AREA_ID = "A_id";
        /// <summary>
        /// Each identifier column uses a short prefix plus "_id", so COL_AREA_ID is "A_id". "Co_id"
        /// and "Cos_id" differ only by one letter, so check the prefix before reusing one.
        /// </summary>
        public const string COL_CHARA_ID = "C_id";
        public const string COL_ITEM_ID = "I_id";
        public const string COL_COFFE_ID = "Co_id";
        public const string COL_COSTU_ID = "Cos_id";
        public const string COL_FLOAT_ID = "F_id";
        public const string COL_INTBO_ID = "IB_id";
        public const string COL_LOG_ID = "L_id";
        public const string COL_STRIN_ID = "S_id";
        public const string COL_THEME_ID = "T_id";
        /// <summary>
        /// SPECIFIC COLS
        /// </summary>
        public const string COL_CHARA_NAME_INDEX = "nameIndex";  //CHARACTER
        public const string COL_CHARA_VISIT_COUNT = "visitCountVal";  //CHARACTER
        public const string COL_CHARA_STATE_INDEX = "stateIndex";  //CHARACTER
        public const string COL_CHARA_INTERVAL = "intervalVal";  //CHARACTER
        public const string COL_CHARA_FAV_INX_ONE = "favPhotoIndexOne";  //CHARACTER
        public const string COL_CHARA_FAV_INX_TWO = "favPhotoIndexTwo";  //CHARACTER
        public const string COL_CHARA_INTERA_HEART = "hasGivenChoco";  //CHARACTER
        public const string COL_CHARA_COSTU_BODY_INX = "cosIndex";  //CHARACTER
        /// <summary>
        /// Constant names and stored names do not match: the head index is stored as "cosIndexOne"
        /// and the special index as "cosIndexTwo", while the body index is plain "cosIndex".
        /// </summary>
        public const string COL_CHARA_COSTU_HEAD_INX = "cosIndexOne";  //CHARACTER
        public const string COL_CHARA_COSTU_SPEC_INX = "cosIndexTwo";  //CHARACTER
        public const string COL_CHARA_AUTO_PLAYSTATE = "autoPlayState";  //CHARACTER
        public const string COL_CHARA_CAFE_HEART = "hasCafeSpecial";  //CHARACTER
        /// <summary>
        /// The "Two" variants, here and for the auto-play state, are separate columns from the ones
        /// without the suffix, so both must be listed when columns are added or copied.
        /// </summary>
        public const string COL_CHARA_VISIT_COUNT_TWO = "visitCountValTwo";  //CHARACTER
        public const string COL_CHARA_HEART_SEG_COUNT = "heartCountVal";  //CHARACTER
        public const string COL_CHARA_BDAY_HASUNLOCK = "hasUnlockBdayCG";  //CHARACTER
        public const string COL_CHARA_HEART_VISIT_NUM = "heartLastVisit";  //CHARACTER
        public const string COL_CHARA_HEART_TIME_STAMP = "lastInteraction";  //CHARACTER
        public const string COL_CHARA_AUTO_PLAYSTATE_TWO = "autoPlayStateTwo";  //CHARACTER
        public const string COL_LOG_PAYMENT_VALUE = "paymentVal"; //LOG VALUES
        public const string COL_PHOTO_SLOT_INDEX = "slotIndex"; //PHOTOS
        /// <summary>
        /// A photo row keeps its raw bytes and a separate "actualSize" value.
        /// </summary>
        public const string COL_PHOTO_BYTE_DATA = "byteData";  //PHOTOS
        public const string COL_PHOTO_SIZE = "actualSize";  //PHOTOS
        #endregion //SQLITE
    }
}
