/*
 * Builds parcel queries from optional criteria and updates parcels against their stored row. Find
 * starts from all rows and appends one Where per supplied argument, so every given criterion must
 * hold, and nothing runs until the query is enumerated. Local date and time arguments are
 * converted to UTC before comparison because the table stores only UTC timestamps. Update follows
 * the same load, check and attach sequence as the other repositories.
 */
using System;
using System.Linq;
using System.Data.Linq;
using Obtanix.Data;
using System.Linq.Expressions;
using Obtanix.Localization;

namespace Belrivo.DAL
{
    public class ShippingParcelRepository : RepositoryBase<ShippingParcel>
    {
        public ShippingParcelRepository(BelrivoDataContext db) : base(db) { }
        /// <summary>
        /// Returns null for a null ID without querying.
        /// </summary>
        public ShippingParcel Get(Guid? id)
        {
            return id == null ? null : Get(d => d.ID == id);
        }

        public IQueryable<ShippingParcel> Find(
            string keyword = null,
            string barcode = null,
            Guid? operatorId = null,

            DateTime? createdDate = null,
            DateTime? sCreatedTime = null,
            DateTime? eCreatedTime = null,


            bool? isShipped = null,
            DateTime? shippedDate = null,
            DateTime? sShippedTime = null,
            DateTime? eShippedTime = null,

            bool? isDeleted = null,
            DateTime? deletedDate = null,
            DateTime? sDeletedTime = null,
            DateTime? eDeletedTime = null
            )
        {
            var query = GetAll();

            // Exact equality, unlike the keyword filter, which matches substrings of Barcode.
            if (!string.IsNullOrEmpty(barcode))
            {
                query = query.Where(d => d.Barcode == barcode);
            }

            if (operatorId != null)
            {
                query = query.Where(d => d.OperatorId == operatorId);
            }

            #region created
            // Calendar-day filter: the local midnight of createdDate is converted to UTC, and the
            // next 24 hours form a half-open range. In a UTC+8 zone, local midnight becomes 16:00
            // UTC of the previous day, and the range stops just before 16:00 UTC on the chosen
            // day.
            if (createdDate != null)
            {
                var utcDate = createdDate.Value.Date.ToUniversalTime();
                var utcNextDate = utcDate.AddDays(1);
                query = query.Where(d => d.CreatedUtc >= utcDate && d.CreatedUtc < utcNextDate);
            }

            // The start and end bounds are inclusive and can be combined with the day filter. The
            // UTC value is assigned back to the parameter before the Where, and the lambda
            // captures that variable, so the query uses the converted bound.
            if (sCreatedTime != null)
            {
                sCreatedTime = sCreatedTime.Value.ToUniversalTime();
                query = query.Where(d => d.CreatedUtc >= sCreatedTime);
            }

            if (eCreatedTime != null)
            {
                eCreatedTime = eCreatedTime.Value.ToUniversalTime();
                query = query.Where(d => d.CreatedUtc <= eCreatedTime);
            }
            #endregion created

            #region shipped
            // Null applies no filter. True keeps rows that have a shipped timestamp, and false
            // keeps rows without one.
            if (isShipped != null)
            {
                query = isShipped.Value == true
                    ? query.Where(d => d.ShippedUtc != null)
                    : query.Where(d => d.ShippedUtc == null);
            }
            if (shippedDate != null)
            {
                var utcDate = shippedDate.Value.Date.ToUniversalTime();
                var utcNextDate = utcDate.AddDays(1);
                // A null ShippedUtc never satisfies this comparison in SQL, so any shipped-date or
                // shipped-time filter also excludes unshipped parcels.
                query = query.Where(d => d.ShippedUtc >= utcDate && d.ShippedUtc < utcNextDate);
            }

            if (sShippedTime != null)
            {
                sShippedTime = sShippedTime.Value.ToUniversalTime();
                query = query.Where(d => d.ShippedUtc >= sShippedTime);
            }

            if (eShippedTime != null)
            {
                eShippedTime = eShippedTime.Value.ToUniversalTime();
                query = query.Where(d => d.ShippedUtc <= eShippedTime);
            }
            #endregion shipped

            #region deleted
            // Deleted rows are included unless isDeleted is false; Find does not hide them by
            // default.
            if (isDeleted != null)
            {
                query = isDeleted.Value == true
                    ? query.Where(d => d.DeletedUtc != null)
                    : query.Where(d => d.DeletedUtc == null);
            }

            if (deletedDate != null)
            {
                var utcDate = deletedDate.Value.Date.ToUniversalTime();
                var utcNextDate = utcDate.AddDays(1);
                query = query.Where(d => d.DeletedUtc >= utcDate && d.DeletedUtc < utcNextDate);
            }

            if (sDeletedTime != null)
            {
                sDeletedTime = sDeletedTime.Value.ToUniversalTime();
                query = query.Where(d => d.DeletedUtc >= sDeletedTime);
            }

            if (eDeletedTime != null)
            {
                eDeletedTime = eDeletedTime.Value.ToUniversalTime();
                query = query.Where(d => d.DeletedUtc <= eDeletedTime);
            }

            #endregion deleted

            // The keyword must appear in either Barcode or Comment. It is applied last, but
            // because all filters are joined with AND, the order does not change the result.
            if (!string.IsNullOrEmpty(keyword))
            {
                query = query.Where(d => d.Barcode.Contains(keyword)
                    || d.Comment.Contains(keyword)
                    );
            }

            return query;
        }

        /// <summary>
        /// Throws ArgumentException when no stored parcel has obj.ID. An InvalidOperationException
        /// from the attach is answered by resolving conflicts in favour of the local changes.
        /// </summary>
        public override void Update(ShippingParcel obj)
        {
            RepositoryBase.CheckArg(obj, "obj");
            var m = Get(obj.ID);
            if (m == null)
            {
                throw new ArgumentException(String.Format(OperatorRes.NotFindEditingObj, "Shipping Parcel"));
            }
            try
            {
                Table.Attach(obj, m);
            }
            catch (InvalidOperationException)
            {
                DB.ChangeConflicts.ResolveAll(RefreshMode.KeepChanges);
            }
        }
    }
}
