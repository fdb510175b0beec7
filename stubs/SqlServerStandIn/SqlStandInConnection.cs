// Stand-in for SqlConnection and SqlTransaction: a connection string "Data Source=<sqlite file>;
// Initial Catalog=<database name>" opens the SQLite file through Mono.Data.Sqlite.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class SqlStandInConnection : DbConnection
    {
        private string connectionString = string.Empty;
        private string database = string.Empty;
        private string dataSource = string.Empty;
        private System.Transactions.Transaction enlisted;

        public SqlStandInConnection()
        {
            // SqlConnection tells of its opening and closing (EF6 follows the state through it).
            Inner.StateChange += (sender, e) => OnStateChange(e);
        }

        public SqlStandInConnection(string connectionString) : this() { ConnectionString = connectionString; }

        internal SqliteConnection Inner { get; } = new SqliteConnection();

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = value ?? string.Empty };
                object item;
                dataSource = builder.TryGetValue("Data Source", out item) ? (string)item : string.Empty;
                database = builder.TryGetValue("Initial Catalog", out item) ? (string)item : string.Empty;
                connectionString = value ?? string.Empty;
                // Enlist=N: Open enlists itself, after turning foreign keys on (below).
                Inner.ConnectionString = new DbConnectionStringBuilder { { "Data Source", dataSource }, { "Enlist", "N" } }.ConnectionString;
            }
        }

        /// <summary>
        /// The Initial Catalog: the name SQL Server knows the database by.
        /// </summary>
        public override string Database { get { return database; } }

        public override string DataSource { get { return dataSource; } }

        public override string ServerVersion { get { return Inner.ServerVersion; } }

        public override ConnectionState State { get { return Inner.State; } }

        public override void Open()
        {
            Inner.Open();
            // SQL Server enforces foreign keys; SQLite does once each connection asks for it.
            using (var command = Inner.CreateCommand())
            {
                command.CommandText = "PRAGMA foreign_keys = ON";
                command.ExecuteNonQuery();
            }
            // SqlConnection enlists in the ambient transaction when opened inside a TransactionScope.
            if (System.Transactions.Transaction.Current != null)
            {
                EnlistTransaction(System.Transactions.Transaction.Current);
            }
        }

        public override void EnlistTransaction(System.Transactions.Transaction transaction)
        {
            if (transaction == null || transaction.Equals(enlisted)) return;
            Inner.EnlistTransaction(transaction);
            enlisted = transaction;
        }

        public override void Close()
        {
            enlisted = null;
            Inner.Close();
        }

        public override void ChangeDatabase(string databaseName) { database = databaseName; }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // SQLite has deferred (ReadCommitted, SQL Server's default) and immediate (Serializable) transactions.
            var level = isolationLevel == IsolationLevel.Serializable ? isolationLevel : IsolationLevel.ReadCommitted;
            return new SqlStandInTransaction(this, Inner.BeginTransaction(level));
        }

        /// <summary>
        /// The factory that EF6 finds this connection's provider by.
        /// </summary>
        protected override DbProviderFactory DbProviderFactory { get { return SqlStandInFactory.Instance; } }

        protected override DbCommand CreateDbCommand() { return new SqlStandInCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlStandInTransaction : DbTransaction
    {
        private readonly SqlStandInConnection connection;

        internal SqlStandInTransaction(SqlStandInConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        internal SqliteTransaction Inner { get; }

        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }

        protected override DbConnection DbConnection { get { return connection; } }

        public override void Commit() { Inner.Commit(); }

        public override void Rollback() { Inner.Rollback(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
