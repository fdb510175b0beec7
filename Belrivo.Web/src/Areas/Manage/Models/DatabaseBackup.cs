/*
 * Describes one database backup entry (time, file size, operator and note) and a data list that
 * sorts such entries. DatabaseBackupDataList.FillData picks a sort order from OrderBy, then passes
 * the ordered sequence on to BelrivoDataList.FillData.
 */
using Belrivo.ClientSystem;
using Belrivo.ClientSystem.Models;
using Belrivo.Web.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Belrivo.Web.Areas.Manage.Models
{
    public class DatabaseBackup
    {
        [Display(Name="Data time")]
        [DataType(DataType.DateTime)]
        public System.DateTime DateTime { get; set; }
        [Display(Name="File size")]
        public long Size { get; set; }
        [Display(Name="Operator")]
        public string Operator { get; set; }
        [Display(Name="Note")]
        [StringLength(100)]
        [RegularExpression(@"\w*", ErrorMessage="The {0} cannot contain special characters.")]
        public string Note { get; set; }
    }

    public class DatabaseBackupDataList : BelrivoDataList<DatabaseBackup>
    {
        public DatabaseBackupDataList()
            : base(null, null, true, true)
        {
        }

        public override void FillData(System.Collections.Generic.IEnumerable<DatabaseBackup> data)
        {
            var dataQ = data.AsQueryable();
            IOrderedQueryable<DatabaseBackup> ordered;

            switch (OrderBy)
            {
                case "datetime_asc":        ordered = dataQ.OrderBy(d => d.DateTime);             break;
                case "operator_asc":        ordered = dataQ.OrderBy(d => d.Operator);             break;
                case "operator_desc":       ordered = dataQ.OrderByDescending(d => d.Operator);   break;
                case "note_asc":            ordered = dataQ.OrderBy(d => d.Note);                 break;
                case "note_desc":           ordered = dataQ.OrderByDescending(d => d.Note);       break;
                case "size_asc":            ordered = dataQ.OrderBy(d => d.Size);                 break;
                case "size_desc":           ordered = dataQ.OrderByDescending(d => d.Size);       break;
                // Newest first is the default, so any value not matched above, including null,
                // sorts by DateTime descending.
                default:
                    ordered = dataQ.OrderByDescending(d => d.DateTime);
                    break;
            }

            // The sort is applied before the base call, so the base receives the data already in
            // the requested order.
            base.FillData(ordered);
        }
    }
}
