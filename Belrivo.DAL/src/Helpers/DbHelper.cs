using System.Configuration;
using System.Data.Common;
using Belrivo.Configuration;
using Belrivo.DAL;

namespace Belrivo.Helpers
{
    public static class DbHelper
    {
        /// <summary>
        /// A new context on a new connection, made by the provider that the configured connection
        /// string names (System.Data.SqlClient where SQL Server runs).
        /// </summary>
        public static BelrivoDataContext GetNewDB()
        {
            var setting = ConfigurationManager.ConnectionStrings[BelrivoConfig.Current.ConnectionStringName];
            var connection = DbProviderFactories.GetFactory(setting.ProviderName).CreateConnection();
            connection.ConnectionString = setting.ConnectionString;
            return new BelrivoDataContext(connection);
        }
    }
}
