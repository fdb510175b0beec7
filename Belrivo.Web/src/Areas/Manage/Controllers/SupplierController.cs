/*
 * Administrator-only pages for listing, editing and deleting suppliers. Index stores the current
 * list arguments under the "Supplier_" prefix. RedirectToIndex reads them back with the same
 * prefix and keys, so returning from Edit goes back to the same list arguments. Edit saves a
 * supplier only when its RMP number is not already in use, and Delete answers with JSON whose
 * success flag depends only on whether a message was collected.
 */
using Belrivo.DAL;
using Belrivo.Web.Areas.Manage.Models;
using Belrivo.Web.Controllers;
using Belrivo.Web.Models;
using Obtanix.Configuration;
using Obtanix.Data;
using Obtanix.Localization;
using Obtanix.User;
using Obtanix.Web.Mvc;
using System;
using System.Linq;
using System.Web.Mvc;

namespace Belrivo.Web.Areas.Manage.Controllers
{
	[Authorize(Roles = nameof(RoleType.Administrator))]
	public class SupplierController : BelrivoControllerBase
	{
		private const string _preKey = "Supplier_";

		private static readonly string[] _listKeys = listKeys.ToArray();

		public ActionResult Index()
		{
			Response.Expires = 0;
			CacheArgs(_preKey, _listKeys);
			var data = new SupplierDataList();
			data.FillData(SupplierRepository.Find(data.Keyword));
			// Partial requests get only the "List" view so the grid can be refreshed in place,
			// while full requests get the whole "Index" page.
			return View(IsRequestPartial ? "List" : "Index", data);
		}

		public ActionResult RedirectToIndex()
		{
			return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
		}

		public ActionResult Edit(Guid? id)
		{
			var model = SupplierRepository.Get(id) ?? new Supplier();
			return View(model);
		}

		[HttpPost]
		public ActionResult Edit(Supplier model)
		{
			if (ModelState.IsValid)
			{
				try
				{
					// Saving happens only when this lookup by RMP number, given the model's own
					// ID, returns null; any other result attaches the error to the RMPNumber field
					// and shows the form again.
					if (SupplierRepository.Get(model.RMPNumber, new[] { model.ID }) == null)
					{
						// An empty ID marks a supplier that is not yet stored, so it is added
						// rather than updated.
						if (model.ID == Guid.Empty)
						{
							SupplierRepository.Add(model);
						}
						else
						{
							SupplierRepository.Update(model);
						}
						SupplierRepository.Save();
						return RedirectToIndex();
					}

					ModelState.AddModelError("RMPNumber", "This RMP has already been used.");
				}
				catch (Exception exp)
				{
					HandleError(exp);
				}
			}

			return View(model);
		}

		[HttpPost]
		public ActionResult Delete(Guid[] id)
		{
			var msg = new JsonResponse();
			if (IsValidValue(ref id))
			{
				try
				{
					SupplierRepository.DeleteRange(SupplierRepository.Find(d => id.Contains(d.ID)));
					SupplierRepository.Save();
				}
				catch (Exception exp)
				{
					msg.message = exp.Message;
					HandleError(exp);
				}
			}
			else
			{
				msg.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "supplier", OperatorRes.Delete), "<br/>");
			}

			// Success is true exactly when no message was set, so both a caught exception and an
			// invalid selection report failure.
			msg.success = string.IsNullOrEmpty(msg.message);
			return Json(msg);
		}
	}
}
