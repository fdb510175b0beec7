/*
 * Looks up and updates product batches. Find stacks optional filters onto one IQueryable,
 * including filters over each batch's transfer items and their transfers. The Get overloads sit on
 * top of Find or the base lookup. Update loads the stored batch by ID and attaches the edited one
 * against it.
 */
using Belrivo.DAL;
using Obtanix.Data;
using Obtanix.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrivo.DAL
{
    public class ProductBatchRepository : RepositoryBase<ProductBatch>
    {
        public ProductBatchRepository(BelrivoDataContext db)
            : base(db)
        {
        }

        public ProductBatch Get(Guid? id)
        {
            // A null id returns null without querying.
            return id == null ? null : Get(d => d.ID == id);
        }

        public ProductBatch Get(string number, Guid? productId, IEnumerable<Guid> excludeIds = null)
        {
            // Both number and productId are needed, and without either one the result is null. The
            // number must match exactly within that product, skipping excludeIds, so batch numbers
            // are checked per product.
            return string.IsNullOrEmpty(number) || productId == null
                ? null
                : Find(excludeIds: excludeIds, number: number, productId: productId).FirstOrDefault();
        }

        /// <summary>
        /// Filters combine with AND, and null or empty arguments are skipped. The ids argument
        /// limits results to the given set, and excludeIds removes IDs from it.
        /// </summary>
        public IQueryable<ProductBatch> Find(string keyword = null, string number = null, Guid? clientId = null, Guid? productId = null, bool? hasRemaining = null, DateTime? sDate = null, DateTime? eDate = null, IEnumerable<Guid> ids = null, IEnumerable<Guid> excludeIds = null)
        {
            var es = GetAll();

            if (ids != null)
            {
                es = es.Where(d => ids.Contains(d.ID));
            }
            if (!string.IsNullOrEmpty(number))
            {
                es = es.Where(d => d.Number == number);
            }
            if (clientId != null)
            {
                // Keeps batches with at least one transfer item whose transfer belongs to
                // clientId.
                es = es.Where(d => d.ClientTransferItems.Count(e => clientId == e.ClientTransfer.ClientId) > 0);
            }
            if (productId != null)
            {
                es = es.Where(d => d.ProductId == productId);
            }
            if (hasRemaining.HasValue)
            {
                // hasRemaining tests single items, not the batch total. True needs one item with
                // RemainingStock above zero, and false needs one at zero or below. A batch with
                // items holding 4 and 0 matches both, and a batch with no items matches neither.
                if (clientId == null)
                {
                    es = hasRemaining.Value
                        ? es.Where(d => d.ClientTransferItems.Count(e => e.RemainingStock > 0) > 0)
                        : es.Where(d => d.ClientTransferItems.Count(e => e.RemainingStock < 1) > 0);
                }
                else
                {
                    // When a client is given, only that client's items are tested.
                    es = hasRemaining.Value
                        ? es.Where(d => d.ClientTransferItems.Where(e => clientId == e.ClientTransfer.ClientId).Count(e => e.RemainingStock > 0) > 0)
                        : es.Where(d => d.ClientTransferItems.Where(e => clientId == e.ClientTransfer.ClientId).Count(e => e.RemainingStock < 1) > 0);
                }
            }
            if (!string.IsNullOrEmpty(keyword))
            {
                // The keyword matches either the batch number or the product title.
                es = es.Where(d =>
                    d.Number.Contains(keyword) ||
                    d.Product.Title.Contains(keyword)
                    );
            }
            if (sDate.HasValue)
            {
                es = es.Where(d => d.Date >= sDate);
            }
            if (eDate.HasValue)
            {
                es = es.Where(d => d.Date <= eDate);
            }
            if (excludeIds != null)
            {
                es = es.Where(d => !excludeIds.Contains(d.ID));
            }

            return es;
        }

        public override void Update(ProductBatch obj)
        {
            CheckArg(obj, "obj");
            var oldEntity = Get(obj.ID);

            if (oldEntity == null)
            {
                throw new ArgumentException(String.Format(OperatorRes.NotFindEditingObj, "Product batch"));
            }

            try
            {
                // Attaching against the stored batch lets changed columns be detected. An
                // InvalidOperationException from Attach is handled by resolving conflicts in
                // favour of in-memory values.
                Table.Attach(obj, oldEntity);
            }
            catch (System.InvalidOperationException)
            {
                DB.ChangeConflicts.ResolveAll(System.Data.Linq.RefreshMode.KeepChanges);
            }
        }
    }
}
