/*
 * Maps one row of the dbo.fw_ClientTransfer table to a LINQ to SQL entity. Its scalar properties
 * wrap private storage fields and report each real change through PropertyChanging before the
 * write and PropertyChanged after it. A nested metadata class supplies display names, required
 * flags and length limits for data annotation validation, apart from the mapping attributes. Each
 * foreign key comes as a pair: a scalar key column and an entity reference. Setting the reference
 * writes the key and updates the other end's collection, while setting the key alone throws once
 * the reference is loaded or assigned. Child collections are EntitySets whose attach and detach
 * callbacks set or clear each child's back reference, and the entity also refers to itself, from a
 * parent transfer (TransferFrom) to the transfers that point back at it (TransferTos).
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Data.Linq.SqlClient;

namespace Belrivo.DAL
{
	/// <summary>
	/// The metadata attribute points data annotation readers at the nested class below, so display
	/// names and validation rules apply to the same-named properties here while the mapped members
	/// carry only mapping attributes.
	/// </summary>
	[global::System.ComponentModel.DataAnnotations.MetadataTypeAttribute(typeof(ClientTransfer._ClientTransfer))]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.fw_ClientTransfer")]
	public class ClientTransfer : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One instance is shared by every entity and every PropertyChanging raise. Its property
		/// name is empty, so listeners learn that something is about to change but not which
		/// property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		/// <summary>
		/// Read only for its attributes. Each property matches a mapped property of the outer class
		/// by name, and its object type is never used. Length limits echo the column sizes: Code's
		/// 50 matches NVarChar(50), and FromLocation's 256 matches NVarChar(256). Code is the only
		/// member marked required.
		/// </summary>
		private class _ClientTransfer
		{
			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Client")]
			public object ClientId { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Transfer code")]
			[global::System.ComponentModel.DataAnnotations.RequiredAttribute()]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(50)]
			public object Code { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Date")]
			[global::System.ComponentModel.DataAnnotations.DataTypeAttribute(global::System.ComponentModel.DataAnnotations.DataType.DateTime)]
			public object Date { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="From location")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(256)]
			public object FromLocation { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="From RMP")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(50)]
			public object FromRMP { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="To location")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(256)]
			public object ToLocation { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="To RMP")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(50)]
			public object ToRMP { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Transport company")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(256)]
			public object TransportCompany { get; set; }

			/// <summary>
			/// Carries no annotations, so it gets no display name or length rule from metadata even
			/// though its column is NVarChar(50).
			/// </summary>
			public object VehicleRegistration { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Condition of vehicle")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(50)]
			public object ConditionOfVehicle { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Non-conforming product")]
			public object NonConformingProduct { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Container number")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(50)]
			public object ContainerNumber { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Seal number")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(50)]
			public object SealNumber { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Can number")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(50)]
			public object CanNumber { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Awb number")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(50)]
			public object AwbNumber { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name="Notes")]
			[global::System.ComponentModel.DataAnnotations.DataTypeAttribute(global::System.ComponentModel.DataAnnotations.DataType.MultilineText)]
			public object Notes { get; set; }

			/// <summary>
			/// The 128 limits on this and ExportTo match their nvarchar(128) columns.
			/// </summary>
			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name = "ED Identification")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(128)]
			public object EdIdentification { get; set; }

			[global::System.ComponentModel.DataAnnotations.DisplayAttribute(Name = "Export To (Country)")]
			[global::System.ComponentModel.DataAnnotations.StringLengthAttribute(128)]
			public object ExportTo { get; set; }
		}
		
		/// <summary>
		/// Each column attribute's Storage names one of these fields. LINQ to SQL reads and writes
		/// them directly when it loads rows, so loading raises no change events.
		/// </summary>
		private System.Guid _ID;
		
		private System.Guid _ClientId;
		
		private string _Code;
		
		private System.DateTime _Date;
		
		private bool _IsLoadOut;
		
		private string _FromLocation;
		
		private string _FromRMP;
		
		private string _ToLocation;
		
		private string _ToRMP;
		
		private System.Nullable<System.Guid> _TransferFromId;
		
		private string _TransportCompany;
		
		private string _ConditionOfVehicle;
		
		private bool _NonConformingProduct;
		
		private string _ContainerNumber;
		
		private string _SealNumber;
		
		private string _CanNumber;
		
		private string _AwbNumber;
		
		private string _VehicleRegistration;
		
		private bool _IsDraft;
		
		private string _Operator;
		
		/// <summary>
		/// Logs and Notes are held in Link&lt;string&gt; so the mapper can load the large text when
		/// it is first read rather than with the rest of the row.
		/// </summary>
		private System.Data.Linq.Link<string> _Logs;
		
		private System.Nullable<System.Guid> _PackingSlipId;
		
		private bool _IsLocal;
		
		private System.Data.Linq.Link<string> _Notes;

		private string _EdIdentification;

		private string _ExportTo;

		/// <summary>
		/// The four EntitySets hold child rows whose keys point back at ID. The three EntityRefs
		/// hold the parent rows named by ClientId, TransferFromId and PackingSlipId.
		/// </summary>
		private EntitySet<ClientTransfer> _LoadOutClientTransfers;

		private EntitySet<ClientTransferItem> _ClientTransferItems;

		private EntitySet<ClientTransferRelation> _ClientTransferRelations;

		private EntitySet<ClientTransferRelation> _ClientTransferRels;

		private EntityRef<Client> _Client;

		private EntityRef<ClientTransfer> _LoadInClientTransfer;

		private EntityRef<PackingSlip> _PackingSlip;

		/// <summary>
		/// Connects each child collection to its attach and detach callbacks, which the EntitySet
		/// calls on Add and Remove. The EntityRefs start at default, meaning nothing is loaded or
		/// assigned, so the scalar key setters can run without throwing until a reference is set.
		/// </summary>
		public ClientTransfer()
		{
			this._LoadOutClientTransfers = new EntitySet<ClientTransfer>(new Action<ClientTransfer>(this.attach_LoadOutClientTransfers), new Action<ClientTransfer>(this.detach_LoadOutClientTransfers));
			this._ClientTransferItems = new EntitySet<ClientTransferItem>(new Action<ClientTransferItem>(this.attach_ClientTransferItems), new Action<ClientTransferItem>(this.detach_ClientTransferItems));
			this._ClientTransferRelations = new EntitySet<ClientTransferRelation>(new Action<ClientTransferRelation>(this.attach_ClientTransferRelations), new Action<ClientTransferRelation>(this.detach_ClientTransferRelations));
			this._ClientTransferRels = new EntitySet<ClientTransferRelation>(new Action<ClientTransferRelation>(this.attach_ClientTransferRels), new Action<ClientTransferRelation>(this.detach_ClientTransferRels));
			this._Client = default(EntityRef<Client>);
			this._LoadInClientTransfer = default(EntityRef<ClientTransfer>);
			this._PackingSlip = default(EntityRef<PackingSlip>);
		}
		
		/// <summary>
		/// IsDbGenerated means the database supplies the value on insert, and LINQ to SQL reads it
		/// back after submitting. IsVersion makes this the member compared in update and delete
		/// concurrency checks.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true, IsDbGenerated=true, IsVersion=true)]
		public System.Guid ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				// Every scalar setter follows the same pattern. An equal value raises nothing and
				// leaves the entity unchanged. Otherwise changing is raised before the write and
				// changed, with the property name, after it.
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ClientId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid ClientId
		{
			get
			{
				return this._ClientId;
			}
			set
			{
				if ((this._ClientId != value))
				{
					// Once Client is loaded or assigned, that reference owns the key, so changing
					// the key alone would let the two disagree. Change the Client property
					// instead; it writes _ClientId directly.
					if (this._Client.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ClientId = value;
					this.SendPropertyChanged("ClientId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Code", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Code
		{
			get
			{
				return this._Code;
			}
			set
			{
				// Strings compare by value, so assigning an equal string does nothing, while null
				// and an empty string count as different values.
				if ((this._Code != value))
				{
					this.SendPropertyChanging();
					this._Code = value;
					this.SendPropertyChanged("Code");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Date", DbType="DateTime NOT NULL")]
		public System.DateTime Date
		{
			get
			{
				return this._Date;
			}
			set
			{
				if ((this._Date != value))
				{
					this.SendPropertyChanging();
					this._Date = value;
					this.SendPropertyChanged("Date");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsLoadOut", DbType="Bit NOT NULL")]
		public bool IsLoadOut
		{
			get
			{
				return this._IsLoadOut;
			}
			set
			{
				if ((this._IsLoadOut != value))
				{
					this.SendPropertyChanging();
					this._IsLoadOut = value;
					this.SendPropertyChanged("IsLoadOut");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FromLocation", DbType="NVarChar(256)")]
		public string FromLocation
		{
			get
			{
				return this._FromLocation;
			}
			set
			{
				if ((this._FromLocation != value))
				{
					this.SendPropertyChanging();
					this._FromLocation = value;
					this.SendPropertyChanged("FromLocation");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FromRMP", DbType="NVarChar(50)")]
		public string FromRMP
		{
			get
			{
				return this._FromRMP;
			}
			set
			{
				if ((this._FromRMP != value))
				{
					this.SendPropertyChanging();
					this._FromRMP = value;
					this.SendPropertyChanged("FromRMP");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ToLocation", DbType="NVarChar(256)")]
		public string ToLocation
		{
			get
			{
				return this._ToLocation;
			}
			set
			{
				if ((this._ToLocation != value))
				{
					this.SendPropertyChanging();
					this._ToLocation = value;
					this.SendPropertyChanged("ToLocation");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ToRMP", DbType="NVarChar(50)")]
		public string ToRMP
		{
			get
			{
				return this._ToRMP;
			}
			set
			{
				if ((this._ToRMP != value))
				{
					this.SendPropertyChanging();
					this._ToRMP = value;
					this.SendPropertyChanged("ToRMP");
				}
			}
		}
		
		/// <summary>
		/// Null means the transfer has no parent transfer. Like ClientId, it is guarded by its
		/// reference, TransferFrom.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TransferFromId", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> TransferFromId
		{
			get
			{
				return this._TransferFromId;
			}
			set
			{
				if ((this._TransferFromId != value))
				{
					// Throws once TransferFrom has been loaded or assigned, even if it was
					// assigned null.
					if (this._LoadInClientTransfer.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TransferFromId = value;
					this.SendPropertyChanged("TransferFromId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TransportCompany", DbType="NVarChar(256)")]
		public string TransportCompany
		{
			get
			{
				return this._TransportCompany;
			}
			set
			{
				if ((this._TransportCompany != value))
				{
					this.SendPropertyChanging();
					this._TransportCompany = value;
					this.SendPropertyChanged("TransportCompany");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ConditionOfVehicle", DbType="NVarChar(50)")]
		public string ConditionOfVehicle
		{
			get
			{
				return this._ConditionOfVehicle;
			}
			set
			{
				if ((this._ConditionOfVehicle != value))
				{
					this.SendPropertyChanging();
					this._ConditionOfVehicle = value;
					this.SendPropertyChanged("ConditionOfVehicle");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NonConformingProduct", DbType="Bit NOT NULL")]
		public bool NonConformingProduct
		{
			get
			{
				return this._NonConformingProduct;
			}
			set
			{
				if ((this._NonConformingProduct != value))
				{
					this.SendPropertyChanging();
					this._NonConformingProduct = value;
					this.SendPropertyChanged("NonConformingProduct");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContainerNumber", DbType="NVarChar(50)")]
		public string ContainerNumber
		{
			get
			{
				return this._ContainerNumber;
			}
			set
			{
				if ((this._ContainerNumber != value))
				{
					this.SendPropertyChanging();
					this._ContainerNumber = value;
					this.SendPropertyChanged("ContainerNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SealNumber", DbType="NVarChar(50)")]
		public string SealNumber
		{
			get
			{
				return this._SealNumber;
			}
			set
			{
				if ((this._SealNumber != value))
				{
					this.SendPropertyChanging();
					this._SealNumber = value;
					this.SendPropertyChanged("SealNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CanNumber", DbType="NVarChar(50)")]
		public string CanNumber
		{
			get
			{
				return this._CanNumber;
			}
			set
			{
				if ((this._CanNumber != value))
				{
					this.SendPropertyChanging();
					this._CanNumber = value;
					this.SendPropertyChanged("CanNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AwbNumber", DbType="NVarChar(50)")]
		public string AwbNumber
		{
			get
			{
				return this._AwbNumber;
			}
			set
			{
				if ((this._AwbNumber != value))
				{
					this.SendPropertyChanging();
					this._AwbNumber = value;
					this.SendPropertyChanged("AwbNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VehicleRegistration", DbType="NVarChar(50)")]
		public string VehicleRegistration
		{
			get
			{
				return this._VehicleRegistration;
			}
			set
			{
				if ((this._VehicleRegistration != value))
				{
					this.SendPropertyChanging();
					this._VehicleRegistration = value;
					this.SendPropertyChanged("VehicleRegistration");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsDraft", DbType="Bit NOT NULL")]
		public bool IsDraft
		{
			get
			{
				return this._IsDraft;
			}
			set
			{
				if ((this._IsDraft != value))
				{
					this.SendPropertyChanging();
					this._IsDraft = value;
					this.SendPropertyChanged("IsDraft");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Operator", DbType="nvarchar(100)")]
		public string Operator
		{
			get
			{
				return this._Operator;
			}
			set
			{
				if ((this._Operator != value))
				{
					this.SendPropertyChanging();
					this._Operator = value;
					this.SendPropertyChanged("Operator");
				}
			}
		}
		
		/// <summary>
		/// UpdateCheck.Never leaves this column out of concurrency checks, so a concurrent change
		/// to the log text never causes a conflict on update. CanBeNull=false declares the column
		/// non-nullable to the mapper.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Logs", DbType="nvarchar(max)", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public string Logs
		{
			get
			{
				return this._Logs.Value;
			}
			set
			{
				// Reading Value here loads the text first if it has not been loaded, so even a
				// setter call can fetch the column.
				if ((this._Logs.Value != value))
				{
					this.SendPropertyChanging();
					this._Logs.Value = value;
					this.SendPropertyChanged("Logs");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PackingSlipId", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> PackingSlipId
		{
			get
			{
				return this._PackingSlipId;
			}
			set
			{
				if ((this._PackingSlipId != value))
				{
					// Guarded like the other keys: assign PackingSlip instead once that reference
					// is loaded or assigned.
					if (this._PackingSlip.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._PackingSlipId = value;
					this.SendPropertyChanged("PackingSlipId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsLocal", DbType="Bit NOT NULL")]
		public bool IsLocal
		{
			get
			{
				return this._IsLocal;
			}
			set
			{
				if ((this._IsLocal != value))
				{
					this.SendPropertyChanging();
					this._IsLocal = value;
					this.SendPropertyChanged("IsLocal");
				}
			}
		}
		
		/// <summary>
		/// Like Logs, this is loaded on first read and never concurrency-checked, but unlike Logs
		/// it is nullable.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notes", DbType="nvarchar(max)", UpdateCheck=UpdateCheck.Never)]
		public string Notes
		{
			get
			{
				return this._Notes.Value;
			}
			set
			{
				if ((this._Notes.Value != value))
				{
					this.SendPropertyChanging();
					this._Notes.Value = value;
					this.SendPropertyChanged("Notes");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_EdIdentification", DbType = "nvarchar(128)")]
		public string EdIdentification
		{
			get
			{
				return this._EdIdentification;
			}
			set
			{
				if ((this._EdIdentification != value))
				{
					this.SendPropertyChanging();
					this._EdIdentification = value;
					this.SendPropertyChanged("EdIdentification");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ExportTo", DbType = "nvarchar(128)")]
		public string ExportTo
		{
			get
			{
				return this._ExportTo;
			}
			set
			{
				if ((this._ExportTo != value))
				{
					this.SendPropertyChanging();
					this._ExportTo = value;
					this.SendPropertyChanged("ExportTo");
				}
			}
		}

		/// <summary>
		/// Self association listing the transfers whose TransferFromId equals this ID. It shares
		/// its association name with TransferFrom, so the mapper treats the two as the ends of one
		/// relation.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ClientTransfer_ClientTransfer", Storage="_LoadOutClientTransfers", ThisKey="ID", OtherKey="TransferFromId")]
		public EntitySet<ClientTransfer> TransferTos
		{
			get
			{
				return this._LoadOutClientTransfers;
			}
			set
			{
				// Assign replaces the whole contents, so the detach and attach callbacks run for
				// the rows it removes and adds.
				this._LoadOutClientTransfers.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ClientTransfer_ClientTransferItem", Storage="_ClientTransferItems", ThisKey="ID", OtherKey="TransferId")]
		public EntitySet<ClientTransferItem> ClientTransferItems
		{
			get
			{
				return this._ClientTransferItems;
			}
			set
			{
				this._ClientTransferItems.Assign(value);
			}
		}
		
		/// <summary>
		/// This collection matches relation rows on TransferId, and the one below matches on
		/// RelTransferId. Their callbacks set different back references, so a relation row can link
		/// two transfers.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ClientTransfer_ClientTransferRelation", Storage="_ClientTransferRelations", ThisKey="ID", OtherKey="TransferId")]
		public EntitySet<ClientTransferRelation> ClientTransferRelations
		{
			get
			{
				return this._ClientTransferRelations;
			}
			set
			{
				this._ClientTransferRelations.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ClientTransfer_ClientTransferRelation1", Storage="_ClientTransferRels", ThisKey="ID", OtherKey="RelTransferId")]
		public EntitySet<ClientTransferRelation> ClientTransferRelations1
		{
			get
			{
				return this._ClientTransferRels;
			}
			set
			{
				this._ClientTransferRels.Assign(value);
			}
		}
		
		/// <summary>
		/// Because of DeleteOnNull, setting Client to null marks this transfer for deletion when
		/// changes are submitted rather than leaving it without a client. DeleteRule applies only
		/// when the schema is generated from the mapping.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Client_ClientTransfer", Storage="_Client", ThisKey="ClientId", OtherKey="ID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Client Client
		{
			get
			{
				return this._Client.Entity;
			}
			set
			{
				Client previousValue = this._Client.Entity;
				// The second test lets the assignment run even when the value is unchanged but
				// nothing is loaded or assigned yet. For example, assigning null to a new transfer
				// still sets ClientId to Guid.Empty and marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._Client.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// The reference is cleared before the removal. If removing this transfer from
					// the old client's collection calls back into this setter, the nested call
					// then sees null both before and after and does nothing.
					if ((previousValue != null))
					{
						this._Client.Entity = null;
						previousValue.ClientTransfers.Remove(this);
					}
					// The reference is set before Add for the same reason. The key is written to
					// the field because the ClientId setter would now throw.
					this._Client.Entity = value;
					if ((value != null))
					{
						value.ClientTransfers.Add(this);
						this._ClientId = value.ID;
					}
					else
					{
						this._ClientId = default(System.Guid);
					}
					this.SendPropertyChanged("Client");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ClientTransfer_ClientTransfer", Storage="_LoadInClientTransfer", ThisKey="TransferFromId", OtherKey="ID", IsForeignKey=true)]
		public ClientTransfer TransferFrom
		{
			get
			{
				return this._LoadInClientTransfer.Entity;
			}
			set
			{
				// Example: moving transfer T from parent A to parent B. The reference is cleared,
				// then A.TransferTos.Remove(T) runs A's detach callback, which sets T.TransferFrom
				// to null; that nested call finds null before and after with the reference
				// assigned, so it stops. The reference then becomes B, and B.TransferTos.Add(T)
				// runs attach, which sets T.TransferFrom to B; the nested call finds B already
				// there and stops. Finally _TransferFromId becomes B.ID.
				ClientTransfer previousValue = this._LoadInClientTransfer.Entity;
				if (((previousValue != value) 
							|| (this._LoadInClientTransfer.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._LoadInClientTransfer.Entity = null;
						previousValue.TransferTos.Remove(this);
					}
					this._LoadInClientTransfer.Entity = value;
					if ((value != null))
					{
						value.TransferTos.Add(this);
						this._TransferFromId = value.ID;
					}
					else
					{
						// Clearing the parent sets the key back to null, not to an empty Guid.
						this._TransferFromId = default(Nullable<System.Guid>);
					}
					this.SendPropertyChanged("TransferFrom");
				}
			}
		}
		
		/// <summary>
		/// Optional parent: a null PackingSlipId is allowed, and clearing the reference sets the
		/// key back to null.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="PackingSlip_ClientTransfer", Storage="_PackingSlip", ThisKey="PackingSlipId", OtherKey="ID", IsForeignKey=true)]
		public PackingSlip PackingSlip
		{
			get
			{
				return this._PackingSlip.Entity;
			}
			set
			{
				PackingSlip previousValue = this._PackingSlip.Entity;
				if (((previousValue != value) 
							|| (this._PackingSlip.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._PackingSlip.Entity = null;
						previousValue.ClientTransfers.Remove(this);
					}
					this._PackingSlip.Entity = value;
					if ((value != null))
					{
						value.ClientTransfers.Add(this);
						this._PackingSlipId = value.ID;
					}
					else
					{
						this._PackingSlipId = default(Nullable<System.Guid>);
					}
					this.SendPropertyChanged("PackingSlip");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called before each write with the shared empty-name arguments. It is virtual, so a
		/// subclass can hook changes made through any setter or collection callback.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Creates new arguments each time because they carry the name of the changed property.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// EntitySet calls this when a transfer is added to TransferTos. Raising changing on this
		/// parent lets change tracking see the parent as touched. Setting the child's TransferFrom
		/// then writes its TransferFromId. When the Add came from that setter, the reference
		/// already equals this, so nothing repeats.
		/// </summary>
		private void attach_LoadOutClientTransfers(ClientTransfer entity)
		{
			this.SendPropertyChanging();
			entity.TransferFrom = this;
		}
		
		/// <summary>
		/// Runs on removal from TransferTos. Setting the child's TransferFrom to null clears its
		/// TransferFromId, which leaves the row with no parent rather than deleting it.
		/// </summary>
		private void detach_LoadOutClientTransfers(ClientTransfer entity)
		{
			this.SendPropertyChanging();
			entity.TransferFrom = null;
		}
		
		/// <summary>
		/// Each added item gets its ClientTransfer reference set to this entity, and each removed
		/// item has it set to null in the callback below.
		/// </summary>
		private void attach_ClientTransferItems(ClientTransferItem entity)
		{
			this.SendPropertyChanging();
			entity.ClientTransfer = this;
		}
		
		private void detach_ClientTransferItems(ClientTransferItem entity)
		{
			this.SendPropertyChanging();
			entity.ClientTransfer = null;
		}
		
		private void attach_ClientTransferRelations(ClientTransferRelation entity)
		{
			this.SendPropertyChanging();
			entity.ClientTransfer = this;
		}
		
		private void detach_ClientTransferRelations(ClientTransferRelation entity)
		{
			this.SendPropertyChanging();
			entity.ClientTransfer = null;
		}
		
		/// <summary>
		/// These serve the collection keyed on RelTransferId, so they set ClientTransferRel rather
		/// than ClientTransfer on the relation row.
		/// </summary>
		private void attach_ClientTransferRels(ClientTransferRelation entity)
		{
			this.SendPropertyChanging();
			entity.ClientTransferRel = this;
		}
		
		private void detach_ClientTransferRels(ClientTransferRelation entity)
		{
			this.SendPropertyChanging();
			entity.ClientTransferRel = null;
		}
	}
}
#pragma warning restore 1591
