/*
 * Handles sign-in, sign-out, profile editing and password changes for the current member. Each
 * POST action follows the same pattern: check model state, call the member API inside try/catch,
 * pass any exception to HandleError and redisplay the form with the posted model. Successful login
 * and logoff both leave through RedirectToLocal.
 */
using System;
using System.Web.Security;
using System.Web.Mvc;
using Obtanix.User;
using Belrivo.Web.Models;
using System.ComponentModel.DataAnnotations;
namespace Belrivo.Web.Controllers
{
    /// <summary>
    /// Class-level Authorize requires a signed-in user for every action; only the two Login actions
    /// opt out with AllowAnonymous.
    /// </summary>
    [Authorize]
    public class AccountController : BelrivoControllerBase
    {
        #region Login
        // GET: /Account/Login
        [AllowAnonymous]
        public ActionResult Login(string returnUrl = null)
        {
            return View();
        }

        // POST: /Account/Login
        [HttpPost]
        [AllowAnonymous]
        public ActionResult Login(LoginModel model, string returnUrl)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // Any exception from Login skips the redirect and falls through to redisplay
                    // the form.
                    MemberUser.Login(model.UserName, model.Password, model.RememberMe);
                    return RedirectToLocal(returnUrl);
                }
                catch (Exception e)
                {
                    HandleError(e);
                }
            }
            // Reached on invalid model state or after a caught error; returning the posted model
            // keeps what the user typed.
            return View(model);
        }
        /// <summary>
        /// Logoff
        /// </summary>
        /// <returns></returns>
        public ActionResult LogOff()
        {
            MemberUser.Logoff();
            // No returnUrl is passed, so logoff always lands on the site root.
            return RedirectToLocal();
        }
        #endregion
        #region Profile

        // GET: /Account/EditProfile
        public ActionResult EditProfile()
        {
            // The form is prefilled from CurrUser; the POST action writes it back through
            // model.Update.
            EditProfileModel model = new EditProfileModel(CurrUser);
            return View(model);
        }

        // POST: /Account/EditProfile
        [HttpPost]
        public ActionResult EditProfile(EditProfileModel model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // Update copies the form values onto CurrUser and Save persists them; if
                    // either throws, the "Saved" message is not shown.
                    model.Update(CurrUser);
                    CurrUser.Save();
                    ShowMessage("Saved");
                }
                catch (Exception e)
                {
                    HandleError(e);
                }
            }
            return View(model);
        }

        // GET: /Account/UpdatePassword
        public ActionResult UpdatePassword()
        {
            return View();
        }

        // POST: /Account/UpdatePassword
        [HttpPost]
        public ActionResult UpdatePassword(PasswordUpdateModel model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // A mismatch is thrown so it reaches the user through the same HandleError
                    // path as other failures.
                    if (model.NewPassword != model.ConfirmNewPassword)
                    {
                        throw new Exception("The two passwords entered were different, please check again");
                    }
                    // By this point ConfirmNewPassword equals NewPassword, so passing either gives
                    // the same result.
                    if (!CurrUser.ChangePassword(model.CurrentPassword, model.ConfirmNewPassword))
                    {
                        throw new Exception("Password update failed");
                    }
                    ShowMessage("Your password has been updated");
                }
                catch (Exception e)
                {
                    HandleError(e);
                }
            }
            return View(model);
        }
        #endregion
        #region 辅助程序

        /// <summary>
        /// 跳转到本地地址, 非本地地址则跳转到首页.
        /// </summary>
        /// <param name="returnUrl"></param>
        /// <returns></returns>
        public ActionResult RedirectToLocal(string returnUrl = null)
        {
            // Url.IsLocalUrl rejects absolute URLs to another host, so those go to "/", while a
            // path such as "/Client" is followed.
            if (String.IsNullOrEmpty(returnUrl) || !Url.IsLocalUrl(returnUrl))
            {
                return Redirect("/");
            }
            return Redirect(returnUrl);
        }

        #endregion
    }
}
