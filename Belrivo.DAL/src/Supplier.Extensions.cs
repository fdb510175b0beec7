/*
 * Attaches display names and required, length-limited validation rules to the supplier's Name and
 * RMPNumber through a metadata class whose property names must match the columns.
 */
using System.ComponentModel.DataAnnotations;
using Obtanix.Localization;

namespace Belrivo.DAL
{
    [MetadataType(typeof(_Supplier))]
    public partial class Supplier
    {
        private class _Supplier
        {
            [Display(Name = "Name")]
            [Required, StringLength(150)]
            public object Name { get; set; }

            [Display(Name = "RMP number")]
            [Required, StringLength(150)]
            public object RMPNumber { get; set; }
        }
    }
}
