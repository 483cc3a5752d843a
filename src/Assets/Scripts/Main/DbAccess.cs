/*
 * Builds SQLite query text from string pieces, copies bundled database files out of the app
 * archive into the persistent data folder, and runs SELECT queries that return rows as jagged
 * object arrays. Query text comes from the keyword and operator tables filled in the static
 * constructor, and the Create helpers make fragments that callers pass as arrays into SearchDb.
 * Each search first runs a COUNT(*) wrapper to size the result array, then runs the query and
 * converts each column by its reported type. Copying is polled: VerifyDatabases is called
 * repeatedly with the same ref state.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;  //for list<> and dictionary<>
using Mono.Data.Sqlite;

public static class DbAccess
{

    /// <summary>
    /// Maps each SqliteCmd keyword to the SQL text spliced into queries; the builders index it
    /// directly, so a key missing from the static constructor would throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<SqliteCmd, string> SqliteCmdDict;

    /// <summary>
    /// Maps each SqliteOp to its comparison symbol, for callers to pass as the op of
    /// CreateConditionArg; for example SqliteOpDict[SqliteOp.Less_Equal] gives "&lt;=".
    /// </summary>
    public static Dictionary<SqliteOp, string> SqliteOpDict;

    /// <summary>
    /// Scheme prefix that _LoadDb puts after "jar:" to address a file inside the application
    /// archive.
    /// </summary>
    private const string FILE_ADDR = "file://";

    /// <summary>
    /// Runs once before the class is first used, so both tables are filled before any builder reads
    /// them.
    /// </summary>
    static DbAccess()
    {
        SqliteCmdDict = new Dictionary<SqliteCmd, string>();
        SqliteCmdDict.Add(SqliteCmd.Select, "SELECT");
        SqliteCmdDict.Add(SqliteCmd.InsertInto, "INSERT INTO");
        SqliteCmdDict.Add(SqliteCmd.Update, "UPDATE");
        SqliteCmdDict.Add(SqliteCmd.Delete, "DELETE");
        SqliteCmdDict.Add(SqliteCmd.Where, "WHERE");
        SqliteCmdDict.Add(SqliteCmd.From, "FROM");
        SqliteCmdDict.Add(SqliteCmd.OrderBy, "ORDER BY");
        SqliteCmdDict.Add(SqliteCmd.Asc, "ASC");
        SqliteCmdDict.Add(SqliteCmd.Desc, "DESC");
        SqliteCmdDict.Add(SqliteCmd.Attach, "ATTACH");
        SqliteCmdDict.Add(SqliteCmd.Database, "DATABASE");
        SqliteCmdDict.Add(SqliteCmd.As, "AS");

        SqliteOpDict = new Dictionary<SqliteOp, string>();
        SqliteOpDict.Add(SqliteOp.Equal, "=");
        SqliteOpDict.Add(SqliteOp.Not_Equal, "!=");
        SqliteOpDict.Add(SqliteOp.Less_Than, "<");
        SqliteOpDict.Add(SqliteOp.Great_than, ">");
        SqliteOpDict.Add(SqliteOp.Less_Equal, "<=");
        SqliteOpDict.Add(SqliteOp.Great_Equal, ">=");
    }

    /// <summary>
    /// Produces ATTACH "path" AS "name"; for dbPath "save.db" and dbName "save" the result is
    /// ATTACH "save.db" AS "save", after which that database's tables can be named as save.table on
    /// the same connection.
    /// </summary>
    private static string _CreateAttachQuery(string dbPath, string dbName)
    {
        string query = string.Empty;
        query += SqliteCmdDict[SqliteCmd.Attach] + " ";
        query += ("\"" + dbPath + "\" ");
        query += SqliteCmdDict[SqliteCmd.As] + " ";
        query += ("\"" + dbName + "\"");

        return query;
    }


    /// <summary>
    /// Joins columns and tables with ", ", wraps the table list in parentheses, ANDs the conditions
    /// with each one in its own parentheses, and appends the ORDER BY list. Conditions and
    /// orderings may be null or empty and are then left out, but columns and tables are read
    /// without a null check. Example: columns {"id","name"}, tables {"items"}, conditions {"id &gt;
    /// 3"}, order {"name ASC"} give SELECT id, name FROM (items) WHERE ((id &gt; 3)) ORDER BY name
    /// ASC.
    /// </summary>
    private static string _CreateSearchQuery(string[] columnArgs, string[] tableArgs, string[] condArgs, string[] orderArgs)
    {
        string query = string.Empty;
        query += (SqliteCmdDict[SqliteCmd.Select] + " ");
        for (int i = 0; i < columnArgs.Length; ++i)
        {
            query += columnArgs[i];
            if (i < columnArgs.Length - 1) query += ", ";
        }
        query += " ";
        query += SqliteCmdDict[SqliteCmd.From] + " ";
        query += "(";
        for (int i = 0; i < tableArgs.Length; ++i)
        {
            query += tableArgs[i];
            if (i < tableArgs.Length - 1) query += ", ";
        }
        query += ") ";

        // The outer parentheses group the whole AND chain, and each condition is bracketed on its
        // own so an OR inside one condition cannot bind across the AND.
        if ((condArgs != null) && (condArgs.Length > 0))
        {
            query += SqliteCmdDict[SqliteCmd.Where] + " ";
            query += "(";
            for (int i = 0; i < condArgs.Length; ++i)
            {
                query += ("(" + condArgs[i] + ")");
                if (i < condArgs.Length - 1) query += " AND ";
            }
            query += ") ";
        }

        if ((orderArgs != null) && (orderArgs.Length > 0))
        {
            query += SqliteCmdDict[SqliteCmd.OrderBy] + " ";
            for (int i = 0; i < orderArgs.Length; ++i)
            {
                query += orderArgs[i];
                if (i < orderArgs.Length - 1) query += ", ";
            }
        }

        return query;
    }

    /// <summary>
    /// Gives the same text SearchDb runs: args1 are the columns, args2 the tables, args3 the
    /// conditions and args4 the orderings.
    /// </summary>
    public static string CreateSearchQuery(string[] args1, string[] args2, string[] args3, string[] args4)
    {
        return _CreateSearchQuery(args1, args2, args3, args4);
    }

    /// <summary>
    /// Joins the parts with single spaces and adds no quoting, so a text literal must arrive
    /// already quoted; ("level", "3", "&gt;") gives level &gt; 3.
    /// </summary>
    private static string _CreateConditionArg(string value1, string value2, string op)
    {
        string arg = string.Empty;
        arg += value1 + " " + op + " " + value2;

        return arg;
    }

    public static string CreateConditionArg(string value1, string value2, string op)
    {
        return _CreateConditionArg(value1, value2, op);
    }

    /// <summary>
    /// Wraps the argument in COUNT(); "*" counts every row, while a column name counts only that
    /// column's non-NULL values.
    /// </summary>
    private static string _CreateCountArg(string query)
    {
        string arg = string.Empty;
        arg += ("COUNT(" + query + ")");

        return arg;
    }

    private static string _CreateCountArg()
    {
        return _CreateCountArg("*");
    }

    public static string CreateCountArg(string query)
    {
        return _CreateCountArg(query);
    }

    public static string CreateCountArg() //aggregate function: since used COUNT(*), set all other col args to NULL
    {
        return _CreateCountArg();
    }

    /// <summary>
    /// ("score", "DESC") gives score DESC; seq is expected to be the ASC or DESC text from
    /// SqliteCmdDict.
    /// </summary>
    private static string _CreateOrderArg(string value, string seq)
    {
        string arg = string.Empty;
        arg += value + " " + seq;

        return arg;
    }

    public static string CreateOrderArg(string value, string seq)
    {
        return _CreateOrderArg(value, seq);
    }

    /// <summary>
    /// Wrapping the full query as a subquery lets the row count be read before the rows themselves,
    /// so _SearchDb can allocate its result array at the exact size.
    /// </summary>
    private static string _CreateCountQuery(string query)
    {
        string count = string.Empty;
        count += ("SELECT COUNT(*) FROM (" + query + ") mySubQuery");
        return count;
    }

    public static string CreateCountQuery(string query)
    {
        return _CreateCountQuery(query);
    }

    /// <summary>
    /// Meant to be called repeatedly with the same ref arguments. The first call for an index
    /// starts loading dataPaths[verificationIndex] and fills perDataPaths at that index; later
    /// calls return false until the load is done, then the bytes are copied, www is disposed and
    /// reset to null, and true is returned. verificationIndex is never changed here, so the caller
    /// moves to the next path after a true result. An empty dataPaths returns true at once; a null
    /// or differently sized perDataPaths returns false on every call.
    /// </summary>
    private static bool _VerifyDatabases(ref WWW www, ref int verificationIndex, string[] dataPaths, ref string[] perDataPaths)
    {
        if (www == null)
        {
            if (dataPaths.Length <= 0) return true;   //if did not specify any data path
            if (perDataPaths == null) return false;   //did not instantiate the perDataPath array
            if (perDataPaths.Length != dataPaths.Length) return false;  //array length mismatch
            if (dataPaths[verificationIndex] == null) return false;    //verification index incorrectly updated
            www = _LoadDb(dataPaths[verificationIndex], out perDataPaths[verificationIndex]);
        }
        // Also reached on the call that started the load, which usually returns false because the
        // request has only just begun.
        if (www != null)  // if www not disposed
        {

            if (!www.isDone)
            {
                return false;
            }

            _VerifyDb(www, perDataPaths[verificationIndex]);
            www.Dispose();
            www = null;
            return true;
        }
        return false;
    }


    public static bool VerifyDatabases(ref WWW www, ref int verificationIndex, string[] dataPaths, ref string[] perDataPaths)
    {
        return _VerifyDatabases(ref www, ref verificationIndex, dataPaths, ref perDataPaths);
    }

    /// <summary>
    /// Copies only when nothing exists at the persistent path, so an existing copy and any changes
    /// in it are kept. Once a copy is attempted, all PlayerPrefs are wiped in finally whether the
    /// write succeeded or threw; the early return skips that wipe.
    /// </summary>
    private static void _VerifyDb(WWW www, string perDataPath)
    {

        if (File.Exists(perDataPath))
        {
            return;
        }
        try
        {
            File.WriteAllBytes(perDataPath, www.bytes);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        finally
        {
            PlayerPrefs.DeleteAll();
        }
    }


    private static WWW _LoadDb(string dbPath, out string perDbPath) //dbpath is within assets folder, perdbpath is presistent folder
    {
        perDbPath = Application.persistentDataPath + "/" + dbPath;
        WWW www = null;  //unity's file-access-object
        www = new WWW("jar:" + FILE_ADDR + Application.dataPath + "!/assets/" + dbPath) ;
        return www;

    }

    /// <summary>
    /// Runs the query twice on one connection: first wrapped in COUNT(*) to allocate res with num
    /// rows, then for the rows themselves, so res[i] holds row i in reader order. After logging any
    /// SqliteException it returns false, with res possibly null or partly filled.
    /// </summary>
    private static bool _SearchDb(string dbPath,
                                  string[] arg1, string[] arg2, string[] arg3, string[] arg4,
                                  out object[][] res, out int num)
    {
        res = null;
        num = 0;

        SqliteConnection conn = new SqliteConnection("URI=file:" + dbPath);

        try
        {
            conn.Open();
            string queryString = _CreateSearchQuery(arg1, arg2, arg3, arg4);
            string queryCountString = _CreateCountQuery(queryString);

            SqliteCommand cmdCount = new SqliteCommand(queryCountString, conn);
            SqliteDataReader readerCount = cmdCount.ExecuteReader();

            try
            {
                while (readerCount.Read())
                {
                    // COUNT(*) yields exactly one row, so res is allocated once; zero matches give
                    // an empty array, not null.
                    num = readerCount.GetInt32(0);
                    res = new object[num][];
                }
            }
            catch (SqliteException e)
            {
                Debug.LogError(e);
                // Each reference is nulled after closing so the finally block does not close it a
                // second time.
                readerCount.Close(); readerCount = null;
                cmdCount.Dispose(); cmdCount = null;
                conn.Close(); conn = null;
                return false;
            }
            finally
            {
                if (readerCount != null) { readerCount.Close(); readerCount = null; }
                if (cmdCount != null) { cmdCount.Dispose(); cmdCount = null; }
            }

            SqliteCommand cmd = new SqliteCommand(queryString, conn);
            SqliteDataReader reader = cmd.ExecuteReader();
            try
            {
                int i = 0;
                while (reader.Read())
                {
                    // Each row gets one slot per result column, so a query whose only column is
                    // COUNT(*) gives one-element rows.
                    res[i] = new object[reader.FieldCount];

                    for (int j = 0; j < res[i].Length; ++j)
                    {
                        // Dispatches on the type name the reader reports for the column. INTEGER
                        // is read as Int32 and REAL as float, and NULL or any name not listed here
                        // leaves the slot null, so callers must cast each slot to the matching
                        // type.
                        switch (reader.GetDataTypeName(j))
                        {
                            case "INTEGER":
                                res[i][j] = reader.GetInt32(j);
                                break;
                            case "REAL":
                                res[i][j] = reader.GetFloat(j);
                                break;
                            case "TEXT":
                                res[i][j] = reader.GetString(j);
                                break;
                            case "BLOB":
                                res[i][j] = (byte[])reader.GetValue(j);
                                break;
                            case "NULL":
                                break; //null value is null, dont' need to allocate space
                        }
                    }
                    i++;
                }
            }
            catch (SqliteException e)
            {
                Debug.LogError(e);
                reader.Close(); reader = null;
                cmd.Dispose(); cmd = null;
                conn.Close(); conn = null;
                return false;
            }
            finally
            {
                if (reader != null) { reader.Close(); reader = null; }
                if (cmd != null) { cmd.Dispose(); cmd = null; }
                // The connection opened at the start of the outer try is closed here on the
                // success path.
                if (conn != null) { conn.Close(); conn = null; }
            }
        }
        catch (SqliteException e)
        {
            // Reached when opening the connection or starting either reader throws.
            Debug.LogError(e);
            conn.Close(); conn = null;
            return false;
        }
        return true;
    }

    public static bool SearchDb(string dbPath,
                                string[] arg1,
                                string[] arg2,
                                string[] arg3,
                                string[] arg4,
                                out object[][] res,
                                out int num)
    {
        return _SearchDb(dbPath, arg1, arg2, arg3, arg4, out res, out num);
    }

    public static bool SearchDb(string dbPath,
                                string[] arg1,
                                string[] arg2,
                                string[] arg3,
                                string[] arg4,
                                out object[][] res)
    {
        // Same search with the row count dropped; on success res.Length still gives it.
        return _SearchDb(dbPath, arg1, arg2, arg3, arg4, out res);
    }

    private static bool _SearchDb(string dbPath,
                                  string[] arg1, string[] arg2, string[] arg3, string[] arg4,
                                  out object[][] res)
    {
        int num = 0;
        return _SearchDb(dbPath, arg1, arg2, arg3, arg4, out res, out num);
    }

    //search multiple databases
    private static bool _SearchDb(string[] dbPaths, string[] dbName,
                                  string[] arg1, string[] arg2, string[] arg3, string[] arg4,
                                  out object[][] res, out int num)
    {
        // Opens dbPaths[0] as the main database and attaches each later path under the name at the
        // same index of dbName, so dbName[0] is never read and dbName must be at least as long as
        // dbPaths. The search and conversion then match the single-database version, and table
        // names in the arguments can carry the attached names as prefixes. A null or empty dbPaths
        // returns false with res null.
        res = null;
        num = 0;

        if (dbPaths == null) return false;
        if (dbPaths.Length <= 0) return false;

        SqliteConnection conn = new SqliteConnection("URI=file:" + dbPaths[0]);

        try
        {
            conn.Open();
            for (int i = 1; i < dbPaths.Length; ++i)  //rest will attach to main: assets
            {
                // For dbPaths {"main.db","save.db"} and dbName {"main","save"} this runs once,
                // with ATTACH "save.db" AS "save".
                string attachString = _CreateAttachQuery(dbPaths[i], dbName[i]);

                SqliteCommand cmdCount = new SqliteCommand(attachString, conn);
                // ATTACH returns no rows, so the reader is closed right away; a SqliteException
                // here goes to the outer catch, which closes the connection.
                SqliteDataReader readerCount = cmdCount.ExecuteReader();
                readerCount.Close(); readerCount = null;
                cmdCount.Dispose(); cmdCount = null;
            }

            string queryString = _CreateSearchQuery(arg1, arg2, arg3, arg4);
            string queryCountString = _CreateCountQuery(queryString);

            SqliteCommand cmdCount2 = new SqliteCommand(queryCountString, conn);
            SqliteDataReader readerCount2 = cmdCount2.ExecuteReader();

            try
            {
                while (readerCount2.Read())
                {
                    num = readerCount2.GetInt32(0);
                    res = new object[num][];
                }
            }
            catch (SqliteException e)
            {
                Debug.LogError(e);
                readerCount2.Close(); readerCount2 = null;
                cmdCount2.Dispose(); cmdCount2 = null;
                conn.Close(); conn = null;
                return false;
            }
            finally
            {
                if (readerCount2 != null) { readerCount2.Close(); readerCount2 = null; }
                if (cmdCount2 != null) { cmdCount2.Dispose(); cmdCount2 = null; }
            }

            SqliteCommand cmd = new SqliteCommand(queryString, conn);
            SqliteDataReader reader = cmd.ExecuteReader();
            try
            {
                int i = 0;
                while (reader.Read())
                {
                    res[i] = new object[reader.FieldCount];

                    for (int j = 0; j < res[i].Length; ++j)
                    {
                        switch (reader.GetDataTypeName(j))
                        {
                            case "INTEGER":
                                res[i][j] = reader.GetInt32(j);
                                break;
                            case "REAL":
                                res[i][j] = reader.GetFloat(j);
                                break;
                            case "TEXT":
                                res[i][j] = reader.GetString(j);
                                break;
                            case "BLOB":
                                res[i][j] = (byte[])reader.GetValue(j);
                                break;
                            case "NULL":
                                break; //null value is null, dont' need to allocate space
                        }
                    }
                    i++;
                }
            }
            catch (SqliteException e)
            {
                Debug.LogError(e);
                reader.Close(); reader = null;
                cmd.Dispose(); cmd = null;
                conn.Close(); conn = null;
                return false;
            }
            finally
            {
                if (reader != null) { reader.Close(); reader = null; }
                if (cmd != null) { cmd.Dispose(); cmd = null; }
                if (conn != null) { conn.Close(); conn = null; }
            }
        }
        catch (SqliteException e)
        {
            Debug.LogError(e);
            conn.Close(); conn = null;
            return false;
        }
        return true;
    }

    public static bool SearchDb(string[] dbPaths, string[] dbName,
                                string[] arg1,
                                string[] arg2,
                                string[] arg3,
                                string[] arg4,
                                out object[][] res,
                                out int num)
    {
        return _SearchDb(dbPaths, dbName, arg1, arg2, arg3, arg4, out res, out num);
    }

    public static bool SearchDb(string[] dbPaths, string[] dbName,
                                string[] arg1,
                                string[] arg2,
                                string[] arg3,
                                string[] arg4,
                                out object[][] res)
    {
        return _SearchDb(dbPaths, dbName, arg1, arg2, arg3, arg4, out res);
    }

    private static bool _SearchDb(string[] dbPaths, string[] dbName,
                                  string[] arg1, string[] arg2, string[] arg3, string[] arg4,
                                  out object[][] res)
    {
        int num = 0;
        return _SearchDb(dbPaths, dbName, arg1, arg2, arg3, arg4, out res, out num);
    }
}
