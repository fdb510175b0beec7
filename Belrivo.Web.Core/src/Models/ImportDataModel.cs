using System.Collections.Generic;
using Belrivo.DAL;

namespace Belrivo.Web.Models
{
    /// <summary>
    /// A parcel import: the parcels added and the known ones merged.
    /// </summary>
    public class ImportDataModel
    {
        public ImportDataModel()
        {
            ImportItems = new List<ShippingParcel>();
            MergeItems = new List<ShippingParcel>();
        }

        public List<ShippingParcel> ImportItems { get; set; }

        public List<ShippingParcel> MergeItems { get; set; }

        /// <summary>
        /// Whether known barcodes take the file's values.
        /// </summary>
        public bool AutoMerge { get; set; }

        public bool Success { get; set; }
    }
}
