/*
 * Exercises the Belrivo repositories, stock and balance figures, entity events, transaction
 * scopes, backup and restore, and Ordering<T> against the database that TestDb.Reset prepares
 * before each test. Most tests seed rows through Seed, whose Transfer helper saves transfers in
 * the controllers' order. They then read back through a fresh context from DbHelper.GetNewDB, so
 * they see stored rows rather than objects one context still tracks. Update checks a repository's
 * Update on a missing row and on a stored one. Sorted makes the expected arrays independent of the
 * order in which the database returns rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using Belrivo.DAL;
using Belrivo.Helpers;
using Obtanix.Data;
using Obtanix.Data.Events;
using Xunit;

namespace Belrivo.Tests
{
    /// <summary>
    /// A table that Ordering&lt;T&gt;'s caller maps itself.
    /// </summary>
    [Table(Name = "OrderedRow")]
    public class OrderedRow
    {
        [Column(IsPrimaryKey = true)] public int ID { get; set; }
        [Column] public int? ParentID { get; set; }
        [Column] public int Ordering { get; set; }
    }

    /// <summary>
    /// The data layer's jobs on a database built from the shipped schema through the SQL Server
    /// stand-in, reached as the controllers reach it: DbHelper.GetNewDB() and new XRepository(db).
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each [Fact], so the reset runs before every test.
        /// </summary>
        public DataLayerTests() { TestDb.Reset(); }

        /// <summary>
        /// Test dates differ only in the day and all fall at 15:00, so the day numbers in the
        /// comments give the date order.
        /// </summary>
        private static DateTime Day(int day) { return new DateTime(2024, 3, day, 15, 0, 0); }

        // The key of each row that q finds, sorted.
        private static TKey[] Sorted<T, TKey>(IQueryable<T> q, Expression<Func<T, TKey>> key) { return q.Select(key).ToArray().OrderBy(c => c).ToArray(); }

        /// <summary>
        /// The IDs Seed hands back: clients A and B, the Salmon product and its batch, the
        /// transfers LI-A and LO-A, and the items A1 (A's 10 Salmon in) and O1 (LO-A's 3 × 2 out).
        /// </summary>
        private sealed class Seeded { public Guid A, B, Salmon, SalmonBatch, LoadInA, LoadOutA, A1, O1; }

        /// <summary>
        /// Clients A and B; products Salmon, Trout and Cod, one batch each; A loads in 10 Salmon
        /// (day 2), B 5 Salmon and 2 Trout (day 3), A 7 Cod on a draft (day 4); A loads out 3 × 2
        /// Salmon (day 5, completed as LoadOutController.Details completes it) and 1 on a draft (day 6).
        /// </summary>
        private static Seeded Seed()
        {
            // Declared outside the first context so the second can reload the load-out by
            // s.LoadOutA and the method can return it.
            Seeded s;
            using (var db = DbHelper.GetNewDB())
            {
                var a = new Client { Name = "Acme" };
                var b = new Client { Name = "Bolt" };
                var clients = new ClientRepository(db);
                clients.AddRange(new[] { a, b });
                var products = new[] { "Salmon", "Trout", "Cod" }.Select(t => new Product { Title = t, AvailableUnit = "1" }).ToArray();
                new ProductRepository(db).AddRange(products);
                // Batch i belongs to product i and is dated Day(1 + i): SB-1 on day 1, TB-1 on day
                // 2, CB-1 on day 3.
                var bs = new[] { "SB-1", "TB-1", "CB-1" }.Select((n, i) => new ProductBatch { Product = products[i], Number = n, Date = Day(1 + i) }).ToArray();
                new ProductBatchRepository(db).AddRange(bs);
                // One Save stores the clients, products and batches queued on the shared context;
                // it comes before the Transfer calls, which refer to these rows by ID.
                clients.Save();
                // a1 is the load-in item that both of A's load-outs below name as their main item.
                var a1 = Transfer(db, a.ID, "LI-A", 2, false, bs[0], 10);
                Transfer(db, b.ID, "LI-B", 3, false, bs[0], 5);
                Transfer(db, b.ID, "LI-T", 3, false, bs[1], 2);
                Transfer(db, a.ID, "LI-D", 4, true, bs[2], 7);
                // Quantity 3 at unit 2 takes 6 Salmon from a1's 10; the load-out is saved as a
                // draft here and completed in the second context.
                var o1 = Transfer(db, a.ID, "LO-A", 5, true, bs[0], 3, a1, 2);
                // Unit stays at its default of 1, and this load-out stays a draft.
                Transfer(db, a.ID, "LO-D", 6, true, bs[0], 1, a1);
                s = new Seeded { A = a.ID, B = b.ID, Salmon = products[0].ID, SalmonBatch = bs[0].ID, LoadInA = a1.TransferId, LoadOutA = o1.TransferId, A1 = a1.ID, O1 = o1.ID };
            }
            // Completing in a fresh context: IsDraft is cleared and saved first, and only then is
            // each main item's remaining stock refreshed and saved, so the refresh runs with the
            // load-out already stored as completed.
            using (var db = DbHelper.GetNewDB())
            {
                var transfers = new ClientTransferRepository(db);
                // The flag must match the transfer's kind; the transfer test expects null when a
                // load-in is asked for with true.
                var loadOut = transfers.Get(s.LoadOutA, true);
                loadOut.IsDraft = false;
                transfers.Save();
                // Each load-out item's MainTransferItem is the load-in item a1, so this recomputes
                // the Salmon A has left on LI-A.
                foreach (var item in loadOut.ClientTransferItems) item.MainTransferItem.RefreshRemainingStock();
                transfers.Save();
            }
            return s;
        }

        // As LoadInController.Edit and LoadOutController.Edit save a new transfer: the transfer (a
        // load-out related to the load-in it draws on), then its item, then a load-in item's stock.
        private static ClientTransferItem Transfer(BelrivoDataContext db, Guid clientId, string code, int day, bool draft, ProductBatch batch, int quantity, ClientTransferItem main = null, int unit = 1)
        {
            var transfers = new ClientTransferRepository(db);
            // A transfer counts as a load-out exactly when a main item is given.
            var transfer = new ClientTransfer { ClientId = clientId, Code = code, Date = Day(day), IsDraft = draft, IsLoadOut = main != null };
            // The relation row names the load-in transfer by TransferId; its other side is this
            // load-out, which the delete test reads back as RelTransferId.
            if (main != null) transfer.ClientTransferRelations1.Add(new ClientTransferRelation { TransferId = main.TransferId });
            transfers.Add(transfer);
            transfers.Save();
            var item = new ClientTransferItem { MainTransferItem = main, BatchId = batch.ID, Quantity = quantity, Unit = unit };
            transfer.ClientTransferItems.Add(item);
            transfers.Save();
            // Only load-in items get their remaining stock computed; a load-out item keeps its
            // default, which the batch test expects to count as 0.
            if (main == null) item.RefreshRemainingStock();
            transfers.Save();
            return item;
        }

        // As the Edit actions update: a copy of no stored row is refused; a posted copy of a stored
        // row updates it, and a new context finds the row that stored describes.
        private static void Update<T>(Func<BelrivoDataContext, RepositoryBase<T>> repository, T copy, T missing, Expression<Func<T, bool>> stored) where T : class
        {
            // In one context, Update must throw ArgumentException for a copy whose ID has no
            // stored row, then apply the detached copy of a stored row and save it.
            using (var db = DbHelper.GetNewDB())
            {
                var r = repository(db);
                Assert.Throws<ArgumentException>(() => r.Update(missing));
                r.Update(copy);
                r.Save();
            }
            // A second context has no tracked objects from the first, so only the saved row can
            // satisfy stored.
            using (var db = DbHelper.GetNewDB()) Assert.NotNull(repository(db).Get(stored));
        }

        [Fact]
        public void StockOnStoredDataCountsCompletedTransfersOnly()
        {
            var s = Seed();
            using (var db = DbHelper.GetNewDB())
            {
                var items = new ClientTransferItemRepository(db);
                // 10 loaded in, 3 × 2 out on the completed load-out; the draft's 1 is not counted.
                Assert.Equal(4, items.Get(s.A1).RemainingStock);
                // Stock: A's 4 and B's 5 of Salmon; Trout 2; Cod only on a draft.
                var batches = new ProductBatchRepository(db);
                Assert.Equal(9, batches.Get(s.SalmonBatch).Stock);
                // Descending by stock gives Salmon 9, Trout 2, Cod 0, since Cod's only load-in is
                // a draft.
                Assert.Equal(new[] { "SB-1", "TB-1", "CB-1" }, batches.GetAll().OrderByDescending(ProductBatch.GetStockExpression).Select(d => d.Number).ToArray());
                var products = new ProductRepository(db);
                Assert.Equal(9, products.Get(s.Salmon).Stock);
                // Ascending, the same figures give Cod 0, Trout 2, Salmon 9.
                Assert.Equal(new[] { "Cod", "Trout", "Salmon" }, products.GetAll().OrderBy(Product.GetStockExpression).Select(d => d.Title).ToArray());
                // A has 4 Salmon left; its Cod is only on a draft and does not count as remaining.
                Assert.Equal(new[] { "Salmon" }, Sorted(products.Find(clientId: s.A, hasRemaining: true), d => d.Title));
                // Over all clients, Salmon (9) and Trout (2) have stock left.
                Assert.Equal(new[] { "Salmon", "Trout" }, Sorted(products.Find(hasRemaining: true), d => d.Title));
                // With hasRemaining false, these are A's products with nothing left: Cod, which is
                // on a draft only, and Trout, which A never loaded in at all.
                Assert.Equal(new[] { "Cod", "Trout" }, Sorted(products.Find(clientId: s.A, hasRemaining: false), d => d.Title));
                // Over all clients, only Cod has nothing completed.
                Assert.Equal(new[] { "Cod" }, Sorted(products.Find(hasRemaining: false), d => d.Title));
                // With only the client given, the result is every product A has items of, drafts
                // included: Cod and Salmon.
                Assert.Equal(new[] { "Cod", "Salmon" }, Sorted(products.Find(clientId: s.A), d => d.Title));
                // Running balances in date order: A's Salmon +10 −6; every client's +10 +5 −6.
                var o1 = items.Get(s.O1);
                // O1 is dated day 5; LO-D, a draft dated day 6, is in neither figure.
                Assert.Equal(4, o1.Balance);
                Assert.Equal(9, o1.GlobalBalance);
            }
        }

        [Fact]
        public void TransferAndItemRepositoriesFindGetUpdateAndDeleteWithRelations()
        {
            var s = Seed();
            using (var db = DbHelper.GetNewDB())
            {
                var transfers = new ClientTransferRepository(db);
                var ps = new[] { new PackingSlip { Reference = "PS-1", Date = Day(7) }, new PackingSlip { Reference = "PS-2", Date = Day(7) } };
                new PackingSlipRepository(db).AddRange(ps);
                // The slips are queued on the same context, so this Save stores them too, before
                // ps[0].ID and ps[1].ID are used.
                transfers.Save();
                transfers.Get("LI-A").PackingSlipId = ps[0].ID;
                var liB = transfers.Get("LI-B");
                liB.PackingSlipId = ps[1].ID;
                // LI-B now comes from the load-out LO-A; the toClientId search below is expected
                // to find LO-A through this link.
                liB.TransferFromId = s.LoadOutA;
                transfers.Save();

                Assert.Equal("LI-A", transfers.Get(s.LoadInA, false).Code);
                // The flag must match IsLoadOut: LI-A is a load-in, so asking for a load-out gives
                // null.
                Assert.Null(transfers.Get(s.LoadInA, true));
                // Transfers whose IDs are listed are skipped, so with LI-A's own ID excluded, no
                // other transfer carries the code.
                Assert.Null(transfers.Get("LI-A", new[] { s.LoadInA }));
                Assert.Equal(new[] { "LO-A", "LO-D" }, Sorted(transfers.Find(isLoadOut: true), d => d.Code));
                Assert.Equal(new[] { "LI-D", "LO-D" }, Sorted(transfers.Find(isDraft: true), d => d.Code));
                // Only the load-outs have nothing remaining, since their items hold 0.
                Assert.Equal(new[] { "LO-A", "LO-D" }, Sorted(transfers.Find(hasRemaining: false), d => d.Code));
                // These are the load-ins with stock left, minus the excluded LI-A; LI-D counts
                // though it is a draft.
                Assert.Equal(new[] { "LI-B", "LI-D", "LI-T" }, Sorted(transfers.Find(hasRemaining: true, excludeIds: new[] { s.LoadInA }), d => d.Code));
                Assert.Equal(new[] { "LI-A" }, Sorted(transfers.Find(packingSlipId: ps[0].ID), d => d.Code));
                // isPacked false together with a slip gives the unpacked transfers plus those on
                // that slip: all but LI-B, which is on PS-2.
                Assert.Equal(new[] { "LI-A", "LI-D", "LI-T", "LO-A", "LO-D" }, Sorted(transfers.Find(isPacked: false, packingSlipId: ps[0].ID), d => d.Code));
                // Packed means on any slip: LI-A and LI-B.
                Assert.Equal(new[] { "LI-A", "LI-B" }, Sorted(transfers.Find(isPacked: true), d => d.Code));
                // The batch number matches regardless of case: tb-1 finds LI-T through TB-1.
                Assert.Equal(new[] { "LI-T" }, Sorted(transfers.Find(batchCode: "tb-1"), d => d.Code));
                Assert.Equal(new[] { "LO-A" }, Sorted(transfers.Find(toClientId: s.B), d => d.Code));

                var items = new ClientTransferItemRepository(db);
                // The items that are not main items are the load-out items: LO-D's 1 and LO-A's 3.
                Assert.Equal(new[] { 1, 3 }, Sorted(items.Find(isMainItem: false), d => d.Quantity));
                // The Salmon load-in items with stock left are A's 10 and B's 5.
                Assert.Equal(new[] { 5, 10 }, Sorted(items.Find(productId: s.Salmon, isMainItem: true, hasRemaining: true), d => d.Quantity));
                Assert.Equal(new[] { 1, 3 }, Sorted(items.Find(hasRemaining: false), d => d.Quantity));
                // A's only completed load-in item is LI-A's 10; LI-D's 7 is on a draft.
                Assert.Equal(new[] { 10 }, Sorted(items.Find(clientId: s.A, isLoadOut: false, isDraft: false), d => d.Quantity));
                // The keyword is matched against the transfer's code.
                Assert.Equal(new[] { 1 }, Sorted(items.Find(keyword: "LO-D"), d => d.Quantity));

                transfers.Delete(transfers.Get("LO-D"));
                // The draft load-in item is LI-D's 7; both deletions are queued and then stored by
                // one Save.
                items.DeleteRange(items.Find(isDraft: true, isLoadOut: false));
                transfers.Save();
                // LO-D's item and relation row went with it; LO-A's relation stays.
                Assert.Equal(new[] { 2, 3, 5, 10 }, Sorted(items.Find(), d => d.Quantity));
                // RelTransferId holds the load-out side of each relation, so LO-A's row is the
                // only one left.
                Assert.Equal(new[] { s.LoadOutA }, db.ClientTransferRelation.Select(d => d.RelTransferId).ToArray());
            }
            // LI-A is renamed LI-A2 through a detached copy that keeps its client and date.
            Update(db => new ClientTransferRepository(db), new ClientTransfer { ID = s.LoadInA, ClientId = s.A, Code = "LI-A2", Date = Day(2) }, new ClientTransfer { ID = Guid.NewGuid() }, d => d.Code == "LI-A2");
            // O1 is posted again with quantity 2, and every key it carries is one that Seed
            // stored.
            Update(db => new ClientTransferItemRepository(db), new ClientTransferItem { ID = s.O1, TransferId = s.LoadOutA, BatchId = s.SalmonBatch, RelatedTransferItemId = s.A1, Quantity = 2, Unit = 2 }, new ClientTransferItem { ID = Guid.NewGuid() }, d => d.Quantity == 2);
        }

        [Fact]
        public void ProductBatchAndClientProductRepositoriesFindGetUpdateAndDelete()
        {
            var s = Seed();
            Guid id;
            using (var db = DbHelper.GetNewDB())
            {
                // As ClientProductController.Edit adds one: opening 2 on day 1, then what A's
                // completed Salmon load-ins have left (4, day 2).
                var clientProducts = new ClientProductRepository(db);
                var cp = new ClientProduct { ClientId = s.A, ProductId = s.Salmon, OpeningStock = 2, OpeningDate = Day(1), ClosingDate = Day(1) };
                clientProducts.Add(cp);
                clientProducts.Save();
                // The closing stock is refreshed only after the client product is stored, then
                // saved again.
                cp.RefreshClosingStock();
                clientProducts.Save();
                // 6 is the opening 2 plus the 4 left on LI-A; the keyword salm matches the product
                // title regardless of case.
                Assert.Equal(new { ClosingStock = 6, ClosingDate = (DateTime?)Day(2) }, clientProducts.Find("salm", s.Salmon, s.A).Select(d => new { d.ClosingStock, d.ClosingDate }).Single());
                // B has no client product for Salmon.
                Assert.Empty(clientProducts.Find(productId: s.Salmon, clientId: s.B));
                id = clientProducts.Get(s.A, s.Salmon).ID;
                var batches = new ProductBatchRepository(db);
                // A batch is found by its number within a product.
                Assert.Equal(s.SalmonBatch, batches.Get("SB-1", s.Salmon).ID);
                // With SB-1's own ID excluded, no other Salmon batch has that number.
                Assert.Null(batches.Get("SB-1", s.Salmon, new[] { s.SalmonBatch }));
                // The keyword matches the product's title, since salmon appears nowhere in the
                // batch number SB-1.
                Assert.Equal(new[] { "SB-1" }, Sorted(batches.Find(keyword: "salmon", productId: s.Salmon), d => d.Number));
                // Drafts count here: A's Cod (7, on a draft) and Salmon (4); load-out items hold 0.
                Assert.Equal(new[] { "CB-1", "SB-1" }, Sorted(batches.Find(clientId: s.A, hasRemaining: true), d => d.Number));
                // Only SB-1 has items holding nothing: its two load-out items.
                Assert.Equal(new[] { "SB-1" }, Sorted(batches.Find(hasRemaining: false), d => d.Number));
                // TB-1 is the batch dated day 2; SB-1 is day 1 and also excluded, and CB-1 is day
                // 3.
                Assert.Equal(new[] { "TB-1" }, Sorted(batches.Find(sDate: Day(2), eDate: Day(2), excludeIds: new[] { s.SalmonBatch }), d => d.Number));
            }
            Update(db => new ProductRepository(db), new Product { ID = s.Salmon, Title = "Wild salmon", AvailableUnit = "2" }, new Product { ID = Guid.NewGuid() }, d => d.Title == "Wild salmon");
            // SB-1 becomes SB-2, the number the last assertion expects.
            Update(db => new ProductBatchRepository(db), new ProductBatch { ID = s.SalmonBatch, ProductId = s.Salmon, Number = "SB-2", Date = Day(1) }, new ProductBatch { ID = Guid.NewGuid() }, d => d.Number == "SB-2");
            Update(db => new ClientProductRepository(db), new ClientProduct { ID = id, ClientId = s.A, ProductId = s.Salmon, OpeningStock = 3, OpeningDate = Day(1) }, new ClientProduct { ID = Guid.NewGuid() }, d => d.OpeningStock == 3);
            using (var db = DbHelper.GetNewDB())
            {
                var clientProducts = new ClientProductRepository(db);
                // Find with a predicate selects the one client product by its ID.
                clientProducts.DeleteRange(clientProducts.Find(d => d.ID == id));
                // A product goes with its batches and their items.
                var products = new ProductRepository(db);
                products.DeleteRange(products.Find("trout"));
                // One Save stores both deletions.
                products.Save();
                Assert.Empty(clientProducts.Find());
                // What is left: Cod's CB-1 and Salmon's batch, renamed SB-2.
                Assert.Equal(new[] { "CB-1", "SB-2" }, Sorted(new ProductBatchRepository(db).Find(), d => d.Number));
            }
        }

        [Fact]
        public void ClientRepositoryFindsPagesUpdatesAndDeletes()
        {
            using (var db = DbHelper.GetNewDB())
            {
                var clients = new ClientRepository(db);
                // Five clients with phones 010-1 to 010-5, plus Zed, who has an email instead.
                clients.AddRange(Enumerable.Range(1, 5).Select(i => new Client { Name = "Client " + i, Phone = "010-" + i }));
                clients.Add(new Client { Name = "Zed", Email = "zed@example.test" });
                clients.Save();
                // The keyword matches the email regardless of case.
                Assert.Equal(new[] { "Zed" }, Sorted(clients.Find("EXAMPLE"), d => d.Name));
                // As ClientDataList pages: one page of the ordered query, in SQL, and the count of all.
                int total = 0;
                var log = new StringWriter();
                // The context writes the SQL it sends to Log, so the query text can be checked.
                db.Log = log;
                // Both arguments are 2. In name order (Client 1 to Client 5, then Zed), the
                // expected page is the third and fourth rows, and total receives the count of all
                // rows.
                var page = clients.Find().OrderBy(d => d.Name).GetPartialData(2, 2, ref total);
                Assert.Equal(new[] { "Client 3", "Client 4" }, page.Select(d => d.Name).ToArray());
                Assert.Equal(6, total);
                Assert.Contains("ROW_NUMBER", log.ToString());
                // 010-1 matches only Client 1's phone, and zed matches only Zed's name.
                var ids = new[] { clients.Find("010-1").Single().ID, clients.Find("zed").Single().ID };
                // Contains over a local array selects both clients for one delete.
                clients.DeleteRange(clients.Find(d => ids.Contains(d.ID)));
                clients.Save();
                Assert.Equal(new[] { "Client 2", "Client 3", "Client 4", "Client 5" }, Sorted(clients.Find(), d => d.Name));
                // Update opens its own contexts; the outer one only supplies Client 2's ID.
                Update(d => new ClientRepository(d), new Client { ID = clients.Find("010-2").Single().ID, Name = "Anna" }, new Client { ID = Guid.NewGuid() }, d => d.Name == "Anna");
            }
        }

        [Fact]
        public void PackingSlipRepositoryFindsByDraftDatesAndKeywordOverFiveColumns()
        {
            using (var db = DbHelper.GetNewDB())
            {
                var slips = new PackingSlipRepository(db);
                slips.AddRange(new[]
                {
                    new PackingSlip { Reference = "R-1", Date = Day(1), FromLocation = "Harbour", ToRMP = "T-88" },
                    new PackingSlip { Reference = "R-2", Date = Day(2), FromRMP = "F-77", Completed = Day(3) },
                    new PackingSlip { Reference = "R-3", Date = Day(3), ToLocation = "Depot", Completed = Day(4) },
                });
                slips.Save();
                var id = slips.Get("R-2").ID;
                Assert.Null(slips.Get("R-2", new[] { id }));
                // Each entry pairs a keyword with the reference it should find; the five entries
                // cover Reference, FromLocation, FromRMP, ToLocation and ToRMP, in either letter
                // case.
                foreach (var hit in new[] { "r-2 R-2", "harb R-1", "F-77 R-2", "depot R-3", "t-88 R-1" })
                    Assert.Equal(new[] { hit.Split(' ')[1] }, Sorted(slips.Find(keyword: hit.Split(' ')[0]), d => d.Reference));
                // A draft is a slip with no Completed date, which here is only R-1.
                Assert.Equal(new[] { "R-1" }, Sorted(slips.Find(isDraft: true), d => d.Reference));
                // Among the completed slips, only R-2 is dated day 2.
                Assert.Equal(new[] { "R-2" }, Sorted(slips.Find(isDraft: false, sDate: Day(2), eDate: Day(2)), d => d.Reference));
                slips.Delete(slips.Get("R-3"));
                slips.Save();
                Assert.Equal(new[] { "R-1", "R-2" }, Sorted(slips.Find(), d => d.Reference));
                Update(d => new PackingSlipRepository(d), new PackingSlip { ID = id, Reference = "R-2b", Date = Day(2) }, new PackingSlip { ID = Guid.NewGuid() }, d => d.Reference == "R-2b");
            }
        }

        [Fact]
        public void ShippingParcelRepositoryFindsByBarcodeKeywordStateAndDay()
        {
            using (var db = DbHelper.GetNewDB())
            {
                var parcels = new ShippingParcelRepository(db);
                parcels.AddRange(new[]
                {
                    new ShippingParcel { Barcode = "P-1", Created = Day(1) },
                    new ShippingParcel { Barcode = "P-2", Comment = "Fragile", Created = Day(2), Shipped = Day(3) },
                    new ShippingParcel { Barcode = "P-3", Created = Day(2), IsDeleted = true },
                });
                // As ShippingParcelsController saves: the ExtRepositoryBase.Save extension on the context.
                db.Save();
                // Comment matches fragile regardless of case, and only P-2 is shipped, on day 3.
                Assert.Equal(new[] { "P-2" }, Sorted(parcels.Find(keyword: "fragile", isShipped: true, shippedDate: Day(3)), d => d.Barcode));
                // isDeleted false hides P-3.
                Assert.Equal(new[] { "P-1", "P-2" }, Sorted(parcels.Find(isDeleted: false), d => d.Barcode));
                // The created-day filter alone does not hide deleted parcels: P-3 is found along
                // with P-2.
                Assert.Equal(new[] { "P-2", "P-3" }, Sorted(parcels.Find(createdDate: Day(2)), d => d.Barcode));
                var id = parcels.Find(barcode: "P-2").Single().ID;
                // The copy sets no Shipped value, and the stored row is expected to have a null
                // ShippedUtc once the copy is applied.
                Update(d => new ShippingParcelRepository(d), new ShippingParcel { ID = id, Barcode = "P-2b", Created = Day(2) }, new ShippingParcel { ID = Guid.NewGuid() }, d => d.Barcode == "P-2b" && d.ShippedUtc == null);
            }
        }

        [Fact]
        public void SupplierAndTemplateRepositoriesLookUpByRmpAndType()
        {
            using (var db = DbHelper.GetNewDB())
            {
                var suppliers = new SupplierRepository(db);
                suppliers.AddRange(new[] { new Supplier { Name = "North", RMPNumber = "RMP-1" }, new Supplier { Name = "South", RMPNumber = "RMP-2" } });
                var templates = new TemplateRepository(db);
                templates.Add(new Template { Type = "LoadInPrintHeader", Content = "<h1/>" });
                suppliers.Save();
                var north = suppliers.Get("RMP-1").ID;
                // Excluding North's own ID leaves no supplier with RMP-1.
                Assert.Null(suppliers.Get("RMP-1", new[] { north }));
                // The exclusion does not touch other numbers: RMP-2 still finds South.
                Assert.Equal("South", suppliers.Get("RMP-2", new[] { north }).Name);
                // Every keyword must match: North has rmp-, o and 1, while South lacks 1; the
                // random ID excludes nothing.
                Assert.Equal(new[] { "North" }, Sorted(suppliers.Find("rmp-", "o", "1", new[] { Guid.NewGuid() }), d => d.Name));
                // No load-out header is stored, and the lookup is expected to give an object with
                // an empty ID rather than null.
                Assert.Equal(Guid.Empty, templates.GetLoadOutPrintHeader().ID);
                // The type must match in full: LoadIn does not find LoadInPrintHeader.
                Assert.Empty(templates.Find(type: "LoadIn"));
                Update(d => new SupplierRepository(d), new Supplier { ID = north, Name = "Nord", RMPNumber = "RMP-1" }, new Supplier { ID = Guid.NewGuid() }, d => d.Name == "Nord");
                // The stored template's ID comes from GetLoadInPrintHeader.
                Update(d => new TemplateRepository(d), new Template { ID = templates.GetLoadInPrintHeader().ID, Type = "LoadInPrintHeader", Content = "<h2/>" }, new Template { ID = Guid.NewGuid() }, d => d.Content == "<h2/>");
            }
        }

        [Fact]
        public void EntityEventsAreRaisedAroundSubmitsAndRepositoryDeletedBeforeTheDelete()
        {
            var seen = new List<string>();
            // Each event is recorded as its type, with new appended while the entity's ID is still
            // Guid.Empty.
            EventHandler<EventArgs<Supplier>> record = (sender, e) => seen.Add(e.Type + (e.Entity.ID == Guid.Empty ? " new" : ""));
            // The events are static, so the handlers are removed again after the context to keep
            // them out of other tests.
            EntityEvent<Supplier>.Adding += record; EntityEvent<Supplier>.Added += record; EntityEvent<Supplier>.Changing += record;
            EntityEvent<Supplier>.Changed += record; EntityEvent<Supplier>.Deleting += record; EntityEvent<Supplier>.Deleted += record;
            using (var db = DbHelper.GetNewDB())
            {
                var suppliers = new SupplierRepository(db);
                var supplier = new Supplier { Name = "North", RMPNumber = "RMP-1" };
                suppliers.Add(supplier);
                suppliers.Save();
                supplier.Name = "Nord";
                suppliers.Save();
                // The repository's own Deleted event records how many deletes the context has
                // queued at that moment.
                suppliers.Deleted += (sender, e) => seen.Add("repository Deleted " + e.Record.Name + ", queued " + db.GetChangeSet().Deletes.Count);
                suppliers.Delete(supplier);
                suppliers.Save();
                Assert.Empty(suppliers.Find());
            }
            EntityEvent<Supplier>.Adding -= record; EntityEvent<Supplier>.Added -= record; EntityEvent<Supplier>.Changing -= record;
            EntityEvent<Supplier>.Changed -= record; EntityEvent<Supplier>.Deleting -= record; EntityEvent<Supplier>.Deleted -= record;
            // Adding sees the ID still empty; the repository's Deleted runs inside Delete with
            // nothing queued yet, before Save raises Deleting and Deleted.
            Assert.Equal(new[] { "Adding new", "Added", "Changing", "Changed", "repository Deleted Nord, queued 0", "Deleting", "Deleted" }, seen);
        }

        [Fact]
        public void SavesInATransactionScopeCommitTogetherOrNotAtAll()
        {
            // The same steps run once without completing the scope and once with it.
            foreach (var complete in new[] { false, true })
            {
                // As LoadInController.Edit: the context is used before the scope, then saved twice in it.
                using (var db = DbHelper.GetNewDB())
                {
                    var clients = new ClientRepository(db);
                    Assert.Empty(clients.Find());
                    // The scope is created after the context has already queried, and both Saves
                    // inside it are expected to join its transaction.
                    using (var scope = new TransactionScope())
                    {
                        clients.Add(new Client { Name = "Acme" });
                        clients.Save();
                        var products = new ProductRepository(db);
                        products.Add(new Product { Title = "Salmon", AvailableUnit = "1" });
                        products.Save();
                        // Without Complete, disposing the scope rolls both Saves back.
                        if (complete) scope.Complete();
                    }
                }
                // A fresh context finds clients and products present only when the scope was
                // completed.
                using (var db = DbHelper.GetNewDB()) Assert.Equal(new[] { complete, complete }, new[] { db.Client.Any(), db.Product.Any() });
            }
        }

        [Fact]
        public void RestoreBringsBackTheDataOfTheBackup()
        {
            // A unique file in the temp folder, deleted at the end.
            var path = Path.Combine(Path.GetTempPath(), "belrivo-" + Guid.NewGuid().ToString("N") + ".bak");
            using (var db = DbHelper.GetNewDB())
            {
                var clients = new ClientRepository(db);
                clients.Add(new Client { Name = "Before" });
                clients.Save();
                // The backup holds only Before; the deletion and After come later.
                db.Backup(path);
                clients.Delete(clients.Find("Before").Single());
                clients.Add(new Client { Name = "After" });
                clients.Save();
            }
            using (var db = DbHelper.GetNewDB())
            {
                db.Restore(path);
                // The context goes on with its own database: Restore leaves the connection closed again.
                Assert.Equal(System.Data.ConnectionState.Closed, db.Connection.State);
                Assert.Equal(new[] { "Before" }, Sorted(db.Client, d => d.Name));
            }
            // A further context sees the restored data as well.
            using (var db = DbHelper.GetNewDB()) Assert.Equal(new[] { "Before" }, Sorted(db.Client, d => d.Name));
            File.Delete(path);
        }

        [Fact]
        public void OrderingMovesWithinItsParentAndNumbersNewRows()
        {
            using (var db = DbHelper.GetNewDB())
            {
                db.ExecuteCommand("CREATE TABLE OrderedRow (ID INT NOT NULL PRIMARY KEY, ParentID INT NULL, Ordering INT NOT NULL)");
                // Parent 1 has orderings 2, 5 and 9; the rows without a parent have 4 and 7.
                db.ExecuteCommand("INSERT INTO OrderedRow (ID, ParentID, Ordering) VALUES (1, 1, 2), (2, 1, 5), (3, 1, 9), (4, NULL, 4), (5, NULL, 7)");
                var ordering = new Ordering<OrderedRow>(db);
                // The next number is one past the highest in the parent: 9 + 1 = 10.
                Assert.Equal(10, ordering.GetNextOrdering(new { ParentID = 1 }));
                // A null parent picks the rows that have no parent: 7 + 1 = 8.
                Assert.Equal(8, ordering.GetNextOrdering(new { ParentID = (int?)null }));
                // A parent with no rows starts at 1.
                Assert.Equal(1, ordering.GetNextOrdering(new { ParentID = 2 }));
                // Parent 1 is renumbered 1, 2, 3, then row 3 swaps with row 2; row 1 is first already.
                ordering.Move(3, true);
                ordering.Move(1, true);
                // Rows without a parent become 1 and 2, then row 4 moves down.
                ordering.Move(4, false);
                // By ID, rows 1 to 3 hold 1, 3, 2 and rows 4 and 5 hold 2, 1.
                Assert.Equal(new[] { 1, 3, 2, 2, 1 }, db.ExecuteQuery<int>("SELECT Ordering FROM OrderedRow ORDER BY ID").ToArray());
                // A parent field named in another letter case than the property still moves within the parent.
                new Ordering<OrderedRow>(db, "Ordering", "parentId").Move(2, true);
                // Row 2 moves back above row 3, while rows 4 and 5 keep 2 and 1.
                Assert.Equal(new[] { 1, 2, 3, 2, 1 }, db.ExecuteQuery<int>("SELECT Ordering FROM OrderedRow ORDER BY ID").ToArray());
            }
        }
    }
}
