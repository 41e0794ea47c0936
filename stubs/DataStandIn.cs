// Stand-in for the Jet OLE DB provider (System.Data.OleDb: Mono's throws "OleDb is not
// implemented") and for SQL Server (System.Data.SqlClient: no server runs here). It holds the
// types and members that GarneZa.cs calls, one implementation for both, keeping the data in a
// SQLite file through Mono.Data.Sqlite. Compiled into GarneZa as source, these types take the
// place of System.Data's (CS0436).
// - GarneZa.Access: the connection string's "Data source" is the SQLite file.
// - GarneZa.MsSql: the SQLite file is the connection string's Database name with ".db" added,
//   relative to the current folder unless it is a full path; Server, Uid and Pwd are not used.
// - "select top N ..." becomes "select ... limit N" on the select it belongs to, the nested one too.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using StandIn;

namespace StandIn
{
    internal class Connection
    {
        internal readonly SqliteConnection Sqlite;

        protected Connection(string connectionString, string fileKey, string fileEnd)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            Sqlite = new SqliteConnection("Data Source=" + builder[fileKey] + fileEnd);
        }

        public void Open() { Sqlite.Open(); }
        public void Close() { Sqlite.Close(); }
    }

    internal class Command<TReader, TType> where TReader : Reader, new()
    {
        private readonly SqliteCommand _cmd;
        public readonly ParameterList<TType> Parameters;

        protected Command(string cmdText, Connection connection)
        {
            _cmd = new SqliteCommand(Sql.Limit(cmdText), connection.Sqlite);
            Parameters = new ParameterList<TType>(_cmd);
        }

        public object ExecuteScalar() { return _cmd.ExecuteScalar(); }
        public int ExecuteNonQuery() { return _cmd.ExecuteNonQuery(); }

        public TReader ExecuteReader()
        {
            TReader reader = new TReader();
            reader.Inner = _cmd.ExecuteReader();
            return reader;
        }
    }

    // The provider's type is not needed: SQLite stores each value as its own .NET type gives it.
    internal class ParameterList<TType>
    {
        private readonly SqliteCommand _cmd;

        internal ParameterList(SqliteCommand cmd) { _cmd = cmd; }

        public SqliteParameter Add(string parameterName, TType type)
        {
            SqliteParameter p = new SqliteParameter(parameterName);
            _cmd.Parameters.Add(p);
            return p;
        }
    }

    internal class Reader
    {
        internal IDataReader Inner;

        public bool Read() { return Inner.Read(); }
        public object this[int i] { get { return Inner[i]; } }
        public void Close() { Inner.Close(); }
    }

    internal class Adapter
    {
        private readonly SqliteDataAdapter _adapter;

        protected Adapter(string selectCommandText, Connection connection)
        {
            _adapter = new SqliteDataAdapter(Sql.Limit(selectCommandText), connection.Sqlite);
        }

        public int Fill(DataSet dataSet) { return _adapter.Fill(dataSet); }
        public int Fill(DataSet dataSet, string srcTable) { return _adapter.Fill(dataSet, srcTable); }
    }

    internal static class Sql
    {
        private static readonly Regex Top = new Regex(@"select top (\d+) ", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);

        // The innermost (last) "select top N" first: its select ends at the ")" that closes the
        // bracket it stands in, or at the end of the text.
        internal static string Limit(string sql)
        {
            for (Match m = Top.Match(sql); m.Success; m = Top.Match(sql))
            {
                int start = m.Index + m.Length, end = start, depth = 0;
                while (end < sql.Length && (sql[end] != ')' || depth > 0))
                {
                    if (sql[end] == '(') depth++;
                    else if (sql[end] == ')') depth--;
                    end++;
                }
                sql = sql.Substring(0, m.Index) + "select " + sql.Substring(start, end - start)
                    + " limit " + m.Groups[1].Value + sql.Substring(end);
            }
            return sql;
        }
    }
}

namespace System.Data.OleDb
{
    internal class OleDbConnection : Connection
    {
        public OleDbConnection(string connectionString) : base(connectionString, "Data source", "") { }
    }

    internal class OleDbCommand : Command<OleDbDataReader, OleDbType>
    {
        public OleDbCommand(string cmdText, OleDbConnection connection) : base(cmdText, connection) { }
    }

    internal class OleDbDataReader : Reader { }

    internal class OleDbDataAdapter : Adapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection) : base(selectCommandText, selectConnection) { }
    }
}

namespace System.Data.SqlClient
{
    internal class SqlConnection : Connection
    {
        public SqlConnection(string connectionString) : base(connectionString, "Database", ".db") { }
    }

    internal class SqlCommand : Command<SqlDataReader, SqlDbType>
    {
        public SqlCommand(string cmdText, SqlConnection connection) : base(cmdText, connection) { }
    }

    internal class SqlDataReader : Reader { }

    internal class SqlDataAdapter : Adapter
    {
        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection) : base(selectCommandText, selectConnection) { }
    }
}
