/*
 * Manages load-out records, which are client transfers that draw stock from earlier transfer
 * items: listing, viewing, creating, editing, packing onto packing slips and deleting them. The
 * product lines being edited are not kept on the server between requests. They travel as a JSON
 * string in a request field, are parsed into LoadOutProducts on first access, and are written back
 * to RouteData whenever that property is assigned. Every action that changes stock runs inside a
 * TransactionScope, recounts the remaining stock of each affected source item, and throws when the
 * count goes negative, so Complete is never reached and the whole change is discarded.
 */
using Belrivo.DAL;
using Belrivo.Web.Helpers;
using Belrivo.Web.Models;
using HtmlAgilityPack;
using Obtanix.Common;
using Obtanix.User;
using Obtanix.Web.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.Mvc;

namespace Belrivo.Web.Controllers
{
    public class LoadOutController : BelrivoControllerBase
    {
        private const string _preKey = "LoadOut_";
        /// <summary>
        /// Adds the load-out filter names to the inherited list keys; Index and RedirectToIndex
        /// both pass this same prefix and key set, so the two must stay in step.
        /// </summary>
        private static readonly string[] _listKeys = listKeys.Union(new string[] { "clientId", "fromDate", "toDate", "toRMP", "isPacked", "isDraft" }).ToArray();
        public const string ProductListKey = "CurrentLoadOutProducts";
        private LoadOutProductList _LoadOutProducts;
        /// <summary>
        /// Product lines being edited, carried between requests as JSON under ProductListKey; code
        /// that changes the list in place must assign the property back to itself, or RouteData
        /// keeps the old JSON.
        /// </summary>
        public LoadOutProductList LoadOutProducts
        {
            get
            {
                if (_LoadOutProducts == null)
                {
                    // A value already in RouteData wins over the request field, so an action can
                    // load the list first and the getter will use it.
                    if (RouteData.Values[ProductListKey] == null)
                        RouteData.Values[ProductListKey] = Request[ProductListKey];
                    _LoadOutProducts = JsonConvert.DeserializeObject<LoadOutProductList>(RouteData.Values[ProductListKey] as string ?? "");
                    // A missing or unreadable value yields null, and the setter then stores a new
                    // empty list and its JSON; otherwise each line's RelatedTransferItem is
                    // reloaded from the repository by its id.
                    if (_LoadOutProducts == null)
                        LoadOutProducts = new LoadOutProductList();
                    else
                        foreach (var d in _LoadOutProducts.Products)
                            d.RelatedTransferItem = ClientTransferItemRepository.Get(d.RelatedTransferItemId);
                }
                return _LoadOutProducts;
            }
            set
            {
                // Null becomes an empty list, so the getter never returns null after an
                // assignment.
                _LoadOutProducts = value ?? new LoadOutProductList();
                RouteData.Values[ProductListKey] = JsonConvert.SerializeObject(_LoadOutProducts);
            }
        }
        public ActionResult Index()
        {
            // Expires = 0 asks the browser not to reuse a cached copy of the list page.
            Response.Expires = 0;
            CacheArgs(_preKey, _listKeys);
            var m = new ClientTransferDataList();
            m.FillData(ClientTransferRepository.Find(m.Keyword, false, m.IsDraft, true, m.ClientId, null, null, m.ToRMP, null, m.FromDate, m.ToDate, null, m.IsPacked, null, m.BatchCode, m.BatchId));
            // Partial requests get only the List view, so filtering can refresh the table without
            // reloading the page.
            return View(IsRequestPartial ? "List" : "Index", m);
        }
        public ActionResult RedirectToIndex()
        {
            return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
        }
        public ActionResult Details(Guid? id, string template = null, bool? isDraft = null)
        {
            var model = ClientTransferRepository.Get(id, true);
            if (model == null) return RedirectToIndex();
            // Passing isDraft switches the record between draft and completed, but only when it
            // differs from the stored state.
            if (isDraft.HasValue && model.IsDraft != isDraft.Value)
            {
                var modifier = CurrUser.GetFullName();
                try
                {
                    using (var t = new TransactionScope())
                    {
                        model.IsDraft = isDraft.Value;
                        // The draft flag is saved first so that RefreshRemainingStock counts this
                        // record under its new state; any negative result throws inside the scope
                        // and rolls the change back.
                        ClientTransferRepository.Save();
                        foreach (var d in model.ClientTransferItems)
                        {
                            d.MainTransferItem.RefreshRemainingStock();
                            if (d.MainTransferItem.RemainingStock < 0)
                                throw new Exception("Unable to compele! \"" + d.ProductBatch.Product.Title + "\" insufficient inventory.");
                        }
                        // Appends an HTML log line with the user name and code HTML-encoded; the
                        // word written depends on the new state, so a draft reads "uncompleted".
                        model.Logs += string.Format("<br />{0} <b>{1}</b> {2} the Load-Out record {3}", DateTime.Now, HttpUtility.HtmlEncode(modifier + "(" + CurrUser.UserName + ")"), model.IsDraft ? "uncompleted" : "completed", HttpUtility.HtmlEncode(model.Code));
                        ClientTransferRepository.Save();
                        t.Complete();
                    }
                }
                catch (Exception ex)
                {
                    ShowMessage(ex);
                    // The failed change stays in the in-memory objects, so the record and its
                    // source items are overwritten from the database before the page is shown.
                    DB.Refresh(System.Data.Linq.RefreshMode.OverwriteCurrentValues, model);
                    DB.Refresh(System.Data.Linq.RefreshMode.OverwriteCurrentValues, from d in model.ClientTransferItems select d.MainTransferItem);
                }
            }
            if (!string.IsNullOrEmpty(template))
            {
                // Template names are matched case-insensitively; "checksheet" builds a PDF from
                // the header, footer and check-sheet body, with a forced page break before the
                // attachment block.
                if (template.ToLower() == "checksheet")
                {
                    var dataDictionary = model.GetDataDictionary(true);
                    return new PdfFileResult(
                        TemplateRepository.GetLoadOutPrintHeader().GenerateContent(dataDictionary, false),
                        TemplateRepository.GetLoadOutPrintFooter().GenerateContent(dataDictionary, false),
                        string.Format("{0}<div style='page-break-after: always;'><span style='display: none;'>&nbsp;</span></div>{1}",
                            TemplateRepository.GetLoadOutPrintCheckSheetBody().GenerateContent(dataDictionary, false),
                            PartialInternal("Blocks/Attachment", new FieldBlockArgs<ClientTransfer> { Id = model.ID, Element = model, Template = template }))
                        );
                }
                else
                {
                    // Any other template is written straight to the response as a block, so the
                    // action returns null instead of a view.
                    RenderBlock(new FieldBlockArgs<ClientTransfer> { Id = model.ID, Element = model, Template = template }, template);
                    return null;
                }
            }
            return View(model);
        }
        public ActionResult Edit(Guid? id)
        {
            // A missing record gives a new draft dated today at 17:00, with transport details
            // taken from configuration.
            var model = ClientTransferRepository.Get(id, true) ??
                new ClientTransfer
                {
                    Date = DateTime.Today.AddHours(17),
                    IsDraft = true,
                    TransportCompany = Config.LoadOut.TransportCompany,
                    VehicleRegistration = Config.LoadOut.VehicleRegistration
                };
            // The list is rebuilt from the record's stored items, replacing whatever JSON came in,
            // and the self-assignment writes it back to RouteData.
            LoadOutProducts.Products.Clear();
            LoadOutProducts.Products.AddRange(model.ClientTransferItems.ToList().Select(d => new LoadOutProduct(d)));
            LoadOutProducts.IsDraft = model.IsDraft;
            LoadOutProducts = LoadOutProducts;
            return View(new LoadOutModel(model));
        }
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Edit(LoadOutModel model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // The code must be unique; the record's own ID is excluded so that saving it
                    // unchanged passes, and Source names the field that failed.
                    if (ClientTransferRepository.Get(model.Code, model.ID.HasValue ? new Guid[] { model.ID.Value } : null) != null)
                        throw new Exception(string.Format("The value \"{1}\" for \"{0}\" is existed.", "Code", model.Code)) { Source = "Code" };
                    var modifier = CurrUser.GetFullName();
                    Guid id;
                    using (var t = new TransactionScope())
                    {
                        var transfer = ClientTransferRepository.Get(model.ID);
                        if (transfer == null)
                        {
                            transfer = new ClientTransfer();
                            transfer.IsLoadOut = true;
                            transfer.IsDraft = true;
                            transfer.Operator = CurrUser.GetFullName();
                            transfer.Logs = string.Format("{0} <b>{1}</b> created the Load-Out record {2}", DateTime.Now, HttpUtility.HtmlEncode(CurrUser.GetFullName() + "(" + CurrUser.UserName + ")"), HttpUtility.HtmlEncode(model.Code));
                            ClientTransferRepository.Add(transfer);
                        }
                        else
                            transfer.Logs += string.Format("<br/>{0} <b>{1}</b> edited the content of {2}", DateTime.Now, HttpUtility.HtmlEncode(CurrUser.GetFullName() + "(" + CurrUser.UserName + ")"), HttpUtility.HtmlEncode(model.Code));
                        // The transfer is saved before its items so that its ID exists when new
                        // items get their TransferId.
                        model.Update(transfer, DB);
                        ClientTransferRepository.Save();
                        // An unknown to-RMP number is added as a new supplier, using the record's
                        // ToLocation as the name.
                        if (SupplierRepository.Get(model.ToRMP) == null)
                        {
                            SupplierRepository.Add(new Supplier { Name = model.ToLocation, RMPNumber = model.ToRMP });
                            SupplierRepository.Save();
                        }
                        // Stored items whose IDs are missing from the posted list are deleted, and
                        // their source items are kept so their freed stock is recounted.
                        var transferItemIds = LoadOutProducts.Products.Select(d => d.ID).ToArray();
                        var removedItems = ClientTransferItemRepository.Find(d => d.TransferId == transfer.ID && !transferItemIds.Contains(d.ID));
                        var itemsToRecount = removedItems.Select(d => d.MainTransferItem).ToList();
                        ClientTransferItemRepository.DeleteRange(removedItems);
                        foreach (var product in LoadOutProducts.Products)
                        {
                            // Each line must point at a source item returned for this client; if
                            // none matches, the whole save is rolled back.
                            var item = ClientTransferItemRepository.Find(null, transfer.ClientId, null, null, null, false, false).FirstOrDefault(d => d.ID == product.RelatedTransferItemId);
                            if (item == null)
                                throw new Exception("Not found product.");
                            itemsToRecount.Add(item);
                            var transferItem = ClientTransferItemRepository.Get(product.ID) ?? new ClientTransferItem();
                            // An ID of Guid.Empty marks an item that was not found in the
                            // repository, so it is attached to this transfer and added.
                            if (transferItem.ID == Guid.Empty)
                            {
                                transferItem.TransferId = transfer.ID;
                                ClientTransferItemRepository.Add(transferItem);
                            }
                            else
                            {
                                // When an existing item is moved to another source item, the item
                                // it pointed at before is recounted too, since it gets its stock
                                // back.
                                if (transferItem.RelatedTransferItemId != item.ID)
                                {
                                    itemsToRecount.Add(transferItem.MainTransferItem);
                                }
                            }
                            transferItem.MainTransferItem = item;
                            transferItem.BatchId = item.BatchId;
                            // Missing quantity or unit default to 1.
                            transferItem.Quantity = product.Quantity ?? 1;
                            transferItem.Unit = product.Unit ?? 1;
                            transferItem.Reference = product.Reference;
                        }
                        ClientTransferItemRepository.Save();
                        // Drafts do not consume stock, so the recount and the negative-stock check
                        // run only for completed records.
                        if (!transfer.IsDraft)
                        {
                            foreach (var d in itemsToRecount)
                            {
                                d.RefreshRemainingStock();
                                if (d.RemainingStock < 0)
                                    throw new Exception("Unable to save! \"" + d.ProductBatch.Product.Title + "\" inventory error.");
                            }
                            ClientTransferItemRepository.Save();
                        }
                        t.Complete();
                        // The ID is read inside the scope and used for the redirect after the
                        // transaction commits.
                        id = transfer.ID;
                    }
                    return RedirectToAction("Details", new { id });
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
            // On failure the same view is shown again, with the current list written back so the
            // form keeps its JSON.
            LoadOutProducts = LoadOutProducts;
            return View(model);
        }
        /// <summary>
        /// clear empties the list and takes priority over delItemId; after that, setAllInLoadInId
        /// can add every source item of one transfer that still has stock.
        /// </summary>
        public ActionResult ProductList(Guid? delItemId = null, bool clear = false, Guid? setAllInLoadInId = null)
        {
            var products = LoadOutProducts;
            if (clear)
                products.Products.Clear();
            else if (delItemId.HasValue)
            {
                var product = products.Products.FirstOrDefault(d => d.ID == delItemId);
                if (product != null)
                    products.Products.Remove(product);
            }
            var transfer = ClientTransferRepository.Get(setAllInLoadInId, false, null);
            if (transfer != null)
            {
                foreach (var item in transfer.ClientTransferItems)
                {
                    if (item.RemainingStock < 1) continue;
                    int unit = item.ProductBatch.Product.DefaultUnit;
                    // When the stock does not divide evenly into the default unit, the largest
                    // available unit that divides it is chosen; for example, stock 25 with default
                    // unit 10 and units "12,5,3" gives unit 5 and quantity 5.
                    if (item.RemainingStock % unit != 0)
                    {
                        var unitList = item.ProductBatch.Product.AvailableUnit.ToInts(",");
                        unit = unitList.OrderByDescending(d => d).FirstOrDefault(d => item.RemainingStock % d == 0);
                        // If no available unit divides the stock, the first unit in list order
                        // that fits is used, and the remainder is left out; for example, stock 7
                        // with units "5,3" gives unit 5 and quantity 1.
                        if (unit < 1)
                            unit = unitList.FirstOrDefault(d => item.RemainingStock >= d);
                    }
                    // Items with no unit that fits are skipped.
                    if (unit < 1) continue;
                    // A line that already uses this source item is resized rather than added
                    // again, so repeating the action does not create duplicates.
                    var product = products.Products.FirstOrDefault(d => d.RelatedTransferItemId == item.ID);
                    if (product == null)
                        products.Products.Add(new LoadOutProduct()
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
                    else
                    {
                        product.Unit = unit;
                        product.Quantity = item.RemainingStock / unit;
                    }
                }
            }
            LoadOutProducts = products;
            return View(products);
        }
        public ActionResult EditProduct(Guid? id)
        {
            // The request field always overrides RouteData here, so the getter parses the list the
            // client sent with this request.
            RouteData.Values[ProductListKey] = Request[ProductListKey];
            var model = id.HasValue ? LoadOutProducts.Products.FirstOrDefault(d => d.ID == id) : null;
            if (model == null)
                model = new LoadOutProduct();
            // Reloads the source item when it is missing or no longer matches the selected id.
            if (model.RelatedTransferItem == null || (model.RelatedTransferItem.ID != model.RelatedTransferItemId))
                model.RelatedTransferItem = ClientTransferItemRepository.Get(model.RelatedTransferItemId);
            return View(IsAjaxRequest ? "AjaxEditProduct" : null, model);
        }
        [HttpPost]
        public ActionResult EditProduct(LoadOutProduct model)
        {
            RouteData.Values[ProductListKey] = Request[ProductListKey];
            if (model.RelatedTransferItem == null || (model.RelatedTransferItem.ID != model.RelatedTransferItemId))
                model.RelatedTransferItem = ClientTransferItemRepository.Get(model.RelatedTransferItemId);
            if (model.RelatedTransferItem == null)
                ModelState.AddModelError("RelatedTransferItemId", "Please select a product.");
            else
            {
                var originItem = ClientTransferItemRepository.Get(model.ID);
                // The item's own saved stock is added back to the limit; for example, remaining 20
                // plus a saved 3 × 5 gives a maximum of 35, so with unit 5 a quantity of 8 exceeds
                // the allowed 7.
                int? max = model.RelatedTransferItem.RemainingStock + (originItem != null ? originItem.Quantity * originItem.Unit : 0);
                int? val = model.Unit != null ? max / model.Unit : (int?)null;
                // With no unit, val is null and the lifted comparison is false, so no quantity
                // error is added.
                if (model.Quantity > val)
                    ModelState.AddModelError("Quantity", string.Format("The Quantity value not more than {0}.", val));
            }
            if (ModelState.IsValid)
            {
                try
                {
                    // Matches first by line ID, then by source item, so choosing a source item
                    // already in the list edits that line instead of adding a second one.
                    var item = LoadOutProducts.Products.FirstOrDefault(d => d.ID == model.ID)
                        ?? LoadOutProducts.Products.FirstOrDefault(d => d.RelatedTransferItemId == model.RelatedTransferItemId);
                    if (item == null)
                    {
                        model.ID = Guid.NewGuid();
                        LoadOutProducts.Products.Add(model);
                    }
                    else
                    {
                        model.Update(item);
                        // The assignments that follow act on the entry already in the list.
                        model = item;
                    }
                    model.BatchNumber = model.RelatedTransferItem.ProductBatch.Number;
                    model.UsedByDate = model.RelatedTransferItem.ProductBatch.UsedByDate;
                    model.RemainingNow = model.RelatedTransferItem.RemainingStock;
                    LoadOutProducts = LoadOutProducts;
                    // Ajax callers get a script that puts the updated JSON into the hidden field
                    // with the ProductListKey id, so the page sends it with its next request.
                    if (IsAjaxRequest)
                        return Json(new JsonResponse()
                        {
                            success = true,
                            data = "(function($){ $('#" + ProductListKey + "').val('" + HttpUtility.JavaScriptStringEncode(RouteData.Values[ProductListKey] as string) + "');})(jQuery);"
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
        /// Records are packed together onto one slip, found or created by reference; remove
        /// detaches them from their slip instead.
        /// </summary>
        public ActionResult Packing(Guid[] id, string reference, bool remove = false)
        {
            JsonResponse response = new JsonResponse();
            if (IsValidValue(ref id))
            {
                try
                {
                    var items = ClientTransferRepository.Find(null, false, null, true, ids: id);
                    if (remove)
                    {
                        foreach (var item in items)
                            item.PackingSlipId = null;
                        PackingSlipRepository.Save();
                    }
                    else
                    {
                        if (items.Count() > 0)
                        {
                            // Packing is refused if any chosen record is already on a slip, and
                            // every failing code is listed in the message.
                            if (items.Count(d => d.PackingSlipId != null) > 0)
                            {
                                var lids = string.Join(",", items.Where(d => d.PackingSlipId != null).Select(d => "\"" + d.Code + "\""));
                                throw new Exception("Unable to pack! " + lids + " is packed, can't pack again.");
                            }
                            var tItem = items.First();
                            // All chosen records must share the to-RMP of the first one, since a
                            // new slip takes its destination from that record.
                            if (items.Count(d => d.ToRMP != tItem.ToRMP) > 0)
                            {
                                var lids = string.Join(",", items.Where(d => d.ToRMP != tItem.ToRMP).Select(d => "\"" + d.Code + "\""));
                                throw new Exception("Unable to pack! The to-RMP for " + lids + " unequal to \"" + tItem.ToRMP + "\".");
                            }
                            var modifier = CurrUser.GetFullName();
                            using (var t = new TransactionScope())
                            {
                                var packing = PackingSlipRepository.Get(reference);
                                if (packing == null)
                                {
                                    packing = new PackingSlip
                                    {
                                        Date = DateTime.Now,
                                        FromLocation = Config.PackingSlip.FromLocation,
                                        FromRMP = Config.PackingSlip.FromRMP,
                                        Operator = CurrUser.GetFullName(),
                                        Reference = reference,
                                        ToLocation = tItem.ToLocation,
                                        ToRMP = tItem.ToRMP
                                    };
                                    // A new slip is added and saved before the records are pointed
                                    // at its ID.
                                    PackingSlipRepository.Add(packing);
                                    PackingSlipRepository.Save();
                                }
                                foreach (var item in items)
                                {
                                    item.PackingSlipId = packing.ID;
                                    // Each packed record takes the slip's date.
                                    item.Date = packing.Date;
                                }
                                PackingSlipRepository.Save();
                                t.Complete();
                            }
                        }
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
                // With no valid ids, the message is set, so success below is false.
                response.AppendMessage(string.Format(Obtanix.Localization.OperatorRes.PleaseSelectObj, "load out", "pack"), "<br/>");
            }
            // Success means only that no message was set.
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public ActionResult Delete(Guid[] id)
        {
            var response = new JsonResponse();
            // Only administrators may delete; everyone else gets a denial message and success is
            // false.
            if (BelrivoRoles.IsAdministrator())
            {
                if (IsValidValue(ref id))
                {
                    try
                    {
                        using (var t = new TransactionScope())
                        {
                            // Source items are collected before deletion, because they cannot be
                            // reached through the deleted records afterwards; Distinct recounts
                            // each one once.
                            var items = ClientTransferRepository.Find(d => id.Contains(d.ID)).SelectMany(d => d.ClientTransferItems).Select(d => d.MainTransferItem).Distinct().ToArray();
                            ClientTransferRepository.DeleteRange(ClientTransferRepository.Find(d => id.Contains(d.ID)));
                            ClientTransferRepository.Save();
                            // The deleted records no longer consume stock, so each source item is
                            // recounted after the delete is saved.
                            foreach (var d in items)
                                d.RefreshRemainingStock();
                            ClientTransferItemRepository.Save();
                            t.Complete();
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
                    response.AppendMessage(string.Format(Obtanix.Localization.OperatorRes.PleaseSelectObj, "load out", Obtanix.Localization.OperatorRes.Delete), "<br/>");
                }
            }
            else
            {
                response.message = "Permission denied.";
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        public void Block(FieldBlockArgs<ClientTransfer> args)
        {
            // The element is always reloaded by Id, and any element already in args is replaced.
            args.Element = ClientTransferRepository.Get(args.Id, true);
            RenderBlock(args, args.Template);
        }
        public void ListBlock(FieldListBlockArgs args)
        {
            ViewBag.BlockArgs = args;
            // List filters are read from RouteData, and the packing slip is resolved so the block
            // can show it beside the records it holds.
            var m = new ClientTransferDataList(RouteData, null, true, true);
            m.PackingSlip = PackingSlipRepository.Get(m.PackingSlipId);
            m.FillData(ClientTransferRepository.Find(m.Keyword, false, m.IsDraft, true, m.ClientId, null, m.FromRMP, m.ToRMP, null, m.FromDate, m.ToDate, null, m.IsPacked, m.PackingSlipId));
            RenderBlock(m, args.Template, null, null, true);
        }
    }
}
