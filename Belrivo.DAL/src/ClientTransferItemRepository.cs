/*
 * Gives data access for transfer items on the Belrivo data context. Get looks an item up by a
 * nullable ID, and Find chains optional filters into a single deferred query. Update loads the
 * stored row and attaches the incoming object against it without saving.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Obtanix.Data;
using Obtanix.Localization;
using System.Data.Linq;

namespace Belrivo.DAL
{
    public class ClientTransferItemRepository : RepositoryBase<ClientTransferItem>
    {
        public ClientTransferItemRepository(BelrivoDataContext db)
            : base(db) { }

        /// <summary>
        /// A null ID returns null without running a query.
        /// </summary>
        public ClientTransferItem Get(Guid? id)
        {
            if (!id.HasValue)
                return null;
            return base.Get(d => d.ID == id);
        }

        /// <summary>
        /// Each parameter left null skips its filter, and all the filters given must match; nothing
        /// runs until the result is enumerated.
        /// </summary>
        public IQueryable<ClientTransferItem> Find(string keyword = default(string)
            , System.Guid? clientId = default(Guid?)
            , System.Guid? productId = default(Guid?)
            , System.Guid? transferId = default(Guid?)
            , System.Guid? batchId = default(Guid?)
            , bool? isLoadOut = default(bool?)
            , bool? isDraft = default(bool?)
            , bool? isMainItem = default(bool?)
            , bool? hasRemaining = default(bool?))
        {
            IQueryable<ClientTransferItem> query = this.GetAll();
            if (isMainItem.HasValue)
            {
                // Main items have no RelatedTransferItemId; false selects only the items linked to
                // a main item.
                if (isMainItem.Value)
                    query = query.Where(d => d.RelatedTransferItemId == null);
                else
                    query = query.Where(d => d.RelatedTransferItemId != null);
            }
            if (!string.IsNullOrEmpty(keyword))
            {
                // Matches any transfer whose code contains the keyword as a substring.
                query = query.Where(d => d.ClientTransfer.Code.Contains(keyword));
            }
            if (transferId.HasValue)
            {
                query = query.Where(d => d.TransferId == transferId);
            }
            if (clientId.HasValue)
            {
                query = query.Where(d => d.ClientTransfer.ClientId == clientId);
            }
            if (batchId.HasValue)
            {
                query = query.Where(d => d.BatchId == batchId);
            }
            if (productId.HasValue)
            {
                query = query.Where(d => d.ProductBatch.ProductId == productId);
            }
            if (isLoadOut.HasValue)
            {
                query = query.Where(d => d.ClientTransfer.IsLoadOut == isLoadOut);
            }
            if (isDraft.HasValue)
            {
                query = query.Where(d => d.ClientTransfer.IsDraft == isDraft);
            }
            if (hasRemaining.HasValue)
            {
                // True keeps rows with stock left; false keeps rows with zero or negative
                // RemainingStock.
                if (hasRemaining.Value)
                    query = query.Where(d => d.RemainingStock > 0);
                else
                    query = query.Where(d => d.RemainingStock < 1);
            }
            return query;
        }

        public override void Update(ClientTransferItem obj)
        {
            CheckArg(obj, "obj");
            // Loading the current row first lets a missing ID fail with a localized
            // ArgumentException before any attach.
            ClientTransferItem objUpdate = this.Get(obj.ID);
            if (objUpdate == null)
            {
                throw new ArgumentException(string.Format(OperatorRes.NotFindEditingObj, "Client transfer item"));
            }
            try
            {
                // Attaches obj as modified, with objUpdate's values as the original state used to
                // find the changed columns.
                Table.Attach(obj, objUpdate);
            }
            catch (InvalidOperationException)
            {
                // If the attach throws InvalidOperationException, the context's recorded conflicts
                // are resolved and pending changes are kept; saving is left to the caller.
                this.DB.ChangeConflicts.ResolveAll(RefreshMode.KeepChanges);
            }
        }
    }

}
