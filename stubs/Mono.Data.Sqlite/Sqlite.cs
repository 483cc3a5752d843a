// Stands in for Mono.Data.Sqlite (the SQLite ADO.NET provider that ships with Unity/Mono): a thin
// hand-on to Microsoft.Data.Sqlite. Keeps the "URI=file:<path>" connection strings that DbAccess and
// DatabaseManager write, opens no pool (as Mono's, Close closes the file), and turns Microsoft's
// SqliteException into this namespace's one.
using System;
using System.Data.Common;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteException : DbException
    {
        public SqliteException(Ms.SqliteException e) : base(e.Message, e) { }

        internal static T Run<T>(Func<T> f)
        {
            try { return f(); }
            catch (Ms.SqliteException e) { throw new SqliteException(e); }
        }
    }

    public class SqliteConnection
    {
        internal Ms.SqliteConnection m_conn;

        public SqliteConnection(string connectionString)
        {
            const string URI = "URI=file:";
            // Only the plain URI=file:<path> form is rewritten. Anything after the path, and any
            // other string, reaches Microsoft.Data.Sqlite as written. That provider rejects
            // keywords it doesn't know, where Mono's accepts its own, such as Version.
            m_conn = new Ms.SqliteConnection(connectionString.StartsWith(URI)
                ? "Data Source=" + connectionString.Substring(URI.Length) + ";Pooling=False" : connectionString);
        }

        public void Open() { SqliteException.Run(() => { m_conn.Open(); return 0; }); }

        public void Close() { m_conn.Close(); }

        public SqliteTransaction BeginTransaction()
        {
            return new SqliteTransaction(SqliteException.Run(() => m_conn.BeginTransaction()));
        }
    }

    public class SqliteTransaction : IDisposable
    {
        internal Ms.SqliteTransaction m_trans;

        internal SqliteTransaction(Ms.SqliteTransaction trans) { m_trans = trans; }

        public void Commit() { SqliteException.Run(() => { m_trans.Commit(); return 0; }); }

        public void Rollback() { SqliteException.Run(() => { m_trans.Rollback(); return 0; }); }

        public void Dispose() { m_trans.Dispose(); }
    }

    public class SqliteParameter
    {
        internal Ms.SqliteParameter m_param;

        public SqliteParameter(string name, object value)
        {
            m_param = new Ms.SqliteParameter(name, value ?? DBNull.Value);
        }
    }

    public class SqliteParameterCollection
    {
        private Ms.SqliteParameterCollection m_params;

        internal SqliteParameterCollection(Ms.SqliteParameterCollection parameters) { m_params = parameters; }

        public void Add(SqliteParameter param) { m_params.Add(param.m_param); }
    }

    public class SqliteCommand : IDisposable
    {
        private Ms.SqliteCommand m_cmd;

        public SqliteCommand(string commandText, SqliteConnection connection)
        {
            m_cmd = new Ms.SqliteCommand(commandText, connection.m_conn);
        }

        public SqliteCommand(string commandText, SqliteConnection connection, SqliteTransaction transaction)
        {
            m_cmd = new Ms.SqliteCommand(commandText, connection.m_conn, transaction.m_trans);
        }

        public SqliteParameterCollection Parameters
        {
            get { return new SqliteParameterCollection(m_cmd.Parameters); }
        }

        public SqliteDataReader ExecuteReader() { return new SqliteDataReader(SqliteException.Run(() => m_cmd.ExecuteReader())); }

        public int ExecuteNonQuery() { return SqliteException.Run(() => m_cmd.ExecuteNonQuery()); }

        public void Dispose() { m_cmd.Dispose(); }
    }

    public class SqliteDataReader
    {
        private Ms.SqliteDataReader m_reader;

        internal SqliteDataReader(Ms.SqliteDataReader reader) { m_reader = reader; }

        public int FieldCount { get { return m_reader.FieldCount; } }

        public bool Read() { return SqliteException.Run(() => m_reader.Read()); }

        public void Close() { m_reader.Close(); }

        public string GetDataTypeName(int i) { return m_reader.GetDataTypeName(i); }

        public bool IsDBNull(int i) { return m_reader.IsDBNull(i); }

        public int GetInt32(int i) { return m_reader.GetInt32(i); }

        public long GetInt64(int i) { return m_reader.GetInt64(i); }

        public float GetFloat(int i) { return m_reader.GetFloat(i); }

        public string GetString(int i) { return m_reader.GetString(i); }

        public object GetValue(int i) { return m_reader.GetValue(i); }
    }
}
