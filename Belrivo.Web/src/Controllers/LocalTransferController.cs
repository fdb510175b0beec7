/*
 * Runs the screens for a local stock transfer between two clients. Each transfer is a load-out
 * ClientTransfer paired with one mirrored load-in ClientTransfer in its TransferTos. While the
 * user edits, the list of products being transferred is not stored in the database: it travels as
 * JSON in a posted field named by ProductListKey, is parked in RouteData, and is turned back into
 * objects by the TransferProducts property. The Edit post then writes that list to the database
 * inside a transaction, rebuilding each load-out item and its mirror, recounting the affected
 * stock, and rolling everything back if any count turns negative.
 */
using Belrivo.DAL;
using Belrivo.Web.Models;
using Obtanix.Common;
using Obtanix.Localization;
using Obtanix.User;
using Obtanix.Web.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Belrivo.Web.Controllers
{
    public class LocalTransferController : BelrivoControllerBase
    {
        const string _preKey = "LocalTransfer_";
        public const string ProductListKey = "CurrentTransferProducts";

        /// <summary>
        /// The base list keys plus the four filter fields. Index caches these values under the
        /// _preKey prefix, and RedirectToIndex reads them back so the list reopens with the same
        /// filters.
        /// </summary>
        private static readonly string[] _listKeys = listKeys.Union(
            new string[] { "clientId", "toClientId", "fromDate", "toDate" }).ToArray()
            ;

        LocalTransferProductList _TransferProducts;
        /// <summary>
        /// Reads the product list once per request from the posted JSON. Assigning to it serializes
        /// the list back into RouteData, so views and later reads see the current JSON.
        /// </summary>
        public LocalTransferProductList TransferProducts
        {
            get
            {
                if (_TransferProducts == null)
                {
                    // A value already placed in RouteData, by the setter or by EditProduct, takes
                    // precedence over the raw request field.
                    if (RouteData.Values[ProductListKey] == null)
                    {
                        RouteData.Values[ProductListKey] = Request[ProductListKey];
                    }
                    _TransferProducts = JsonConvert.DeserializeObject<LocalTransferProductList>(RouteData.Values[ProductListKey] as string ?? "");
                    // When no list could be read, assigning through the setter stores an empty
                    // list along with its JSON.
                    if (_TransferProducts == null)
                    {
                        TransferProducts = new LocalTransferProductList();
                    }
                    else
                    {
                        // The JSON carries only item IDs, so each product's source item is loaded
                        // again from the repository.
                        foreach (var m in _TransferProducts.Products)
                        {
                            m.RelatedTransferItem = ClientTransferItemRepository.Get(m.RelatedTransferItemId);
                        }
                    }
                }
                return _TransferProducts;
            }
            set
            {
                _TransferProducts = value ?? new LocalTransferProductList();
                RouteData.Values[ProductListKey] = JsonConvert.SerializeObject(_TransferProducts);
            }
        }

        // GET: LocalTransfer
        public ActionResult Index()
        {
            // Expiring the response at once keeps the browser from showing a stale copy of the
            // list.
            Response.Expires = 0;
            CacheArgs(_preKey, _listKeys);
            var list = new ClientTransferDataList();
            list.FillData(ClientTransferRepository.Find(list.Keyword, true, null, true, list.ClientId, list.ToClientId, null,
                sDate: list.FromDate, eDate: list.ToDate, batchId: list.BatchId, batchCode: list.BatchCode), ordered: null);
            // A partial request gets only the "List" view, so the results can be refreshed without
            // reloading the whole page.
            return View(IsRequestPartial ? "List" : "Index", list);
        }

        public ActionResult RedirectToIndex()
        {
            return RedirectToAction(nameof(Index), GetCacheArgs(_preKey, _listKeys));
        }

        // GET: LocalTransfer/Details/5
        public ActionResult Details(Guid? id)
        {
            var data = ClientTransferRepository.Get(id, true, true);
            if (data == null)
                return RedirectToIndex();

            return View(data);
        }

        // GET: LocalTransfer/Edit/5
        public ActionResult Edit(Guid? id)
        {
            var data = ClientTransferRepository.Get(id, true, true);
            // When the id matches no transfer, a new one dated now is used instead, so this action
            // also serves as the create form.
            data = data ?? new ClientTransfer
            {
                Date = DateTime.Now
            };
            // Seeds the JSON product list from the stored items. This happens before the view
            // renders, so the form starts with the saved products.
            TransferProducts = new LocalTransferProductList(data);
            return View(new LocalTransferModel(data));
        }

        // POST: LocalTransfer/Edit/5
        [HttpPost, ValidateInput(false)]
        public ActionResult Edit(LocalTransferModel model)
        {
            // A transfer needs two different clients. The error is recorded against ToClientId,
            // and it makes ModelState invalid, so nothing below runs.
            if (model.ClientId == model.ToClientId)
            {
                ModelState.AddModelError(Reflector.GetName<LocalTransferModel>(d => d.ToClientId), "To client and From client cannot be the same.");
            }
            if (ModelState.IsValid)
            {
                try
                {
                    //编号是否已存在
                    if (ClientTransferRepository.Get(model.Code, model.ID.HasValue ? new Guid[] { model.ID.Value, model.ToID } : null) != null)
                    {
                        throw new Exception(string.Format(OperatorRes.ValueExisted, OperatorRes.Code, model.Code)) { Source = Reflector.GetName(model, d => d.Code) };
                    }

                    Guid transferId;
                    // Every change below commits together only if scope.Complete is reached. Any
                    // exception thrown before that point rolls the whole transaction back.
                    using (var scope = new System.Transactions.TransactionScope())
                    {
                        var transfer = ClientTransferRepository.Get(model.ID, null, false);
                        if (transfer == null)
                        {
                            transfer = new ClientTransfer
                            {
                                IsLoadOut = true,
                                IsLocal = true,
                                IsDraft = false,
                                Operator = CurrUser.GetFullName(),
                            };
                            // A new load-out transfer always gets exactly one mirrored load-in
                            // transfer, recorded under the same operator.
                            transfer.TransferTos.Add(new ClientTransfer
                            {
                                IsLoadOut = false,
                                IsLocal = true,
                                IsDraft = false,
                                Operator = transfer.Operator
                            });
                            transfer.Logs = $"{DateTime.Now} <b>{HttpUtility.HtmlEncode($"{CurrUser.GetFullName()}({CurrUser.UserName})")}</b> created the Transfer record {HttpUtility.HtmlEncode(model.Code)}";
                            ClientTransferRepository.Add(transfer);
                        }
                        else
                        {
                            // Each edit appends one HTML-encoded log line, after a break, to the
                            // existing history.
                            transfer.Logs += $"<br />{DateTime.Now} <b>{HttpUtility.HtmlEncode($"{CurrUser.GetFullName()}({CurrUser.UserName})")}</b> edited the content of {HttpUtility.HtmlEncode(model.Code)}";
                        }
                        model.Update(transfer, DB);

                        // The header is saved before any items are touched, so the lookup of this
                        // transfer's stored items below runs against saved data.
                        ClientTransferRepository.Save();
                        // The code below assumes the transfer has one mirror, which is the one
                        // made when the transfer was created.
                        var transferTo = transfer.TransferTos.First();

                        // Products whose IDs are still in the list are kept. Any stored item of
                        // this transfer that is no longer listed is removed below. Products added
                        // in the UI carry fresh GUIDs, so they never match a stored item.
                        var transferItemIds = TransferProducts.Products.Select(d => d.ID).ToArray();

                        var data = ClientTransferItemRepository.Find(d => d.TransferId == transfer.ID && !transferItemIds.Contains(d.ID));
                        // itemsToRecount collects the source items whose remaining stock must be
                        // recounted after the change.
                        var itemsToRecount = data.Select(d => d.MainTransferItem).ToList();

                        var relatedData = data.Select(d => d.RelatedTransferItems.First());
                        // A mirrored load-in item that has been transferred onward cannot be
                        // removed. Its out item is put back in the list so the redisplayed form
                        // still shows it, and the exception rolls back the scope.
                        var incompleteData = relatedData.Where(d => d.RelatedTransferItems.Count > 0);

                        // Putting these products back into the list keeps them on the form that is
                        // shown again after the error.
                        if (incompleteData.Count() > 0)//still used by others
                        {
                            TransferProducts.Products.AddRange(incompleteData.ToArray().Select(d => new LocalTransferProduct(d.MainTransferItem)));
                            throw new Exception(string.Format("Can't delete {0}, because they have been used.", string.Join(",", incompleteData.Select(d => "\"" + d.ProductBatch.Product.Title + "\""))));
                        }

                        // Each mirror is deleted before the load-out item that points to it.
                        ClientTransferItemRepository.DeleteRange(relatedData);
                        ClientTransferItemRepository.DeleteRange(data);

                        foreach (var product in TransferProducts.Products)
                        {
                            //查询父记录
                            var item = ClientTransferItemRepository.Find(null, transfer.ClientId, null, null, null, false, false).FirstOrDefault(d => d.ID == product.RelatedTransferItemId);
                            if (item == null)
                            {
                                throw new Exception("Not found product.");
                            }
                            itemsToRecount.Add(item);//挑出的产品排除

                            //查询
                            var transferItem = ClientTransferItemRepository.Get(product.ID) ?? new ClientTransferItem();
                            // A new item has an empty ID until it is saved. It is added to the
                            // load-out transfer, and a mirror item is added to the load-in
                            // transfer and linked to it.
                            if (transferItem.ID == Guid.Empty)
                            {
                                transfer.ClientTransferItems.Add(transferItem);
                                var rItem = new ClientTransferItem();
                                transferTo.ClientTransferItems.Add(rItem);
                                transferItem.RelatedTransferItems.Add(rItem);
                            }
                            else if (transferItem.RelatedTransferItemId != item.ID)
                            {
                                itemsToRecount.Add(transferItem.MainTransferItem);
                            }
                            transferItem.MainTransferItem = item;
                            transferItem.BatchId = item.BatchId;
                            // A missing quantity or unit counts as 1. For example, a blank
                            // quantity with unit 6 takes 6 pieces.
                            transferItem.Quantity = product.Quantity ?? 1;
                            transferItem.Unit = product.Unit ?? 1;
                            transferItem.Reference = product.Reference;

                            // The mirror always copies the batch, quantity, unit and reference of
                            // its load-out item, so both sides of the transfer stay equal.
                            var rTransferItem = transferItem.RelatedTransferItems.First();
                            rTransferItem.BatchId = transferItem.BatchId;
                            rTransferItem.Quantity = transferItem.Quantity;
                            rTransferItem.Unit = transferItem.Unit;
                            rTransferItem.Reference = transferItem.Reference;
                        }

                        // Items are saved before the recount below runs, so the counts include the
                        // changes just made.
                        ClientTransferItemRepository.Save();

                        // A negative remaining stock means more was sent out than the source
                        // holds. Throwing here rolls back the scope.
                        foreach (var transferItem in itemsToRecount)
                        {
                            transferItem.RefreshRemainingStock();
                            if (transferItem.RemainingStock < 0)
                            {
                                throw new Exception("Unable to save! \"" + transferItem.ProductBatch.Product.Title + "\" inventory error.");
                            }
                        }

                        // The load-in items are checked too, because their stock can already have
                        // been sent on to other transfers.
                        foreach (var transferItem in transferTo.ClientTransferItems)
                        {
                            transferItem.RefreshRemainingStock();
                            if (transferItem.RemainingStock < 0)
                            {
                                throw new Exception("Unable to save! \"" + transferItem.ProductBatch.Product.Title + "\" inventory error.");
                            }
                        }
                        ClientTransferItemRepository.Save();

                        scope.Complete();

                        transferId = transfer.ID;
                    }
                    // The redirect happens only after the transaction has committed.
                    return RedirectToAction(nameof(Details), new { id = transferId });
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }

            // Assigning the property to itself writes the current list, including any products put
            // back after a failure, into RouteData so the form shows it again.
            TransferProducts = TransferProducts;
            return View(model);
        }

        /// <summary>
        /// Changes the JSON list in one of three ways: it clears the list, removes the product
        /// whose ID is delItemId, or adds every item of the load-in transfer setAllInLoadInId that
        /// still has stock.
        /// </summary>
        public ActionResult ProductList(Guid? delItemId, bool clear = false, Guid? setAllInLoadInId = null)
        {
            var list = TransferProducts;
            if (clear)
            {
                list.Products.Clear();
            }
            else if (delItemId is Guid id)
            {
                var item = list.Products.FirstOrDefault(d => d.ID == id);
                if (item != null)
                {
                    list.Products.Remove(item);
                }
            }

            var loadIn = ClientTransferRepository.Get(setAllInLoadInId, false);
            if (loadIn != null)
            {
                foreach (var item in loadIn.ClientTransferItems)
                {
                    // Items with less than one unit left are skipped.
                    if (item.RemainingStock < 1) continue;

                    // The default unit is used when it divides the stock exactly. Otherwise the
                    // largest available unit that divides the stock is taken, and failing that the
                    // first listed unit that is not above the stock. For example, with 25 in
                    // stock, default 10 and units 1, 5, 10, the unit is 5 and the quantity is 5.
                    var unit = item.ProductBatch.Product.DefaultUnit;
                    if (item.RemainingStock % unit != 0)
                    {
                        var units = item.ProductBatch.Product.AvailableUnit.ToInts();
                        unit = units.OrderByDescending(d => d).FirstOrDefault(d => item.RemainingStock % d == 0);
                        // With this fallback, integer division can leave some stock behind. For
                        // example, with 7 in stock and units 2 and 5, the unit is 2 and the
                        // quantity is 3, so 1 remains.
                        if (unit < 1) unit = units.FirstOrDefault(d => item.RemainingStock >= d);
                    }
                    // No usable unit is left when the product lists no units or every unit is
                    // larger than the stock.
                    if (unit < 1) continue;

                    // A source that is already in the list is updated in place rather than added a
                    // second time.
                    var product = list.Products.FirstOrDefault(d => d.RelatedTransferItemId == item.ID);
                    if (product == null)
                    {
                        list.Products.Add(new LocalTransferProduct
                        {
                            ID = Guid.NewGuid(),
                            RelatedTransferItemId = item.ID,
                            RelatedTransferItem = item,
                            Quantity = item.RemainingStock / unit,
                            Unit = unit,
                            BatchNumber = item.ProductBatch.Number,
                            UsedByDate = item.ProductBatch.UsedByDate,
                            RemainingNow = item.RemainingStock
                        });
                    }
                    else
                    {
                        product.Unit = unit;
                        product.Quantity = item.RemainingStock / unit;
                    }
                }
            }

            TransferProducts = list;
            return View(list);
        }

        public ActionResult EditProduct(Guid? id)
        {
            // The posted JSON replaces anything cached, so the product is looked up in the list
            // the client sent.
            RouteData.Values[ProductListKey] = Request[ProductListKey];
            var model = id == null ? null : TransferProducts.Products.FirstOrDefault(d => d.ID == id);
            if (model == null) model = new LocalTransferProduct();
            // The source item is loaded again when it is missing or belongs to a different ID.
            if (model.RelatedTransferItem == null || model.RelatedTransferItemId != model.RelatedTransferItem.ID)
            {
                model.RelatedTransferItem = ClientTransferItemRepository.Get(model.RelatedTransferItemId);
            }

            return View(IsAjaxRequest ? "AjaxEditProduct" : null, model);
        }
        [HttpPost]
        public ActionResult EditProduct(LocalTransferProduct model)
        {
            RouteData.Values[ProductListKey] = Request[ProductListKey];
            if (model.RelatedTransferItem == null || model.RelatedTransferItemId != model.RelatedTransferItem.ID)
            {
                model.RelatedTransferItem = ClientTransferItemRepository.Get(model.RelatedTransferItemId);
            }
            // A selected source ID that matches no stored item counts as not selected.
            if (model.RelatedTransferItemId != null && model.RelatedTransferItem == null)
            {
                ModelState.AddModelError(Reflector.GetName(model, d => d.RelatedTransferItemId), "Please select a product.");
            }
            //库存
            var originItem = ClientTransferItemRepository.Get(model.ID);
            // The quantity already held by this product's saved item, quantity times unit, is
            // added back to the available stock. For example, 20 remaining plus a saved 2×5 gives
            // 30. With unit 6, at most 5 can be entered.
            var remainingStock = (model.RelatedTransferItem?.RemainingStock ?? 0) + (originItem == null ? 0 : originItem.Quantity * originItem.Unit);
            var maxQty = model.Unit == null ? (int?)null : remainingStock / model.Unit.Value;
            // When the unit is null, maxQty is null and the comparison is false, so no limit
            // applies.
            if (model.Quantity > maxQty)
            {
                ModelState.AddModelError(Reflector.GetName(model, d => d.Quantity), string.Format("The Quantity value not more than {0}.", maxQty));
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // The product is matched by ID first and then by source item. A second entry
                    // for the same source therefore updates the existing one instead of creating a
                    // duplicate.
                    var item = TransferProducts.Products.FirstOrDefault(d => d.ID == model.ID) ??
                        TransferProducts.Products.FirstOrDefault(d => d.RelatedTransferItemId == model.RelatedTransferItemId);
                    if (item == null)
                    {
                        model.ID = Guid.NewGuid();
                        TransferProducts.Products.Add(model);
                    }
                    else
                    {
                        model.Update(item);
                        model = item;
                    }
                    model.BatchNumber = model.RelatedTransferItem.ProductBatch.Number;
                    model.UsedByDate = model.RelatedTransferItem.ProductBatch.UsedByDate;
                    model.RemainingNow = model.RelatedTransferItem.RemainingStock;
                    // Assigning the property to itself serializes the changed list into RouteData.
                    TransferProducts = TransferProducts;//tip refrash
                    // An AJAX caller gets back a script that writes the new JSON into the page
                    // element whose id is ProductListKey, so the next post carries the updated
                    // list.
                    if (IsAjaxRequest)
                        return Json(new JsonResponse
                        {
                            success = true,
                            data = $"(function($){{ $('#{ProductListKey}').val('{HttpUtility.JavaScriptStringEncode(RouteData.Values[ProductListKey]?.ToString())}');}})(jQuery);"
                        });
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
            return View(IsAjaxRequest ? "AjaxEditProduct" : null, model);
        }

        /// <summary>
        /// Deletes whole local transfers, but only for administrators. It always answers with JSON:
        /// success is true exactly when no message was set.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid[] id)
        {
            JsonResponse response = new JsonResponse();
            if (BelrivoRoles.IsAdministrator())
            {
                if (IsValidValue(ref id))
                {
                    try
                    {
                        using (var scope = new System.Transactions.TransactionScope())
                        {
                            // Only local load-out transfers are matched. Their mirrors are found
                            // through TransferTos, so passing a load-in ID deletes nothing.
                            var clientTransfers = ClientTransferRepository.Find(d => id.Contains(d.ID) && d.IsLocal && d.IsLoadOut);
                            var transferTos = clientTransfers.SelectMany(d => d.TransferTos).ToArray();
                            // The source items are collected before the delete, so their stock can
                            // be recounted afterwards.
                            var transferItems = clientTransfers.SelectMany(d => d.ClientTransferItems).Select(d => d.MainTransferItem).Distinct().ToArray();
                            // A transfer is refused when any item of its mirror has already been
                            // sent on. The exception rolls back the scope.
                            var incompleteData = transferTos.Where(d => d.ClientTransferItems.Count(e => e.RelatedTransferItems.Count > 0) > 0);
                            if (incompleteData.Count() > 0)//still used by others
                            {
                                throw new Exception(string.Format("Can't delete {0}, because they have been used in.", string.Join(",", incompleteData.Select(d => $"\"{d.Code}\""))));
                            }

                            // Mirrors are deleted before the load-out transfers that own them.
                            ClientTransferRepository.DeleteRange(transferTos);
                            ClientTransferRepository.DeleteRange(clientTransfers);
                            ClientTransferRepository.Save();

                            foreach (var item in transferItems)
                            {
                                item.RefreshRemainingStock();
                            }
                            // The recounted stock is saved inside the same transaction as the
                            // deletes.
                            ClientTransferItemRepository.Save();
                            scope.Complete();
                        }
                    }
                    catch (Exception ex)
                    {
                        response.message = ex.Message;
                        HandleError(ex);
                    }
                }
                else
                {
                    response.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "transfer", OperatorRes.Delete), "<br/>");
                }
            }
            else
            {
                response.message = "Permission denied.";
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.DenyGet);
        }
    }

}
