/*
 * Holds the filter and sort settings for a list of client transfer items and loads a query into
 * it. The filter values are kept in the inherited RouteValues rather than in fields, and the
 * constructor fills them from the request. FillData does not filter by them. It only orders and
 * pages the query it is given.
 */
using System;
using System.Linq;
using Belrivo.DAL;
using Obtanix.Data;
using Obtanix.Web.Mvc;
using Obtanix.Common;
using System.Web.Routing;
using System.Web;

namespace Belrivo.Web.Models
{
	public class ClientTransferItemDataList : BelrivoDataList<ClientTransferItem>
	{
		public Guid? ClientId
		{
			// The as cast yields null when the value is missing or of another type, so an unset
			// filter reads as null.
			get { return RouteValues.clientId as Guid?; }
			set { RouteValues.clientId = value; }
		}
		
		/// <summary>
		/// Client, Product and ProductBatch are plain properties, not kept in RouteValues, so the
		/// constructor never fills them from the request.
		/// </summary>
		public Client Client { get; set; }
		
		public Guid? ProductId
		{
			get { return RouteValues.productId as Guid?; }
			set { RouteValues.productId = value; }
		}
		
		public Product Product { get; set; }
		
		public Guid? TransferId
		{
			get { return RouteValues.transferId as Guid?; }
			set { RouteValues.transferId = value; }
		}
		
		public Guid? BatchId
		{
			get { return RouteValues.batchId as Guid?; }
			set { RouteValues.batchId = value; }
		}
		
		public ProductBatch ProductBatch { get; set; }
		public bool? IsLoadOut
		{
			get { return RouteValues.isLoadOut as bool?; }
			set { RouteValues.isLoadOut = value; }
		}
		
		public bool? IsDraft
		{
			get { return RouteValues.isDraft as bool?; }
			set { RouteValues.isDraft = value; }
		}
		
		public bool? IsMainItem
		{
			get { return RouteValues.isMainItem as bool?; }
			set { RouteValues.isMainItem = value; }
		}
		
		public bool? HasRemaining
		{
			get { return RouteValues.hasRemaining as bool?; }
			set { RouteValues.hasRemaining = value; }
		}
		
		public string FieldName
		{
			get { return RouteValues.fieldName as string; }
			set { RouteValues.fieldName = value; }
		}
		
		public Guid? Value
		{
			get { return RouteValues.value as Guid?; }
			set { RouteValues.value = value; }
		}
		
		public void FillData(IQueryable<ClientTransferItem> data, bool paging = true)
		{
			// An unknown or empty OrderBy key falls to the default, ascending batch date.
			switch (OrderBy)
			{
				case "date_desc":
					data = data.OrderByDescending(d => d.ProductBatch.Date);
					break;
				case "t_date_asc":
					// Transfer code breaks ties between transfers on the same date.
					data = data.OrderBy(d => d.ClientTransfer.Date).ThenBy(d => d.ClientTransfer.Code);
					break;
				case "t_date_desc":
					data = data.OrderByDescending(d => d.ClientTransfer.Date).ThenByDescending(d => d.ClientTransfer.Code);
					break;
				default:
					data = data.OrderBy(d => d.ProductBatch.Date);
					break;
			}			
			if(paging)
			{
				// GetPartialData takes the page starting at FromIndex and receives Total by ref.
				Items = data.GetPartialData(FromIndex, PageSize, ref Total);
			}
			else
			{
				Items = data;
				// Count runs over the whole query, so Total equals the number of items.
				Total = data.Count();
			}
		}
		
		public ClientTransferItemDataList() : this(null, null, true, true) { }
		public ClientTransferItemDataList(RouteData routeData = null, HttpRequestBase request = null, bool initArgs = true, bool findInRequestParams = true) : base(routeData, request, initArgs, findInRequestParams)
		{
			// With initArgs false or no request, the filters keep whatever the base constructor
			// left.
			if(initArgs && Request != null)
			{
				ClientId = GetReqGuid("clientId");
				ProductId = GetReqGuid("productId");
				TransferId = GetReqGuid("transferId");
				FieldName = GetReqString("fieldName");
				Value = GetReqGuid("value");
				IsLoadOut = GetReqBool("isLoadOut");
				IsDraft = GetReqBool("isDraft");
				IsMainItem = GetReqBool("isMainItem");
				HasRemaining = GetReqBool("hasRemaining");
				BatchId = GetReqGuid("batchId");
			}
		}
	}
}
