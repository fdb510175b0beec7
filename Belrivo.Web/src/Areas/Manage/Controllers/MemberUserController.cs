/*
 * Administrator-only management of member users through System.Web.Security.Membership and the
 * MemberUser wrapper. Index pages through users whose name matches the keyword and hides the
 * "admin" account. Edit registers a new user or updates one found by user name, with UserModel
 * carrying the form fields. Delete removes users, and LockOut disables or re-enables them, both
 * answering in JSON. List arguments are cached and replayed through RedirectToIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrivo.Web.Controllers;
using Obtanix.User;
using Obtanix.Web.Mvc;
using System.Web.Security;
using System.Web.Mvc;
using Obtanix.Localization;

namespace Belrivo.Web.Areas.Manage.Controllers
{
  [Authorize(Roles = "Administrator")]
  public class MemberUserController : BelrivoControllerBase
  {
    private const string _preKey = "MemberUser_";
    private static readonly string[] _listKeys = ObtanixControllerBase.listKeys.ToArray();

    public ActionResult Index()
    {
      Response.Expires = 0;
      CacheArgs(_preKey, _listKeys);
      var model = new Manage.Models.MemberUserDataList();
      // An empty keyword becomes "%%", a wildcard pattern that matches every name.
      var keyword = string.IsNullOrEmpty(model.Keyword) ? "%%" : model.Keyword;
      // Membership pages are zero-based, hence CurrentPage - 1; Total comes back as the full match
      // count, which can include "admin".
      model.Items = Membership.FindUsersByName(keyword, model.CurrentPage - 1, model.PageSize, out model.Total)
        .Cast<MembershipUser>()
        .Where(d => "admin" != d.UserName)
        .Select(d => new MemberUser(d));
      // "admin" counts out of the total only when the keyword finds it.
      if (Membership.FindUsersByName(keyword).Cast<MembershipUser>().Any(d => "admin" == d.UserName))
        model.Total--;
      return View(IsRequestPartial ? "List" : "Index", model);
    }

    public ActionResult RedirectToIndex()
    {
      return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
    }

    public ActionResult Edit(string id)
    {
      Guid guid;
      // An id that parses as a Guid looks the user up by key, and any other id looks the user up
      // by name.
      var model = new Manage.Models.UserModel(
        string.IsNullOrEmpty(id) ? null : Guid.TryParse(id, out guid) ? MemberUser.GetUser(guid, false) : MemberUser.GetUser(id, false));
      return View(model);
    }

    [HttpPost]
    public ActionResult Edit(Manage.Models.UserModel model)
    {
      if (!model.IsCreate)
      {
        // Password is required only when creating, so updates drop its validation error and keep
        // the old password.
        ModelState.Remove("Password");
      }
      if (ModelState.IsValid)
      {
        try
        {
          // On update the user is found by the posted UserName, so the user name is what
          // identifies an existing user.
          var user = model.IsCreate
            ? MemberUser.Register(model.UserName, model.Email, model.Password, false, true)
            : MemberUser.GetUser(model.UserName, false);
          // The form values are copied onto the user first, then Save stores them.
          model.Update(user);
          user.Save();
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
        foreach (var n in id)
        {
          MemberUser.DeleteUser(n);
        }
      }
      else
      {
        message.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "employee", OperatorRes.Delete));
      }
      message.success = string.IsNullOrEmpty(message.message);
      return Json(message, JsonRequestBehavior.AllowGet);
    }

    public ActionResult LockOut(Guid[] id, bool lockOut = true)
    {
      var message = new JsonResponse();
      if (IsValidValue(ref id))
      {
        foreach (var n in id)
        {
          var user = MemberUser.GetUser(n);
          if (user != null)
          {
            // Locked-out users are unlocked only when lockOut is false; locking never sets the
            // locked-out flag.
            if (!lockOut && user.IsLockedOut)
            {
              user.UnlockUser();
            }
            // Locking is done through approval: lockOut true sets IsApproved to false, and false
            // sets it back to true.
            user.IsApproved = !lockOut;
            user.Save();
          }
        }
      }
      else
      {
        message.AppendMessage(string.Format(OperatorRes.PleaseSelectObj, "employee", lockOut ? "lock out" : "unlock"));
      }
      message.success = string.IsNullOrEmpty(message.message);
      return Json(message, JsonRequestBehavior.AllowGet);
    }
  }
}
