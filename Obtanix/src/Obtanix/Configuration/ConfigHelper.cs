using System.Configuration;

namespace Obtanix.Configuration
{
    /// <summary>
    /// Reads the application's configuration file.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// The appSettings value under the key, or null when it is missing.
        /// </summary>
        public static string GetAppSettingValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// The connection string of that name, or null when it is missing.
        /// </summary>
        public static string GetConnectionString(string name)
        {
            var setting = ConfigurationManager.ConnectionStrings[name];
            return setting == null ? null : setting.ConnectionString;
        }
    }
}
