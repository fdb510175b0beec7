/*
 * Serves the packing slip list, its detail, print and edit pages, and admin deletion. Index stores
 * the request's query arguments under the "PackingSlip_" prefix, and RedirectToIndex replays them,
 * so every return to the list keeps the last filters. Details can flip the completion state and
 * append an HTML log entry, build a landscape PDF from stored templates, or render a named block.
 * The edit post checks the reference is free, then saves the slip, relinks the chosen load-outs
 * (client transfers) and registers unknown RMP numbers as suppliers inside one transaction.
 */
using Belrivo.DAL;
using Belrivo.Web.Extensions;
using Belrivo.Web.Helpers;
using Belrivo.Web.Models;
using iTextSharp.text;
using Obtanix.Common;
using Obtanix.Data;
using Obtanix.User;
using Obtanix.Web.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.Mvc;

namespace Belrivo.Web.Controllers
{
    public class PackingSlipController : BelrivoControllerBase
    {
        /// <summary>
        /// Base list keys plus this list's four filters; Union drops any name already in the base
        /// set.
        /// </summary>
        private static readonly string[] _listKeys = ObtanixControllerBase.listKeys.Union(new[] { "fromDate", "toDate", "toRmp", "isDraft" }).ToArray();
        private const string _preKey = "PackingSlip_";
        public ActionResult Index()
        {
            //--------------------Do not cache the current page--------------
            Response.Expires = 0;

            //--------------------Store the args of current request--------------
            CacheArgs(_preKey, _listKeys);

            //--------------------Get necessary data--------------
            PackingSlipDataList currDataList = new PackingSlipDataList();
            // Every filter comes from the data list's own properties, so the query matches what
            // the list view shows as active filters.
            currDataList.FillData(PackingSlipRepository.Find(keyword: currDataList.Keyword, toRmp: currDataList.ToRMP, sDate: currDataList.FromDate, eDate: currDataList.ToDate, isDraft: currDataList.IsDraft));

            //--------------------prepare result--------------
            return View(this.IsRequestPartial ? "List" : "Index", currDataList);
        }

        public ActionResult RedirectToIndex()
        {
            // Rebuilds the route values cached by the last Index call, so edits and deletes return
            // to the same filtered page.
            return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
        }

        public ActionResult Details(Guid? id, string template = null, bool? completed = null)
        {
            var packingSlip = PackingSlipRepository.Get(id);
            // A null or unknown id leads back to the filtered list instead of an empty detail
            // page.
            if (packingSlip == null)
            {
                return RedirectToIndex();
            }

            // Acts only when the requested state differs from the stored one: completed=true on a
            // slip already completed changes nothing, adds no log line and skips the save.
            if (completed.HasValue && (packingSlip.Completed != null) != completed)
            {
                // True stamps the current time as the completion moment; false clears it, which is
                // what marks the slip as open again.
                packingSlip.Completed = completed.Value ? DateTime.Now : (DateTime?)null;
                // Logs holds HTML, and each later entry starts with a line break so entries show
                // on separate lines.
                packingSlip.Logs += string.Format("<br />{0} <b>{1}</b> {2} the packing slip record {3}", DateTime.Now, CurrUser.GetFullName() + "(" + CurrUser.UserName + ")", packingSlip.Completed == null ? "uncompleted" : "completed", packingSlip.Reference);

                PackingSlipRepository.Save();
            }

            if (!string.IsNullOrEmpty(template))
            {
                // ToLower makes "Print" and "PRINT" take the PDF path too.
                if (template.ToLower() == "print")
                {
                    var dataDictionary = packingSlip.GetDataDictionary();
                    // The product list is rendered as a partial and stored under "ProductList", so
                    // the header, body, footer and block templates can all place it.
                    dataDictionary["ProductList"] = PartialInternal("Blocks/ProductList", new FieldBlockArgs<PackingSlip>() { Id = packingSlip.ID, Element = packingSlip, Template = template });

                    // Common blocks whose template yields empty content are dropped. 842 by 595
                    // points is A4 in landscape.
                    return new PdfFileResult(header: TemplateRepository.GetPackingSlipPrintHeader().GenerateContent(dataDictionary), footer: TemplateRepository.GetPackingSlipPrintFooter().GenerateContent(dataDictionary), body: TemplateRepository.GetPackingSlipPrintBody().GenerateContent(dataDictionary), commonBlocks: new[] { TemplateRepository.GetPackingSlipPrintCommonBlock1().GenerateContent(dataDictionary), TemplateRepository.GetPackingSlipPrintCommonBlock2().GenerateContent(dataDictionary), }.Where(d => !string.IsNullOrEmpty(d)).Select(d => new PdfFileResult.CommonBlock(d))) { PageSize = new RectangleReadOnly(842, 595) };
                }
                // Any other template is written straight to the response, and returning null stops
                // MVC from adding a view after it.
                RenderBlock(new FieldBlockArgs<PackingSlip>() { Id = packingSlip.ID, Element = packingSlip, Template = template }, template);
                return null;
            }
            return View(packingSlip);
        }

        public ActionResult Edit(Guid? id)
        {
            var element = PackingSlipRepository.Get(id) ?? new PackingSlip() { Date = DateTime.Now, FromLocation = Config.PackingSlip.FromLocation, FromRMP = Config.PackingSlip.FromRMP };
            return View(element);
        }

