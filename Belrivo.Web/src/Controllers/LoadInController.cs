/*
 * Manages Load-In records, which are client transfers that are not load-outs: listing with cached
 * filters, details and PDF check sheets, editing, and deleting. While a record is being edited,
 * its product lines live only as a JSON string that travels between the browser and the server in
 * a request field. The LoadInProducts property turns that JSON into a list and back, and the
 * RouteData entry is the one copy shared by every action in the request. Saving an edit runs
 * inside one TransactionScope, so the transfer, supplier, batches and items are committed together
 * or not at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Configuration;
using System.Web;
using System.Web.Mvc;
using Belrivo.DAL;
using Belrivo.Web.Helpers;
using Belrivo.Web.Models;
using Obtanix;
using Obtanix.Localization;
using Obtanix.User;
using Obtanix.Web.Mvc;
using Newtonsoft.Json;
using System.Transactions;

namespace Belrivo.Web.Controllers
{
    public class LoadInController : BelrivoControllerBase
    {
        /// <summary>
        /// Filter names cached between list requests, made of the base listKeys plus the Load-In
        /// filters; Union drops any name that appears in both.
        /// </summary>
        private static readonly string[] _listKeys = listKeys.Union(new string[] { "clientId", "fromDate", "toDate", "fromRMP", 
            "isDraft", }).ToArray();
        /// <summary>
        /// Prefix for the cached filter values, so they stay apart from other controllers' cached
        /// arguments.
        /// </summary>
        private const string _preKey = "LoadIn_";
        public const string LoadInProductsKey = "CurrentLoadInProducts";

        private List<LoadInProduct> _LoadInProducts = null;
        /// <summary>
        /// Lazily builds the product lines from the JSON string in RouteData, falling back to the
        /// request field of the same name. The setter always stores a non-null list and writes its
        /// JSON back to RouteData, so assigning the property is what keeps the JSON in step with
        /// the list.
        /// </summary>
        public List<LoadInProduct> LoadInProducts
        {
            get
            {
                if (_LoadInProducts == null)
                {
                    if (RouteData.Values[LoadInProductsKey] == null)
                    {
                        // Fills the RouteData entry from the posted form or query value only when
                        // no action has set it yet in this request.
                        RouteData.Values[LoadInProductsKey] = Request[LoadInProductsKey];
                    }
                    // Deserializing an empty or missing string gives null, which the next branch
                    // turns into an empty list.
                    _LoadInProducts = JsonConvert.DeserializeObject<List<LoadInProduct>>(RouteData.Values[LoadInProductsKey] as string ?? "");
                    if (_LoadInProducts == null)
                    {
                        // Goes through the setter, so the empty list is also written back to
                        // RouteData as "[]".
                        LoadInProducts = new List<LoadInProduct>();
                    }
                    else
                    {
                        foreach (var item in LoadInProducts)
                        {
                            // Product is re-read from the repository for each line, so the view
                            // sees current product data rather than what was in the JSON.
                            item.Product = ProductRepository.Get(item.ProductId);
                        }
                    }
                }
                return _LoadInProducts;
            }
            set
            {
                _LoadInProducts = value ?? new List<LoadInProduct>();
                RouteData.Values[LoadInProductsKey] = JsonConvert.SerializeObject(_LoadInProducts);
            }
        }

        #region Actions

        #region Get

        /// <summary>
        /// Expires = 0 stops the browser from reusing a stale list. The filters are cached first so
        /// that RedirectToIndex can later bring back the same view of the list.
        /// </summary>
        public ActionResult Index()
        {
            Response.Expires = 0;
            CacheArgs(_preKey, _listKeys);
            var args = new ClientTransferDataList();
            args.Client = ClientRepository.Get(args.ClientId);
            args.FillData(ClientTransferRepository.Find(args.Keyword, false, args.IsDraft, false, args.ClientId, 
                null, args.FromRMP, null, null, args.FromDate, args.ToDate, null, null, null, args.BatchCode, 
                args.BatchId, null, null));

            // A partial request gets only the List view, so just the results are re-rendered in
            // place.
            return View(IsRequestPartial ? "List" : "Index", args);
        }

        public ActionResult RedirectToIndex()
        {
            // Sends the cached filter values as route values, returning the user to the list as
            // they last filtered it.
            return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
        }

        /// <summary>
        /// An isDraft value that differs from the stored flag switches the record between completed
        /// and uncompleted, logs the change and saves it before any view is built. A template name
        /// picks either a PDF or a rendered block instead of the default view.
        /// </summary>
        public ActionResult Details(Guid? id, string template = null, bool? isDraft = null)
        {
            var transfer = ClientTransferRepository.Get(id);
            if (transfer == null)
            {
                return RedirectToIndex();
            }

            if (isDraft.HasValue && transfer.IsDraft != isDraft)
            {
                transfer.IsDraft = isDraft.Value;
                // The user's name and the record code are HTML-encoded because Logs is kept as
                // HTML markup joined by <br /> tags.
                transfer.Logs += string.Format("<br />{0} <b>{1}</b> {2} the Load-In record {3}", DateTime.Now, HttpUtility.HtmlEncode(CurrUser.GetFullName("{FIRST} {LAST}") + "(" + CurrUser.UserName + ")"), transfer.IsDraft ? "uncompleted" : "completed", HttpUtility.HtmlEncode(transfer.Code));
                ClientTransferRepository.Save();
            }

            if (!string.IsNullOrEmpty(template))
            {
                // The "checksheet" name is matched case-insensitively. The PDF body is the
                // check-sheet template, then a forced page break, then the attachment block, so
                // the attachment always starts on a new page.
                if (template.ToLower() == "checksheet")
                {
                    var data = transfer.GetDataDictionary(true);

                    return new PdfFileResult(
                        TemplateRepository.GetLoadInPrintHeader().GenerateContent(data, false),
                        TemplateRepository.GetLoadInPrintFooter().GenerateContent(data, false),
                        string.Format("{0}<div style='page-break-after: always;'><span style='display: none;'>&nbsp;</span></div>{1}",
                            TemplateRepository.GetLoadInPrintCheckSheetBody().GenerateContent(data, false),
                            PartialInternal("Blocks/Attachment", new LoadInBlockArgs
                            {
                                Id = transfer.ID,
                                Template = template,
                                LoadIn = transfer,
                            })
                        ));
                }
                else
                {
                    // RenderBlock writes straight to the response, which is why the action returns
                    // null rather than a result.
                    RenderBlock(new LoadInBlockArgs
                    {
                        Id = transfer.ID,
                        Template = template,
                        LoadIn = transfer,
                    }, template);
                    return null;
                }
            }
            return View(transfer);
        }

        public ActionResult Table(Guid? id)
        {
            var transfer = ClientTransferRepository.Get(id, false, false);
            if (transfer == null)
            {
                return RedirectToIndex();
            }
            return View(transfer);
        }

        public ActionResult Attachment(Guid? id)
        {
            var transfer = ClientTransferRepository.Get(id, false, false);
            if (transfer == null)
            {
                return RedirectToIndex();
            }
            return View(transfer);
        }

        public ActionResult Edit(Guid? id)
        {
            // An unknown or missing id starts a new transfer dated today at 15:00.
            var transfer = ClientTransferRepository.Get(id, false, false) ?? new ClientTransfer { Date = DateTime.Today.AddHours(15) };

            // Seeds the JSON product list from the saved items. The setter puts it into RouteData
            // for the view to emit.
            LoadInProducts = transfer.ClientTransferItems.ToList().Select(d => new LoadInProduct(d)).ToList();

            return View(new LoadInModel(transfer));
        }

        #endregion

        #region Post

        /// <summary>
        /// ValidateInput(false) lets the posted form carry markup-like content such as the product
        /// JSON without request validation rejecting it.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult Edit(LoadInModel model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // A code counts as taken only when another record has it; the record's own ID
                    // is passed as an exclusion when editing.
                    if (ClientTransferRepository.Get(model.Code, model.ID == null ? null : new Guid[] { model.ID.Value }) != null)
                    {
                        throw new Exception(string.Format("The value \"{1}\" for \"{0}\" is existed.", "Code", model.Code)) { Source = "Code" };
                    }
                    var name = CurrUser.GetFullName("{FIRST} {LAST}");

                    Guid id;

                    using (TransactionScope scope = new TransactionScope())
                    {
                        var transfer = ClientTransferRepository.Get(model.ID, null, false);
                        if (transfer == null)
                        {
                            // A new record always starts as a draft Load-In, with a log line
                            // naming the creator.
                            transfer = new ClientTransfer { IsLoadOut = false, IsDraft = true, Operator = CurrUser.GetFullName("{FIRST} {LAST}"), Logs = string.Format("{0} <b>{1}</b> created the Load-In record {2}", DateTime.Now, HttpUtility.HtmlEncode(CurrUser.GetFullName("{FIRST} {LAST}") + "(" + CurrUser.UserName + ")"), HttpUtility.HtmlEncode(model.Code)), };
                            ClientTransferRepository.Add(transfer);
                        }
                        else
                        {
                            transfer.Logs += string.Format("<br />{0} <b>{1}</b> edited the content of {2}", DateTime.Now, HttpUtility.HtmlEncode(CurrUser.GetFullName("{FIRST} {LAST}") + "(" + CurrUser.UserName + ")"), HttpUtility.HtmlEncode(model.Code));
                        }
                        // The transfer is saved before the items are handled, so a new record has
                        // its ID for the item query below.
                        model.Update(transfer);
                        ClientTransferRepository.Save();

                        //save RMP
                        if (SupplierRepository.Get(model.FromRMP, null) == null)
                        {
                            // An unknown RMP number is added as a supplier named after the
                            // from-location.
                            SupplierRepository.Add(new Supplier
                            {
                                Name = model.FromLocation,
                                RMPNumber = model.FromRMP,
                            });
                            SupplierRepository.Save();
                        }

                        var transferItemIds = LoadInProducts.Select(d => d.ID).ToArray();
                        // Items stored for this transfer whose IDs are missing from the posted
                        // list are the lines the user removed.
                        var removedItems = ClientTransferItemRepository.Find(d => d.TransferId == transfer.ID && !transferItemIds.Contains(d.ID));
                        var usedItems = removedItems.Where(d => d.RelatedTransferItems.Count > 0);
                        if (usedItems.Count() > 0)
                        {
                            // Lines already used by related transfer items are put back into the
                            // list so the redisplayed form still shows them. The throw leaves the
                            // scope uncompleted, so everything saved so far in it is rolled back.
                            LoadInProducts.AddRange(usedItems.ToArray().Select(d => new LoadInProduct(d)));
                            throw new Exception(string.Format("Can't delete {0}, because they have been used.", string.Join(",", usedItems.Select(d => "\"" + d.ProductBatch.Product.Title + "\""))));
                        }
                        ClientTransferItemRepository.DeleteRange(removedItems);
                        foreach (var item in LoadInProducts)
                        {
                            // Batches are keyed by batch number and product. A new batch is saved
                            // at once so that its ID exists before an item points to it.
                            var productBatch = ProductBatchRepository.Get(item.BatchNumber, item.ProductId, null);
                            if (productBatch == null)
                            {
                                productBatch = new ProductBatch { ProductId = item.ProductId.Value, Number = item.BatchNumber, Date = DateTime.Now, UsedByDate = item.UsedByDate, };
                                ProductBatchRepository.Add(productBatch);
                                ProductBatchRepository.Save();
                            }
                            else
                            {
                                // An existing batch takes the used-by date from the latest posted
                                // line.
                                productBatch.UsedByDate = item.UsedByDate;
                            }

                            var transferItem = ClientTransferItemRepository.Get(item.ID) ?? new ClientTransferItem();
                            // An empty ID means the item was not found and is new, so it is
                            // attached to the transfer's collection.
                            if (transferItem.ID == Guid.Empty)
                            {
                                transfer.ClientTransferItems.Add(transferItem);
                            }
                            transferItem.BatchId = productBatch.ID;
                            // A missing quantity or unit defaults to 1.
                            transferItem.Quantity = item.Quantity ?? 1;
                            transferItem.Unit = item.Unit ?? 1;
                            transferItem.Reference = item.Reference;
                        }
                        ClientTransferItemRepository.Save();

                        foreach (var item in transfer.ClientTransferItems)
                        {
                            // Stock is recomputed after all items are saved. A negative remainder
                            // aborts the whole save the same way the used-line check does.
                            item.RefreshRemainingStock();
                            if (item.RemainingStock < 0)
                            {
                                throw new Exception("Unable to save! \"" + item.ProductBatch.Product.Title + "\" inventory error.");
                            }
                        }

                        ClientTransferItemRepository.Save();

                        scope.Complete();
                        id = transfer.ID;
                    }

                    // The redirect happens only after the scope has been disposed, so it follows a
                    // completed commit.
                    return RedirectToAction("Details", new { id = id });
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }

            // Assigning the list to itself writes any change made during the failed save, such as
            // restored lines, back into the JSON that the redisplayed form posts again.
            LoadInProducts = LoadInProducts;
            return View(model);
        }

        /// <summary>
        /// Removes one line by ID from the posted list when delItemId is given, then writes the
        /// list back so the returned view carries the new JSON.
        /// </summary>
        public ActionResult ProductList(Guid? delItemId)
        {
            var products = LoadInProducts;
            if (delItemId != null)
            {
                var item = products.FirstOrDefault(d => d.ID == delItemId);
                if (item != null)
                {
                    products.Remove(item);
                }
                LoadInProducts = products;
            }
            return View(products);
        }

        public ActionResult EditProduct(Guid? id)
        {
            // The RouteData entry is always replaced with the request value, so the lookup uses
            // the JSON the client just sent.
            RouteData.Values[LoadInProductsKey] = Request[LoadInProductsKey];
            var model = id == null ? null : LoadInProducts.FirstOrDefault(d => d.ID == id);
            if (model == null)
            {
                model = new LoadInProduct();
            }
            // A line with no Product, or one whose Product no longer matches ProductId, has
            // Product reloaded so the edit view shows the chosen product.
            if (model.Product == null || model.Product.ID != model.ProductId)
            {
                model.Product = ProductRepository.Get(model.ProductId);
            }
            return View(IsAjaxRequest ? "AjaxEditProduct" : null, model);
        }

        [HttpPost]
        public ActionResult EditProduct(LoadInProduct model)
        {
            RouteData.Values[LoadInProductsKey] = Request[LoadInProductsKey];
            if (model.Product == null || model.Product.ID != model.ProductId)
            {
                model.Product = ProductRepository.Get(model.ProductId);
            }
            // The error is added only when a ProductId was given but no product has that ID.
            if (model.ProductId != null)
            {
                if (model.Product == null)
                {
                    ModelState.AddModelError("ProductId", "Please select a product.");
                }
            }
            if (ModelState.IsValid)
            {
                try
                {
                    var storeProduct = LoadInProducts.FirstOrDefault(d => d.ID == model.ID);
                    if (storeProduct == null)
                    {
                        // A line with a new ID but the same product and batch number as an
                        // existing line is merged into it rather than added.
                        storeProduct = LoadInProducts.FirstOrDefault(d => d.ProductId == model.ProductId && d.BatchNumber == model.BatchNumber);
                        if (storeProduct == null)
                        {
                            model.ID = Guid.NewGuid();
                            LoadInProducts.Add(model);
                        }
                        else
                        {
                            // The merged line uses the smaller unit and converts both quantities
                            // into it. For example, 2 at unit 6 plus 3 at unit 4 gives unit 4 and
                            // quantity (12 + 12) / 4 = 6. If either unit is null the comparison is
                            // false, so the stored line's unit is kept.
                            var unit = storeProduct.Unit > model.Unit ? model.Unit : storeProduct.Unit;
                            storeProduct.Quantity = (storeProduct.Quantity * storeProduct.Unit + model.Quantity * model.Unit) / unit;
                            storeProduct.Unit = unit;
                            model = storeProduct;
                        }
                    }
                    else
                    {
                        // A matching ID means an edit: the posted values are copied onto the
                        // stored line, so its place in the list does not change.
                        model.Update(storeProduct);
                        model = storeProduct;
                    }
                    
                    // Writes the changed list back to RouteData as JSON.
                    LoadInProducts = LoadInProducts;

                    if (IsAjaxRequest)
                    {
                        // An Ajax caller gets a script that puts the updated JSON into the page
                        // element whose id is the products key. The JSON is
                        // JavaScript-string-encoded so that it fits inside the quoted literal.
                        return Json(new JsonResponse
                        {
                            success = true,
                            data = string.Format(@"(function($){{ $('#{0}').val('{1}');}})(jQuery);", LoadInProductsKey, RouteData.Values[LoadInProductsKey] == null ? null : HttpUtility.JavaScriptStringEncode(RouteData.Values[LoadInProductsKey].ToString())),
                        });
                    }
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
            return View(IsAjaxRequest ? "AjaxEditProduct" : null, model);
        }

        /// <summary>
        /// Administrators only. If any chosen record has an item already used by a related transfer
        /// item, nothing is deleted and the message names the blocking records. Success is reported
        /// exactly when no message was set.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(Guid[] id)
        {
            var response = new JsonResponse();
            if (BelrivoRoles.IsAdministrator())
            {
                if (IsValidValue(ref id))
                {
                    try
                    {
                        var transfers = ClientTransferRepository.Find(d => id.Contains(d.ID));
                        var usedTransfers = transfers.Where(d => d.ClientTransferItems.Count(e => e.RelatedTransferItems.Count > 0) > 0);
                        if (usedTransfers.Count() > 0)
                        {
                            throw new Exception(string.Format("Can't delete {0}, because they have been used in.", string.Join(",", usedTransfers.Select(d => "\"" + d.Code + "\""))));
                        }
                        ClientTransferRepository.DeleteRange(transfers);
                        ClientTransferRepository.Save();
                    }
                    catch (Exception ex)
                    {
                        response.message = ex.Message;
                        HandleError(ex);
                    }
                }
                else
                {
                    response.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "load in", OperatorRes.Delete));
                }
            }
            else
            {
                response.message = "Permission denied.";
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Renders one block by template name for a given record, filling in the client and the
        /// record first from their IDs.
        /// </summary>
        public void Block(LoadInBlockArgs args)
        {
            args.Client = ClientRepository.Get(args.ClientId);

            args.LoadIn = ClientTransferRepository.Get(args.Id, false);

            RenderBlock(args, args.Template);
        }

        #endregion

        #endregion
    }
}
