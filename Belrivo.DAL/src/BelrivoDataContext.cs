/*
 * A LINQ to SQL context over the Belrivo tables, with one Table<T> property and one private
 * insert, update and delete hook for each mapped entity. LINQ to SQL finds a hook by its name:
 * Insert, Update or Delete followed by the entity class name. SubmitChanges calls that hook
 * instead of running its own SQL for the object. Each hook here only hands the instance to the
 * base class's ExecuteInsert, ExecuteUpdate or ExecuteDelete.
 */
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Obtanix.Data;

namespace Belrivo.DAL
{
    /// <summary>
    /// The Belrivo database. Each entity's insert, update and delete goes through ExtDataContext,
    /// so that EntityEvent&lt;T&gt; is raised around it. Created through DbHelper.GetNewDB().
    /// </summary>
    public partial class BelrivoDataContext : ExtDataContext
    {
        /// <summary>
        /// Static and shared by every context, so the mapping model read from the Table, Column and
        /// Association attributes is built once rather than for each new context.
        /// </summary>
        private static readonly MappingSource mappingSource = new AttributeMappingSource();

        /// <summary>
        /// DbHelper.GetNewDB passes a connection whose string is set but which is not opened.
        /// DataContext opens a closed connection itself around each query or SubmitChanges and
        /// closes it again afterwards.
        /// </summary>
        public BelrivoDataContext(IDbConnection connection) : base(connection, mappingSource) { }

        /// <summary>
        /// Queries and InsertOnSubmit or DeleteOnSubmit for clients start here. GetTable returns
        /// the same Table instance each time within one context, so reading the property again is
        /// cheap.
        /// </summary>
        public Table<Client> Client
        {
            get { return this.GetTable<Client>(); }
        }

        /// <summary>
        /// Found by its name. Without it, SubmitChanges would insert Client rows with LINQ to SQL's
        /// own SQL, and the base class's ExecuteInsert would not be called for them.
        /// </summary>
        private void InsertClient(Client instance) { this.ExecuteInsert(instance); }

        /// <summary>
        /// Runs only for clients that the change tracker found changed. It learns that from the
        /// PropertyChanging events the entity setters raise.
        /// </summary>
        private void UpdateClient(Client instance) { this.ExecuteUpdate(instance); }

        private void DeleteClient(Client instance) { this.ExecuteDelete(instance); }

        public Table<ClientProduct> ClientProduct
        {
            get { return this.GetTable<ClientProduct>(); }
        }

        /// <summary>
        /// The hooks run one object at a time during SubmitChanges. When no transaction is set,
        /// SubmitChanges opens one, so a failing hook rolls back the rows already written in that
        /// call.
        /// </summary>
        private void InsertClientProduct(ClientProduct instance) { this.ExecuteInsert(instance); }

        private void UpdateClientProduct(ClientProduct instance) { this.ExecuteUpdate(instance); }

        private void DeleteClientProduct(ClientProduct instance) { this.ExecuteDelete(instance); }

        public Table<ClientTransfer> ClientTransfer
        {
            get { return this.GetTable<ClientTransfer>(); }
        }

        private void InsertClientTransfer(ClientTransfer instance) { this.ExecuteInsert(instance); }

        private void UpdateClientTransfer(ClientTransfer instance) { this.ExecuteUpdate(instance); }

        /// <summary>
        /// Runs for each transfer passed to DeleteOnSubmit. LINQ to SQL does not delete dependent
        /// rows, such as the transfer's items, on its own.
        /// </summary>
        private void DeleteClientTransfer(ClientTransfer instance) { this.ExecuteDelete(instance); }

        public Table<ClientTransferItem> ClientTransferItem
        {
            get { return this.GetTable<ClientTransferItem>(); }
        }

        private void InsertClientTransferItem(ClientTransferItem instance) { this.ExecuteInsert(instance); }

        private void UpdateClientTransferItem(ClientTransferItem instance) { this.ExecuteUpdate(instance); }

        private void DeleteClientTransferItem(ClientTransferItem instance) { this.ExecuteDelete(instance); }

        public Table<ClientTransferRelation> ClientTransferRelation
        {
            get { return this.GetTable<ClientTransferRelation>(); }
        }

        private void InsertClientTransferRelation(ClientTransferRelation instance) { this.ExecuteInsert(instance); }

        private void UpdateClientTransferRelation(ClientTransferRelation instance) { this.ExecuteUpdate(instance); }

        private void DeleteClientTransferRelation(ClientTransferRelation instance) { this.ExecuteDelete(instance); }

        public Table<PackingSlip> PackingSlip
        {
            get { return this.GetTable<PackingSlip>(); }
        }

        private void InsertPackingSlip(PackingSlip instance) { this.ExecuteInsert(instance); }

        private void UpdatePackingSlip(PackingSlip instance) { this.ExecuteUpdate(instance); }

        private void DeletePackingSlip(PackingSlip instance) { this.ExecuteDelete(instance); }

        public Table<Product> Product
        {
            get { return this.GetTable<Product>(); }
        }

        private void InsertProduct(Product instance) { this.ExecuteInsert(instance); }

        private void UpdateProduct(Product instance) { this.ExecuteUpdate(instance); }

        private void DeleteProduct(Product instance) { this.ExecuteDelete(instance); }

        public Table<ProductBatch> ProductBatch
        {
            get { return this.GetTable<ProductBatch>(); }
        }

        private void InsertProductBatch(ProductBatch instance) { this.ExecuteInsert(instance); }

        private void UpdateProductBatch(ProductBatch instance) { this.ExecuteUpdate(instance); }

        private void DeleteProductBatch(ProductBatch instance) { this.ExecuteDelete(instance); }

        public Table<ShippingParcel> ShippingParcel
        {
            get { return this.GetTable<ShippingParcel>(); }
        }

        private void InsertShippingParcel(ShippingParcel instance) { this.ExecuteInsert(instance); }

        private void UpdateShippingParcel(ShippingParcel instance) { this.ExecuteUpdate(instance); }

        private void DeleteShippingParcel(ShippingParcel instance) { this.ExecuteDelete(instance); }

        public Table<Supplier> Supplier
        {
            get { return this.GetTable<Supplier>(); }
        }

        private void InsertSupplier(Supplier instance) { this.ExecuteInsert(instance); }

        private void UpdateSupplier(Supplier instance) { this.ExecuteUpdate(instance); }

        private void DeleteSupplier(Supplier instance) { this.ExecuteDelete(instance); }

        public Table<Template> Template
        {
            get { return this.GetTable<Template>(); }
        }

        private void InsertTemplate(Template instance) { this.ExecuteInsert(instance); }

        private void UpdateTemplate(Template instance) { this.ExecuteUpdate(instance); }

        private void DeleteTemplate(Template instance) { this.ExecuteDelete(instance); }

    }
}
