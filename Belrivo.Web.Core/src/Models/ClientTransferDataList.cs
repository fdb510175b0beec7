/*
 * Backs a filterable, sortable and paged list of ClientTransfer records. Each filter property
 * reads and writes a route value, so filters set on the model stay in its route values. The
 * constructor fills those filters from request parameters, and the caller then passes a query to
 * FillData, which sorts it, applies an optional extra step and stores one page or all rows in
 * Items and Total.
 */
using Belrivo.DAL;
using Obtanix.Data;
using Obtanix.Web.Mvc;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Routing;

namespace Belrivo.Web.Models
{
    public class ClientTransferDataList : BelrivoDataList<ClientTransfer>
    {
        public bool? IsLoadOut { get { return RouteValues.isLoadOut; } set { RouteValues.isLoadOut = value; } }
        [Display(Name = "Draft")]
        public bool? IsDraft { get { return RouteValues.IsDraft; } set { RouteValues.IsDraft = value; } }
        [Display(Name = "Client")]
        public Guid? ClientId { get { return RouteValues.clientId; } set { RouteValues.clientId = value; } }
        /// <summary>
        /// Unlike the filters, this is a plain property that is not stored in the route values.
        /// </summary>
        public Client Client { get; set; }
        public Guid? ToClientId { get { return RouteValues.toClientId; } set { RouteValues.toClientId = value; } }
        [Display(Name = "Packed")]
        public bool? IsPacked { get { return RouteValues.isPacked; } set { RouteValues.isPacked = value; } }
        public Guid? PackingSlipId { get { return RouteValues.packingSlipId; } set { RouteValues.packingSlipId = value; } }
        public PackingSlip PackingSlip { get; set; }
        [Display(Name = "From RMP")]
        [UIHint( "AutocompleteSupplierRmp" )]
        public string FromRMP { get { return RouteValues.fromRmp; } set { RouteValues.fromRmp = value; } }
        [Display(Name = "To RMP")]
        [UIHint( "AutocompleteSupplierRmp" )]
        public string ToRMP { get { return RouteValues.toRmp; } set { RouteValues.toRmp = value; } }
        public Guid? TransferFromId { get { return RouteValues.transferFromId; } set { RouteValues.transferFromId = value; } }
        [Display(Name = "From date")]
        [DataType(DataType.Date)]
        public DateTime? FromDate { get { return RouteValues.fromDate; } set { if (value != null) RouteValues.fromDate = value.Value.Date; else RouteValueData.Remove( "fromDate" ); } }
        [Display(Name = "To date")]
        [DataType(DataType.Date)]
        public DateTime? ToDate { get { return RouteValues.toDate; } set { if (value != null) RouteValues.toDate = value.Value.Date.AddDays( 1 ).AddSeconds( -1 ); else RouteValueData.Remove( "toDate" ); } }
        [Display(Name = "Product batch")]
        public Guid? BatchId { get { return RouteValues.batchId; } set { RouteValues.batchId = value; } }
        [Display(Name = "Batch code")]
        public string BatchCode { get { return RouteValues.batchCode; } set { RouteValues.batchCode = value; } }

        public void FillData(IQueryable<ClientTransfer> data, Func<IQueryable<ClientTransfer>, IQueryable<ClientTransfer>> ordered = null, bool paging = true)
        {
            // Any key other than the three listed, including null, sorts by Date descending.
            data = (this.OrderBy switch
            {
                "ref_asc" => data.OrderBy(d => d.Code),
                "ref_desc" => data.OrderByDescending(d => d.Code),
                "date_asc" => data.OrderBy(d => d.Date),
                _ => data.OrderByDescending(d => d.Date)
            });

            // Runs after the built-in sort, so the delegate gets the sorted query and may add or
            // replace ordering.
            if (ordered != null)
                data = ordered(data);

            if (paging)
                Items = data.GetPartialData(FromIndex, PageSize, ref Total);
            else
            {
                // Count runs a query now, while Items keeps the unexecuted query.
                Total = data.Count();
                Items = data;
            }
        }

        /// <summary>
        /// Passes null so every base argument takes its default.
        /// </summary>
        public ClientTransferDataList() : this(null) { }
        public ClientTransferDataList(RouteData routeData = null, HttpRequestBase request = null, bool initArgs = true, bool findInRequestParams = true) : base(routeData, request, initArgs, findInRequestParams)
        {
            // Only fills the filters when initArgs is set and a request exists. Dates pass through
            // the setters above, so they are normalised as they are read.
            if (initArgs && Request != null)
            {
                IsLoadOut = GetReqBool( "isLoadOut" );
                IsDraft = GetReqBool( "isDraft" );
                ClientId = GetReqGuid( "clientId" );
                ToClientId = GetReqGuid( "toClientId" );
                IsPacked = GetReqBool( "isPacked" );
                PackingSlipId = GetReqGuid( "packingSlipId" );
                FromRMP = GetReqString( "fromRmp" );
                ToRMP = GetReqString( "toRmp" );
                FromDate = GetReqDateTime( "fromDate" );
                ToDate = GetReqDateTime( "toDate" );
                BatchId = GetReqGuid( "batchId" );
                BatchCode = GetReqString( "batchCode" );
            }
        }
    }

}
