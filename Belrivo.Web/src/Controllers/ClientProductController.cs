/*
 * Serves the list, edit, delete and embedded-block views for client product records, which pair a
 * client with a product and its opening and closing stock. Index stores its query arguments under
 * a prefix, and RedirectToIndex reads them back with the same prefix and keys, so an edit returns
 * to the same filtered list. Saving recalculates closing stock inside one transaction. ListBlock
 * builds per-product stock summaries directly from a client's transfer items rather than from
 * stored client product records.
 */
using Belrivo.DAL;
using Belrivo.Web.Models;
using Obtanix.Data;
using Obtanix.Localization;
using Obtanix.Web.Mvc;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Web.Mvc;

namespace Belrivo.Web.Controllers
{
    public class ClientProductController : BelrivoControllerBase
    {
        private const string _preKey = "ClientProduct_";
        /// <summary>
        /// The inherited list keys plus the two filters this list adds; Union drops duplicates, so
        /// a key that is already inherited appears only once.
        /// </summary>
        private static readonly string[] _listKeys = listKeys.Union(new[] { "productId", "clientId" }).ToArray();

        public ActionResult Index()
        {
            // An expiry of zero makes the page expire immediately, so returning to the list
            // fetches current data instead of a cached copy.
            this.Response.Expires = 0;
            this.CacheArgs(_preKey, _listKeys);
            var model = new ClientProductDataList(null, null, true, true);
            model.FillData(this.ClientProductRepository.Find(model.Keyword, model.ProductId, model.ClientId));
            // When IsRequestPartial is set, only the List view is rendered; otherwise the full
            // Index view is rendered.
            return View(this.IsRequestPartial ? "List" : "Index", model);
        }

        public ActionResult RedirectToIndex()
        {
            // Uses the same prefix and key list that Index passed to CacheArgs, so the redirect
            // carries the arguments Index stored.
            return RedirectToAction("Index", this.GetCacheArgs(_preKey, _listKeys));

        }

        public ActionResult Edit(Guid? id)
        {
            // An unknown or null id yields a blank record dated now, so one form serves both
            // create and edit.
            var model = this.ClientProductRepository.Get(id) ?? new ClientProduct { OpeningDate = DateTime.Now };
            return View(model);
        }

        [HttpPost]
        public ActionResult Edit(ClientProduct model)
        {
            if (this.ModelState.IsValid)
            {
                try
                {
                    using (var ts = new System.Transactions.TransactionScope())
                    {
                        // Records are matched on the client and product pair rather than on the
                        // posted ID, so posting a pair that already exists updates that record
                        // instead of adding a second one.
                        var item = this.ClientProductRepository.Get(model.ClientId, model.ProductId);
                        if (item == null)
                        {
                            // A new record starts with its closing date equal to its opening date.
                            model.ClosingDate = model.OpeningDate;
                            this.ClientProductRepository.Add(model);
                        }
                        else
                        {
                            // Only these four fields are copied from the form onto the stored row;
                            // all other stored values stay unchanged.
                            this.UpdateModel(item, new[] { "ProductId", "ClientId", "OpeningStock", "OpeningDate" });
                            model = item;
                        }
					    // The record is saved before RefreshClosingStock runs and again after it,
					    // so the recomputed closing stock is also written; if anything throws
					    // before Complete, disposing the scope rolls back both saves.
					    this.ClientProductRepository.Save();
					    model.RefreshClosingStock();
					    this.ClientProductRepository.Save();
					    ts.Complete();
                    }
                    return this.RedirectToIndex();
                }
                catch (Exception ex)
                {
                    this.HandleError(ex);
                }
            }
            // This is reached on invalid input or a caught error; if the error came after an
            // existing record was found, the form shows that stored record rather than the posted
            // values.
            return this.View(model);
        }

