/*
 * Maps a parcel row of the fw_ShippingParcels table for LINQ to SQL, keeping every timestamp in a
 * UTC column with local-time views beside it. Each mapped setter raises PropertyChanging before,
 * and PropertyChanged after, storing a different value, which lets change tracking see edits;
 * assigning an equal value raises nothing. The shipped and deleted states are not separate
 * columns. They follow from whether ShippedUtc and DeletedUtc hold a value, so the bool, local and
 * UTC properties of each state all read and write the same field. A nested metadata class supplies
 * validation and display attributes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq.Mapping;

using System.Data.Linq;

namespace Belrivo.DAL
{
    /// <summary>
    /// Validation and display attributes come from the nested _ShippingParcel class through
    /// MetadataType, not from attributes on this class's own properties.
    /// </summary>
    [MetadataType(typeof(_ShippingParcel))]
    [Table(Name = "dbo.fw_ShippingParcels")]
    public class ShippingParcel : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared args instance with an empty property name is passed on every PropertyChanging
        /// event, so handlers cannot tell which property is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

        /// <summary>
        /// These fields are the Storage targets named in the Column attributes, so LINQ to SQL
        /// writes them directly when loading rows, without going through the setters.
        /// </summary>
        private Guid _ID;
        private string _Barcode;
        private string _Comment;
        private string _BgColor;
        private string _FontColor;
        private DateTime _CreatedUtc;
        private DateTime? _ShippedUtc;
        private DateTime? _DeletedUtc;
        private Guid? _OperatorId;

        /// <summary>
        /// Local-time view of CreatedUtc. Setting it converts the value to UTC and goes through the
        /// CreatedUtc setter, so the same change events fire. ToUniversalTime shifts Local and
        /// Unspecified values by the machine offset and leaves a value whose Kind is Utc unchanged.
        /// </summary>
        public DateTime Created
        {
            get
            {
                return CreatedUtc.ToLocalTime();
            }
            set
            {
                CreatedUtc = value.ToUniversalTime();
            }
        }


        /// <summary>
        /// True when ShippedUtc has a value. Setting false clears the timestamp. Setting true keeps
        /// any existing timestamp and stamps the current UTC time only when none is set, so
        /// repeated true assignments do not move the date.
        /// </summary>
        public bool IsShipped
        {
            get
            {
                return ShippedUtc.HasValue;
            }
            set
            {
                ShippedUtc = value == false ? (DateTime?)null : (ShippedUtc ?? DateTime.UtcNow);
            }
        }
        /// <summary>
        /// Null maps to null in both directions, so assigning null also makes IsShipped false. A
        /// non-null assignment makes IsShipped true.
        /// </summary>
        public DateTime? Shipped
        {
            get
            {
                return ShippedUtc.HasValue ? (DateTime?)ShippedUtc.Value.ToLocalTime() : null;
            }
            set
            {
                ShippedUtc = value.HasValue ? (DateTime?)value.Value.ToUniversalTime() : null;
            }
        }
        /// <summary>
        /// Deleted state backed by DeletedUtc, with the same rules as IsShipped: false clears the
        /// timestamp, and true stamps UtcNow only when it is empty.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return DeletedUtc.HasValue;
            }
            set
            {
                DeletedUtc = value == false ? (DateTime?)null : (DeletedUtc ?? DateTime.UtcNow);
            }
        }
        /// <summary>
        /// Local-time view of DeletedUtc. Null clears the column, and a value is converted to UTC
        /// before it is stored.
        /// </summary>
        public DateTime? Deleted
        {
            get
            {
                return DeletedUtc.HasValue ? (DateTime?)DeletedUtc.Value.ToLocalTime() : null;
            }
            set
            {
                DeletedUtc = value.HasValue ? (DateTime?)value.Value.ToUniversalTime() : null;
            }
        }

        /// <summary>
        /// The column is both the primary key and IsVersion, so the database-generated GUID also
        /// serves as the version LINQ to SQL compares for optimistic concurrency.
        /// </summary>
        [Column(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, IsVersion = true)]
        public Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // The inequality guard is the rule shared by every mapped setter: an unchanged
                // value raises no events and so does not mark the entity as modified.
                if (_ID != value)
                {
                    SendPropertyChanging();
                    _ID = value;
                    SendPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// NOT NULL with CanBeNull = false; the metadata class also marks it Required.
        /// </summary>
        [Column(Storage = "_Barcode", DbType = "NVarChar(128) NOT NULL", CanBeNull = false)]
        public string Barcode
        {
            get
            {
                return _Barcode;
            }
            set
            {
                if (_Barcode != value)
                {
                    SendPropertyChanging();
                    _Barcode = value;
                    SendPropertyChanged("Barcode");
                }
            }
        }

        [Column(Storage = "_Comment", DbType = "NVarChar(MAX)")]
        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                if (_Comment != value)
                {
                    SendPropertyChanging();
                    _Comment = value;
                    SendPropertyChanged("Comment");
                }
            }
        }

        [Column(Storage = "_BgColor", DbType = "NVarChar(16)")]
        public string BgColor
        {
            get
            {
                return _BgColor;
            }
            set
            {
                if (_BgColor != value)
                {
                    SendPropertyChanging();
                    _BgColor = value;
                    SendPropertyChanged("BgColor");
                }
            }
        }

        [Column(Storage = "_FontColor", DbType = "NVarChar(16)")]
        public string FontColor
        {
            get
            {
                return _FontColor;
            }
            set
            {
                if (_FontColor != value)
                {
                    SendPropertyChanging();
                    _FontColor = value;
                    SendPropertyChanged("FontColor");
                }
            }
        }

        /// <summary>
        /// Non-nullable. It holds default(DateTime) until something assigns it, either directly or
        /// through Created.
        /// </summary>
        [Column(Storage = "_CreatedUtc", DbType = "DateTime NOT NULL")]
        public DateTime CreatedUtc
        {
            get
            {
                return _CreatedUtc;
            }
            set
            {
                if (_CreatedUtc != value)
                {
                    SendPropertyChanging();
                    _CreatedUtc = value;
                    SendPropertyChanged("CreatedUtc");
                }
            }
        }

        /// <summary>
        /// Null means not shipped; IsShipped and Shipped both derive from this single field.
        /// </summary>
        [Column(Storage = "_ShippedUtc", DbType = "DateTime")]
        public DateTime? ShippedUtc
        {
            get
            {
                return _ShippedUtc;
            }
            set
            {
                if (_ShippedUtc != value)
                {
                    SendPropertyChanging();
                    _ShippedUtc = value;
                    SendPropertyChanged("ShippedUtc");
                }
            }
        }

        [Column(Storage = "_DeletedUtc", DbType = "DateTime")]
        public DateTime? DeletedUtc
        {
            get
            {
                return _DeletedUtc;
            }
            set
            {
                if (_DeletedUtc != value)
                {
                    SendPropertyChanging();
                    _DeletedUtc = value;
                    SendPropertyChanged("DeletedUtc");
                }
            }
        }

        [Column(Storage = "_OperatorId", DbType = "uniqueidentifier")]
        public Guid? OperatorId
        {
            get
            {
                return _OperatorId;
            }
            set
            {
                if (_OperatorId != value)
                {
                    SendPropertyChanging();
                    _OperatorId = value;
                    SendPropertyChanged("OperatorId");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called before the field is written, so listeners observe the entity while it still holds
        /// the old value. It does nothing when no handler is subscribed.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Unlike the changing event, each call allocates new args that carry the property name.
        /// </summary>
        protected virtual void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The properties are typed object because only their names and attributes are read. Each
        /// name must match a property on ShippingParcel for its attributes to apply.
        /// </summary>
        private class _ShippingParcel
        {
            [Required]
            public object Barcode { get; set; }



            public object Comment { get; set; }

            public object BgColor { get; set; }

            public object FontColor { get; set; }

            [Display(Name = "Created Date")]
            [DataType(DataType.DateTime)]
            public object Created { get; set; }

            [Display(Name = "Created Date Utc")]
            [DataType(DataType.DateTime)]
            public object CreatedUtc { get; set; }

            [Display(Name = "Shipped Date")]
            [DataType(DataType.DateTime)]
            public object Shipped { get; set; }

            [Display(Name = "Shipped Date Utc")]
            [DataType(DataType.DateTime)]
            public object ShippedUtc { get; set; }

            [Display(Name = "Deleted Date")]
            [DataType(DataType.DateTime)]
            public object Deleted { get; set; }

            [Display(Name = "Deleted Date Utc")]
            [DataType(DataType.DateTime)]
            public object DeletedUtc { get; set; }


            /// <summary>
            /// UIHint names the editor template MemberUserSelectList for choosing the operator.
            /// </summary>
            [Display(Name = "Operator")]
            [UIHint("MemberUserSelectList")]
            public object OperatorId { get; set; }

        }
    }

}
