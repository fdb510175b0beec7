/*
 * Builds queries for suppliers over the data context passed to the constructor. Lookups go by
 * nullable id or by RMP number. Find stacks optional substring filters and an ID exclusion onto
 * GetAll. Update checks that the stored row exists and then attaches the incoming object against
 * it.
 */
using Obtanix.Data;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using Obtanix.Localization;

namespace Belrivo.DAL
{
    /// <summary>
    /// 供应商仓储
    /// </summary>
    public class SupplierRepository : RepositoryBase<Supplier>
    {
        public SupplierRepository(BelrivoDataContext db)
            : base(db)
        {
        }

        public Supplier Get(Guid? id)
        {
            if (id == null)
                return null;
            return Get(d => d.ID == id);
        }


        /// <summary>
        /// Returns the first supplier whose RMPNumber equals rmp exactly, or null for a null or
        /// empty rmp. When excludeIds is given, even as an empty list, the lookup goes through Find
        /// so the listed IDs are skipped.
        /// </summary>
        public Supplier Get(string rmp , IEnumerable<Guid> excludeIds = null)
        {
            if (!string.IsNullOrEmpty(rmp))
            {
                if (excludeIds != null)
                    return Find(null , null , null , excludeIds).FirstOrDefault(d => d.RMPNumber == rmp);
                return Get(d => d.RMPNumber == rmp);
            }
            return null;
        }

        /// <summary>
        /// Keyword matches Name or RMPNumber. searchName and searchRMP each add a further required
        /// condition, so all given filters must hold together. The excludeIds Contains becomes a
        /// NOT IN test in SQL.
        /// </summary>
        public IQueryable<Supplier> Find(string keyword = null , string searchName = null , string searchRMP = null , IEnumerable<Guid> excludeIds = null)
        {
            var datas = GetAll();
            if (!string.IsNullOrEmpty(keyword))
                datas = datas.Where(d => d.Name.Contains(keyword) || d.RMPNumber.Contains(keyword));
            if (!string.IsNullOrEmpty(searchName))
                datas = datas.Where(d => d.Name.Contains(searchName));
            if (!string.IsNullOrEmpty(searchRMP))
                datas = datas.Where(d => d.RMPNumber.Contains(searchRMP));

            if (excludeIds != null)
                datas = datas.Where(d => !excludeIds.Contains(d.ID));
            return datas;
        }

        public override void Update(Supplier obj)
        {
            CheckArg(obj, "obj");
            var org = Get(obj.ID);
            // A missing row raises an ArgumentException whose localized message names "Supplier".
            if (org == null)
                throw new ArgumentException(string.Format(OperatorRes.NotFindEditingObj, "Supplier"));
            try
            {
                Table.Attach(obj, org);
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException from Attach is handled by resolving the context's
                // conflicts with KeepChanges.
                DB.ChangeConflicts.ResolveAll(RefreshMode.KeepChanges);
            }
        }
    }
}
