/*
 * Admin pages for editing stored text templates: a generic one picked by type, and fixed sets for
 * the load-in and load-out print check sheets and the packing slip. Each GET action copies the
 * Content of the relevant templates into a view model. The matching POST fetches the same
 * templates again, adds any that are not yet stored, copies the posted content onto them and
 * commits everything with one Save. Errors go to HandleError, and the form is shown again in every
 * case.
 */
using Belrivo.DAL;
using Belrivo.Web.Areas.Manage.Models;
using Belrivo.Web.Controllers;
using Belrivo.Web.Helpers;
using Obtanix.Data;
using System;
using System.Linq;
using System.Web.Mvc;

namespace Belrivo.Web.Areas.Manage.Controllers
{
	public class TemplateController : BelrivoControllerBase
	{
		public ActionResult Edit(string type)
		{
			// A missing type gives 404, because the type is the only key used to find the
			// template.
			if(string.IsNullOrEmpty(type))
			{
				return HttpNotFound();
			}

			// When nothing is stored for this type, an unsaved template with the type preset is
			// shown, so the POST will create it.
			var model = TemplateRepository.Find(null, type).FirstOrDefault()
						?? new Template() { Type = type };

			return View(model);
		}

		/// <summary>
		/// Turning off request validation lets template markup in the posted text reach the action.
		/// </summary>
		[ValidateInput(false)]
		[HttpPost]
		public ActionResult Edit(Template model)
		{
			if(ModelState.IsValid)
			{
				try
				{
					// The stored template is found by the posted Type rather than by the posted
					// ID, and only the first match is updated.
					var template = TemplateRepository.Find(null, model.Type).FirstOrDefault();
					if(template == null)
					{
						TemplateRepository.Add(model);
					}
					else
					{
						// UpdateModel copies the posted form values onto the fetched entity, and
						// the view then shows that entity in place of the posted object.
						UpdateModel(template);
						model = template;
					}

					TemplateRepository.Save();

					ShowMessage("Saved.");
				}
				catch(Exception exp)
				{
					HandleError(exp);
				}
			}

			return View(model);
		}

		#region Load In
		public ActionResult LoadInPrint()
		{
			// The getters evidently return a template object even when none is stored, since the
			// POST checks for an empty ID instead of null.
			var model = new TransferPrintTemplateModel()
			{
				Header = TemplateRepository.GetLoadInPrintHeader().Content,
				Body = TemplateRepository.GetLoadInPrintCheckSheetBody().Content,
				Footer = TemplateRepository.GetLoadInPrintFooter().Content
			};

			return View(model);
		}

		[HttpPost]
		[ValidateInput(false)]
		public ActionResult LoadInPrint(TransferPrintTemplateModel model)
		{
			if (ModelState.IsValid)
			{
				try
				{
					var header = TemplateRepository.GetLoadInPrintHeader();
					var body = TemplateRepository.GetLoadInPrintCheckSheetBody();
					var footer = TemplateRepository.GetLoadInPrintFooter();

					// An empty ID marks a template that is not stored yet; it is added here so
					// that the Save below writes it along with the existing ones.
					if (header.ID == Guid.Empty)
					{
						TemplateRepository.Add(header);
					}

					if (body.ID == Guid.Empty)
					{
						TemplateRepository.Add(body);
					}

					if (footer.ID == Guid.Empty)
					{
						TemplateRepository.Add(footer);
					}

					// Content is copied after the adds, and one Save then commits new and existing
					// templates together, so either all three are saved or the error is handled.
					header.Content = model.Header;
					body.Content = model.Body;
					footer.Content = model.Footer;

					TemplateRepository.Save();

					ShowMessage("Saved.");
				}
				catch (Exception exp)
				{
					HandleError(exp);
				}
			}
			return View(model);
		}
		#endregion Load In

		#region Load Out
		public ActionResult LoadOutPrint()
		{
			var model = new TransferPrintTemplateModel()
			{
				Header = TemplateRepository.GetLoadOutPrintHeader().Content,
				Body = TemplateRepository.GetLoadOutPrintCheckSheetBody().Content,
				Footer = TemplateRepository.GetLoadOutPrintFooter().Content
			};

			return View(model);
		}

		[HttpPost]
		[ValidateInput(false)]
		public ActionResult LoadOutPrint(TransferPrintTemplateModel model)
		{
			if (ModelState.IsValid)
			{
				try
				{
					// Same steps as LoadInPrint, applied to the Load Out header, check sheet body
					// and footer.
					var header = TemplateRepository.GetLoadOutPrintHeader();
					var body = TemplateRepository.GetLoadOutPrintCheckSheetBody();
					var footer = TemplateRepository.GetLoadOutPrintFooter();

					if (header.ID == Guid.Empty)
					{
						TemplateRepository.Add(header);
					}

					if (body.ID == Guid.Empty)
					{
						TemplateRepository.Add(body);
					}

					if (footer.ID == Guid.Empty)
					{
						TemplateRepository.Add(footer);
					}

					header.Content = model.Header;
					body.Content = model.Body;
					footer.Content = model.Footer;

					TemplateRepository.Save();

					ShowMessage("Saved.");
				}
				catch (Exception exp)
				{
					HandleError(exp);
				}
			}
			return View(model);
		}
		#endregion Load Out

		#region Packingslip
		public ActionResult PackingSlip()
		{
			// The packing slip has two shared blocks in addition to its header, body and footer.
			var model = new TransferPrintTemplateModel()
			{
				Header = TemplateRepository.GetPackingSlipPrintHeader().Content,
				Body = TemplateRepository.GetPackingSlipPrintBody().Content,
				Footer = TemplateRepository.GetPackingSlipPrintFooter().Content,
				CommonBlock1 = TemplateRepository.GetPackingSlipPrintCommonBlock1().Content,
				CommonBlock2 = TemplateRepository.GetPackingSlipPrintCommonBlock2().Content
			};

			return View(model);
		}

		[HttpPost]
		[ValidateInput(false)]
		public ActionResult PackingSlip(TransferPrintTemplateModel model)
		{
			if (ModelState.IsValid)
			{
				try
				{
					var header = TemplateRepository.GetPackingSlipPrintHeader();
					var body = TemplateRepository.GetPackingSlipPrintBody();
					var footer = TemplateRepository.GetPackingSlipPrintFooter();

					#region Packingslip
					if (header.ID == Guid.Empty)
					{
						TemplateRepository.Add(header);
					}

					if (body.ID == Guid.Empty)
					{
						TemplateRepository.Add(body);
					}

					if (footer.ID == Guid.Empty)
					{
						TemplateRepository.Add(footer);
					}

					header.Content = model.Header;
					body.Content = model.Body;
					footer.Content = model.Footer;
					#endregion Packingslip

					#region Common Blocks
					// The common blocks follow the same add-if-new rule and are committed by the
					// same Save as the header, body and footer.
					var commonBlock1 = TemplateRepository.GetPackingSlipPrintCommonBlock1();
					var commonBlock2 = TemplateRepository.GetPackingSlipPrintCommonBlock2();

					if (commonBlock1.ID == Guid.Empty)
					{
						TemplateRepository.Add(commonBlock1);
					}

					if (commonBlock2.ID == Guid.Empty)
					{
						TemplateRepository.Add(commonBlock2);
					}

					commonBlock1.Content = model.CommonBlock1;
					commonBlock2.Content = model.CommonBlock2;
					#endregion Common Blocks

					TemplateRepository.Save();

					ShowMessage("Saved.");
				}
				catch (Exception exp)
				{
					HandleError(exp);
				}
			}
			return View(model);
		}
		#endregion Packingslip
	}
}
