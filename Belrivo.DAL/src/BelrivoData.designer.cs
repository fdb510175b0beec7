using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Belrivo.DAL
{
    [Table(Name = "dbo.fw_ProductBatch")]
    public partial class ProductBatch : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private Guid _ID;
        private Guid _ProductId;
        private string _Number;
        private int _InitialStock;
        private DateTime _Date;
        private DateTime? _UseByDate;
        private EntitySet<ClientTransferItem> _ClientTransferItems;
        private EntityRef<Product> _Product;

        public ProductBatch()
        {
            this._ClientTransferItems = new EntitySet<ClientTransferItem>(new Action<ClientTransferItem>(this.attach_ClientTransferItems), new Action<ClientTransferItem>(this.detach_ClientTransferItems));
            this._Product = default(EntityRef<Product>);
        }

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

        [Column(Storage = "_ProductId", DbType = "UniqueIdentifier NOT NULL")]
        public Guid ProductId
        {
            get { return this._ProductId; }
            set
            {
                if (this._ProductId != value)
                {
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

        [Column(Storage = "_Number", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Number
        {
            get { return this._Number; }
            set
            {
                if (this._Number != value)
                {
                    this.SendPropertyChanging();
                    this._Number = value;
                    this.SendPropertyChanged("Number");
                }
            }
        }

        [Column(Storage = "_InitialStock", DbType = "Int NOT NULL")]
        public int InitialStock
        {
            get { return this._InitialStock; }
            set
            {
                if (this._InitialStock != value)
                {
                    this.SendPropertyChanging();
                    this._InitialStock = value;
                    this.SendPropertyChanged("InitialStock");
                }
            }
        }

        [Column(Storage = "_Date", DbType = "DateTime NOT NULL")]
        public DateTime Date
        {
            get { return this._Date; }
            set
            {
                if (this._Date != value)
                {
                    this.SendPropertyChanging();
                    this._Date = value;
                    this.SendPropertyChanged("Date");
                }
            }
        }

        [Column(Storage = "_UseByDate", DbType = "DateTime")]
        public DateTime? UsedByDate
        {
            get { return this._UseByDate; }
            set
            {
                if (this._UseByDate != value)
                {
                    this.SendPropertyChanging();
                    this._UseByDate = value;
                    this.SendPropertyChanged("UsedByDate");
                }
            }
        }

        [Association(Name = "ProductBatch_ClientTransferItem", Storage = "_ClientTransferItems", ThisKey = "ID", OtherKey = "BatchId")]
        public EntitySet<ClientTransferItem> ClientTransferItems
        {
            get { return this._ClientTransferItems; }
            set { this._ClientTransferItems.Assign(value); }
        }

        [Association(Name = "Product_ProductBatch", Storage = "_Product", ThisKey = "ProductId", OtherKey = "ID", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public Product Product
        {
            get { return this._Product.Entity; }
            set
            {
                Product previousValue = this._Product.Entity;
                if (previousValue != value || !this._Product.HasLoadedOrAssignedValue)
                {
                    this.SendPropertyChanging();
                    if (previousValue != null)
                    {
                        this._Product.Entity = null;
                        previousValue.ProductBatchs.Remove(this);
                    }
                    this._Product.Entity = value;
                    if (value != null)
                    {
                        value.ProductBatchs.Add(this);
                        this._ProductId = value.ID;
                    }
                    else
                    {
                        this._ProductId = default(Guid);
                    }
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

        private void attach_ClientTransferItems(ClientTransferItem entity)
        {
            this.SendPropertyChanging();
            entity.ProductBatch = this;
        }

        private void detach_ClientTransferItems(ClientTransferItem entity)
        {
            this.SendPropertyChanging();
            entity.ProductBatch = null;
        }
    }

    [Table(Name = "dbo.fw_Supplier")]
    public partial class Supplier : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private Guid _ID;
        private string _Name;
        private string _RMPNumber;

        public Supplier()
        {
        }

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

        [Column(Storage = "_Name", DbType = "NVarChar(150) NOT NULL", CanBeNull = false)]
        public string Name
        {
            get { return this._Name; }
            set
            {
                if (this._Name != value)
                {
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
                }
            }
        }

        [Column(Storage = "_RMPNumber", DbType = "NVarChar(150) NOT NULL", CanBeNull = false)]
        public string RMPNumber
        {
            get { return this._RMPNumber; }
            set
            {
                if (this._RMPNumber != value)
                {
                    this.SendPropertyChanging();
                    this._RMPNumber = value;
                    this.SendPropertyChanged("RMPNumber");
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

    [Table(Name = "dbo.fw_ClientTransferRelations")]
    public partial class ClientTransferRelation : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private Guid _ID;
        private Guid _TransferId;
        private Guid _RelTransferId;
        private EntityRef<ClientTransfer> _ClientTransfer;
        private EntityRef<ClientTransfer> _ClientTransferRel;

        public ClientTransferRelation()
        {
            this._ClientTransfer = default(EntityRef<ClientTransfer>);
            this._ClientTransferRel = default(EntityRef<ClientTransfer>);
        }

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

        [Column(Storage = "_TransferId", DbType = "UniqueIdentifier NOT NULL")]
        public Guid TransferId
        {
            get { return this._TransferId; }
            set
            {
                if (this._TransferId != value)
                {
                    if (this._ClientTransfer.HasLoadedOrAssignedValue)
                    {
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._TransferId = value;
                    this.SendPropertyChanged("TransferId");
                }
            }
        }

        [Column(Storage = "_RelTransferId", DbType = "UniqueIdentifier NOT NULL")]
        public Guid RelTransferId
        {
            get { return this._RelTransferId; }
            set
            {
                if (this._RelTransferId != value)
                {
                    if (this._ClientTransferRel.HasLoadedOrAssignedValue)
                    {
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._RelTransferId = value;
                    this.SendPropertyChanged("RelTransferId");
                }
            }
        }

        [Association(Name = "ClientTransfer_ClientTransferRelation", Storage = "_ClientTransfer", ThisKey = "TransferId", OtherKey = "ID", IsForeignKey = true)]
        public ClientTransfer ClientTransfer
        {
            get { return this._ClientTransfer.Entity; }
            set
            {
                ClientTransfer previousValue = this._ClientTransfer.Entity;
                if (previousValue != value || !this._ClientTransfer.HasLoadedOrAssignedValue)
                {
                    this.SendPropertyChanging();
                    if (previousValue != null)
                    {
                        this._ClientTransfer.Entity = null;
                        previousValue.ClientTransferRelations.Remove(this);
                    }
                    this._ClientTransfer.Entity = value;
                    if (value != null)
                    {
                        value.ClientTransferRelations.Add(this);
                        this._TransferId = value.ID;
                    }
                    else
                    {
                        this._TransferId = default(Guid);
                    }
                    this.SendPropertyChanged("ClientTransfer");
                }
            }
        }

        [Association(Name = "ClientTransfer_ClientTransferRelation1", Storage = "_ClientTransferRel", ThisKey = "RelTransferId", OtherKey = "ID", IsForeignKey = true)]
        public ClientTransfer ClientTransferRel
        {
            get { return this._ClientTransferRel.Entity; }
            set
            {
                ClientTransfer previousValue = this._ClientTransferRel.Entity;
                if (previousValue != value || !this._ClientTransferRel.HasLoadedOrAssignedValue)
                {
                    this.SendPropertyChanging();
                    if (previousValue != null)
                    {
                        this._ClientTransferRel.Entity = null;
                        previousValue.ClientTransferRelations1.Remove(this);
                    }
                    this._ClientTransferRel.Entity = value;
                    if (value != null)
                    {
                        value.ClientTransferRelations1.Add(this);
                        this._RelTransferId = value.ID;
                    }
                    else
                    {
                        this._RelTransferId = default(Guid);
                    }
                    this.SendPropertyChanged("ClientTransferRel");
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
