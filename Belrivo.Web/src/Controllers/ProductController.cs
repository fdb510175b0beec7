/*
 * Serves the product list, the edit pages and admin deletion. Before saving, the edit post
 * rewrites the available-unit list into a sorted, duplicate-free form in which every unit is a
 * multiple of the smallest. Index caches its arguments under the "Product_" prefix so
 * RedirectToIndex returns to the same filtered list.
 */
using Belrivo.DAL;
using Belrivo.Web.Extensions;
using Belrivo.Web.Helpers;
using Belrivo.Web.Models;
using Obtanix.Common;
using Obtanix.Data;
using Obtanix.User;
using Obtanix.Web.Mvc;
using System;
using System.Linq;
using System.Web.Mvc;

namespace Belrivo.Web.Controllers
{
    public class ProductController : BelrivoControllerBase
    {
        /// <summary>
        /// Products use only the base list keys, so keyword and the base paging arguments are what
        /// survive a redirect.
        /// </summary>
        private static readonly string[] _listKeys = ObtanixControllerBase.listKeys.ToArray();
        private const string _preKey = "Product_";
        public ActionResult Index()
        {
            //--------------------Do not cache the current page--------------
            Response.Expires = 0;

            //--------------------Store the args of current request--------------
            CacheArgs(_preKey, _listKeys);

            //--------------------Get necessary data--------------
            ProductDataList currDataList = new ProductDataList();
            currDataList.FillData(ProductRepository.Find(keyword: currDataList.Keyword));

            //--------------------prepare result--------------
            return View(this.IsRequestPartial ? "List" : "Index", currDataList);
        }

        public ActionResult RedirectToIndex()
        {
            return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
        }

        public ActionResult Edit(Guid? id)
        {
            var element = ProductRepository.Get(id) ?? new Product();
            return View(element);
        }

        [HttpPost]
        public ActionResult Edit(Product model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // The default unit is added when missing, so the list is never empty and First
                    // below always has a value.
                    var availableUnits = Utility.ToInts(model.AvailableUnit).ToList();
                    if (!availableUnits.Contains(model.DefaultUnit))
                    {
                        availableUnits.Add(model.DefaultUnit);
                    }

                    // Example: AvailableUnit "12,6,12" with DefaultUnit 6 gives [6, 12] after
                    // removing duplicates and sorting.
                    availableUnits = availableUnits.Distinct().OrderBy(d => d).ToList();

                    // The smallest unit is the base every other unit must divide by.
                    var unit = availableUnits.First();

                    // With [6, 12, 24] every remainder is 0 and the list passes; with [4, 6], 6 %
                    // 4 = 2, so 6 is reported as invalid.
                    var invalidValues = availableUnits.Skip(1).Where(d => d % unit != 0).ToArray();
                    if (invalidValues.Length > 0)
                    {
                        // Source names the AvailableUnit field for HandleError; the message lists
                        // every bad value, comma-separated.
                        throw new Exception(string.Format("The value \"{1}\" for \"{0}\" not are  multiples of {2}.", "Available unit", string.Join(",", invalidValues), unit)) { Source = "AvailableUnit" };
                    }

                    // The normalized list is stored back, e.g. "6,12,24", so the product always
                    // saves sorted units without duplicates.
                    model.AvailableUnit = string.Join(",", availableUnits);
                    // An empty ID means a new product to add; any other ID updates the existing
                    // one.
                    if (model.ID == Guid.Empty)
                    {
                        ProductRepository.Add(model);
                    }
                    else
                    {
                        ProductRepository.Update(model);
                    }
                    ClientRepository.Save();
                    return RedirectToIndex();
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
            return View(model);
        }

        [HttpPost]
        public ActionResult Delete(Guid[] id)
        {
            var response = new JsonResponse();
            // Deletion needs the administrator role; others get "Permission denied."
            if (BelrivoRoles.IsAdministrator())
            {
                if (IsValidValue(ref id))
                {
                    try
                    {
                        // Every product whose ID is posted is removed in one save; unknown IDs
                        // match nothing and are skipped.
                        ProductRepository.DeleteRange(ProductRepository.Find(d => id.Contains(d.ID)));
                        ProductRepository.Save();
                    }
                    catch (Exception ex)
                    {
                        response.message = ex.Message;
                        HandleError(ex);
                    }
                }
                else
                {
                    response.AppendMessage(string.Format(Obtanix.Localization.OperatorRes.PleaseSelectObj, "product", Obtanix.Localization.OperatorRes.Delete));
                }
            }
            else
            {
                response.message = "Permission denied.";
            }

            // Success is true only when no message was set along the way.
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads the product by Id into the block arguments; Product is null when no product
        /// matches.
        /// </summary>
        public void Block(ProductBlockArgs args)
        {
            //--------------Get necessary data--------------
            args.Product = ProductRepository.Get(args.Id);

            //--------------Render result--------------
            RenderBlock(args, args.Template);
        }
    }
}
