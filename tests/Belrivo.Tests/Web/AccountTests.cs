/*
 * Drives the running site through the Site helper, which keeps cookies and the last redirect
 * Location between calls. The first test follows an anonymous visitor who is redirected to login
 * with a ReturnUrl, a failed and then a successful sign-in, the pages reachable afterwards, and
 * logging off. The second has the admin create a user who then edits their profile and changes
 * their password.
 */
using Xunit;

namespace Belrivo.Tests.Web
{
    public class AccountTests
    {
        [Fact]
        public void SignInOutAndTheLoginRedirect()
        {
            var site = new Site();
            site.Get("Home/Dashboard");
            Assert.StartsWith("/Account/Login?ReturnUrl=", site.Location);

            // A wrong password keeps the visitor on the login page and shows the error message.
            Assert.Contains("The user name or password is incorrect.", site.Post("Account/Login", "UserName", "admin", "Password", "wrong"));

            // The escaped returnUrl decodes to "/Home/Dashboard", which becomes the redirect
            // target after sign-in.
            site.Post("Account/Login?returnUrl=%2FHome%2FDashboard", "UserName", "admin", "Password", Site.AdminPassword);
            Assert.Equal("/Home/Dashboard", site.Location);
            Assert.Contains("id=\"shortcuts\"", site.Get("Home/Index"));
            Assert.Contains("Search", site.Get("Home/Search?keyword=abc"));
            Assert.Contains("shortcut-list", site.Get("Home/GetBlock?path=Blocks/Shortcuts"));
            // A block path outside Blocks gives an empty body instead of rendering the view.
            Assert.Equal("", site.Get("Home/GetBlock?path=Views/Shortcuts"));

            site.Get("Account/LogOff");
            site.Get("Home/Index");
            // After logging off, the same cookie jar is sent back to login again.
            Assert.StartsWith("/Account/Login", site.Location);
        }

        [Fact]
        public void ProfileAndPassword()
        {
            var site = Site.SignedIn();
            site.Post("Manage/MemberUser/Edit", "IsCreate", "true", "UserName", "clerk", "Password", "clerk-pass1", "Email", "clerk@example.org");
            site = Site.SignedIn("clerk", "clerk-pass1");

            var page = site.Post("Account/EditProfile", "FirstName", "Ada", "LastName", "Lovelace", "Email", "ada@example.org");
            Assert.Contains("Ada Lovelace", page);
            Assert.Contains("ada@example.org", site.Get("Account/EditProfile"));

            // The mismatched confirmation changes nothing, which is why the next request still
            // works with clerk-pass1.
            Assert.Contains("The two passwords entered were different", site.Post("Account/UpdatePassword", "CurrentPassword", "clerk-pass1", "NewPassword", "clerk-pass2", "ConfirmNewPassword", "other"));
            Assert.Contains("Your password has been updated", site.Post("Account/UpdatePassword", "CurrentPassword", "clerk-pass1", "NewPassword", "clerk-pass2", "ConfirmNewPassword", "clerk-pass2"));
            site = Site.SignedIn("clerk", "clerk-pass2");
            // With no return URL, sign-in sends the user to the site root.
            Assert.Equal("/", site.Location);
        }
    }
}
