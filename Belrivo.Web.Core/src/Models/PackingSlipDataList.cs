/*
 * Holds a paged, sortable list of packing slips whose filters (date range, RMP text, draft flag)
 * are stored in the base class's route values rather than in fields. The constructor fills those
 * filters from the request when one is given. FillData then orders the supplied query by OrderBy
 * and takes one page of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Routing;
using Belrivo.DAL;
using Obtanix.Data;
using System.ComponentModel.DataAnnotations;
using Obtanix.Web.Mvc;

namespace Belrivo.Web.Models
{
    public class PackingSlipDataList : BelrivoDataList<PackingSlip>
    {
        [Display(Name = "From date"), DataType(DataType.Date)]
        public DateTime? FromDate
        {
            get { return RouteValues.fromDate as DateTime?; }
            set 
            { 
                // A null date removes the key instead of storing null.
                if(value.HasValue)
                    RouteValues.fromDate = value.Value.Date;
                else
                    RouteValueData.Remove("fromDate");
            }
        }

        [Display(Name = "To date"), DataType(DataType.Date)]
        public DateTime? ToDate
        {
            get { return RouteValues.toDate as DateTime?; }
            set 
            {
                // Stored as the last second of the chosen day: 5 March becomes 5 March 23:59:59,
                // an inclusive end-of-day bound.
                if (value.HasValue)
                    RouteValues.toDate = value.Value.Date.AddDays(1).AddSeconds(-1);
                else
                    RouteValueData.Remove("toDate");
            }
        }

        [Display(Name = "To RMP"), UIHint("AutocompleteSupplierRmp")]
        public string ToRMP
        {
            get { return RouteValues.toRmp as string; }
            set { RouteValues.toRmp = value; }
        }

        [Display(Name = "Draft")]
        public bool? IsDraft
        {
            get { return RouteValues.isDraft as bool?; }
            set { RouteValues.isDraft = value; }
        }

        public void FillData(IQueryable<PackingSlip> data)
        {
            // Any unrecognised or empty OrderBy falls back to newest date first, so a descending
            // date sort needs no branch of its own.
            data =
                OrderBy == "date_asc" ? data.OrderBy(d => d.Date)
                : OrderBy == "c_date_asc" ? data.OrderBy(d => d.Completed)
                : OrderBy == "c_date_desc" ? data.OrderByDescending(d => d.Completed)
                : OrderBy == "ref_asc" ? data.OrderBy(d => d.Reference)
                : OrderBy == "ref_desc" ? data.OrderByDescending(d => d.Reference)
                : data.OrderByDescending(d => d.Date);

            // Ordering comes before paging so each page is cut from the sorted sequence. Total is
            // passed by reference for GetPartialData to fill.
            Items = data.GetPartialData(FromIndex, PageSize, ref Total);
        }

        /// <summary>
        /// Passes no request, so the constructor reads no filters.
        /// </summary>
        public PackingSlipDataList()
            : this(null)
        {
        }

        public PackingSlipDataList(RouteData routeData = null, HttpRequestBase request = null, bool initArgs = true, bool findInRequestParams = true)
            : base(routeData, request, initArgs, findInRequestParams)
        {
            // The setters run here, so the dates read from the request are cut to day bounds.
            if (initArgs && Request != null)
            {
                ToRMP = GetReqString("toRmp");
                FromDate = GetReqDateTime("fromDate");
                ToDate = GetReqDateTime("toDate");
                IsDraft = GetReqBool("isDraft");
            }
        }
    }
}
