/*
 * Lists, shows, edits, imports, soft-deletes and restores shipping parcels, each identified by a
 * unique barcode. Index and RedirectToIndex share the same cache prefix and key list, so list
 * filters survive a redirect back from Edit. Both edit paths and the import enforce barcode
 * uniqueness: Edit rejects a duplicate, and Import merges into the record that already holds that
 * barcode. Deletion is soft by default: it stamps DeletedUtc, and Restore clears that stamp again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Belrivo.DAL;
using Belrivo.Data.Readers;
using Belrivo.Web.Models;
using Obtanix.Common;
using Obtanix.Data;
using Obtanix.Data.Readers;
using Obtanix.IO;
using Obtanix.Localization;
using Obtanix.Web.Mvc;

namespace Belrivo.Web.Controllers
{
    [Authorize]
    public class ShippingParcelsController : BelrivoControllerBase
    {
        /// <summary>
        /// Filter keys from the base controller plus the parcel filters. Union drops any key that
        /// appears in both lists.
        /// </summary>
        static readonly string[] _listKeys = ObtanixControllerBase.listKeys.Union(new[]
        {
            "barcode", "createdDate", "startCreatedTime", "endCreatedTime", "isShipped", "shippedDate", "startShippedTime", "endShippedTime",
            "isDeleted", "deletedDate", "startDeletedTime", "endDeletedTime",
        }).ToArray();

        /// <summary>
        /// Prefix under which this controller's list arguments are cached. RedirectToIndex reads
        /// them back with the same prefix.
        /// </summary>
        const string _preKey = "ShippingParcels_";
        
        public ActionResult Index(string view = null)
        {
            Response.Expires = 0;
            CacheArgs(_preKey, _listKeys);

            var data = new ShippingParcelDataList();
            // Every filter value, including keyword, operator and the three created, shipped and
            // deleted date ranges, is passed positionally, so the argument order must match the
            // repository's Find signature.
            data.FillData(ShippingParcelRepository.Find(data.Keyword, data.Barcode, data.OperatorId, data.CreatedDate, data.StartCreatedTime, data.EndCreatedTime, data.IsShipped, data.ShippedDate, data.StartShippedTime, data.EndShippedTime, data.IsDeleted, data.DeletedDate, data.StartDeletedTime, data.EndDeletedTime));
            if(string.IsNullOrEmpty(view))
            {
                return View(IsRequestPartial ? "List" : "Index", data);
            }
            // With a view name, the list is rendered as a named block from "ListViews" and no
            // ActionResult is returned.
            RenderBlock(data, view, null, "ListViews");
            return null;
        }
        
        public ActionResult RedirectToIndex()
        {
            return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
        }

        public void Details(string id, string view = null)
        {
            Guid gId;
            // An empty id gives a null model. A value that parses as a Guid is matched on ID, and
            // any other value is treated as a barcode, so "/Details/ABC123" looks the parcel up by
            // barcode.
            var model = string.IsNullOrEmpty(id) ? null
                : Guid.TryParse(id, out gId) ? DB.ShippingParcel.FirstOrDefault(d => d.ID == gId)
                : DB.ShippingParcel.FirstOrDefault(d => d.Barcode == id);
            RenderBlock(model, view, null, "DetailsViews");
        }
        
        public ActionResult Edit(Guid? id)
        {
            var model = ShippingParcelRepository.Get(id);
            if(model == null)
            {
                // An unknown or missing id starts a new parcel owned by the current user.
                model = new ShippingParcel
                {
                    OperatorId = (Guid)CurrUser.ProviderUserKey,
                };
            }
            // Request values such as query-string fields prefill the model. Clearing ModelState
            // stops binding errors from showing on a form that has not been submitted yet.
            TryUpdateModel(model);
            ModelState.Clear();
            return View(model);
        }

        [HttpPost]
        public ActionResult Edit(ShippingParcel model, string returnUrl = null)
        {
            if(ModelState.IsValid)
            {
                try
                {
                    // Uniqueness check that excludes the parcel's own ID, so resaving a parcel
                    // with an unchanged barcode passes.
                    if(DB.ShippingParcel.Any(d => d.ID != model.ID && d.Barcode == model.Barcode))
                    {
                        // Source names the offending field for HandleError.
                        throw new Exception(@"Barcode """ + model.Barcode + @""" is already in use.") { Source = "Barcode" };
                    }
                    var m = ShippingParcelRepository.Get(model.ID);
                    if(m == null)
                    {
                        model.CreatedUtc = DateTime.UtcNow;
                        // New parcel: the creation time is stamped on the server and the posted
                        // object is queued for insert.
                        DB.ShippingParcel.InsertOnSubmit(model);
                    }
                    else
                    {
                        // Existing parcel: posted values are copied onto the loaded entity, and
                        // model then points at that entity so the lines below act on the saved
                        // record.
                        UpdateModel(m);
                        model = m;
                    }
                    if(!model.OperatorId.HasValue)
                    {
                        model.OperatorId = (Guid)CurrUser.ProviderUserKey;
                    }
                    DB.Save();
                    if(!string.IsNullOrEmpty(returnUrl))
                    {
                        // "{id}" is replaced with the saved ID, for example
                        // "/ShippingParcels/Details/{id}" becomes that parcel's details URL.
                        // Non-local URLs are ignored and fall through to the list.
                        returnUrl = returnUrl.Replace("{id}", model.ID.ToString());
                        if(Url.IsLocalUrl(returnUrl))
                        {
                            return Redirect(returnUrl);
                        }
                    }
                    return RedirectToIndex();
                }
                catch(Exception ex)
                {
                    HandleError(ex);
                }
            }
            // Reached on invalid input or after an error, so the form is shown again with the
            // posted values.
            return View(model);
        }

        public ActionResult Import(ImportDataModel model, string view = null)
        {
            try
            {
                // Each uploaded file is processed in turn. An exception in any file ends the loop,
                // but parcels already saved from earlier files or items stay saved.
                for(int i = 0; i < Request.Files.Count; i++)
                {
                    var file = Request.Files[i];
                    if(file == null || string.IsNullOrEmpty(file.FileName)) continue;
                    var ext = Path.GetExtension(file.FileName)?.ToLower();
                    if(!new[] { ".csv", ".xlsx" }.Contains(ext))
                        throw new Exception(@"Does not support file type """ + ext + @""".");
                    var uId = (Guid)CurrUser.ProviderUserKey;
                    // The temp file name is prefixed with the user's Guid so that uploads with the
                    // same name from different users do not overwrite each other.
                    var path = Path.Combine(Path.GetTempPath(), uId + Path.GetFileName(file.FileName));
                    // An OperatorId request value overrides the importing user as the default
                    // operator for imported parcels.
                    var operatorId = Utility.To<Guid>(Request["OperatorId"], null) ?? uId;
                    try
                    {
                        file.SaveAs(path);
                        IDataReader reader = null;
                        if(ext == ".csv")
                        {
                            reader = new CSVDataReader(path);
                        }
                        else if(ext == ".xlsx")
                        {
                            reader = new ExcelDataReader(path);
                        }
                        var shippingParcelReader = new ShippingParcelReader(reader);
                        foreach(var item in shippingParcelReader.GetAll())
                        {
                            // Rows are matched to existing parcels by barcode, not by ID.
                            var m = DB.ShippingParcel.FirstOrDefault(d => d.Barcode == item.Barcode);
                            if(m == null)
                            {
                                // A Created year of 1970 or earlier is treated as missing, and the
                                // import time is used instead.
                                if(item.Created.Year <= 1970)
                                {
                                    item.CreatedUtc = DateTime.UtcNow;
                                }
                                DB.ShippingParcel.InsertOnSubmit(item);
                                model.ImportItems.Add(item);
                                m = item;
                            }
                            else if(model.AutoMerge)
                            {
                                // Merge only overwrites fields the import row actually supplies.
                                // Empty strings and null values leave the stored value unchanged.
                                if(!string.IsNullOrEmpty(item.BgColor)) m.BgColor = item.BgColor;
                                if(!string.IsNullOrEmpty(item.FontColor)) m.FontColor = item.FontColor;
                                if(!string.IsNullOrEmpty(item.Comment)) m.Comment = item.Comment;
                                if(item.ShippedUtc.HasValue) m.Shipped = item.Shipped;
                                if(item.OperatorId.HasValue) m.OperatorId = item.OperatorId;
                                model.MergeItems.Add(m);
                            }
                            // Also applies to existing parcels when AutoMerge is off, so a matched
                            // parcel without an operator still gets one.
                            if(!m.OperatorId.HasValue) m.OperatorId = operatorId;
                            // Saving after every row means a failure partway through keeps the
                            // rows before it.
                            DB.Save();
                        }
                        model.Success = true;
                    }
                    finally
                    {
                        // The temp copy is deleted whether or not the import succeeded.
                        FileHelper.DeleteFile(path);
                    }
                }
            }
            catch(Exception ex)
            {
                HandleError(ex);
                model.Success = false;
            }
            RenderBlock(model, view, null, "ImportViews");
            return null;
        }
        
        [HttpPost]
        public ActionResult Delete(Guid[] id, bool physical = false)
        {
            var result = new JsonResponse();
            if(IsValidValue(ref id))
            {
                try
                {
                    // Ids that match no parcel are skipped without an error.
                    var ms = ShippingParcelRepository.Find(d => id.Contains(d.ID)).ToArray();
                    if(physical)
                    {
                        // physical=true removes the rows. Otherwise each parcel only gets a
                        // DeletedUtc stamp, which Restore can clear.
                        ShippingParcelRepository.DeleteRange(ms);
                    }
                    else
                    {
                        foreach(var d in ms)
                        {
                            d.DeletedUtc = DateTime.UtcNow;
                        }
                    }
                    DB.Save();
                }
                catch(Exception ex)
                {
                    result.message = ex.Message;
                    HandleError(ex);
                }
            }
            else
            {
                result.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "Shipping Parcel", OperatorRes.Delete), "<br/>");
            }
            // Success is true exactly when no message was recorded, whether from a caught
            // exception or an invalid selection.
            result.success = string.IsNullOrEmpty(result.message);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult Restore(Guid[] id)
        {
            var result = new JsonResponse();
            if (IsValidValue(ref id))
            {
                try
                {
                    var ms = DB.ShippingParcel.Where(d => id.Contains(d.ID)).ToArray();
                    foreach (var d in ms)
                    {
                        // Clearing DeletedUtc undoes a soft delete. Rows removed with
                        // physical=true cannot be found here.
                        d.DeletedUtc = null;
                    }
                    DB.Save();
                }
                catch (Exception ex)
                {
                    result.message = ex.Message;
                    HandleError(ex);
                }
            }
            else
            {
                result.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "Shipping Parcel", "Restore"), "<br/>");
            }
            result.success = string.IsNullOrEmpty(result.message);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
