using System.Configuration;

namespace Obtanix.Configuration
{
    /// <summary>
    /// A configuration section named after its class (for example &lt;BelrivoConfig&gt;); without
    /// that section, Current holds the defaults its properties declare.
    /// </summary>
    public abstract class ConfigurationSectionBase<T> : ConfigurationSection where T : ConfigurationSectionBase<T>, new()
    {
        private static T current;

        public static T Current
        {
            get
            {
                return current ?? (current = ConfigurationManager.GetSection(typeof(T).Name) as T ?? new T());
            }
        }
    }
}
