// Stand-in for SQL Server's ADO.NET provider factory (System.Data.SqlClient), registered under the
// invariant name "SqlServerStandIn": its connections run on a SQLite file (see SqlStandInConnection).
using System.Data.Common;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public sealed class SqlStandInFactory : DbProviderFactory
    {
        public static readonly SqlStandInFactory Instance = new SqlStandInFactory();

        private SqlStandInFactory() { }

        public override DbConnection CreateConnection() { return new SqlStandInConnection(); }

        /// <summary>
        /// Creates the SQLite file that the connection string's Data Source names (when missing) and
        /// runs a T-SQL script on it, batch by batch, split on GO lines.
        /// </summary>
        public static void CreateDatabase(string connectionString, string schemaScript)
        {
            using (var connection = new SqlStandInConnection(connectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                foreach (var batch in Regex.Split(schemaScript, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    command.CommandText = batch;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
