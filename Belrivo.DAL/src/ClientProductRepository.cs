/*
 * Reads and updates ClientProduct rows through the shared repository base. It offers lookups by ID
 * or by client and product pair, and a composable filtered query. Its update checks that the
 * stored row exists before attaching the edited object against it.
 */
using System;
using System.Linq;
using System.Data.Linq;
using Obtanix.Data;
using System.Linq.Expressions;
using Obtanix.Localization;

namespace Belrivo.DAL
{
    public class ClientProductRepository : RepositoryBase<ClientProduct>
    {
        public ClientProductRepository(BelrivoDataContext db) : base(db) { }
        /// <summary>
        /// Returns null for a null ID without building a query; otherwise returns whatever the
        /// predicate-based Get finds.
        /// </summary>
        public ClientProduct Get(Guid? id)
        {
            if(id == null)
            {
                return null;
            }
            return Get(d => d.ID == id);
        }

        /// <summary>
        /// Both IDs are required. If either one is null, the result is null and no query is built.
        /// </summary>
        public ClientProduct Get(Guid? clientId, Guid? productId)
        {
            if(clientId == null || productId == null)
            {
                return null;
            }
            return Get(d => d.ClientId == clientId && d.ProductId == productId);
        }


        /// <summary>
        /// The keyword matches as a substring of the product title; the product and the client,
        /// when given, must match. With no filter, every row is returned.
        /// </summary>
        public IQueryable<ClientProduct> Find(string keyword = null, Guid? productId = null, Guid? clientId = null)
        {
            // Each supplied filter adds another Where, so the filters combine with AND. The query
            // stays unexecuted until the caller enumerates it.
            var query = GetAll();

            if (!string.IsNullOrEmpty(keyword))
            {
                query = query.Where(d => d.Product.Title.Contains(keyword));
            }
            if (productId != null)
            {
                query = query.Where(d => d.ProductId == productId);
            }
            if (clientId != null)
            {
                query = query.Where(d => d.ClientId == clientId);
            }

            return query;
        }

        /// <summary>
        /// The stored row is loaded first and passed to Attach as the original state of the edited
        /// object. An InvalidOperationException from the attach is not rethrown; change conflicts
        /// are resolved so that the local values are kept.
        /// </summary>
        public override void Update(ClientProduct obj)
        {
            RepositoryBase.CheckArg(obj, "obj");
            var m = Get(obj.ID);
            if (m == null)
            {
                throw new ArgumentException(String.Format(OperatorRes.NotFindEditingObj, "Client product"));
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
