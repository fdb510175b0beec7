/*
 * Sorts a client query by name when the sort key asks for it, then loads one page into Items and
 * sets Total.
 */
using Obtanix.Common;
using Obtanix.Data;
using Obtanix.Web.Mvc;
using System.Linq;

namespace Belrivo.Web.Models
{
    public class ClientDataList : BelrivoDataList<DAL.Client>
    {
        public void FillData(IQueryable<DAL.Client> data)
        {
            var sort = this.OrderBy;

            // Any other sort key, null included, leaves the query's order unchanged.
            data = (sort == "name_asc") ? data.OrderBy(d => d.Name) :
                    (sort == "name_desc") ? data.OrderByDescending(d => d.Name) :
                        data;

            Items = data.GetPartialData(FromIndex, PageSize, ref Total);
        }
    }
}
