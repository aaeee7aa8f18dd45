// Stand-in for SQL Server Compact 4.0's SqlCeConnection (System.Data.SqlServerCe is not available on Mono).
// It opens the file named by "Data Source" as a SQLite database through Mono.Data.Sqlite.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public SqlCeConnection() { }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        public override string Database { get { return string.Empty; } }
        public override string DataSource { get { return (string)new DbConnectionStringBuilder { ConnectionString = ConnectionString }["Data Source"]; } }
        public override string ServerVersion { get { return "4.0"; } }
        public override ConnectionState State { get { return Inner.State; } }

        public override void Open()
        {
            Inner.ConnectionString = "Data Source=" + DataSource + ";Version=3;Default Timeout=30";
            try { Inner.Open(); }
            catch (SqliteException e) { throw new SqlCeException(e); }
        }

        public override void Close() { Inner.Close(); }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return new SqlCeCommand(string.Empty, this); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeException : DbException
    {
        // SQL Server Compact reports its engine errors with the HRESULT E_FAIL (0x80004005); its native error
        // 25016 tells a duplicate value in a unique index (SQLite's UNIQUE or PRIMARY KEY constraint) from the rest.
        internal SqlCeException(SqliteException e) : base(e.Message, unchecked((int)0x80004005))
        {
            if (e.Message.Contains("UNIQUE constraint failed")) NativeError = 25016;
        }
        internal SqlCeException(string message) : base(message) { }

        public int NativeError { get; private set; }
    }

    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
    }
}
