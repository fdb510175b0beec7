/*
 * Queries and updates packing slips on top of a shared repository base. Find builds one IQueryable
 * by stacking optional filters, and the reference lookup runs on top of it. Update loads the
 * stored slip by ID first and then attaches the edited object against it, so an edited slip must
 * carry the ID of an existing one.
 */
using Belrivo.DAL;
using Obtanix.Data;
using Obtanix.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrivo.DAL
{
    public class PackingSlipRepository : RepositoryBase<PackingSlip>
    {
        public PackingSlipRepository(BelrivoDataContext db)
            : base(db)
        {
        }

        public PackingSlip Get(Guid? id)
        {
            // A null id returns null without querying.
            return id == null ? null : Get(d => d.ID == id);
        }

        public PackingSlip Get(string reference, IEnumerable<Guid> excludeIds = null)
        {
            // A null or empty reference returns null. Otherwise this returns the first slip whose
            // reference matches exactly, skipping excludeIds. Passing the edited slip's own ID
            // there makes this report only other slips with that reference.
            return string.IsNullOrEmpty(reference)
                ? null
                : Find(excludeIds: excludeIds).FirstOrDefault(d => d.Reference == reference);
        }

        /// <summary>
        /// Each supplied filter narrows the query with AND, and null or empty arguments add
        /// nothing, so a call with no arguments returns every slip. Nothing runs against the
        /// database until the result is enumerated.
        /// </summary>
        public IQueryable<PackingSlip> Find(string searchReference = null, string keyword = null, string toRmp = null, DateTime? sDate = null, DateTime? eDate = null, bool? isDraft = null, IEnumerable<Guid> excludeIds = null)
        {
            var es = GetAll();

            if (!string.IsNullOrEmpty(searchReference))
            {
                es = es.Where(d => d.Reference.Contains(searchReference));
            }

            if (!string.IsNullOrEmpty(toRmp))
            {
                es = es.Where(d => d.ToRMP == toRmp);
            }

            if (!string.IsNullOrEmpty(keyword))
            {
                // A slip matches when any of these five text fields contains the keyword.
                es = es.Where(d =>
                    d.Reference.Contains(keyword) ||
                    d.FromLocation.Contains(keyword) ||
                    d.FromRMP.Contains(keyword) ||
                    d.ToLocation.Contains(keyword) ||
                    d.ToRMP.Contains(keyword)
                    );
            }
            // Both date bounds are inclusive.
            if (sDate.HasValue)
            {
                es = es.Where(d => d.Date >= sDate);
            }
            if (eDate.HasValue)
            {
                es = es.Where(d => d.Date <= eDate);
            }
            if (isDraft.HasValue)
            {
                // When isDraft is true, only slips with no Completed value are kept; when it is
                // false, only slips that have one are kept.
                es = isDraft.Value ? es.Where(d => d.Completed == null) : es.Where(d => d.Completed != null);
            }
            if (excludeIds != null)
            {
                es = es.Where(d => !excludeIds.Contains(d.ID));
            }

            return es;
        }

        public override void Update(PackingSlip obj)
        {
            CheckArg(obj, "obj");
            var oldEntity = Get(obj.ID);

            if (oldEntity == null)
            {
                throw new ArgumentException(String.Format(OperatorRes.NotFindEditingObj, "Packing slip"));
            }

            try
            {
                // Passing the stored entity as the original state lets the context compare the two
                // and mark changed columns for the next submit.
                Table.Attach(obj, oldEntity);
            }
            catch (System.InvalidOperationException)
            {
                // If Attach throws InvalidOperationException, pending change conflicts are
                // resolved by keeping the in-memory values, and the exception is not rethrown.
                DB.ChangeConflicts.ResolveAll(System.Data.Linq.RefreshMode.KeepChanges);
            }
        }
    }
}
