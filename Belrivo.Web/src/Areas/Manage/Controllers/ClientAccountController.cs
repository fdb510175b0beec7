/*
 * Administrator-only management of client accounts stored through ASP.NET Identity in a
 * ClientAccountDbContext. Index saves the list query arguments under the "ClientAccount_" prefix,
 * and RedirectToIndex replays them, so a successful save sends the user back to the same filtered
 * page. Edit either creates an account or updates the stored one, makes sure it is in the
 * "Clients" role, and can replace its password hash. Delete removes the selected accounts and
 * reports the outcome as JSON. Every action works on the one context field, which is disposed with
 * the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrivo.ClientSystem;
using Obtanix.Web.Mvc;
using Belrivo.ClientSystem.Models;
using Belrivo.Web.Controllers;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Web.Mvc;
using Microsoft.AspNet.Identity;
using Obtanix.Localization;


namespace Belrivo.Web.Areas.Manage.Controllers
{
  [Authorize(Roles = "Administrator")]
  public class ClientAccountController : BelrivoControllerBase
  {
    /// <summary>
    /// One context per controller instance; the UserManager and RoleManager built in Edit wrap this
    /// same context, so all their reads and writes go through it.
    /// </summary>
    public ClientAccountDbContext ClientAccountDb = new ClientAccountDbContext();
    private const string _preKey = "ClientAccount_";
    /// <summary>
    /// Adds "clientId" to the shared list keys, so a client filter survives the round trip through
    /// RedirectToIndex.
    /// </summary>
    private static readonly string[] _listKeys = ObtanixControllerBase.listKeys.Union(new string[] { "clientId" }).ToArray();

    public ActionResult Index()
    {
      // Makes the list page expire at once, so returning to it fetches fresh data.
      Response.Expires = 0;
      CacheArgs(_preKey, _listKeys);

      var model = new Manage.Models.ClientAccountDataList(
        RouteData, null, true, true
        );
      model.FillData(ClientAccountDb.Users);
      return View(IsRequestPartial ? "List" : "Index", model);
    }

    public ActionResult RedirectToIndex()
    {
      return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        ClientAccountDb.Dispose();
      }
      base.Dispose(disposing);
    }

    public ActionResult Edit(string id)
    {
      // Both an empty id and an id with no match leave item null, and either way a blank new
      // account is shown.
      var item = string.IsNullOrEmpty(id) ? null : new UserManager<ClientAccount>(new UserStore<ClientAccount>(ClientAccountDb))
            .FindById(id);

      ViewBag.isNew = item == null;
      if (item == null)
      {
        item = new ClientAccount();
      }
      return View(item);
    }

    [HttpPost]
    public ActionResult Edit(ClientAccount model, string password)
    {
      var userMgr = new UserManager<ClientAccount>(new UserStore<ClientAccount>(ClientAccountDb));

      // The posted Id decides the path: no stored user with that Id means create, otherwise
      // update.
      var item = userMgr.FindById(model.Id);
      ViewBag.isNew = item == null;
      if (ModelState.IsValid)
      {
        try
        {
          // Only UserName and ClientId are copied onto the stored user; other posted fields are
          // ignored on update.
          if (item != null)
          {
            item.UserName = model.UserName;
            item.ClientId = model.ClientId;
          }
          var result = item == null ? userMgr.Create(model) : userMgr.Update(item);
          if (!result.Succeeded)
          {
            // The first Identity error becomes the exception text; the catch hands it to
            // HandleError and the form is shown again.
            throw new Exception(result.Errors.FirstOrDefault());
          }
          if (item == null)
          {
            // After Create, item is still null, so the new user is reloaded by name to get its Id
            // and roles for the steps below.
            item = userMgr.FindByName(model.UserName);
          }
          var roleName = "Clients";
          // The role is looked up by name first, so saving an account again does not add it to
          // "Clients" twice.
          if (!item.Roles.Any(d => d.Role.Name == roleName))
          {
            var roleMgr = new RoleManager<IdentityRole>(new RoleStore<IdentityRole>(ClientAccountDb));

            var role = roleMgr.FindByName(roleName);
            // The "Clients" role is created the first time it is needed.
            if (role == null)
            {
              role = new IdentityRole { Name = roleName };
              result = roleMgr.Create(role);
              if (!result.Succeeded)
              {
                throw new Exception(result.Errors.FirstOrDefault());
              }
            }
            result = userMgr.AddToRole(item.Id, roleName);
            if (!result.Succeeded)
            {
              throw new Exception(result.Errors.FirstOrDefault());
            }
          }

          // An empty password leaves the current hash as it is, so an edit without a password
          // keeps the old one.
          if (!string.IsNullOrEmpty(password))
          {
            // The hash is set directly and saved, so no current password is needed to replace it.
            item.PasswordHash = userMgr.PasswordHasher.HashPassword(password);
            result = userMgr.Update(item);
            if (!result.Succeeded)
            {
              throw new Exception(result.Errors.FirstOrDefault());
            }
          }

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
      var message = new JsonResponse();
      if (IsValidValue(ref id))
      {
        try
        {
          // The Guid ids are turned into strings before the lookup.
          var items = ClientAccountDb.Users
            .Find(ids: id.Select(d => d.ToString()));
          // ToArray reads all matches first, so the set is not changed while it is being
          // enumerated.
          foreach (var item in items.ToArray())
          {
            ClientAccountDb.Users.Remove(item);
          }
          // One SaveChanges for all the removals, so a failure leaves every selected account in
          // place.
          ClientAccountDb.SaveChanges();
        }
        catch (Exception ex)
        {
          message.message = ex.Message;
          HandleError(ex);
        }
      }
      else
      {
        message.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "client account", OperatorRes.Delete), "<br/>");
      }
      // Success is true only when no error text was set.
      message.success = string.IsNullOrEmpty(message.message);
      return Json(message, JsonRequestBehavior.AllowGet);
    }
  }
}
