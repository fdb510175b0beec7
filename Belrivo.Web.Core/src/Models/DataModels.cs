/*
 * View models for shipment load-ins, load-outs and local transfers between clients, each copying
 * fields from a `ClientTransfer` or `ClientTransferItem` entity in its constructor and writing
 * them back through `Update`. Load-out and local-transfer headers keep the links to their source
 * load-ins as a comma-separated `LoadInId` string. `Update` turns that string into Guids and makes
 * the entity's `ClientTransferRelations1` collection match it. `BelrivoDataList` sets paging
 * limits and pager markup for lists, and `MessageInfo` is a message value compared by its three
 * fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Belrivo.DAL;
using Belrivo.Web.Models;
using Obtanix.Common;
using Obtanix.Web.Mvc;
using Newtonsoft.Json;

namespace Belrivo.Web.Models
{
	/// <summary>
	/// Paged list that caps the page size at 100 and supplies its own pager HTML templates.
	/// </summary>
	public class BelrivoDataList<T> : ExtDataList<T>
	{
		public override int PageSize
		{
			get
			{
				// A missing route value, or one that is not an int, gives a default of 100 rows
				// per page.
				return RouteValueData[PageSizeKey] as int? ?? 100;
			}
			set
			{
				// Zero and negative values are ignored, so the stored size stays as it was. Values
				// from 1 to 100 are stored as given and anything larger becomes 10, e.g. setting
				// 150 stores 10, not 100.
				if (value > 0)
					RouteValueData[PageSizeKey] = value < 1 || value > 100 ? 10 : value;
			}
		}

		public BelrivoDataList( System.Web.Routing.RouteData routeData = null, System.Web.HttpRequestBase request = null
			, bool initArgs = true, bool findInRequestParams = true ) 
			: base( routeData, request, initArgs, findInRequestParams )
		{
			// Composite-format templates for the pager markup: {0} takes the inner content, and in
			// the item template {1} takes an extra CSS class.
			navigationClothes = "<div class='dataTables_paginate paging_full_numbers'>{0}</div>";
			navigationItemClothes = "<span class='paginate_button {1}'>{0}</span>";
			navigationItemSelectedClothes = "<span class='paginate_active'>{0}</span>";
		}
	}

	#region class LoadInModel
	/// <summary>
	/// Form model for a load-in header, i.e. a `ClientTransfer` describing goods received from a
	/// supplier location.
	/// </summary>
	public class LoadInModel
	{
		public Guid? ID { get; set; }

		[Display( Name = "Shipment reference no" ), Required, StringLength( 50 )]
		public string Code { get; set; }

		[Display( Name = "Client" )]
		public Guid ClientId { get; set; }

		[Display( Name = "Receive date & time" ), DataType( DataType.DateTime )]
		public DateTime Date { get; set; }

		[Display( Name = "Premises of origin" ), Required, StringLength( 256 ), UIHint( "AutocompleteSupplierLocation" )]
		public string FromLocation { get; set; }

		[Display( Name = "RMP" ), Required, StringLength( 50 ), UIHint( "AutocompleteSupplierRmp" )]
		public string FromRMP { get; set; }

		[Display( Name = "Transport company" ), Required, StringLength( 256 )]
		public string TransportCompany { get; set; }

		[Display( Name = "Vehicle registration" ), Required, StringLength( 50 )]
		public string VehicleRegistration { get; set; }

		[Display( Name = "Condition of vehicle" ), Required, StringLength( 50 ), UIHint( "CustomRadios" )]
		public string ConditionOfVehicle { get; set; }

		[Display( Name = "Non-conforming product" ), UIHint( "CustomRadios" )]
		public bool NonConformingProduct { get; set; }

		[Display( Name = "Notes" ), DataType( DataType.MultilineText )]
		public string Notes { get; set; }

		[Display( Name = "ED Identification" ), StringLength( 128 )]
		public string EdIdentification { get; set; }

		[Display( Name = "Export To (Country)" ), StringLength( 128 )]
		public string ExportTo { get; set; }

		public LoadInModel()
		{
		}

		/// <summary>
		/// A null entity leaves every property at its default, which gives an empty form.
		/// </summary>
		public LoadInModel( ClientTransfer model )
		{
			if (model != null)
			{
				ID = model.ID;
				Code = model.Code;
				ClientId = model.ClientId;
				Date = model.Date;
				FromLocation = model.FromLocation;
				FromRMP = model.FromRMP;
				TransportCompany = model.TransportCompany;
				VehicleRegistration = model.VehicleRegistration;
				ConditionOfVehicle = model.ConditionOfVehicle;
				NonConformingProduct = model.NonConformingProduct;
				Notes = model.Notes;
				EdIdentification = model.EdIdentification;
				ExportTo = model.ExportTo;
			}
		}

		/// <summary>
		/// Copies the form values onto the entity, leaving its `ID` untouched so an edit cannot
		/// re-key the record. A null entity is ignored.
		/// </summary>
		public void Update( ClientTransfer model )
		{
			if (model != null)
			{
				model.Code = Code;
				model.ClientId = ClientId;
				model.Date = Date;
				model.FromLocation = FromLocation;
				model.FromRMP = FromRMP;
				model.TransportCompany = TransportCompany;
				model.VehicleRegistration = VehicleRegistration;
				model.ConditionOfVehicle = ConditionOfVehicle;
				model.NonConformingProduct = NonConformingProduct;
				model.Notes = Notes;
				model.EdIdentification = EdIdentification;
				model.ExportTo = ExportTo;
			}
		}
	}
	#endregion

	#region class LoadInProduct
	/// <summary>
	/// Form model for one received product line. The product and batch details are read through the
	/// item's `ProductBatch`.
	/// </summary>
	public class LoadInProduct
	{
		public Guid ID { get; set; }

		[Display( Name = "Product" ), Required]
		public Guid? ProductId { get; set; }
		[JsonIgnore]
		public Product Product { get; set; }

		[Display( Name = "Batch code" ), Required, StringLength( 50 )
		, UIHint( "AutocompleteBatchNumber" )]
		public string BatchNumber { get; set; }

		[Display( Name = "Used by date" ), DataType( DataType.Date )]
		public DateTime? UsedByDate { get; set; }

		[Display( Name = "Quantity" ), Required, Range( 1, 9999999 )]
		public int? Quantity { get; set; }

		[Required, Range( 1, 9999999 )]
		public int? Unit { get; set; }

		[Display( Name = "Reference" ), StringLength( 100 )]
		public string Reference { get; set; }

		public LoadInProduct()
		{
		}

		/// <summary>
		/// `ProductBatch` is dereferenced without a check, so an item without a batch cannot be
		/// loaded here.
		/// </summary>
		public LoadInProduct( ClientTransferItem model )
		{
			if (model != null)
			{
				ID = model.ID;
				ProductId = model.ProductBatch.ProductId;
				Product = model.ProductBatch.Product;
				BatchNumber = model.ProductBatch.Number;
				UsedByDate = model.ProductBatch.UsedByDate;
				Quantity = model.Quantity;
				Unit = model.Unit;
				Reference = model.Reference;
			}
		}

		/// <summary>
		/// Copies this instance onto another `LoadInProduct`, not onto an entity; `ID` is copied as
		/// well.
		/// </summary>
		public void Update( LoadInProduct model )
		{
			if (model != null)
			{
				model.ID = ID;
				model.ProductId = ProductId;
				model.Product = Product;
				model.BatchNumber = BatchNumber;
				model.UsedByDate = UsedByDate;
				model.Quantity = Quantity;
				model.Unit = Unit;
				model.Reference = Reference;
			}
		}
	}
	#endregion

	#region class LoadOutModel
	/// <summary>
	/// Form model for a load-out header, i.e. a `ClientTransfer` dispatched to a destination,
	/// linked to one or more load-ins.
	/// </summary>
	public class LoadOutModel
	{
		public Guid? ID { get; set; }

		[Display( Name = "Shipment reference no" ), Required, StringLength( 50 )]
		public string Code { get; set; }

		[Display( Name = "Load-in" ), Required]
		public string LoadInId { get; set; }

		[Display( Name = "Client" )]
		public Guid ClientId { get; set; }

		[Display( Name = "Dispatch date & time" ), DataType( DataType.DateTime )]
		public DateTime Date { get; set; }

		[Display( Name = "Destination" ), Required, StringLength( 256 ), UIHint( "AutocompleteSupplierLocation" )]
		public string ToLocation { get; set; }

		[Display( Name = "RMP" ), Required, StringLength( 50 ), UIHint( "AutocompleteSupplierRmp" )]
		public string ToRMP { get; set; }

		[Display( Name = "Transport company" ), Required, StringLength( 256 )]
		public string TransportCompany { get; set; }

		[Display( Name = "Vehicle registration" ), Required, StringLength( 50 )]
		public string VehicleRegistration { get; set; }

		[Display( Name = "Condition of vehicle" ), Required, StringLength( 50 ), UIHint( "CustomRadios" )]
		public string ConditionOfVehicle { get; set; }

		[Display( Name = "Non-conforming product" ), UIHint( "CustomRadios" )]
		public bool NonConformingProduct { get; set; }

		[Display( Name = "Container number" ), StringLength( 50 )]
		public string ContainerNumber { get; set; }

		[Display( Name = "Seal number" ), StringLength( 50 )]
		public string SealNumber { get; set; }

		[Display( Name = "Can number" ), StringLength( 50 )]
		public string CanNumber { get; set; }

		[Display( Name = "Awb number" ), StringLength( 50 )]
		public string AwbNumber { get; set; }

		[Display( Name = "Notes" ), DataType( DataType.MultilineText )]
		public string Notes { get; set; }

		[Display( Name = "ED Identification" ), StringLength( 128 )]
		public string EdIdentification { get; set; }

		[Display( Name = "Export To (Country)" ), StringLength( 128 )]
		public string ExportTo { get; set; }

		public LoadOutModel()
		{
		}

		public LoadOutModel( ClientTransfer model )
		{
			if (model != null)
			{
				ID = model.ID;
				// A single `TransferFromId` wins. Otherwise every related load-in id is joined
				// with commas, e.g. two relations give "id1,id2". `Update` parses this same format
				// back.
				LoadInId = model.TransferFromId.HasValue ? model.TransferFromId.ToString() : string.Join( ",", model.ClientTransferRelations1.Select( d => d.TransferId ) );
				Code = model.Code;
				ClientId = model.ClientId;
				Date = model.Date;
				ToLocation = model.ToLocation;
				ToRMP = model.ToRMP;
				TransportCompany = model.TransportCompany;
				VehicleRegistration = model.VehicleRegistration;
				ConditionOfVehicle = model.ConditionOfVehicle;
				NonConformingProduct = model.NonConformingProduct;
				ContainerNumber = model.ContainerNumber;
				SealNumber = model.SealNumber;
				CanNumber = model.CanNumber;
				AwbNumber = model.AwbNumber;
				Notes = model.Notes;
				EdIdentification = model.EdIdentification;
				ExportTo = model.ExportTo;
			}
		}

		/// <summary>
		/// Syncs the load-in links before copying the scalar fields. The order matters: the
		/// relation rows are compared against the parsed ids, and `TransferFromId` is cleared only
		/// afterwards.
		/// </summary>
		public void Update( ClientTransfer model, BelrivoDataContext db )
		{
			if (model == null) return;
			var loadInIds = LoadInId.ToGuids( ",", true );
			// Relations whose load-in is no longer listed are scheduled for deletion.
			// `DeleteAllOnSubmit` only queues them, and they are removed when the data context
			// submits.
			var relations = model.ClientTransferRelations1.Where( d => !loadInIds.Contains( d.TransferId ) ).ToArray();
			db.ClientTransferRelation.DeleteAllOnSubmit( relations );
			foreach (var loadInId in loadInIds)
			{
				// Adds a relation only for ids not already linked, so listing the same id twice or
				// saving again does not add duplicate rows.
				if (model.ClientTransferRelations1.FirstOrDefault( d => d.TransferId == loadInId ) == null)
				{
					var rel = new ClientTransferRelation { TransferId = loadInId };
					model.ClientTransferRelations1.Add( rel );
				}
			}
			// From here on the links live only in the relation collection, so the single-source
			// field is cleared.
			model.TransferFromId = null;
			model.Code = Code;
			model.ClientId = ClientId;
			model.Date = Date;
			model.ToLocation = ToLocation;
			model.ToRMP = ToRMP;
			model.TransportCompany = TransportCompany;
			model.VehicleRegistration = VehicleRegistration;
			model.ConditionOfVehicle = ConditionOfVehicle;
			model.NonConformingProduct = NonConformingProduct;
			model.ContainerNumber = ContainerNumber;
			model.SealNumber = SealNumber;
			model.CanNumber = CanNumber;
			model.AwbNumber = AwbNumber;
			model.Notes = Notes;
			model.EdIdentification = EdIdentification;
			model.ExportTo = ExportTo;
		}
	}
	#endregion

	#region class LoadOutProduct
	/// <summary>
	/// Form model for one dispatched product line. It points at the received item it draws from and
	/// shows that item's batch and remaining stock.
	/// </summary>
	public class LoadOutProduct
	{
		public Guid ID { get; set; }

		[Display( Name = "Product" ), Required( ErrorMessage = "Please select a product." )]
		public Guid? RelatedTransferItemId { get; set; }

		[JsonIgnore]
		public ClientTransferItem RelatedTransferItem { get; set; }

		[Display( Name = "Quantity" ), Required, Range( 1, 9999999 )]
		public int? Quantity { get; set; }

		[Required, Range( 1, 9999999 )]
		public int? Unit { get; set; }

		[Display( Name = "Reference" ), StringLength( 100 )]
		public string Reference { get; set; }

		public string BatchNumber { get; set; }
		public DateTime? UsedByDate { get; set; }
		/// <summary>
		/// Snapshot of the source item's `RemainingStock` when the model was built; it is not
		/// recalculated here.
		/// </summary>
		public int RemainingNow { get; set; }

		public LoadOutProduct()
		{
		}

		public LoadOutProduct( ClientTransferItem model )
		{
			// An item without a `MainTransferItem` leaves all fields at their defaults, including
			// `RemainingNow` at 0.
			if (model != null && model.MainTransferItem != null)
			{
				ID = model.ID;
				RelatedTransferItemId = model.RelatedTransferItemId;
				RelatedTransferItem = model.MainTransferItem;
				Quantity = model.Quantity;
				Unit = model.Unit;
				Reference = model.Reference;
				// The batch details come from the dispatched item's own `ProductBatch`, not from
				// the source item.
				BatchNumber = model.ProductBatch.Number;
				UsedByDate = model.ProductBatch.UsedByDate;
				RemainingNow = model.MainTransferItem.RemainingStock;
			}
		}

		/// <summary>
		/// Copies every field except `ID` onto another `LoadOutProduct`.
		/// </summary>
		public void Update( LoadOutProduct model )
		{
			if (model != null)
			{
				model.RelatedTransferItemId = RelatedTransferItemId;
				model.RelatedTransferItem = RelatedTransferItem;
				model.Quantity = Quantity;
				model.Unit = Unit;
				model.Reference = Reference;
				model.BatchNumber = BatchNumber;
				model.UsedByDate = UsedByDate;
				model.RemainingNow = RemainingNow;
			}
		}
	}
	#endregion

	#region class LoadOutProductList
	public class LoadOutProductList
	{
		/// <summary>
		/// Set to true by the constructor, so a new list counts as a draft until told otherwise.
		/// </summary>
		public bool IsDraft { get; set; }
		public List<LoadOutProduct> Products { get; set; }

		public LoadOutProductList()
		{
			IsDraft = true;
			Products = new List<LoadOutProduct>();
		}
	}
	#endregion

	#region class LocalTransferModel
	/// <summary>
	/// Form model for moving stock between two clients. It is stored as a sending `ClientTransfer`
	/// plus one receiving transfer in `TransferTos`, and `ToID` holds the receiving record's id.
	/// </summary>
	public class LocalTransferModel
	{
		public Guid? ID { get; set; }
		public Guid ToID { get; set; }
		[Display( Name = "Reference" ), Required, StringLength( 50 )]
		public string Code { get; set; }

		[Display( Name = "Load-in" ), Required]
		public string LoadInId { get; set; }

		[Display( Name = "From client" )]
		public Guid ClientId { get; set; }

		[Display( Name = "To client" )]
		public Guid ToClientId { get; set; }

		[Display( Name = "Date & time" ), DataType( DataType.DateTime )]
		public DateTime Date { get; set; }

		[Display( Name = "Notes" ), DataType( DataType.MultilineText )]
		public string Notes { get; set; }

		public LocalTransferModel()
		{
		}

		public LocalTransferModel( ClientTransfer model )
		{
			if (model != null)
			{
				ID = model.ID;
				Code = model.Code;
				// Only the first receiving transfer is read. When there is none, `ToID` and
				// `ToClientId` stay `Guid.Empty`.
				var to = model.TransferTos.FirstOrDefault();
				if (to != null)
				{
					ToID = to.ID;
					ToClientId = to.ClientId;
				}
				ClientId = model.ClientId;
				LoadInId = model.TransferFromId.HasValue ? model.TransferFromId.ToString() : string.Join( ",", model.ClientTransferRelations1.Select( d => d.TransferId ) );
				Date = model.Date;
				Notes = model.Notes;
			}
		}

		/// <summary>
		/// Syncs the load-in links exactly as the load-out model does, then mirrors the code and
		/// date onto the receiving transfer.
		/// </summary>
		public void Update( ClientTransfer model, BelrivoDataContext db )
		{
			if (model == null) return;
			var loadInIds = LoadInId.ToGuids( ",", true );
			var relations = model.ClientTransferRelations1.Where( d => !loadInIds.Contains( d.TransferId ) ).ToArray();
			db.ClientTransferRelation.DeleteAllOnSubmit( relations );
			foreach (var loadInId in loadInIds)
			{
				if (model.ClientTransferRelations1.FirstOrDefault( d => d.TransferId == loadInId ) == null)
				{
					var rel = new ClientTransferRelation { TransferId = loadInId };
					model.ClientTransferRelations1.Add( rel );
				}
			}
			model.Code = Code;
			model.ClientId = ClientId;
			model.TransferFromId = null;
			model.Date = Date;

			// `First()` throws `InvalidOperationException` when `TransferTos` is empty, so the
			// receiving record must exist before saving.
			var to = model.TransferTos.First();
			to.ClientId = ToClientId;
			to.Code = Code;
			// Places the receiving record one second after the sending one, e.g. a transfer at
			// 10:00:00 is received at 10:00:01.
			to.Date = Date.AddSeconds( 1 );
			model.Notes = Notes;
		}
	}
	#endregion

	#region class LocalTransferProduct
	/// <summary>
	/// Product line of a local transfer: the load-out line on the sending side plus the matching
	/// item on the receiving side.
	/// </summary>
	public class LocalTransferProduct : LoadOutProduct
	{
		public Guid TransferToItemId { get; set; }
		[JsonIgnore]
		public ClientTransferItem TransferToItem { get; set; }

		public LocalTransferProduct()
		{
		}

		public LocalTransferProduct( ClientTransferItem model ) : base( model )
		{
			if (model != null)
			{
				// The base constructor has already filled the sending-side fields. This adds the
				// first related item, and `TransferToItemId` stays `Guid.Empty` when there is
				// none.
				TransferToItem = model.RelatedTransferItems.FirstOrDefault();
				if (TransferToItem != null)
					TransferToItemId = TransferToItem.ID;
			}
		}

		/// <summary>
		/// Copies the base fields first, then the receiving-side item and its id.
		/// </summary>
		public void Update( LocalTransferProduct model )
		{
			base.Update( model );
			if (model != null)
			{
				model.TransferToItem = TransferToItem;
				model.TransferToItemId = TransferToItemId;
			}
		}
	}
	#endregion

	#region class LocalTransferProductList
	/// <summary>
	/// Unlike `LoadOutProductList`, the parameterless constructor leaves `IsDraft` false.
	/// </summary>
	public class LocalTransferProductList
	{
		public bool IsDraft { get; set; }
		public List<LocalTransferProduct> Products { get; set; }

		public LocalTransferProductList()
		{
			Products = new List<LocalTransferProduct>();
		}

		public LocalTransferProductList( ClientTransfer model ) : this()
		{
			// A transfer not yet saved still has an empty `ID`, and that is what marks the list as
			// a draft.
			IsDraft = model.ID == Guid.Empty;
			// `ToArray` loads the items once before each one is wrapped in a
			// `LocalTransferProduct`.
			Products.AddRange( model.ClientTransferItems.ToArray().Select( d => new LocalTransferProduct( d ) ) );
		}
	}
	#endregion

	#region class MessageInfo
	/// <summary>
	/// Message shown to the user, compared by value on its text, type and title.
	/// </summary>
	public class MessageInfo
	{
		public string Message { get; set; }
		public MessageType Type { get; set; }
		public string Title { get; set; }

		public override bool Equals( object obj )
		{
			var message = obj as MessageInfo;
			return message != null && message.Type == Type && message.Message == Message && message.Title == Title;
		}

		public override int GetHashCode()
		{
			// Combines the message text and type hashes with a bitwise AND; `Title` is left out.
			// Equal instances share `Message` and `Type`, so they still get equal hashes, and a
			// null message hashes like an empty one.
			return (Message ?? string.Empty).GetHashCode() & Type.GetHashCode();
		}
	}
	#endregion
}
