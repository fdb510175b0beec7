/*
 * Holds the filter, sort and paging state for a list of product batches and fills one page of
 * results. Each filter property reads and writes the shared RouteValues store, so a value the
 * constructor loads from the request is the same one read back later and carried in route values.
 * The constructor loads the filters first. FillData then only sorts and pages the query it is
 * given, so the caller must apply the filters to that query.
 */
using Obtanix.Common;
using Belrivo.DAL;
using Obtanix.Data;
using Obtanix.Web.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Belrivo.Web.Models
{
    public class ProductBatchDataList : BelrivoDataList<ProductBatch>
    {
        #region Properties
        /// <summary>
        /// The getter uses an "as Guid?" cast, so a stored value of any other type reads back as
        /// null instead of throwing.
        /// </summary>
        public Guid? ClientId { get { return RouteValues.clientId as Guid?; } set { RouteValues.clientId = value; } }
        public Client Client { get; set; }
        [Display(Name = "Product")]
        public Guid? ProductId { get { return RouteValues.productId as Guid?; } set { RouteValues.productId = value; } }
        public Product Product { get; set; }
        [UIHint("AutocompleteBatchNumber"), Display(Name = "Batch code")]
        public string Number { get { return RouteValues.number as string; } set { RouteValues.number = value; } }
        [Display(Name = "From date"), DataType(DataType.Date)]
        public DateTime? FromDate { get { return RouteValues.fromDate as DateTime?; } set { if (value != null) RouteValues.fromDate = value.Value.Date; else RouteValueData.Remove("fromDate"); } }
        [Display(Name = "To date"), DataType(DataType.Date)]
        public DateTime? ToDate { get { return RouteValues.toDate as DateTime?; } set { if (value != null) RouteValues.toDate = value.Value.Date.AddDays(1).AddSeconds(-1); else RouteValueData.Remove("toDate"); } }
        public bool? HasRemaining { get { return RouteValues.hasRemaining as bool?; } set { RouteValues.hasRemaining = value; } }
        public string FieldName { get { return RouteValues.fieldName as string; } set { RouteValues.fieldName = value; } }
        #endregion

        public void FillData(IQueryable<ProductBatch> data)
        {
            // Any OrderBy value not matched below, including null, sorts by batch number
            // ascending.
            switch (OrderBy)
            {
                case "code_desc":
                    data = data.OrderByDescending(d => d.Number);
                    break;
                case "product_title_asc":
                    data = data.OrderBy(d => d.Product.Title);
                    break;
                case "product_title_desc":
                    data = data.OrderByDescending(d => d.Product.Title);
                    break;
                case "stock_asc":
                    data = data.OrderBy(ProductBatch.GetStockExpression);
                    break;
                case "stock_desc":
                    data = data.OrderByDescending(ProductBatch.GetStockExpression);
                    break;
                case "date_asc":
                    data = data.OrderBy(d => d.Date);
                    break;
                case "date_desc":
                    data = data.OrderByDescending(d => d.Date);
                    break;
                case "used_by_date_asc":
                    data = data.OrderBy(d => d.UsedByDate);
                    break;
                case "used_by_date_desc":
                    data = data.OrderByDescending(d => d.UsedByDate);
                    break;
                default:
                    data = data.OrderBy(d => d.Number);
                    break;
            }
            // Sorting must come before paging so that each page is a slice of the sorted sequence.
            // Total is passed by ref so GetPartialData can fill it.
            base.Items = data.GetPartialData(FromIndex, PageSize, ref Total);
        }

        /// <summary>
        /// Chains to the full constructor, so the filters are still read from the request when one
        /// is available.
        /// </summary>
        public ProductBatchDataList() : this(null, null, true, true) { }

        public ProductBatchDataList(RouteData routeData = null, HttpRequestBase request = null, bool initArgs = true, bool findInRequestParams = true) : base(routeData, request, initArgs, findInRequestParams)
        {
            // Filters are read only when initArgs is set and a request exists. Otherwise this
            // constructor sets none of them.
            if (initArgs && Request != null)
            {
                ClientId = GetReqGuid("clientId");
                ProductId = GetReqGuid("productId");
                this.FieldName = GetReqString("fieldName");
                Number = GetReqString("number");
                // Assigning through the setters applies the date trimming above, so dates from the
                // request are normalised the same way as dates set in code.
                FromDate = GetReqDateTime("fromDate");
                ToDate = GetReqDateTime("toDate");
                HasRemaining = GetReqBool("hasRemaining");
            }
        }
    }
}
