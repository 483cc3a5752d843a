-- NMS.db, the game database that DbAccess copies to the persistent folder on the first start.
-- Made from this file:  sqlite3 NMS.db < NMS.sql   (run in this folder on an absent NMS.db)
-- Tables, columns and ids are the ones DatabaseManager's queries name; rows are a new player's.
-- Column types are written INTEGER/REAL/TEXT/BLOB: DatabaseManager reads values by declared type.

CREATE TABLE integersandbooleans (IB_id INTEGER PRIMARY KEY NOT NULL, val INTEGER NOT NULL);
INSERT INTO integersandbooleans (IB_id, val) VALUES
    (0, 1),     -- IS_BGM_ON
    (1, 1),     -- IS_SFX_ON
    (2, 0),     -- HAS_DONE_TUTORIAL
    (3, 0),     -- HAS_UPGRADED_CAFE
    (4, 0),     -- HAS_COMPLETED_DAILY_REWARDS
    (5, 1000),  -- COINS
    (6, 30),    -- GEMS
    (7, 0),     -- COFFEE_EQUIP_INDEX_1 (coffee 0, the basic one)
    (8, -1),    -- COFFEE_EQUIP_INDEX_2 (none)
    (9, 0),     -- THEME_EQUIP_INDEX
    (10, 0),    -- DAYS_PLAYING
    (11, 1),    -- IS_ADS_ON
    (12, 0),    -- DAYS_EASTER_EVENT
    (13, 0),    -- EASTER_NONE_BLUE_PINK
    (14, 0),    -- REDEEM_CODE_STATE
    (15, 0),    -- HAS_DONE_CLOSET_TUTORIAL
    (16, 0);    -- REDEEM_CODE_STATE_2

CREATE TABLE floating (F_id INTEGER PRIMARY KEY NOT NULL, val REAL NOT NULL);
INSERT INTO floating (F_id, val) VALUES
    (0, 0.0),   -- COFFEE_EQUIP_AMOUNT_1
    (1, 0.0);   -- COFFEE_EQUIP_AMOUNT_2

CREATE TABLE strings (S_id INTEGER PRIMARY KEY NOT NULL, val TEXT);
INSERT INTO strings (S_id, val) VALUES
    (0, ''),    -- USER_ID
    (1, ''),    -- SCREEN_NAME
    (2, ''),    -- TOKEN
    (3, ''),    -- TOKEN_SECRET
    (4, ''),    -- OWNER_NAME: none yet; SaveToDevice sets the tutorial's marker (five new lines) when the tutorial waits for a restart
    (5, ''),    -- CAFE_NAME
    (6, ''),    -- DATE_TIME (time stamp; none yet)
    (7, ''),    -- LATEST_URL
    (8, ''),    -- PLAYER_ID
    (9, '');    -- FRIEND_CODES

-- counts owned: coffee 0..6, items 0..69, themes 0..10 (theme 0 is the starting cafe), costumes 0..189
CREATE TABLE coffee (Co_id INTEGER PRIMARY KEY NOT NULL, countVal INTEGER NOT NULL);
CREATE TABLE items (I_id INTEGER PRIMARY KEY NOT NULL, countVal INTEGER NOT NULL);
CREATE TABLE themes (T_id INTEGER PRIMARY KEY NOT NULL, countVal INTEGER NOT NULL);
CREATE TABLE costumes (Cos_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, countVal INTEGER NOT NULL);
WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 189)
INSERT INTO coffee (Co_id, countVal) SELECT i, 0 FROM n WHERE i < 7;
WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 189)
INSERT INTO items (I_id, countVal) SELECT i, 0 FROM n WHERE i < 70;
WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 189)
INSERT INTO themes (T_id, countVal) SELECT i, (i = 0) FROM n WHERE i < 11;
WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 189)
INSERT INTO costumes (Cos_id, countVal) SELECT i, 0 FROM n;

-- the cafe's 14 places: character and item in each, -1 = none
CREATE TABLE areas (A_id INTEGER PRIMARY KEY NOT NULL, C_id INTEGER NOT NULL, I_id INTEGER NOT NULL);
WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 13)
INSERT INTO areas (A_id, C_id, I_id) SELECT i, -1, -1 FROM n;

-- the last 100 sales: payment (coins > 0, gems < 0), character and item, -1 = none
CREATE TABLE logvalues (L_id INTEGER PRIMARY KEY NOT NULL, paymentVal INTEGER NOT NULL, C_id INTEGER NOT NULL, I_id INTEGER NOT NULL);
WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 99)
INSERT INTO logvalues (L_id, paymentVal, C_id, I_id) SELECT i, 0, -1, -1 FROM n;

-- the 26 senpais; nameIndex 4 = not seen yet (the value the update path gives new senpais)
CREATE TABLE characters (C_id INTEGER PRIMARY KEY NOT NULL, nameIndex INTEGER, visitCountVal INTEGER,
    stateIndex INTEGER, intervalVal INTEGER, favPhotoIndexOne INTEGER, favPhotoIndexTwo INTEGER,
    hasGivenChoco INTEGER DEFAULT 0, cosIndex INTEGER DEFAULT -1, cosIndexOne INTEGER DEFAULT -1,
    cosIndexTwo INTEGER DEFAULT -1, autoPlayState INTEGER DEFAULT 1, autoPlayStateTwo INTEGER DEFAULT 1,
    hasCafeSpecial INTEGER DEFAULT 0, visitCountValTwo INTEGER DEFAULT 0, heartCountVal INTEGER DEFAULT 0,
    hasUnlockBdayCG INTEGER DEFAULT 0, heartLastVisit INTEGER DEFAULT 0, lastInteraction TEXT);
WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 25)
INSERT INTO characters (C_id, nameIndex, visitCountVal, stateIndex, intervalVal, favPhotoIndexOne, favPhotoIndexTwo)
    SELECT i, 4, 0, 0, 0, -1, -1 FROM n;

-- photo album: 20 slots for each senpai, actualSize -1 = empty
CREATE TABLE photos (P_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, C_id INTEGER NOT NULL, slotIndex INTEGER NOT NULL,
    byteData BLOB, actualSize INTEGER NOT NULL);
WITH RECURSIVE c(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM c WHERE i < 25),
               s(j) AS (SELECT 0 UNION ALL SELECT j + 1 FROM s WHERE j < 19)
INSERT INTO photos (C_id, slotIndex, actualSize) SELECT i, j, -1 FROM c, s ORDER BY i, j;

-- how often each senpai used each item
CREATE TABLE itemusages (U_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, C_id INTEGER NOT NULL, I_id INTEGER NOT NULL,
    countVal INTEGER NOT NULL);
WITH RECURSIVE c(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM c WHERE i < 25),
               t(j) AS (SELECT 0 UNION ALL SELECT j + 1 FROM t WHERE j < 69)
INSERT INTO itemusages (C_id, I_id, countVal) SELECT i, j, 0 FROM c, t ORDER BY i, j;
