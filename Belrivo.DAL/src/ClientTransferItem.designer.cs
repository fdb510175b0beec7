using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Belrivo.DAL
{
    [Table(Name = "dbo.fw_ClientTransferItem")]
    public partial class ClientTransferItem : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private System.Guid _ID;

        private System.Guid _TransferId;

        private System.Guid _BatchId;

        private int _Quantity;

        private string _Reference;

        private System.Nullable<System.Guid> _RelatedTransferItemId;

        private int _RemainingStockInternal;

        private int _Unit;

        private EntitySet<ClientTransferItem> _SubClientTransferItems;

        private EntityRef<ClientTransfer> _ClientTransfer;

        private EntityRef<ClientTransferItem> _ParentClientTransferItem;

        private EntityRef<ProductBatch> _ProductBatch;

        partial void OnUnitChanged();

        public ClientTransferItem()
        {
            this._SubClientTransferItems = new EntitySet<ClientTransferItem>(new Action<ClientTransferItem>(this.attach_SubClientTransferItems), new Action<ClientTransferItem>(this.detach_SubClientTransferItems));
            this._ClientTransfer = default(EntityRef<ClientTransfer>);
            this._ParentClientTransferItem = default(EntityRef<ClientTransferItem>);
            this._ProductBatch = default(EntityRef<ProductBatch>);
        }

        [Column(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, IsVersion = true)]
        public System.Guid ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                if ((this._ID != value))
                {
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }

        [Column(Storage = "_TransferId", DbType = "UniqueIdentifier NOT NULL")]
        public System.Guid TransferId
        {
            get
            {
                return this._TransferId;
            }
            set
            {
                if ((this._TransferId != value))
                {
                    if (this._ClientTransfer.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._TransferId = value;
                    this.SendPropertyChanged("TransferId");
                }
            }
        }

        [Column(Storage = "_BatchId", DbType = "UniqueIdentifier NOT NULL")]
        public System.Guid BatchId
        {
            get
            {
                return this._BatchId;
            }
            set
            {
                if ((this._BatchId != value))
                {
                    if (this._ProductBatch.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._BatchId = value;
                    this.SendPropertyChanged("BatchId");
                    this.OnBatchIdChanged();
                }
            }
        }

        [Column(Storage = "_Quantity", DbType = "Int NOT NULL")]
        public int Quantity
        {
            get
            {
                return this._Quantity;
            }
            set
            {
                if ((this._Quantity != value))
                {
                    this.SendPropertyChanging();
                    this._Quantity = value;
                    this.SendPropertyChanged("Quantity");
                    this.OnQuantityChanged();
                }
            }
        }

        [Column(Storage = "_Reference", DbType = "NVarChar(100)")]
        public string Reference
        {
            get
            {
                return this._Reference;
            }
            set
            {
                if ((this._Reference != value))
                {
                    this.SendPropertyChanging();
                    this._Reference = value;
                    this.SendPropertyChanged("Reference");
                }
            }
        }

        [Column(Storage = "_RelatedTransferItemId", DbType = "UniqueIdentifier")]
        public System.Nullable<System.Guid> RelatedTransferItemId
        {
            get
            {
                return this._RelatedTransferItemId;
            }
            set
            {
                if ((this._RelatedTransferItemId != value))
                {
                    if (this._ParentClientTransferItem.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._RelatedTransferItemId = value;
                    this.SendPropertyChanged("RelatedTransferItemId");
                }
            }
        }

        [Column(Storage = "_RemainingStockInternal", DbType = "Int NOT NULL")]
        public int RemainingStock
        {
            get
            {
                return this._RemainingStockInternal;
            }
            set
            {
                if ((this._RemainingStockInternal != value))
                {
                    this.SendPropertyChanging();
                    this._RemainingStockInternal = value;
                    this.SendPropertyChanged("RemainingStock");
                }
            }
        }

        [Column(Storage = "_Unit", DbType = "int")]
        public int Unit
        {
            get
            {
                return this._Unit;
            }
            set
            {
                if ((this._Unit != value))
                {
                    this.SendPropertyChanging();
                    this._Unit = value;
                    this.SendPropertyChanged("Unit");
                    this.OnUnitChanged();
                }
            }
        }

        [Association(Name = "ClientTransferItem_ClientTransferItem", Storage = "_SubClientTransferItems", ThisKey = "ID", OtherKey = "RelatedTransferItemId")]
        public EntitySet<ClientTransferItem> RelatedTransferItems
        {
            get
            {
                return this._SubClientTransferItems;
            }
            set
            {
                this._SubClientTransferItems.Assign(value);
            }
        }

        [Association(Name = "ClientTransfer_ClientTransferItem", Storage = "_ClientTransfer", ThisKey = "TransferId", OtherKey = "ID", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public ClientTransfer ClientTransfer
        {
            get
            {
                return this._ClientTransfer.Entity;
            }
            set
            {
                ClientTransfer previousValue = this._ClientTransfer.Entity;
                if (((previousValue != value)
                            || (this._ClientTransfer.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._ClientTransfer.Entity = null;
                        previousValue.ClientTransferItems.Remove(this);
                    }
                    this._ClientTransfer.Entity = value;
                    if ((value != null))
                    {
                        value.ClientTransferItems.Add(this);
                        this._TransferId = value.ID;
                    }
                    else
                    {
                        this._TransferId = default(System.Guid);
                    }
                    this.SendPropertyChanged("ClientTransfer");
                }
            }
        }

        [Association(Name = "ClientTransferItem_ClientTransferItem", Storage = "_ParentClientTransferItem", ThisKey = "RelatedTransferItemId", OtherKey = "ID", IsForeignKey = true)]
        public ClientTransferItem MainTransferItem
        {
            get
            {
                return this._ParentClientTransferItem.Entity;
            }
            set
            {
                ClientTransferItem previousValue = this._ParentClientTransferItem.Entity;
                if (((previousValue != value)
                            || (this._ParentClientTransferItem.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._ParentClientTransferItem.Entity = null;
                        previousValue.RelatedTransferItems.Remove(this);
                    }
                    this._ParentClientTransferItem.Entity = value;
                    if ((value != null))
                    {
                        value.RelatedTransferItems.Add(this);
                        this._RelatedTransferItemId = value.ID;
                    }
                    else
                    {
                        this._RelatedTransferItemId = default(Nullable<System.Guid>);
                    }
                    this.SendPropertyChanged("MainTransferItem");
                }
            }
        }

        [Association(Name = "ProductBatch_ClientTransferItem", Storage = "_ProductBatch", ThisKey = "BatchId", OtherKey = "ID", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public ProductBatch ProductBatch
        {
            get
            {
                return this._ProductBatch.Entity;
            }
            set
            {
                ProductBatch previousValue = this._ProductBatch.Entity;
                if (((previousValue != value)
                            || (this._ProductBatch.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._ProductBatch.Entity = null;
                        previousValue.ClientTransferItems.Remove(this);
                    }
                    this._ProductBatch.Entity = value;
                    if ((value != null))
                    {
                        value.ClientTransferItems.Add(this);
                        this._BatchId = value.ID;
                    }
                    else
                    {
                        this._BatchId = default(System.Guid);
                    }
                    this.SendPropertyChanged("ProductBatch");
                }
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

        private void attach_SubClientTransferItems(ClientTransferItem entity)
        {
            this.SendPropertyChanging();
            entity.MainTransferItem = this;
        }

        private void detach_SubClientTransferItems(ClientTransferItem entity)
        {
            this.SendPropertyChanging();
            entity.MainTransferItem = null;
        }
    }
}
