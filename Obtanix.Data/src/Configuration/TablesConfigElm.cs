/*
 * Exposes the connStrName, tablePrefix and schema attributes of one configuration element through
 * ITablesConfig, storing each value under the key that its attribute names.
 */
using System.Configuration;

namespace Obtanix.Data.Configuration
{
    public class TablesConfigElm : ConfigurationElement, ITablesConfig
    {
        private const string _ConnStrNameKey = "connStrName";
        /// <summary>
        /// The getters use 'as string', so a stored value of any other type reads as null instead
        /// of throwing.
        /// </summary>
        [ConfigurationProperty(_ConnStrNameKey)]
        public string ConnStrName { get { return base[_ConnStrNameKey] as string; } set { base[_ConnStrNameKey] = value; } }

        private const string _TablePrefixKey = "tablePrefix";
        [ConfigurationProperty(_TablePrefixKey)]
        public string TablePrefix { get { return base[_TablePrefixKey] as string; } set { base[_TablePrefixKey] = value; } }

        private const string _SchemaKey = "schema";
        [ConfigurationProperty(_SchemaKey)]
        public string Schema { get { return base[_SchemaKey] as string; } set { base[_SchemaKey] = value; } }
    }
}
