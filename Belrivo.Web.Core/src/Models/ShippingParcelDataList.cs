/*
 * Keeps search and sort state for a paged list of shipping parcels in the route values, so each
 * filter lives as one camel-case route-value key rather than in a field. Most filter setters
 * remove their key when given no value, so an unset filter leaves nothing behind. When asked to,
 * the constructor fills these properties from the request. FillData then orders a caller-supplied
 * query by the OrderBy key and stores one page of it in Items, with the count going to Total
 * through the ref argument.
 */
using Obtanix.Configuration;
using Obtanix.Data;
using Obtanix.Web.Mvc;
using Belrivo.DAL;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Belrivo.Web.Models
{
    /// <summary>
    /// Filter properties read and write the route-value store held by the base list, so the key
    /// names used here ("barcode", "createdDate" and so on) must match between each getter and its
    /// setter.
    /// </summary>
    public class ShippingParcelDataList : BelrivoDataList<ShippingParcel>
    {
        public String Barcode
        {
            // The "as" cast yields null when the key is missing or holds a non-string value, so
            // callers never see an exception from a mismatched type here.
            get { return RouteValues.barcode as String; }
            set
            {
                // An empty string is treated like null and removes the key, so a blank barcode box
                // never leaves an empty barcode value behind.
                if (String.IsNullOrEmpty(value))
                    RouteValueData.Remove("barcode");
                else
                    RouteValues.barcode = value;
            }
        }

        [Display(Name = "Created Date")]
        [DataType(DataType.Date)]
        public DateTime? CreatedDate
        {
            // "as DateTime?" returns null if the stored value is not a boxed DateTime, for example
            // a raw string, so such a value reads as no filter.
            get { return RouteValues.createdDate as DateTime?; }
            set
            {
                // Removing the key instead of storing null keeps the route values free of empty
                // entries; the same pattern repeats for every nullable filter below except
                // OperatorId.
                if (!value.HasValue)
                    RouteValueData.Remove("createdDate");
                else
                    RouteValues.createdDate = value;
            }
        }

        [Display(Name = "Start Created Time")]
        [DataType(DataType.DateTime)]
        public DateTime? StartCreatedTime
        {
            get { return RouteValues.startCreatedTime as DateTime?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("startCreatedTime");
                else
                    RouteValues.startCreatedTime = value;
            }
        }

        [Display(Name = "End Created Time")]
        [DataType(DataType.DateTime)]
        public DateTime? EndCreatedTime
        {
            get { return RouteValues.endCreatedTime as DateTime?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("endCreatedTime");
                else
                    RouteValues.endCreatedTime = value;
            }
        }

        
        [Display(Name = "Is Shipped")]
        [UIHint("YesNo")]
        public bool? IsShipped
        {
            // Same null-on-mismatch rule as the date getters: only a boxed bool comes back,
            // anything else reads as null.
            get { return RouteValues.isShipped as bool?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("isShipped");
                else
                    RouteValues.isShipped = value;
            }
        }

        [Display(Name = "Shipped Date")]
        [DataType(DataType.Date)]
        public DateTime? ShippedDate
        {
            get { return RouteValues.shippedDate as DateTime?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("shippedDate");
                else
                    RouteValues.shippedDate = value;
            }
        }

        [Display(Name = "Start Shipped Time")]
        [DataType(DataType.DateTime)]
        public DateTime? StartShippedTime
        {
            get { return RouteValues.startShippedTime as DateTime?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("startShippedTime");
                else
                    RouteValues.startShippedTime = value;
            }
        }

        [Display(Name = "End Shipped Time")]
        [DataType(DataType.DateTime)]
        public DateTime? EndShippedTime
        {
            get { return RouteValues.endShippedTime as DateTime?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("endShippedTime");
                else
                    RouteValues.endShippedTime = value;
            }
        }
        [Display(Name = "Is Deleted")]
        [UIHint("YesNo")]
        public bool? IsDeleted
        {
            get { return RouteValues.isDeleted as bool?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("isDeleted");
                else
                    RouteValues.isDeleted = value;
            }
        }

        [Display(Name = "Deleted Date")]
        [DataType(DataType.Date)]
        public DateTime? DeletedDate
        {
            get { return RouteValues.deletedDate as DateTime?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("deletedDate");
                else
                    RouteValues.deletedDate = value;
            }
        }

        [Display(Name = "Start Deleted Time")]
        [DataType(DataType.DateTime)]
        public DateTime? StartDeletedTime
        {
            get { return RouteValues.startDeletedTime as DateTime?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("startDeletedTime");
                else
                    RouteValues.startDeletedTime = value;
            }
        }

        [Display(Name = "End Deleted Time")]
        [DataType(DataType.DateTime)]
        public DateTime? EndDeletedTime
        {
            get { return RouteValues.endDeletedTime as DateTime?; }
            set
            {
                if (!value.HasValue)
                    RouteValueData.Remove("endDeletedTime");
                else
                    RouteValues.endDeletedTime = value;
            }
        }

        [Display(Name = "Operator")]
        [UIHint("MemberUserSelectList")]
        public Guid? OperatorId
        {
            get { return RouteValues.operatorId as Guid?; }
            set { RouteValues.operatorId = value; }
        }

        public ShippingParcelDataList(RouteData routeData = null, HttpRequestBase request = null, Boolean initArgs = true,Boolean findInRequestParams = true)
            : base(routeData, request, initArgs, findInRequestParams)
        {
            // Request parameters are read only when initArgs is true and a request is present;
            // otherwise whatever the base constructor placed in the route values stays as is.
            if (initArgs && Request != null)
            {   
                // The request keys are the Pascal-case property names, while the stored keys are
                // camel-case; each assignment goes through the setter, so a missing parameter
                // removes the key.
                Barcode = GetReqString("Barcode");
                OperatorId = GetReqGuid("OperatorId");
                CreatedDate = GetReqDateTime("CreatedDate");
                StartCreatedTime = GetReqDateTime("StartCreatedTime");
                EndCreatedTime = GetReqDateTime("EndCreatedTime");
                IsShipped = GetReqBool("IsShipped");
                ShippedDate = GetReqDateTime("ShippedDate");
                StartShippedTime = GetReqDateTime("StartShippedTime");
                EndShippedTime = GetReqDateTime("EndShippedTime");
                IsDeleted = GetReqBool("IsDeleted");
                DeletedDate = GetReqDateTime("DeletedDate");
                StartDeletedTime = GetReqDateTime("StartDeletedTime");
                EndDeletedTime = GetReqDateTime("EndDeletedTime");
            }
        }

        public void FillData(IQueryable<ShippingParcel> data)
        {
            // FillData only sorts and pages; none of the filter properties above is read here, so
            // the query passed in must already be filtered.
            switch (OrderBy)
            {
                // Each key pairs a column with a direction, for example "shipped_asc" puts the
                // earliest ShippedUtc first and "shipped_desc" the latest.
                case "barcode_asc":
                    data = data.OrderBy(d => d.Barcode);
                    break;
                case "barcode_desc":
                    data = data.OrderByDescending(d => d.Barcode);
                    break;

                case "shipped_asc":
                    data = data.OrderBy(d => d.ShippedUtc);
                    break;
                case "shipped_desc":
                    data = data.OrderByDescending(d => d.ShippedUtc);
                    break;

                case "deleted_asc":
                    data = data.OrderBy(d => d.DeletedUtc);
                    break;
                case "deleted_desc":
                    data = data.OrderByDescending(d => d.DeletedUtc);
                    break;

                // Only the ascending created order has its own case; "created_desc" falls through
                // to the default branch, which gives the same result.
                case "created_asc":
                    data = data.OrderBy(d=>d.CreatedUtc);
                    break;
                // Any unknown, empty or null OrderBy also lands here, so the list shows the
                // newest-created parcels first by default.
                default:
                    data = data.OrderByDescending(d=>d.CreatedUtc);
                    break;
            }

            // Ordering is applied before paging so the page taken from FromIndex with PageSize is
            // a slice of the sorted sequence; Total is passed by ref so the call can set it
            // alongside Items.
            Items = data.GetPartialData(FromIndex, PageSize, ref Total);
        }
    }
}
