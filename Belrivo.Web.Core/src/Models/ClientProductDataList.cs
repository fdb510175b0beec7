/*
 * Sorts and pages client-product records, keeping the product and client ids in RouteValues; the
 * constructor reads both ids from the request after the base list is set up.
 */
using Obtanix.Common;
using Obtanix.Data;
using Obtanix.Web.Mvc;
using System;
using System.Linq;
using System.Web;

namespace Belrivo.Web.Models
{
    public class ClientProductDataList : BelrivoDataList<DAL.ClientProduct>
    {
        public Guid? ProductId
        {
            // The id is read back from RouteValues, so a stored value that is not a Guid yields
            // null.
            get { return RouteValues.productId as Guid?; }
            set { RouteValues.productId = value; }
        }

        public DAL.Product Product { get; set; }

        public Guid? ClientId
        {
            get { return RouteValues.clientId as Guid?; }
            set { RouteValues.clientId = value; }
        }

        public DAL.Client Client { get; set; }

        public void FillData(IQueryable<DAL.ClientProduct> data)
        {
            var sort = this.OrderBy;

            // Unknown or missing sort keys fall back to ascending closing stock; title sorts go
            // through the related Product.
            data = (sort == "c_stock_desc") ? data.OrderByDescending(d => d.ClosingStock) :
                    (sort == "c_date_asc") ? data.OrderBy(d => d.ClosingDate) :
                    (sort == "c_date_desc") ? data.OrderByDescending(d => d.ClosingDate) :
                    (sort == "title_asc") ? data.OrderBy(d => d.Product.Title) :
                    (sort == "title_desc") ? data.OrderByDescending(d => d.Product.Title) :
                    data.OrderBy(d => d.ClosingStock);

            Items = data.GetPartialData(FromIndex, PageSize, ref Total);
        }

        public ClientProductDataList(System.Web.Routing.RouteData routeData = null, HttpRequestBase request = null, bool initArgs = true, bool findInRequestParams = true) : base(routeData, request, initArgs, findInRequestParams)
        {
            // Ids are read only when initArgs is set and a request exists; otherwise RouteValues
            // keeps what the base put there.
            if (initArgs)
            {
                if (Request != null)
                {
                    ProductId = GetReqGuid("productId");
                    ClientId = GetReqGuid("clientId");
                }
            }
        }
    }
}
