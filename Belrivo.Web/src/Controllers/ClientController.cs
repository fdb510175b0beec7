/*
 * Manages client records: a filterable list, create and edit, details, deletion, and emailing a
 * client an inventory report. Index stores the list's query arguments under the Client_ prefix
 * with CacheArgs, and RedirectToIndex restores them with GetCacheArgs. As a result, returning from
 * Edit, Details or a failed lookup shows the same filtered list. Data goes through
 * ClientRepository, and Save is called after each Add, Update or DeleteRange. Script callers get a
 * JsonResponse carrying success and message.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Obtanix.Web.Mvc;
using System.Web.Security;
using Belrivo.Web.Models;
using Belrivo.DAL;
using Obtanix.User;
using Obtanix.Localization;
using System.Data.Entity.Validation;
using Obtanix.Configuration;
using System.Net.Mail;
using System.Web.Routing;

namespace Belrivo.Web.Controllers
{
    public class ClientController : BelrivoControllerBase
    {
        /// <summary>
        /// The prefix keeps this controller's cached list arguments apart from those of other
        /// controllers that use the same helpers.
        /// </summary>
        const string _preKey = "Client_";
        /// <summary>
        /// These are the argument names that CacheArgs writes and GetCacheArgs reads back.
        /// </summary>
        static readonly string[] _listKeys = ObtanixControllerBase.listKeys.ToArray();
        #region Action

        public ActionResult Index()
        {
            // An Expires of zero marks the list as already stale, so going back re-requests
            // current data.
            Response.Expires = 0;
            CacheArgs(_preKey, _listKeys);
            ClientDataList model = new ClientDataList();
            model.FillData(ClientRepository.Find(model.Keyword));
            // A partial request receives only the List view, while a full request gets the Index
            // page.
            return View(IsRequestPartial ? "List" : "Index", model);
        }


        public ActionResult RedirectToIndex()
        {
            return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
        }

        public ActionResult Edit(Guid? id)
        {
            // A null or unknown id yields a new empty Client, so one view serves both create and
            // edit.
            var model = ClientRepository.Get(id) ?? new Client();

            return View(model);
        }

        [HttpPost]
        public ActionResult Edit(Client model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // An empty ID marks a record not yet stored, which decides between Add and
                    // Update.
                    if (model.ID == Guid.Empty)
                    {

                        ClientRepository.Add(model);

                    }
                    else
                    {

                        ClientRepository.Update(model);
                    }
                    ClientRepository.Save();
                    // The redirect happens only after Save succeeds; on an exception the edit view
                    // is shown again with the posted values.
                    return RedirectToIndex();
                }
                catch (Exception e)
                {
                    HandleError(e);
                }
            }
            return View(model);
        }

        public ActionResult Details(Guid? id)
        {
            Client model = ClientRepository.Get(id);
            if (model == null)
            {
                // 找不到记录
                return RedirectToIndex();
            }
            return View(model);
        }


        public ActionResult SendEmailToClient(Guid? id, string subject = null)
        {
            Client model = ClientRepository.Get(id);
            // For a missing record, plain requests go back to the list, and AJAX callers get a
            // failed JsonResponse.
            if (model == null)
            {
                // 找不到记录
                if (!IsAjaxRequest)
                {
                    return RedirectToIndex();
                }
                return Json(new JsonResponse() { success = false, message = "Not found this client." }, JsonRequestBehavior.AllowGet);
            }

            try
            {
                // The sender comes from the SystemEmail and SystemEmailSender app settings; the
                // recipient is the client's own Email and Name.
                using (MailMessage mailMsg = new MailMessage(new MailAddress(ConfigHelper.GetAppSettingValue("SystemEmail"), ConfigHelper.GetAppSettingValue("SystemEmailSender")), new MailAddress(model.Email, model.Name)))
                {
                    mailMsg.Subject = subject ?? "Inventory Count";
                    // 邮件正文为html格式, 正文从视图读取
                    mailMsg.IsBodyHtml = true;
                    // The body is the HTML rendered by the Transfer controller's Index action with
                    // the EmailInventoryCount template for this client, with isDraft false.
                    mailMsg.Body = this.ActionInternal("Index", "Transfer", new RouteValueDictionary { { "template", "EmailInventoryCount" }, { "isDraft", false }, { "clientId", model.ID } });

                    // 使用SMTP的方式来发送邮件：
                    using (SmtpClient client = new SmtpClient())
                    {
                        // A parameterless SmtpClient takes its host and credentials from the
                        // application's mail configuration.
                        client.Send(mailMsg);
                    }
                }
            }
            catch (Exception e)
            {
                HandleError(e);
                // After a failure, AJAX callers get the exception text, while a plain request
                // falls through to View(model) as on success.
                if (IsAjaxRequest)
                {
                    return Json(new JsonResponse() { success = false, message = e.Message }, JsonRequestBehavior.AllowGet);
                }

            }
            if (IsAjaxRequest)
            {

                return Json(new JsonResponse() { success = true, message = $"Email has been successfully sent to the {model.Name} ({model.Email})." }, JsonRequestBehavior.AllowGet);
            }

            return View(model);
        }

        [HttpPost]
        public ActionResult Delete(Guid[] id)
        {
            JsonResponse jr = new JsonResponse();

            // Only administrators reach the repository; everyone else gets "Permission denied.".
            if (BelrivoRoles.IsAdministrator())
            {
                if (IsValidValue(ref id))
                {
                    try
                    {
                        // One query loads every client whose ID is in the array, and they are
                        // removed together; ids with no record simply match nothing.
                        ClientRepository.DeleteRange(ClientRepository.Find(d => id.Contains(d.ID)));
                        ClientRepository.Save();
                    }
                    catch (Exception e)
                    {
                        jr.message = e.Message;
                        HandleError(e);
                    }
                }
                else
                {
                    jr.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "client", OperatorRes.Delete));
                }
            }
            else
            {
                jr.message = "Permission denied.";
            }
            // success is true only when no branch left a message.
            jr.success = string.IsNullOrEmpty(jr.message);

            return Json(jr, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