        [HttpPost]
        public ActionResult Edit(PackingSlip model)
        {
            // Adding this error makes ModelState invalid, so nothing is saved and the form is
            // shown again.
            if (model.LoadOutIds.Count < 1)
            {
                ModelState.AddModelError("loadOutId", "Please select some load-out.");
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Lookup by reference that leaves out this slip's own ID; a hit means another
                    // slip already uses the reference. Source is set to the field name before the
                    // exception reaches HandleError.
                    if (PackingSlipRepository.Get(model.Reference, model.ID.ToSingleArray()) != null)
                    {
                        throw new Exception(string.Format("The value \"{1}\" for \"{0}\" is existed.", "Reference", model.Reference)) { Source = "Reference" };
                    }

                    var currUserFullName = CurrUser.GetFullName();
                    // Null here means the post is for a new slip.
                    var element = PackingSlipRepository.Get(model.ID);
                    // All saves below commit together only when Complete runs; an exception before
                    // it leaves the scope uncompleted and the work is rolled back.
                    using (var scope = new TransactionScope())
                    {
                        if (element == null)
                        {
                            // A new slip gets the operator and the first log entry, which has no
                            // leading line break.
                            element = new PackingSlip() { Operator = CurrUser.GetFullName(), Logs = string.Format("{0} <b>{1}</b> created the packing slip record {2}", DateTime.Now, CurrUser.GetFullName() + "(" + CurrUser.UserName + ")", model.Reference) };
                            PackingSlipRepository.Add(element);
                        }
                        else
                        {
                            // Each edit of an existing slip adds one log line, even when nothing
                            // changed.
                            element.Logs += string.Format("<br/>{0} <b>{1}</b> edited the content of {2}", DateTime.Now, CurrUser.GetFullName() + "(" + CurrUser.UserName + ")", model.Reference);
                        }

                        // Only these seven properties are copied from the posted form, so Logs,
                        // Operator and Completed cannot be set through it.
                        UpdateModel(element, new[] { "Reference", "Date", "FromLocation", "FromRMP", "ToLocation", "ToRMP", "AwbNumber" });
                        // The slip is saved before the transfers are relinked; they then copy its
                        // ID, Date and AwbNumber.
                        PackingSlipRepository.Save();
                        {
                            // Transfers linked to this slip but no longer selected are detached.
                            foreach (var d in element.ClientTransfers.Where(d => !model.LoadOutIds.Contains(d.ID)))
                            {
                                d.PackingSlipId = null;
                            }

                            // Each selected transfer is attached, even one linked to another slip,
                            // and takes the slip's date and AWB number so both records agree.
                            foreach (var d in ClientTransferRepository.Find(d => model.LoadOutIds.Contains(d.ID)))
                            {
                                d.PackingSlipId = element.ID;
                                d.Date = element.Date;
                                d.AwbNumber = element.AwbNumber;
                            }
                            ClientTransferRepository.Save();
                        }

                        // An RMP number with no supplier yet gets one named after the matching
                        // location, e.g. a new FromRMP becomes a supplier named FromLocation.
                        if (SupplierRepository.Get(model.FromRMP) == null)
                        {
                            SupplierRepository.Add(new Supplier() { Name = model.FromLocation, RMPNumber = model.FromRMP });
                            SupplierRepository.Save();
                        }
                        if (SupplierRepository.Get(model.ToRMP) == null)
                        {
                            SupplierRepository.Add(new Supplier() { Name = model.ToLocation, RMPNumber = model.ToRMP });
                            SupplierRepository.Save();
                        }

                        scope.Complete();
                    }
                    // Redirects to the details page only after the transaction has been completed.
                    return RedirectToAction("Details", new { id = element.ID });
                }
                catch (Exception ex)
                {
                    // The error is handled and the posted model is shown again below.
                    HandleError(ex);
                }
            }
            return View(model);
        }

        [HttpPost]
        public ActionResult Delete(Guid[] id)
        {
            var response = new JsonResponse();
            // Non-administrators get "Permission denied." and nothing is deleted.
            if (BelrivoRoles.IsAdministrator())
            {
                // When IsValidValue rejects the id array, a select-an-object message is sent back
                // instead.
                if (IsValidValue(ref id))
                {
                    try
                    {
                        // Deletes every slip whose ID is in the posted array; IDs that match
                        // nothing are ignored.
                        PackingSlipRepository.DeleteRange(PackingSlipRepository.Find(d => id.Contains(d.ID)));
                        PackingSlipRepository.Save();
                    }
                    catch (Exception ex)
                    {
                        response.message = ex.Message;
                        HandleError(ex);
                    }
                }
                else
                {
                    response.AppendMessage(string.Format(Obtanix.Localization.OperatorRes.PleaseSelectObj, "packing slip", Obtanix.Localization.OperatorRes.Delete));
                }
            }
            else
            {
                response.message = "Permission denied.";
            }

            // Success is true only when no step set a message.
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Reloads the slip by Id for a partial block; Element is null when the id matches nothing.
        /// </summary>
        public void Block(FieldBlockArgs<PackingSlip> args)
        {
            //--------------Get necessary data--------------
            args.Element = PackingSlipRepository.Get(args.Id);

            //--------------Render result--------------
            RenderBlock(args, args.Template);
        }
    }
}
