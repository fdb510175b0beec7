/*
 * Supplier list model whose FillData puts one page of a supplier query into Items.
 */
using System.Linq;
using Belrivo.DAL;
using Obtanix.Data;
using Belrivo.Web;

namespace Belrivo.Web.Models
{
    /// <summary>
    /// 供应商列表
    /// </summary>
    public class SupplierDataList : BelrivoDataList<Supplier>
    {
        #region LifeCycle
        public SupplierDataList() : base(null, null, true, true)
        {
        }
        #endregion

        #region Methods
        public void FillData(IQueryable<Supplier> data)
        {
            // FromIndex and PageSize pick the page, and Total is passed by reference so the call
            // can set it.
            Items = data.GetPartialData(FromIndex, PageSize, ref Total);
        }
        #endregion

        #region Properties
        #endregion
    }
}
