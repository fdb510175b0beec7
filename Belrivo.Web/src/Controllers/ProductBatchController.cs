/*
 * Serves the product batch list, the edit pages and admin deletion, and renders batch lists as
 * blocks. Index filters by keyword, number, product, date range and an optional set of ids. Given
 * a template, it renders a block instead of a view. The edit post rejects a number that another
 * batch of the same product already uses. ListBlock builds a different list from route data,
 * filtered by client, product and remaining stock.
 */
using Belrivo.DAL;
using Belrivo.Web.Extensions;
using Belrivo.Web.Helpers;
using Belrivo.Web.Models;
using Obtanix.Data;
using Obtanix.User;
using Obtanix.Web.Mvc;
using System;
using System.Linq;
using System.Web.Mvc;

namespace Belrivo.Web.Controllers
{
    public class ProductBatchController : BelrivoControllerBase
    {
        /// <summary>
        /// Adding "productId" to the cached keys keeps the product filter when RedirectToIndex
        /// replays the last request.
        /// </summary>
        private static readonly string[] _listKeys = ObtanixControllerBase.listKeys.Union(new[] { "productId" }).ToArray();
        private const string _preKey = "ProductBatch_";
        public ActionResult Index(Guid[] id = null, string template = null)
        {
            //--------------------Do not cache the current page--------------
            Response.Expires = 0;

            //--------------------Store the args of current request--------------
            CacheArgs(_preKey, _listKeys);

            //--------------------Get necessary data--------------
            ProductBatchDataList currDataList = new ProductBatchDataList();
            // The filtered product is loaded so the view can show it; it is null when no product
            // filter is set.
            currDataList.Product = ProductRepository.Get(currDataList.ProductId);
            currDataList.FillData(ProductBatchRepository.Find(keyword: currDataList.Keyword, number: currDataList.Number, productId: currDataList.ProductId, sDate: currDataList.FromDate, eDate: currDataList.ToDate, ids: id));

            //--------------------prepare result--------------
            if (!string.IsNullOrEmpty(template))
            {
                // A template request writes the block to the response, and null keeps MVC from
                // rendering a view as well.
                RenderBlock(currDataList, template);
                return null;
            }
            return View(this.IsRequestPartial ? "List" : "Index", currDataList);
        }

        public ActionResult RedirectToIndex()
        {
            return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
        }

        public ActionResult Edit(Guid? id)
        {
            var element = ProductBatchRepository.Get(id) ?? new ProductBatch() { Date = DateTime.Now };
            return View(element);
        }

        [HttpPost]
        public ActionResult Edit(ProductBatch model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // Lookup by number and product that leaves out this batch's own ID; a hit is
                    // reported on the Number field and the form is shown again.
                    if (ProductBatchRepository.Get(model.Number, model.ProductId, model.ID.ToSingleArray()) != null)
                    {
                        ModelState.AddModelError("Number", "This number has already been used.");
                    }
                    else
                    {
                        // An empty ID marks a batch that has not been stored yet.
                        if (model.ID == Guid.Empty)
                        {
                            ProductBatchRepository.Add(model);
                        }
                        else
                        {
                            ProductBatchRepository.Update(model);
                        }
                        ProductBatchRepository.Save();
                        // Goes back to the filtered list only after the save succeeds.
                        return RedirectToIndex();
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the lookup or save fall through to redisplaying the form.
                    HandleError(ex);
                }
            }
            return View(model);
        }

        [HttpPost]
        public ActionResult Delete(Guid[] id)
        {
            var response = new JsonResponse();
            // Only administrators may delete; others get "Permission denied."
            if (BelrivoRoles.IsAdministrator())
            {
                if (IsValidValue(ref id))
                {
                    try
                    {
                        // Deletes every batch whose ID is in the posted array and ignores IDs that
                        // match nothing.
                        ProductBatchRepository.DeleteRange(ProductBatchRepository.Find(d => id.Contains(d.ID)));
                        ProductBatchRepository.Save();
                    }
                    catch (Exception ex)
                    {
                        response.message = ex.Message;
                        HandleError(ex);
                    }
                }
                else
                {
                    response.AppendMessage(string.Format(Obtanix.Localization.OperatorRes.PleaseSelectObj, "product batch", Obtanix.Localization.OperatorRes.Delete));
                }
            }
            else
            {
                response.message = "Permission denied.";
            }

            // Success is true only when no message was recorded.
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Filters come from the route data, not from the cached list arguments, and this list has
        /// a client filter and a has-remaining filter but no date range.
        /// </summary>
        public void ListBlock(ListBlockArgs args)
        {
            //--------------------Get necessary data--------------
            ProductBatchDataList currDataList = new ProductBatchDataList(RouteData, null);
            currDataList.Client = ClientRepository.Get(currDataList.ClientId);
            currDataList.Product = ProductRepository.Get(currDataList.ProductId);
            currDataList.FillData(ProductBatchRepository.Find(keyword: currDataList.Keyword, clientId: currDataList.ClientId, productId: currDataList.ProductId, hasRemaining: currDataList.HasRemaining));

            //--------------------prepare result--------------
            RenderBlock(currDataList, args.Template);
        }
    }
}
