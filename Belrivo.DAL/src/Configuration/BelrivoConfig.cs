using System.Configuration;
using Obtanix.Configuration;

namespace Belrivo.Configuration
{
    /// <summary>
    /// The &lt;BelrivoConfig&gt; section of the application's configuration file.
    /// </summary>
    public class BelrivoConfig : ConfigurationSectionBase<BelrivoConfig>
    {
        /// <summary>
        /// The name of the connection string of the Belrivo database.
        /// </summary>
        [ConfigurationProperty("connectionStringName", DefaultValue = "BelrivoConnectionString")]
        public string ConnectionStringName
        {
            get { return (string)this["connectionStringName"]; }
        }

        /// <summary>
        /// The virtual path of the folder that holds the database backups.
        /// </summary>
        [ConfigurationProperty("databaseBackupDir", DefaultValue = "~/App_Data/Backup")]
        public string DatabaseBackupDir
        {
            get { return (string)this["databaseBackupDir"]; }
        }

        /// <summary>
        /// What a new load-out is given.
        /// </summary>
        [ConfigurationProperty("loadOut")]
        public LoadOutElement LoadOut
        {
            get { return (LoadOutElement)this["loadOut"]; }
        }

        /// <summary>
        /// Where a new packing slip is sent from.
        /// </summary>
        [ConfigurationProperty("packingSlip")]
        public PackingSlipElement PackingSlip
        {
            get { return (PackingSlipElement)this["packingSlip"]; }
        }

        public class LoadOutElement : ConfigurationElement
        {
            [ConfigurationProperty("transportCompany", DefaultValue = "")]
            public string TransportCompany
            {
                get { return (string)this["transportCompany"]; }
            }

            [ConfigurationProperty("vehicleRegistration", DefaultValue = "")]
            public string VehicleRegistration
            {
                get { return (string)this["vehicleRegistration"]; }
            }
        }

        public class PackingSlipElement : ConfigurationElement
        {
            [ConfigurationProperty("fromLocation", DefaultValue = "")]
            public string FromLocation
            {
                get { return (string)this["fromLocation"]; }
            }

            [ConfigurationProperty("fromRMP", DefaultValue = "")]
            public string FromRMP
            {
                get { return (string)this["fromRMP"]; }
            }
        }
    }
}
