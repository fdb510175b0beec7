/*
 * Maps a product row of dbo.fw_Product for LINQ to SQL and raises change notifications so the
 * context can track edits. Two EntitySet collections link the product to client products and
 * batches, with attach and detach callbacks that set or clear the back reference on each child. A
 * computed Stock value sums remaining quantities across batch transfer items, and a nested
 * metadata class supplies validation rules for the editable columns.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;


namespace Belrivo.DAL
{
	[Table(Name="dbo.fw_Product")]
	[MetadataType(typeof(Product._Product))]
	public class Product : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is sent on every changing notification.
		/// </summary>
		static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _ID;		
		private string _Title;		
		private int _DefaultUnit;		
		private string _AvailableUnit;		
		private EntitySet<ClientProduct> _ClientProducts;		
		private EntitySet<ProductBatch> _ProductBatchs;		

		#region 扩展属性

		/// <summary>
		/// The expression form can be placed in LINQ queries; it sums RemainingStock over every
		/// transfer item of every batch, skipping items whose transfer is a draft or a load-out.
		/// </summary>
		public static Expression<Func<Product, int>> GetStockExpression = product => product.ProductBatchs.SelectMany(d => d.ClientTransferItems).Where(_ => !_.ClientTransfer.IsDraft && !_.ClientTransfer.IsLoadOut).Sum(d => d.RemainingStock);
		/// <summary>
		/// The compiled delegate runs in memory and walks the loaded associations of one product.
		/// </summary>
		public static Func<Product, int> GetStock = GetStockExpression.Compile();

		private int? _Stock;
		/// <summary>
		/// 产品库存（不可修改）
		/// </summary>
		public int Stock
		{
			// Computed on first read and then kept for the life of the instance; for items with
			// remaining 5 on a posted transfer and 3 on a draft, Stock is 5.
			get => _Stock ?? (_Stock = GetStock(this)).Value;
		}

		#endregion
		
		public Product()
		{
			_ClientProducts = new EntitySet<ClientProduct>(new Action<ClientProduct>(this.attach_ClientProducts), new Action<ClientProduct>(this.detach_ClientProducts));
			_ProductBatchs = new EntitySet<ProductBatch>(new Action<ProductBatch>(this.attach_ProductBatchs), new Action<ProductBatch>(this.detach_ProductBatchs));
		}

		/// <summary>
		/// The key is generated by the database and also serves as the version column for conflict
		/// checks.
		/// </summary>
		[Column(Storage="_ID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true, IsDbGenerated=true, IsVersion=true)]
		public System.Guid ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				// Notifications are raised only when the value actually changes, changing before
				// the write and changed after it.
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		
		[Column(Storage="_Title", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string Title
		{
			get
			{
				return this._Title;
			}
			set
			{
				if ((this._Title != value))
				{
					this.SendPropertyChanging();
					this._Title = value;
					this.SendPropertyChanged("Title");
				}
			}
		}
		
		[Column(Storage="_DefaultUnit", DbType="int")]
		public int DefaultUnit
		{
			get
			{
				return this._DefaultUnit;
			}
			set
			{
				if ((this._DefaultUnit != value))
				{
					this.SendPropertyChanging();
					this._DefaultUnit = value;
					this.SendPropertyChanged("DefaultUnit");
				}
			}
		}
		
		[Column(Storage="_AvailableUnit", DbType="nvarchar(max)", CanBeNull=false)]
		public string AvailableUnit
		{
			get
			{
				return this._AvailableUnit;
			}
			set
			{
				if ((this._AvailableUnit != value))
				{
					this.SendPropertyChanging();
					this._AvailableUnit = value;
					this.SendPropertyChanged("AvailableUnit");
				}
			}
		}
		
		[System.Data.Linq.Mapping.Association(Name="Product_ClientProduct", Storage="_ClientProducts", ThisKey="ID", OtherKey="ProductId")]
		public EntitySet<ClientProduct> ClientProducts
		{
			get
			{
				return this._ClientProducts;
			}
			set
			{
				// Assign replaces the set contents, which fires the attach and detach callbacks
				// for the entities involved.
				this._ClientProducts.Assign(value);
			}
		}
		
		[System.Data.Linq.Mapping.Association(Name="Product_ProductBatch", Storage="_ProductBatchs", ThisKey="ID", OtherKey="ProductId")]
		public EntitySet<ProductBatch> ProductBatchs
		{
			get
			{
				return this._ProductBatchs;
			}
			set
			{
				this._ProductBatchs.Assign(value);
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Keeps each child's Product reference in step when it is added to or removed from the
		/// set.
		/// </summary>
		private void attach_ClientProducts(ClientProduct entity)
		{
			this.SendPropertyChanging();
			entity.Product = this;
		}
		
		private void detach_ClientProducts(ClientProduct entity)
		{
			this.SendPropertyChanging();
			entity.Product = null;
		}
		
		private void attach_ProductBatchs(ProductBatch entity)
		{
			this.SendPropertyChanging();
			entity.Product = this;
		}
		
		private void detach_ProductBatchs(ProductBatch entity)
		{
			this.SendPropertyChanging();
			entity.Product = null;
		}

		#region Need validate model

		/// <summary>
		/// Validation attributes here apply to the matching Product properties through the
		/// MetadataType attribute on the class.
		/// </summary>
		private class _Product
		{
			[Required]
			[StringLength(256)]						
			[Display(Name = "Title")]
			public object Title { get; set; }
			/// <summary>
			/// DefaultUnit must lie between 1 and 9999999 inclusive.
			/// </summary>
			[Range(1, 9999999)]
			[Display(Name = "Default unit")]
			public object DefaultUnit { get; set; }
			[Required]
			[Display(Name = "Available unit")]
			[RegularExpression(@"(([1-9]\d*),)*([1-9]\d*)", ErrorMessage = "The value for \"{0}\" has to be integer, You may enter more than one value, separate by \",\". Eg: 3,6")]
			public object AvailableUnit { get; set; }
		}

		#endregion
	}
}
