/*
 * Maps one configuration element's table, schema and ignorePrefix attributes onto typed
 * properties. Each getter and setter reads or writes the base element's value under the same key
 * string that its ConfigurationProperty attribute declares.
 */
using System.Configuration;

namespace Obtanix.Data.Configuration
{
    public class TableConfigElm : ConfigurationElement
    {
        /// <summary>
        /// 表名
        /// </summary>
        private const string _TableKey = "table";
        [ConfigurationProperty(_TableKey)]
        public string Table
        {
            get { return (string)base[_TableKey]; }
            set { base[_TableKey] = value; }
        }

        /// <summary>
        /// 前缀
        /// </summary>
        private const string _SchemaKey = "schema";
        [ConfigurationProperty(_SchemaKey)]
        public string Schema
        {
            get { return (string)base[_SchemaKey]; }
            set { base[_SchemaKey] = value; }
        }

        /// <summary>
        /// 忽略使用默认前缀
        /// </summary>
        private const string _IgnorePrefixKey = "ignorePrefix";
        /// <summary>
        /// An absent ignorePrefix attribute reads as false through DefaultValue, and the getter's
        /// cast to bool relies on that default being present.
        /// </summary>
        [ConfigurationProperty(_IgnorePrefixKey, DefaultValue = false)]
        public bool IgnorePrefix
        {
            get { return (bool)base[_IgnorePrefixKey]; }
            set { base[_IgnorePrefixKey] = value; }
        }

    }
}
