// Stand-in for EF6's SQL Server provider (System.Data.Entity.SqlServer.SqlProviderServices) on the
// SQL Server stand-in: SqlProviderServices writes the SQL Server SQL, which runs on a
// SqlStandInCommand (see TSql); and a connection factory that opens SqlStandInConnections.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;

namespace SqlServerStandIn
{
    public sealed class SqlStandInProviderServices : DbProviderServices
    {
        public static readonly SqlStandInProviderServices Instance = new SqlStandInProviderServices();

        private SqlStandInProviderServices() { }

        /// <summary>
        /// The SQL Server 2008 dialect, the one LINQ to SQL writes too.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) { return "2008"; }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var prototype = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            return CreateCommandDefinition(CloneDbCommand(prototype));
        }

        /// <summary>
        /// A SqlStandInCommand with the text and parameters of the one given.
        /// </summary>
        protected override DbCommand CloneDbCommand(DbCommand fromDbCommand)
        {
            var command = new SqlStandInCommand { CommandText = fromDbCommand.CommandText };
            foreach (DbParameter from in fromDbCommand.Parameters)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = from.ParameterName;
                parameter.Value = from.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }

    public sealed class SqlStandInConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new SqlStandInConnection(nameOrConnectionString);
        }
    }
}
