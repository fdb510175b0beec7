/*
 * Maps a client row of dbo.fw_Client for LINQ to SQL and carries its validation and display rules.
 * Each setter raises PropertyChanging before it stores a changed value and PropertyChanged after.
 * That is how the context's change tracker learns the object is dirty and what to update. The
 * ClientTransfers set links the client's transfers through their ClientId. Its attach and detach
 * callbacks keep each transfer's Client reference in step with membership of the set.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Belrivo.DAL
{
    [Table(Name = "dbo.fw_Client")]
    [MetadataType(typeof(Client._Client))]
    public partial class Client : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared args object with an empty name serves every PropertyChanging event. The
        /// tracker only needs to know that a change is coming, not which property it is.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// Buddy class named by MetadataType. Only its property names and attributes matter, so the
        /// properties are typed object, and its rules apply to the matching Client properties. The
        /// string limits match the NVarChar sizes of the columns.
        /// </summary>
        private class _Client
        {
            /// <summary>
            /// Required also rejects an empty or whitespace-only name, which the NOT NULL column
            /// alone would accept.
            /// </summary>
            [Required]
            [StringLength(256)]
            [Display(Name = "Name")]
            public object Name { get; set; }

            [StringLength(256)]
            [Display(Name = "Email")]
            public object Email { get; set; }

            [StringLength(50)]
            [Display(Name = "Mobile phone")]
            public object MobilePhone { get; set; }

            [StringLength(50)]
            [Display(Name = "Phone")]
            public object Phone { get; set; }

            [StringLength(50)]
            [Display(Name = "Phone 1")]
            public object Phone1 { get; set; }
        }

        private Guid _ID;
        private string _Name;
        private string _Email;
        private string _MobilePhone;
        private string _Phone;
        private string _Phone1;
        /// <summary>
        /// Built in the constructor and never replaced, since the setter only calls Assign. Code
        /// can therefore add to it before the client is saved.
        /// </summary>
        private EntitySet<ClientTransfer> _ClientTransfers;

        public Client()
        {
            this._ClientTransfers = new EntitySet<ClientTransfer>(new Action<ClientTransfer>(this.attach_ClientTransfers), new Action<ClientTransfer>(this.detach_ClientTransfers));
        }

        /// <summary>
        /// Primary key filled by the database on insert and read back afterwards. As the version
        /// member, it is what updates and deletes compare in their WHERE clause, instead of each
        /// column.
        /// </summary>
        [Column(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, IsVersion = true)]
        public Guid ID
        {
            get { return this._ID; }
            set
            {
                // An equal value returns early, so assigning the current value raises no events
                // and does not mark the object changed.
                if (this._ID != value)
                {
                    // Must come before the field changes: the tracker takes its copy of the
                    // original values on this event, and a change made without it would go
                    // undetected.
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }

        [Column(Storage = "_Name", DbType = "NVarChar(256) NOT NULL", CanBeNull = false)]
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

        [Column(Storage = "_Email", DbType = "NVarChar(256)")]
        public string Email
        {
            get { return this._Email; }
            set
            {
                if (this._Email != value)
                {
                    this.SendPropertyChanging();
                    this._Email = value;
                    this.SendPropertyChanged("Email");
                }
            }
        }

        [Column(Storage = "_MobilePhone", DbType = "NVarChar(50)")]
        public string MobilePhone
        {
            get { return this._MobilePhone; }
            set
            {
                if (this._MobilePhone != value)
                {
                    this.SendPropertyChanging();
                    this._MobilePhone = value;
                    this.SendPropertyChanged("MobilePhone");
                }
            }
        }

        [Column(Storage = "_Phone", DbType = "NVarChar(50)")]
        public string Phone
        {
            get { return this._Phone; }
            set
            {
                if (this._Phone != value)
                {
                    this.SendPropertyChanging();
                    this._Phone = value;
                    this.SendPropertyChanged("Phone");
                }
            }
        }

        [Column(Storage = "_Phone1", DbType = "NVarChar(50)")]
        public string Phone1
        {
            get { return this._Phone1; }
            set
            {
                if (this._Phone1 != value)
                {
                    this.SendPropertyChanging();
                    this._Phone1 = value;
                    this.SendPropertyChanged("Phone1");
                }
            }
        }

        /// <summary>
        /// The set holds the ClientTransfer rows whose ClientId equals this client's ID, loaded
        /// when first enumerated while deferred loading is on.
        /// </summary>
        [System.Data.Linq.Mapping.Association(Name = "Client_ClientTransfer", Storage = "_ClientTransfers", ThisKey = "ID", OtherKey = "ClientId")]
        public EntitySet<ClientTransfer> ClientTransfers
        {
            get { return this._ClientTransfers; }
            // Assign replaces the contents, not the set object, so the attach and detach callbacks
            // from the constructor stay in place.
            set { this._ClientTransfers.Assign(value); }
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
                // A new args object is made for each call because the name differs. Nothing is
                // allocated when there is no subscriber.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Called by the set when a transfer is added. The changing event marks this client as
        /// touched, and setting entity.Client points the transfer back at this client, so both ends
        /// of the link agree.
        /// </summary>
        private void attach_ClientTransfers(ClientTransfer entity)
        {
            this.SendPropertyChanging();
            entity.Client = this;
        }

        /// <summary>
        /// Called when a transfer leaves the set. Clearing entity.Client detaches it from this
        /// client on the transfer's side as well.
        /// </summary>
        private void detach_ClientTransfers(ClientTransfer entity)
        {
            this.SendPropertyChanging();
            entity.Client = null;
        }
    }
}
