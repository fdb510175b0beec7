/*
 * Maps a dbo.fw_PackingSlip row for LINQ to SQL. The row holds a reference and date, the from and
 * to locations with their RMP fields, an AWB number, the operator, a completion time and a log
 * text. Setters raise PropertyChanging before and PropertyChanged after a real change, which the
 * context's change tracker needs to find what to update. The ClientTransfers set holds the
 * transfers whose PackingSlipId is this slip's ID, and its callbacks set or clear each transfer's
 * PackingSlip. LoadOutIds travels with the object but is never stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Belrivo.DAL
{
    /// <summary>
    /// A packing slip: the load-outs (ClientTransfers) packed for one delivery. A slip without a
    /// Completed time is a draft.
    /// </summary>
    [Table(Name = "dbo.fw_PackingSlip")]
    [MetadataType(typeof(PackingSlip._PackingSlip))]
    public partial class PackingSlip : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Every PropertyChanging event passes this same empty-name object, so a listener cannot
        /// tell from it which property is changing.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// Buddy class for validation and labels; its string limits match the NVarChar column
        /// sizes. Operator, Completed and Logs have no entry here, so no validation attributes
        /// apply to them.
        /// </summary>
        private class _PackingSlip
        {
            /// <summary>
            /// Reference is the only required field, and empty or whitespace text fails it.
            /// </summary>
            [Required]
            [StringLength(50)]
            [Display(Name = "Reference")]
            public object Reference { get; set; }

            [Display(Name = "Date")]
            public object Date { get; set; }

            [StringLength(256)]
            [Display(Name = "From location")]
            public object FromLocation { get; set; }

            [StringLength(50)]
            [Display(Name = "From RMP")]
            public object FromRMP { get; set; }

            [StringLength(256)]
            [Display(Name = "To location")]
            public object ToLocation { get; set; }

            [StringLength(50)]
            [Display(Name = "To RMP")]
            public object ToRMP { get; set; }

            [StringLength(50)]
            [Display(Name = "Awb number")]
            public object AwbNumber { get; set; }
        }

        private Guid _ID;
        private string _Reference;
        private DateTime _Date;
        private string _FromLocation;
        private string _FromRMP;
        private string _ToLocation;
        private string _ToRMP;
        private string _AwbNumber;
        private string _Operator;
        private DateTime? _Completed;
        /// <summary>
        /// Link&lt;string&gt; storage makes LINQ to SQL load the NVarChar(MAX) log text only when
        /// Logs is first read, not together with the rest of the row.
        /// </summary>
        private Link<string> _Logs;
        private EntitySet<ClientTransfer> _ClientTransfers;

        /// <summary>
        /// The load-outs chosen on the form; not stored.
        /// </summary>
        public List<Guid> LoadOutIds { get; set; }

        public PackingSlip()
        {
            this._ClientTransfers = new EntitySet<ClientTransfer>(new Action<ClientTransfer>(this.attach_ClientTransfers), new Action<ClientTransfer>(this.detach_ClientTransfers));
            // Set here, so a new slip starts with an empty list rather than null. A slip loaded by
            // a query runs this constructor too.
            this.LoadOutIds = new List<Guid>();
        }

        /// <summary>
        /// Generated by the database and read back on insert. The slip's ClientTransfers are
        /// matched to it through their PackingSlipId.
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

        [Column(Storage = "_Reference", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Reference
        {
            get { return this._Reference; }
            set
            {
                // An equal value returns early, so no events are raised and the slip is not marked
                // changed.
                if (this._Reference != value)
                {
                    // Raised before the field changes, because the tracker copies the original
                    // values on this event.
                    this.SendPropertyChanging();
                    this._Reference = value;
                    this.SendPropertyChanged("Reference");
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

        [Column(Storage = "_FromLocation", DbType = "NVarChar(256)")]
        public string FromLocation
        {
            get { return this._FromLocation; }
            set
            {
                if (this._FromLocation != value)
                {
                    this.SendPropertyChanging();
                    this._FromLocation = value;
                    this.SendPropertyChanged("FromLocation");
                }
            }
        }

        [Column(Storage = "_FromRMP", DbType = "NVarChar(50)")]
        public string FromRMP
        {
            get { return this._FromRMP; }
            set
            {
                if (this._FromRMP != value)
                {
                    this.SendPropertyChanging();
                    this._FromRMP = value;
                    this.SendPropertyChanged("FromRMP");
                }
            }
        }

        [Column(Storage = "_ToLocation", DbType = "NVarChar(256)")]
        public string ToLocation
        {
            get { return this._ToLocation; }
            set
            {
                if (this._ToLocation != value)
                {
                    this.SendPropertyChanging();
                    this._ToLocation = value;
                    this.SendPropertyChanged("ToLocation");
                }
            }
        }

        [Column(Storage = "_ToRMP", DbType = "NVarChar(50)")]
        public string ToRMP
        {
            get { return this._ToRMP; }
            set
            {
                if (this._ToRMP != value)
                {
                    this.SendPropertyChanging();
                    this._ToRMP = value;
                    this.SendPropertyChanged("ToRMP");
                }
            }
        }

        [Column(Storage = "_AwbNumber", DbType = "NVarChar(50)")]
        public string AwbNumber
        {
            get { return this._AwbNumber; }
            set
            {
                if (this._AwbNumber != value)
                {
                    this.SendPropertyChanging();
                    this._AwbNumber = value;
                    this.SendPropertyChanged("AwbNumber");
                }
            }
        }

        [Column(Storage = "_Operator", DbType = "NVarChar(256)")]
        public string Operator
        {
            get { return this._Operator; }
            set
            {
                if (this._Operator != value)
                {
                    this.SendPropertyChanging();
                    this._Operator = value;
                    this.SendPropertyChanged("Operator");
                }
            }
        }

        /// <summary>
        /// Nullable. Since a null value marks the slip as a draft, setting it back to null turns a
        /// completed slip into a draft again.
        /// </summary>
        [Column(Storage = "_Completed", DbType = "DateTime")]
        public DateTime? Completed
        {
            get { return this._Completed; }
            set
            {
                if (this._Completed != value)
                {
                    this.SendPropertyChanging();
                    this._Completed = value;
                    this.SendPropertyChanged("Completed");
                }
            }
        }

        /// <summary>
        /// UpdateCheck.Never keeps the long log text out of the concurrency comparison in the WHERE
        /// clause of updates.
        /// </summary>
        [Column(Storage = "_Logs", DbType = "NVarChar(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string Logs
        {
            // Reading Value triggers the deferred load the first time.
            get { return this._Logs.Value; }
            set
            {
                // Comparing against Value loads the stored text first, so setting Logs always
                // costs that read.
                if (this._Logs.Value != value)
                {
                    this.SendPropertyChanging();
                    this._Logs.Value = value;
                    this.SendPropertyChanged("Logs");
                }
            }
        }

        /// <summary>
        /// Holds the ClientTransfer rows whose PackingSlipId equals this slip's ID.
        /// </summary>
        [System.Data.Linq.Mapping.Association(Name = "PackingSlip_ClientTransfer", Storage = "_ClientTransfers", ThisKey = "ID", OtherKey = "PackingSlipId")]
        public EntitySet<ClientTransfer> ClientTransfers
        {
            get { return this._ClientTransfers; }
            // Assign replaces the contents, not the set object, so the callbacks from the
            // constructor stay wired.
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
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// When a transfer is added to ClientTransfers, the changing event marks the slip as
        /// touched, and the transfer is pointed back at this slip.
        /// </summary>
        private void attach_ClientTransfers(ClientTransfer entity)
        {
            this.SendPropertyChanging();
            entity.PackingSlip = this;
        }

        /// <summary>
        /// When a transfer leaves the set, its PackingSlip is cleared, so it no longer points at
        /// this slip.
        /// </summary>
        private void detach_ClientTransfers(ClientTransfer entity)
        {
            this.SendPropertyChanging();
            entity.PackingSlip = null;
        }
    }
}
