/*
 * Sorts a query of products by the key in OrderBy and stores one page of it in Items. Total is
 * passed by ref to the paging call.
 */
using Obtanix.Data;
using Obtanix.Web.Mvc;
using System.Linq;
using Belrivo.DAL;

namespace Belrivo.Web.Models
{
    public class ProductDataList : BelrivoDataList<Product>
    {
        public void FillData(IQueryable<Product> data)
        {
            // An unknown or null OrderBy sorts by title ascending. The batch count keys match only
            // with the exact spelling used here.
            switch (OrderBy)
            {
                case "title_desc":
                    data = data.OrderByDescending(d => d.Title);
                    break;
                case "batche_count_asc":
                    // Sorts by the size of each product's batch collection, so products with no
                    // batches come first in ascending order.
                    data = data.OrderBy(d => d.ProductBatchs.Count);
                    break;
                case "batche_count_desc":
                    data = data.OrderByDescending(d => d.ProductBatchs.Count);
                    break;
                case "stock_asc":
                    data = data.OrderBy(Product.GetStockExpression);
                    break;
                case "stock_desc":
                    data = data.OrderByDescending(Product.GetStockExpression);
                    break;
                default:
                    data = data.OrderBy(d => d.Title);
                    break;
            }
            // Sorting is applied before paging, so each page is a slice of the ordered sequence.
            Items = data.GetPartialData(FromIndex, PageSize, ref Total);
        }
        public ProductDataList() : base(null, null, true, true) { }
    }
}
