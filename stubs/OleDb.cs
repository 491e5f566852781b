/*
 * Stand-in, built on non-Windows only: Mono's System.Data.OleDb throws NotImplementedException and
 * no SQL Server runs here. These are the OleDb members that DataAccess calls, handed on to SQLite
 * through Mono.Data.Sqlite. The connection string's Initial Catalog names the database file
 * (<catalog>.db in the startup folder); parameters bind to ? by position. The SQL is rewritten
 * only where SQLite differs from SQL Server on what this project sends.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object catalog;
            builder.TryGetValue("Initial Catalog", out catalog);
            Sqlite = new SqliteConnection("Data Source=" + Path.Combine(Application.StartupPath, catalog + ".db"));
        }

        public void Open() { Sqlite.Open(); }

        public void Close() { Sqlite.Close(); }

        public OleDbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return new OleDbTransaction(this, Sqlite.BeginTransaction(isolationLevel));
        }
    }

    public class OleDbTransaction
    {
        internal readonly SqliteTransaction Sqlite;

        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction transaction)
        {
            Connection = connection;
            Sqlite = transaction;
        }

        /// <summary>The connection while the transaction is open, null once it has ended.</summary>
        public OleDbConnection Connection { get; private set; }

        public void Commit() { Sqlite.Commit(); Connection = null; }

        public void Rollback() { Sqlite.Rollback(); Connection = null; }
    }

    public class OleDbParameter
    {
        internal readonly object Value;

        public OleDbParameter(string name, object value)
        {
            Value = value;
        }
    }

    public class OleDbCommand
    {
        private readonly string _sql;
        private readonly OleDbConnection _connection;

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            _sql = sql;
            _connection = connection;
            Parameters = new List<OleDbParameter>();
        }

        public List<OleDbParameter> Parameters { get; private set; }

        public OleDbTransaction Transaction { get; set; }

        public int ExecuteNonQuery() { return Sqlite().ExecuteNonQuery(); }

        internal SqliteCommand Sqlite()
        {
            // [catalog].[dbo].[table] -> [table]; 1=1and -> 1=1 and; int IDENTITY(1,1) -> INTEGER.
            string sql = Regex.Replace(_sql, @"\[\w+\]\.\[dbo\]\.", "");
            sql = Regex.Replace(sql, @"\b(\d+)([A-Za-z])", "$1 $2");
            sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER", RegexOptions.IgnoreCase);
            SqliteCommand command = new SqliteCommand(sql, _connection.Sqlite);
            if (Transaction != null)
                command.Transaction = Transaction.Sqlite;
            foreach (OleDbParameter parameter in Parameters)
                command.Parameters.Add(new SqliteParameter { Value = parameter.Value });
            return command;
        }
    }

    public class OleDbDataAdapter
    {
        private readonly OleDbCommand _command;

        public OleDbDataAdapter(OleDbCommand command) { _command = command; }

        public int Fill(DataSet dataSet)
        {
            return new SqliteDataAdapter(_command.Sqlite()).Fill(dataSet);
        }
    }
}
