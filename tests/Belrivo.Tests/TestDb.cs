using System.Configuration;
using System.IO;
using Belrivo.Configuration;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belrivo.Tests
{
    /// <summary>
    /// Builds an empty database from the shipped schema through the SQL Server stand-in, at the
    /// place the test configuration's connection string names.
    /// </summary>
    public static class TestDb
    {
        public static void Reset()
        {
            var connectionString = ConfigurationManager.ConnectionStrings[BelrivoConfig.Current.ConnectionStringName].ConnectionString;
            File.Delete("belrivo-tests.db");
            SqlStandInFactory.CreateDatabase(connectionString, File.ReadAllText("Schema.sql"));
        }
    }
}