        [HttpPost]
        public ActionResult Delete(Guid[] id)
        {
            var rs = new JsonResponse();
            if (BelrivoRoles.IsAdministrator())
            {
                if (IsValidValue(ref id))
                {
                    try
                    {
                        this.ClientProductRepository.DeleteRange(this.ClientProductRepository.Find(d=>id.Contains(d.ID)));
                        this.ClientProductRepository.Save();
                    }
                    catch (Exception ex)
                    {
                        rs.message = ex.Message;
                        this.HandleError(ex);
                    }
                }
                else
                    rs.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "client product", OperatorRes.Delete), "<br/>");
            }
            else rs.message = "Permission denied.";
            // Success depends only on whether a message was set, so any error or permission text
            // makes it false.
            rs.success = string.IsNullOrEmpty(rs.message);
            return this.Json(rs, JsonRequestBehavior.AllowGet);
        }

        public void ListBlock(ListBlockArgs args)
        {
            var model = new ClientProductDataList(this.RouteData, null, true, true);
            model.Client = this.ClientRepository.Get(model.ClientId);
            model.Product = this.ProductRepository.Get(model.ProductId);
            if (model.Client != null)
            {
                // Skips load-outs and drafts, flattens the remaining transfers into their items,
                // and groups those items by the product of each item's batch, so each group stands
                // for one product.
                var data = from d in model.Client.ClientTransfers.Where(d=>!d.IsLoadOut && !d.IsDraft)
                    from d1 in d.ClientTransferItems
                    group d1 by d1.ProductBatch.ProductId into g
                    select g;
                // A missing or unrecognised sort key falls back to ascending remaining stock, the
                // same as c_stock_asc.
                switch (model.OrderBy)
                {
                    case "c_stock_asc":
                        data = data.OrderBy(d => d.Sum(e => e.RemainingStock));
                        break;
                    case "c_stock_desc":
                        data = data.OrderByDescending(d => d.Sum(e => e.RemainingStock));
                        break;
                    case "c_date_asc":
                        data = data.OrderBy(d => d.Max(e => e.ClientTransfer.Date));
                        break;
                    case "c_date_desc":
                        data = data.OrderByDescending(d => d.Max(e => e.ClientTransfer.Date));
                        break;
                    case "title_asc":
                        data = data.OrderBy(d => d.First().ProductBatch.Product.Title);
                        break;
                    case "title_desc":
                        data = data.OrderByDescending(d => d.First().ProductBatch.Product.Title);
                        break;
                    case "batches_asc":
                        data = data.OrderBy(d => d.Select(e=>e.ProductBatch.Number).Distinct().Count());
                        break;
                    case "batches_desc":
                        data = data.OrderByDescending(d => d.Select(e => e.ProductBatch.Number).Distinct().Count());
                        break;
                    default:
                        data = data.OrderBy(d => d.Sum(e=>e.RemainingStock));
                        break;
                }

                // ViewBag
                Func<IEnumerable<IGrouping<Guid, ClientTransferItem>>, IEnumerable<ClientProduct>> toClientProducts = source => source.Select(d =>
                    new ClientProduct
                    {
                        Product = this.ProductRepository.Get(d.Key),
                        ClosingStock = d.Sum(e => e.RemainingStock),
                        ClosingDate = d.Max(e => e.ClientTransfer.Date),
                        Batches = d.Where(e => e.ClientTransfer.ClientId == model.ClientId).Select(e => e.ProductBatch.Number).Distinct().Count()
                    });
                // Lazy defers building the full unpaged list until a view reads it. Each group
                // also costs one product lookup. For example, a group whose items hold 3 and 5
                // remaining and share one batch number gives ClosingStock 8 and Batches 1.
                ViewBag.DataSource = new Lazy<IEnumerable<ClientProduct>>(() => toClientProducts(data.ToArray()));

                // ViewModel
                model.Items = toClientProducts(data.GetPartialData(model.FromIndex, model.PageSize, ref model.Total).ToArray());
            }

            // When the client is not found, the grouping is skipped and the block is rendered
            // without assigning Items.
            this.RenderBlock(model, args.Template);
        }
    }
}
