/*
 * Drives the management pages of the running site through the Site browser helper: staff accounts,
 * client accounts, templates and database backups. Each test signs in as admin and creates records
 * under a name from Unique, so runs do not collide with older data. It then reads pages back and
 * matches HTML fragments or a JSON "success" flag. StaffKey and BackupId scrape ids from list
 * pages so that later posts can target the rows just made. PasswordHash reads the site's database
 * directly to see whether a stored hash changed. Access checks sign in as a freshly created staff
 * user and expect Manage pages to be refused.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Belrivo.ClientSystem;
using Xunit;

using static Belrivo.Tests.Web.Site;

namespace Belrivo.Tests.Web
{
    public class ManageTests
    {
        /// <summary>
        /// Searches the staff list by user name and returns the 36-character id from that row's
        /// Edit link. The pattern ends with "&gt;" + userName + "&lt;", so a name that is a prefix
        /// of another name, such as u against u + "a", cannot pick the wrong row.
        /// </summary>
        private static string StaffKey(Site site, string userName)
        {
            return Match(site.Get("Manage/MemberUser?keyword=" + userName), "Edit/([0-9a-f-]{36})\">" + userName + "<");
        }

        [Fact]
        public void StaffListAddEditAndOnlyAdministrators()
        {
            var site = Site.SignedIn();
            // Both users share the prefix u, so the keyword u + "*" matches exactly these two, and
            // the paging checks below can count on two rows.
            var u = Unique("s");
            foreach (var n in new[] { "a", "b" })
                site.Post("Manage/MemberUser/Edit", "IsCreate", "true", "UserName", u + n, "Password", "pass-" + u, "Email", u + n + "@example.org", "FirstName", "Ann" + n, "LastName", "Lee");
            // Location reflects only the last post; a redirect back to the list means the second
            // create succeeded.
            Assert.Equal("/Manage/MemberUser", site.Location);

            var page = site.Get("Manage/MemberUser?keyword=" + u + "*");
            Assert.Contains(">" + u + "a<", page);
            Assert.Contains("Annb Lee", page);
            Assert.Contains("Page 1 of 1", page);
            Assert.DoesNotContain("\">admin</a>", site.Get("Manage/MemberUser"));
            // With two matches and pageSize=1, page 2 is expected to hold the "b" user and not the
            // "a" user, so this also checks the list order.
            page = site.Get("Manage/MemberUser?keyword=" + u + "*&pageSize=1&pageNumber=2");
            Assert.Contains(">" + u + "b<", page);
            Assert.DoesNotContain(">" + u + "a<", page);
            Assert.Contains("Page 2 of 2", page);

            Assert.Contains("value=\"" + u + "a\"", site.Get("Manage/MemberUser/Edit/" + StaffKey(site, u + "a")));
            // No Password field is sent, and the sign-in below still uses the original password,
            // so an update without a password keeps the old one.
            site.Post("Manage/MemberUser/Edit", "IsCreate", "False", "UserName", u + "a", "Email", "new-" + u + "@example.org", "FirstName", "Zoe", "LastName", "Lee");
            page = site.Get("Manage/MemberUser?keyword=" + u + "a");
            Assert.Contains("new-" + u + "@example.org", page);
            Assert.Contains("Zoe Lee", page);

            // A Location of "/" means the login succeeded. The same user is then bounced to
            // /Account/Login from both Manage areas.
            var other = Site.SignedIn(u + "a", "pass-" + u);
            Assert.Equal("/", other.Location);
            other.Get("Manage/MemberUser");
            Assert.StartsWith("/Account/Login", other.Location);
            other.Get("Manage/ClientAccount");
            Assert.StartsWith("/Account/Login", other.Location);
        }

        [Fact]
        public void StaffLockOutUnlockAndDelete()
        {
            var site = Site.SignedIn();
            var u = Unique("l");
            site.Post("Manage/MemberUser/Edit", "IsCreate", "true", "UserName", u, "Password", "pass-" + u, "Email", u + "@example.org");
            var key = StaffKey(site, u);

            // Posted as an ajax request, the action answers with JSON. Leaving out lockOut means
            // lock.
            Assert.Contains("\"success\":true", site.Post("Manage/MemberUser/LockOut", true, "id", key));
            Assert.Contains("Locked out", site.Get("Manage/MemberUser?keyword=" + u));
            // A fresh Site carries no cookies. A locked account gets the same message as a wrong
            // password.
            Assert.Contains("The user name or password is incorrect.", new Site().Post("Account/Login", "UserName", u, "Password", "pass-" + u));

            // lockOut=false unlocks, which the sign-in on the next line proves.
            Assert.Contains("\"success\":true", site.Post("Manage/MemberUser/LockOut", true, "id", key, "lockOut", "false"));
            Assert.Equal("/", Site.SignedIn(u, "pass-" + u).Location);
            Assert.Contains("Please select the employee to lock out.", site.Post("Manage/MemberUser/LockOut", true));

            Assert.Contains("Please select the employee to delete.", site.Post("Manage/MemberUser/Delete", true));
            Assert.Contains("\"success\":true", site.Post("Manage/MemberUser/Delete", true, "id", key));
            Assert.DoesNotContain(">" + u + "<", site.Get("Manage/MemberUser?keyword=" + u));
        }

        /// <summary>
        /// Opens the site's database file under BELRIVO_SITE/App_Data and looks the user up by key.
        /// A new context per call means each read sees the stored value, not an entity cached from
        /// an earlier read.
        /// </summary>
        private static string PasswordHash(string accountId)
        {
            var db = Path.Combine(Environment.GetEnvironmentVariable("BELRIVO_SITE"), "App_Data", "Belrivo.db");
            using (var context = new ClientAccountDbContext("Data Source=" + db + ";Initial Catalog=Belrivo"))
                return context.Users.Find(accountId).PasswordHash;
        }

        [Fact]
        public void ClientAccountsAddListEditAndDelete()
        {
            var site = Site.SignedIn();
            var u = Unique("c");
            site.Post("Client/Edit", "Name", "Client " + u);
            // The client's key is read from the JSON list, found by its unique name.
            var clientId = Match(site.Get("WebApi/ClientList?keyword=" + u), "\"Key\":\"([0-9a-f-]{36})\"");
            var ids = new string[2];
            foreach (var i in new[] { 0, 1 })
            {
                // Each GET of the empty edit form supplies a fresh hidden Id, which the post sends
                // back. The first account is named "b" and the second "a", so creation order
                // differs from name order.
                ids[i] = Match(site.Get("Manage/ClientAccount/Edit"), "name=\"Id\" type=\"hidden\" value=\"([^\"]+)\"");
                site.Post("Manage/ClientAccount/Edit", "Id", ids[i], "UserName", u + (i == 0 ? "b" : "a"), "ClientId", clientId, "password", "pw-" + i);
            }
            // Renaming the first account to the second account's name must be refused.
            Assert.Contains("Name " + u + "a is already taken.", site.Post("Manage/ClientAccount/Edit", "Id", ids[0], "UserName", u + "a", "ClientId", clientId));

            var page = site.Get("Manage/ClientAccount?clientId=" + clientId);
            Assert.Contains("Client " + u, page);
            Assert.Contains("<td>Clients</td>", page);
            // InRange(index, 0, otherIndex - 1) fails both when "a" is missing (-1) and when it
            // comes after "b", so it checks ascending order by name.
            Assert.InRange(page.IndexOf(">" + u + "a<"), 0, page.IndexOf(">" + u + "b<") - 1);
            page = site.Get("Manage/ClientAccount?partial=true&orderBy=name_desc&keyword=" + u);
            Assert.InRange(page.IndexOf(">" + u + "b<"), 0, page.IndexOf(">" + u + "a<") - 1);
            // A random client id matches no client, so filtering by it hides the account.
            Assert.DoesNotContain(">" + u + "a<", site.Get("Manage/ClientAccount?keyword=" + u + "&clientId=" + Guid.NewGuid()));

            var hash = PasswordHash(ids[0]);
            // An empty password keeps the stored hash unchanged, while a non-empty one replaces
            // it.
            site.Post("Manage/ClientAccount/Edit", "Id", ids[0], "UserName", u + "c", "ClientId", clientId, "password", "");
            Assert.Contains(">" + u + "c<", site.Get("Manage/ClientAccount?keyword=" + u));
            Assert.Equal(hash, PasswordHash(ids[0]));
            site.Post("Manage/ClientAccount/Edit", "Id", ids[0], "UserName", u + "c", "ClientId", clientId, "password", "other");
            Assert.NotEqual(hash, PasswordHash(ids[0]));

            Assert.Contains("Please select the client account to delete.", site.Post("Manage/ClientAccount/Delete", true));
            Assert.Contains("\"success\":true", site.Post("Manage/ClientAccount/Delete", true, "id", ids[0]));
            page = site.Get("Manage/ClientAccount?keyword=" + u);
            Assert.DoesNotContain(">" + u + "c<", page);
            Assert.Contains(">" + u + "a<", page);
        }

        [Fact]
        public void TemplateIsCreatedAndSaved()
        {
            var site = Site.SignedIn();
            var type = Unique("T");
            // An unknown type still opens an editor headed with that type, and saving creates it.
            Assert.Contains("Template: " + type, site.Get("Manage/Template/Edit?type=" + type));
            Assert.Contains("Saved.", site.Post("Manage/Template/Edit?type=" + type, "Type", type, "Content", "<p>Hi {{Name}}</p>"));
            Assert.Contains("Saved.", site.Post("Manage/Template/Edit?type=" + type, "Type", type, "Content", "Bye {{Name}}"));
            Assert.Contains("Bye {{Name}}</textarea>", site.Get("Manage/Template/Edit?type=" + type));
            Assert.Contains("The Template content field is required.", site.Post("Manage/Template/Edit?type=" + type, "Type", type, "Content", ""));
            // Without a type the editor answers 404.
            site.Get("Manage/Template/Edit");
            Assert.Equal(System.Net.HttpStatusCode.NotFound, site.LastStatus);
        }

        private static string BackupId(Site site, string note)
        {
            // Finds the list row whose creator cell is admin and whose note cell is the given
            // note. It returns the row's checkbox value, made of digits, spaces and dashes.
            return Match(site.Get("Manage/DatabaseBackup"), "value=\"([0-9 -]+)\" /></td>\\s*<td>[^<]*</td>\\s*<td>admin</td>\\s*<td>" + note + "</td>");
        }

        [Fact]
        public void BackupListRestoreAndDelete()
        {
            var site = Site.SignedIn();
            var u = Unique("n");
            var type = Unique("B");
            site.Get("Manage/DatabaseBackup");
            Assert.Contains("The Note cannot contain special characters.", site.Post("Manage/DatabaseBackup/Backup", "Note", "bad note!"));
            // The template holds "before" when backup a is taken, so restoring a must bring that
            // text back.
            site.Post("Manage/Template/Edit?type=" + type, "Type", type, "Content", "before");
            Assert.Contains("Backed up.", site.Post("Manage/DatabaseBackup/Backup", "Note", u + "a"));
            // With partial=true and ajax, the backup action answers with JSON instead of a page.
            Assert.Contains("\"success\":true", site.Post("Manage/DatabaseBackup/Backup?partial=true", true, "Note", u + "b"));

            var page = site.Get("Manage/DatabaseBackup?orderBy=note_asc");
            Assert.InRange(page.IndexOf(u + "a"), 0, page.IndexOf(u + "b") - 1);
            page = site.Get("Manage/DatabaseBackup?orderBy=note_desc&partial=true");
            Assert.InRange(page.IndexOf(u + "b"), 0, page.IndexOf(u + "a") - 1);

            // Changed after both backups, so a later "before" can only come from a restore.
            site.Post("Manage/Template/Edit?type=" + type, "Type", type, "Content", "after");
            var clerk = Unique("k");
            site.Post("Manage/MemberUser/Edit", "IsCreate", "true", "UserName", clerk, "Password", "pass-" + clerk, "Email", clerk + "@example.org");
            // A staff user who is not an administrator must not be able to restore.
            Assert.DoesNotContain("Database has Restored.", Site.SignedIn(clerk, "pass-" + clerk).Post("Manage/DatabaseBackup/Restore", true, "id", BackupId(site, u + "a")));
            // Restore is refused over GET.
            site.Get("Manage/DatabaseBackup/Restore?id=" + BackupId(site, u + "a"));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, site.LastStatus);
            Assert.Contains("Database has Restored.", site.Post("Manage/DatabaseBackup/Restore", true, "id", BackupId(site, u + "a")));
            Assert.Contains("before</textarea>", site.Get("Manage/Template/Edit?type=" + type));
            // An id in the right shape that names no file is reported as not found.
            Assert.Contains("Not found backup file.", site.Post("Manage/DatabaseBackup/Restore", true, "id", "1999-01-01 00-00-00"));

            Assert.Contains("Please select the backup to delete.", site.Post("Manage/DatabaseBackup/Delete", true));
            Assert.Contains("\"success\":true", site.Post("Manage/DatabaseBackup/Delete", true, "id", BackupId(site, u + "a")));
            Assert.DoesNotContain(u + "a", site.Get("Manage/DatabaseBackup"));
        }
    }
}
