/*
 * Builds queries for products over the data context passed to the constructor. Get looks up one
 * product by nullable id. Find narrows GetAll with optional filters and returns the query without
 * running it. Update loads the stored row first and attaches the incoming object against it, so
 * the stored row must exist before changes are applied.
 */
using Obtanix.Data;
using System;
using System.Data.Linq;
using System.Linq;
using Obtanix.Localization;

namespace Belrivo.DAL
{
    /// <summary>
    /// 货品仓储
    /// </summary>
    public class ProductRepository : RepositoryBase<Product>
    {
        public ProductRepository(BelrivoDataContext db)
            : base(db)
        {
        }

        public Product Get(Guid? id)
        {
            // A null id returns null without querying the database.
            if (id == null)
                return null;
            return Get(d => d.ID == id);
        }

        /// <summary>
        /// Keyword matches a substring of Title. With only clientId, a product is kept if any item
        /// of any of its batches is on a transfer for that client, whatever its draft, load-out or
        /// related state. With hasRemaining, clientId only narrows which items count toward stock.
        /// </summary>
        public IQueryable<Product> Find(string keyword = null , Guid? clientId = null , bool? hasRemaining = null)
        {
            var datas = GetAll();
            if (!string.IsNullOrEmpty(keyword))
                datas = datas.Where(d => d.Title.Contains(keyword));
            // hasRemaining true keeps products with remaining stock above zero, false the others.
            if (hasRemaining != null)
            {
                // Stock sums only items with no related item on transfers neither loaded out nor
                // draft; products without such items have no sum, which counts as zero.
                if (clientId != null)
                    datas = datas.Where(d => (d.ProductBatchs.SelectMany(e=>e.ClientTransferItems).Where(e=>e.RelatedTransferItemId == null && e.ClientTransfer.IsLoadOut == false && e.ClientTransfer.IsDraft == false && e.ClientTransfer.ClientId == clientId).Sum(e=>(int?)e.RemainingStock) ?? 0) > 0 == hasRemaining.Value);
                else
                    datas = datas.Where(d => (d.ProductBatchs.SelectMany(e => e.ClientTransferItems).Where(e => e.RelatedTransferItemId == null && e.ClientTransfer.IsLoadOut == false && e.ClientTransfer.IsDraft == false).Sum(e => (int?)e.RemainingStock) ?? 0) > 0 == hasRemaining.Value);
                
            }
            else if (clientId != null)
                datas = datas.Where(d => d.ProductBatchs.SelectMany(e => e.ClientTransferItems).Count(e => e.ClientTransfer.ClientId == clientId) > 0);
            return datas;
        }

        /// <summary>
        /// Attach takes org as the original values, so only properties that differ from the stored
        /// row count as changes.
        /// </summary>
        public override void Update(Product obj)
        {
            CheckArg(obj, "obj");
            var org = Get(obj.ID);
            // A missing row raises an ArgumentException whose localized message names "Product".
            if (org == null)
                throw new ArgumentException(string.Format(OperatorRes.NotFindEditingObj , "Product"));
            try
            {
                Table.Attach(obj, org);
            }
            catch (InvalidOperationException)
            {
                // If Attach throws InvalidOperationException, the context's pending conflicts are
                // resolved with KeepChanges, which keeps current values and refreshes the rest
                // from the database.
                DB.ChangeConflicts.ResolveAll(RefreshMode.KeepChanges);
            }
        }
    }
}
