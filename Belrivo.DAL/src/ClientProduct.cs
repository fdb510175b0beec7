/*
 * Maps a dbo.fw_ClientProduct row: a client's opening stock of one product, plus a closing stock
 * and date. RefreshClosingStock works these out and writes them to the row's own columns. Because
 * they go through the setters, the next SubmitChanges saves them like any edit. The row refers to
 * its product both by ProductId and through the Product reference, whose setter keeps the key and
 * the product's ClientProducts set in step. Once that reference is loaded or assigned, ProductId
 * can no longer be set on its own.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Belrivo.DAL
{
    /// <summary>
    /// A client's opening stock of a product, and its closing stock worked out from the client's
    /// completed transfers of that product.
    /// </summary>
    [Table(Name = "dbo.fw_ClientProduct")]
    [MetadataType(typeof(ClientProduct._ClientProduct))]
    public partial class ClientProduct : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// Gives labels and date-only display for the editing form. There are no string limits
        /// because the class has no text fields.
        /// </summary>
        private class _ClientProduct
        {
            [Display(Name = "Client")]
            public object ClientId { get; set; }

            [Display(Name = "Product")]
            public object ProductId { get; set; }

            [Display(Name = "Opening stock")]
            public object OpeningStock { get; set; }

            [Display(Name = "Opening date")]
            [DataType(DataType.Date)]
            public object OpeningDate { get; set; }

            [Display(Name = "Closing stock")]
            public object ClosingStock { get; set; }

            [Display(Name = "Closing date")]
            [DataType(DataType.Date)]
            public object ClosingDate { get; set; }
        }

        private Guid _ID;
        private Guid _ClientId;
        private Guid _ProductId;
        private int _OpeningStock;
        private DateTime _OpeningDate;
        private int _ClosingStock;
        private DateTime? _ClosingDate;
        /// <summary>
        /// Starts empty; while it has neither a loaded nor an assigned entity, ProductId may still
        /// be set directly.
        /// </summary>
        private EntityRef<Product> _Product;

        /// <summary>
        /// The number of the client's batches of the product; worked out for a list, not stored.
        /// </summary>
        public int Batches { get; set; }

        public ClientProduct()
        {
            // The default value has neither a loaded nor an assigned entity, which is what lets a
            // new row take its ProductId before Product is touched.
            this._Product = default(EntityRef<Product>);
        }

        /// <summary>
        /// Closing stock is the opening stock plus what is left of the client's completed
        /// load-ins of the product; the closing date is the latest of the opening date and their
        /// dates.
        /// </summary>
        public void RefreshClosingStock()
        {
            // Walks in memory from Product through each of its batches to each batch's transfer
            // items. A null Product throws NullReferenceException, and with deferred loading each
            // step may run its own query. Only items whose transfer is this client's, not a draft
            // and not a load-out count. ToArray runs the walk once for the two uses below.
            var items = this.Product.ProductBatchs.SelectMany(d => d.ClientTransferItems)
                .Where(d => d.ClientTransfer.ClientId == this.ClientId && !d.ClientTransfer.IsDraft && !d.ClientTransfer.IsLoadOut)
                .ToArray();
            // With no matching items the sum is 0 and closing stock equals opening stock. Example:
            // opening stock 10 and two items with RemainingStock 4 and 3 give a closing stock of
            // 17.
            this.ClosingStock = this.OpeningStock + items.Sum(d => d.RemainingStock);
            // The opening date is added to the candidates, so Max never sees an empty sequence and
            // the result is never before the opening date. With no items it is the opening date
            // itself. With transfers dated 3 and 6 days after opening, the later of the two wins.
            this.ClosingDate = items.Select(d => d.ClientTransfer.Date).Concat(new[] { this.OpeningDate }).Max();
        }

        /// <summary>
        /// Filled by the database on insert; Guid.Empty on a new row until then.
        /// </summary>
        [Column(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, IsVersion = true)]
        public Guid ID
        {
            get { return this._ID; }
            set
            {
                if (this._ID != value)
                {
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// Has no reference object in this class, so it can be changed at any time.
        /// RefreshClosingStock matches transfers against it.
        /// </summary>
        [Column(Storage = "_ClientId", DbType = "UniqueIdentifier NOT NULL")]
        public Guid ClientId
        {
            get { return this._ClientId; }
            set
            {
                if (this._ClientId != value)
                {
                    this.SendPropertyChanging();
                    this._ClientId = value;
                    this.SendPropertyChanged("ClientId");
                }
            }
        }

        [Column(Storage = "_ProductId", DbType = "UniqueIdentifier NOT NULL")]
        public Guid ProductId
        {
            get { return this._ProductId; }
            set
            {
                if (this._ProductId != value)
                {
                    // Once Product is loaded or assigned, the key has to follow it, so a direct
                    // change throws ForeignKeyReferenceAlreadyHasValueException. Change Product
                    // instead.
                    if (this._Product.HasLoadedOrAssignedValue)
                    {
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._ProductId = value;
                    this.SendPropertyChanged("ProductId");
                }
            }
        }

        [Column(Storage = "_OpeningStock", DbType = "Int NOT NULL")]
        public int OpeningStock
        {
            get { return this._OpeningStock; }
            set
            {
                if (this._OpeningStock != value)
                {
                    this.SendPropertyChanging();
                    this._OpeningStock = value;
                    this.SendPropertyChanged("OpeningStock");
                }
            }
        }

        [Column(Storage = "_OpeningDate", DbType = "DateTime NOT NULL")]
        public DateTime OpeningDate
        {
            get { return this._OpeningDate; }
            set
            {
                if (this._OpeningDate != value)
                {
                    this.SendPropertyChanging();
                    this._OpeningDate = value;
                    this.SendPropertyChanged("OpeningDate");
                }
            }
        }

        /// <summary>
        /// Stored rather than computed on read, so it changes only when set, for example by
        /// RefreshClosingStock.
        /// </summary>
        [Column(Storage = "_ClosingStock", DbType = "Int NOT NULL")]
        public int ClosingStock
        {
            get { return this._ClosingStock; }
            set
            {
                if (this._ClosingStock != value)
                {
                    this.SendPropertyChanging();
                    this._ClosingStock = value;
                    this.SendPropertyChanged("ClosingStock");
                }
            }
        }

        /// <summary>
        /// Nullable in the column, though a call to RefreshClosingStock always gives it a value.
        /// </summary>
        [Column(Storage = "_ClosingDate", DbType = "DateTime")]
        public DateTime? ClosingDate
        {
            get { return this._ClosingDate; }
            set
            {
                if (this._ClosingDate != value)
                {
                    this.SendPropertyChanging();
                    this._ClosingDate = value;
                    this.SendPropertyChanged("ClosingDate");
                }
            }
        }

        /// <summary>
        /// IsForeignKey: this row holds the key, ProductId, that points at Product.ID.
        /// </summary>
        [System.Data.Linq.Mapping.Association(Name = "Product_ClientProduct", Storage = "_Product", ThisKey = "ProductId", OtherKey = "ID", IsForeignKey = true)]
        public Product Product
        {
            get { return this._Product.Entity; }
            set
            {
                Product previousValue = this._Product.Entity;
                // The second test lets the first assignment through even when the new value equals
                // the unloaded null, so the reference becomes assigned.
                if (previousValue != value || this._Product.HasLoadedOrAssignedValue == false)
                {
                    this.SendPropertyChanging();
                    if (previousValue != null)
                    {
                        // Cleared before the removal so that, if the old product's set calls back
                        // into this setter, previousValue is already null and the removal is not
                        // repeated.
                        this._Product.Entity = null;
                        previousValue.ClientProducts.Remove(this);
                    }
                    this._Product.Entity = value;
                    if (value != null)
                    {
                        // Adding to the new product's set keeps the other end of the link current
                        // in memory.
                        value.ClientProducts.Add(this);
                        // Written to the field, not the ProductId property, because the property
                        // would throw now that the reference has a value.
                        this._ProductId = value.ID;
                    }
                    else
                    {
                        // With no product, the key goes back to Guid.Empty.
                        this._ProductId = default(Guid);
                    }
                    // Only Product is announced; a listener for ProductId gets no event even
                    // though the key changed.
                    this.SendPropertyChanged("Product");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
