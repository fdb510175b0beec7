/*
 * Tests the catalogue pages of the running site, such as clients, products, batches, client stock
 * and suppliers, and the WebApi lookups used by forms. Each test signs in as the admin and posts
 * forms. Records are created with the all-zero id and then found again by searching for a unique
 * name, reading row ids from the hidden "id" inputs. LoadIn builds a completed load-in so the
 * stock and remaining-quantity views have data. A lazily created staff user checks that deletes
 * and the Manage area refuse a user without admin rights.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

using static Belrivo.Tests.Web.Site;

namespace Belrivo.Tests.Web
{
    /// <summary>
    /// Clients, products, batches, client products, suppliers and the form lookups.
    /// </summary>
    public class CatalogueTests
    {
        /// <summary>
        /// Posting this id to an Edit action creates a record, while a real id updates that record.
        /// </summary>
        const string Empty = "00000000-0000-0000-0000-000000000000";

        static readonly string StaffName = Unique("staff");

        /// <summary>
        /// Being static and lazy, the staff account is created once for the whole class, and only
        /// when a test first needs it. The admin creates it before it signs in.
        /// </summary>
        static readonly Lazy<Site> Staff = new Lazy<Site>(() =>
        {
            Site.SignedIn().Post("Manage/MemberUser/Edit", "IsCreate", "true", "UserName", StaffName, "Password", "staff-pass1", "Email", StaffName + "@example.org");
            return Site.SignedIn(StaffName, "staff-pass1");
        });


        static string[] Ids(string page)
        {
            // Returns the value of each hidden input named "id" in page order, so that list rows
            // can be counted and picked.
            return Regex.Matches(page, "name=\"id\" value=\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        static string AddClient(Site site, string name)
        {
            site.Post("Client/Edit", "ID", Empty, "Name", name);
            // Single throws unless the keyword search finds exactly one row, so each name must
            // match only its own client.
            return Ids(site.Get("Client?keyword=" + name)).Single();
        }

        static string AddProduct(Site site, string title)
        {
            site.Post("Product/Edit", "ID", Empty, "Title", title, "DefaultUnit", "1", "AvailableUnit", "1");
            return Ids(site.Get("Product?keyword=" + title)).Single();
        }

        /// <summary>
        /// A completed load-in of quantity x 2 of the batch; returns its id.
        /// </summary>
        static string LoadIn(Site site, string clientId, string productId, string batch, string date, int quantity = 0)
        {
            // With quantity 0 the load-in has no lines. Otherwise it has one line with Unit 2, so
            // quantity 4 adds 8 to stock, as the later "<td>8</td>" checks expect.
            var lines = quantity == 0 ? "[]" : "[{\"ID\":\"" + Empty + "\",\"ProductId\":\"" + productId + "\",\"BatchNumber\":\"" + batch + "\",\"Quantity\":" + quantity + ",\"Unit\":2}]";
            site.Post("LoadIn/Edit", "CurrentLoadInProducts", lines, "Code", Unique("LI"), "ClientId", clientId, "Date", date, "FromLocation", "Farm",
                "FromRMP", Unique("RMP"), "TransportCompany", "T", "VehicleRegistration", "V", "ConditionOfVehicle", "Good", "NonConformingProduct", "false");
            // The id is the last segment of the URL that the save redirects to.
            var id = site.Location.Split('/').Last();
            site.Get("LoadIn/Details/" + id + "?isDraft=false");
            return id;
        }

        static void AssertDelete(Site site, string path, string ids, string what)
        {
            // The staff attempt comes first so that the record still exists when the admin deletes
            // it. A post with no id gives the prompt, and a post with an id returns JSON success.
            Assert.Contains("Permission denied.", Staff.Value.Post(path, "id", ids));
            Assert.Contains("Please select the " + what + " to delete.", site.Post(path));
            Assert.Contains("\"success\":true", site.Post(path, "id", ids));
        }

        [Fact]
        public void Clients()
        {
            var site = Site.SignedIn();
            var name = Unique("Client");
            var id = AddClient(site, name);
            site.Post("Client/Edit", "ID", id, "Name", name + " B", "Phone", "0900");
            // After an update, the site redirects to the list filtered by the old name.
            Assert.Equal("/Client?keyword=" + name, site.Location);
            Assert.Matches(name + " B</h1>[\\s\\S]*<td>0900</td>", site.Get("Client/Details/" + id));

            AddClient(site, name + " A");
            AddClient(site, name + " C");
            // partial=true returns only the list fragment. Sorted by name descending with two rows
            // per page, C and B fill page 1, A moves to page 2, and the pager links to
            // pageNumber=2.
            var list = site.Get("Client?keyword=" + name + "&orderBy=name_desc&pageSize=2&partial=true");
            Assert.DoesNotContain("<html", list);
            Assert.InRange(list.IndexOf(name + " C"), 0, list.IndexOf(name + " B"));
            Assert.DoesNotContain(name + " A", list);
            Assert.Contains("pageNumber=2", list);

            AssertDelete(site, "Client/Delete", id, "client");
            Assert.DoesNotContain(name + " B", site.Get("Client?keyword=" + name));
        }

        [Fact]
        public void Products()
        {
            var site = Site.SignedIn();
            var title = Unique("Product");
            site.Post("Product/Edit", "ID", Empty, "Title", title, "DefaultUnit", "3", "AvailableUnit", "12,6");
            var id = Ids(site.Get("Product?keyword=" + title)).Single();
            // The default unit is merged into the available units and sorted in ascending order: 3
            // with "12,6" is shown as 3,6,12.
            Assert.Contains("<td>3,6,12</td>", site.Get("Product?keyword=" + title));

            // Rejected because 6 is not a multiple of the default unit 4. The message text is
            // matched exactly as the site renders it.
            Assert.Matches("data-valmsg-for=\"AvailableUnit\"[^>]*>The value &quot;6&quot; for &quot;Available unit&quot; not are  multiples of 4.",
                site.Post("Product/Edit", "ID", id, "Title", title, "DefaultUnit", "4", "AvailableUnit", "6"));
            site.Post("Product/Edit", "ID", id, "Title", title + " B", "DefaultUnit", "2", "AvailableUnit", "8,4");
            Assert.Contains("<td>2,4,8</td>", site.Get("Product?keyword=" + title + " B"));
            Assert.Contains("<dd>" + title + " B</dd>", site.Get("Product/Block/" + id + "?template=Details"));

            AssertDelete(site, "Product/Delete", id, "product");
            Assert.Empty(Ids(site.Get("Product?keyword=" + title)));
        }

        [Fact]
        public void ProductBatches()
        {
            var site = Site.SignedIn();
            var product = AddProduct(site, Unique("Batched"));
            var n1 = Unique("N");
            var n2 = n1.Substring(0, 8) + "z";
            site.Post("ProductBatch/Edit", "ID", Empty, "ProductId", product, "Number", n1, "InitialStock", "10", "Date", "2024-03-05");
            site.Post("ProductBatch/Edit", "ID", Empty, "ProductId", product, "Number", n2, "InitialStock", "5", "Date", "2024-04-10");
            // Reusing a batch number is rejected.
            Assert.Contains("This number has already been used.", site.Post("ProductBatch/Edit", "ID", Empty, "ProductId", product, "Number", n1, "InitialStock", "1", "Date", "2024-01-01"));

            // Reads the batch numbers in row order from the partial list for the given filter.
            Func<string, string> numbers = q => string.Join(",", Regex.Matches(site.Get("ProductBatch?partial=true&" + q), "<td>(N[0-9a-z]{8})</td>").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal(n1 + "," + n2, numbers("productId=" + product));
            // n2 has the later date, so sorting by date descending puts it first.
            Assert.Equal(n2 + "," + n1, numbers("productId=" + product + "&orderBy=date_desc"));
            Assert.Equal(n2, numbers("number=" + n2));
            Assert.Equal(n2, numbers("productId=" + product + "&fromDate=2024-04-01"));
            // The toDate filter includes its own day: n1, dated 2024-03-05, is still listed.
            Assert.Equal(n1, numbers("productId=" + product + "&toDate=2024-03-05"));
            var b1 = Ids(site.Get("ProductBatch?number=" + n1)).Single();
            Assert.Equal(n1, numbers("id=" + b1));
            Assert.Contains("<td>" + n1 + "</td>", site.Get("ProductBatch?template=Table&id=" + b1));

            site.Post("ProductBatch/Edit", "ID", b1, "ProductId", product, "Number", n1, "InitialStock", "12", "Date", "2024-03-06");
            Assert.Contains("<td>12</td>", site.Get("ProductBatch?number=" + n1));

            var client = AddClient(site, Unique("Holder"));
            // Four of n1 at unit 2 give 8 remaining for this client. The block, filtered by
            // remaining stock, client and product, shows n1 with 8 and leaves out n2.
            LoadIn(site, client, product, n1, "2024-05-01", 4);
            var block = site.Get("ProductBatch/ListBlock?template=Table&hasRemaining=true&clientId=" + client + "&productId=" + product);
            Assert.Contains("<td>" + n1 + "</td>", block);
            Assert.DoesNotContain(n2, block);
            Assert.Contains("<td>8</td>", block);

            AssertDelete(site, "ProductBatch/Delete", Ids(site.Get("ProductBatch?number=" + n2)).Single(), "product batch");
            Assert.Equal(n1, numbers("productId=" + product));
        }

        [Fact]
        public void ClientProducts()
        {
            var site = Site.SignedIn();
            var client = AddClient(site, Unique("Owner"));
            var title = Unique("Stocked");
            var product = AddProduct(site, title);
            var other = AddProduct(site, Unique("Other"));
            LoadIn(site, client, product, Unique("N"), "2024-05-01", 4);

            site.Post("ClientProduct/Edit", "ID", Empty, "ClientId", client, "ProductId", product, "OpeningStock", "5", "OpeningDate", "2024-01-01");
            site.Post("ClientProduct/Edit", "ID", Empty, "ClientId", client, "ProductId", other, "OpeningStock", "3", "OpeningDate", "2024-01-01");
            // Opening stock 5 plus the 8 loaded in gives 13. The load-in date 2024-05-01 is shown
            // as 01/05/2024.
            Assert.Contains("<td>13</td><td>01/05/2024</td>", site.Get("ClientProduct?productId=" + product));
            // Posting the same client and product again with the all-zero id keeps one record, and
            // the new opening stock gives 7 + 8 = 15.
            site.Post("ClientProduct/Edit", "ID", Empty, "ClientId", client, "ProductId", product, "OpeningStock", "7", "OpeningDate", "2024-01-01");
            var list = site.Get("ClientProduct?partial=true&clientId=" + client + "&productId=" + product);
            Assert.Single(Ids(list));
            Assert.Contains("<td>15</td>", list);
            Assert.Equal(2, Ids(site.Get("ClientProduct?clientId=" + client)).Length);
            // The keyword filters the client's products by title.
            Assert.Single(Ids(site.Get("ClientProduct?clientId=" + client + "&keyword=" + title)));

            var edit = site.Get("ClientProduct/Edit/" + Ids(list).Single());
            // The edit form's client select has the lookup URL, an empty first option, and the
            // current client preselected.
            Assert.Matches("<select name=\"ClientId\" id=\"ClientId\" data-lookup=\"/WebApi/ClientList\">\\s*<option value=\"\"></option>\\s*<option value=\"" + client + "\" selected", edit);

            var stock = site.Get("ClientProduct/ListBlock?template=Stock&orderBy=title_desc&clientId=" + client);
            // The Stock template shows 8 for the product, the 4×2 loaded in.
            Assert.Contains("<tr><td>" + title + "</td><td>8</td>", stock);
            // Sort links keep the client filter and the template name.
            Assert.Contains("orderBy=c_stock_asc&clientId=" + client + "&template=Stock", stock);

            AssertDelete(site, "ClientProduct/Delete", Ids(site.Get("ClientProduct?clientId=" + client))[0], "client product");
            Assert.Single(Ids(site.Get("ClientProduct?clientId=" + client)));
        }

        [Fact]
        public void Suppliers()
        {
            var site = Site.SignedIn();
            var rmp = Unique("RMP");
            site.Post("Manage/Supplier/Edit", "ID", Empty, "Name", "Supplier " + rmp, "RMPNumber", rmp);
            var id = Ids(site.Get("Manage/Supplier?keyword=" + rmp)).Single();
            // A duplicate RMP number is reported against the RMPNumber field.
            Assert.Matches("data-valmsg-for=\"RMPNumber\"[^>]*>This RMP has already been used.", site.Post("Manage/Supplier/Edit", "ID", Empty, "Name", "Other", "RMPNumber", rmp));
            site.Post("Manage/Supplier/Edit", "ID", id, "Name", "Renamed " + rmp, "RMPNumber", rmp);
            Assert.Contains("<td>Renamed " + rmp + "</td>", site.Get("Manage/Supplier?keyword=" + rmp));

            Staff.Value.Get("Manage/Supplier");
            // For staff, the Manage area redirects to login instead of answering with "Permission
            // denied.".
            Assert.StartsWith("/Account/Login", Staff.Value.Location);
            Assert.Contains("Please select the supplier to delete.", site.Post("Manage/Supplier/Delete"));
            Assert.Contains("\"success\":true", site.Post("Manage/Supplier/Delete", "id", id));
            Assert.Empty(Ids(site.Get("Manage/Supplier?keyword=" + rmp)));
        }

        [Fact]
        public void FormLookups()
        {
            var site = Site.SignedIn();
            var prefix = Unique("Look");
            var client = "";
            // Eleven clients share the prefix, and client keeps the last one's id for the load-ins
            // below.
            for (var i = 0; i < 11; i++)
                client = AddClient(site, prefix + i);
            // Counts the entries in a lookup's JSON by counting its "Key" properties.
            Func<string, int> count = url => Regex.Matches(site.Get("WebApi/" + url), "\"Key\"").Count;
            Assert.Equal(10, count("ClientList?length=80&keyword=" + prefix));
            Assert.Equal(11, count("ClientList?length=50&keyword=" + prefix));
            Assert.Contains("\"success\":true", site.Get("WebApi/PackingSlipList?length=-1"));
            // Forces the staff account to exist so the member lookup has a match.
            _ = Staff.Value;
            // A search on a leading part of the name finds the user, who is shown in parentheses.
            Assert.Contains("(" + StaffName + ")\"", site.Get("WebApi/MemberUserList?keyword=" + StaffName.Substring(0, 9)));

            var rmp = Unique("RMP");
            site.Post("Manage/Supplier/Edit", "ID", Empty, "Name", "Farm " + rmp, "RMPNumber", rmp);
            Assert.Contains("\"Rmp\":\"" + rmp + "\"", site.Get("WebApi/SupplierList?searchName=Farm " + rmp));
            Assert.Equal(1, count("SupplierList?searchSMP=" + rmp));

            var number = Unique("N");
            var product = AddProduct(site, Unique("Looked"));
            var other = AddProduct(site, Unique("Looked"));
            var older = LoadIn(site, client, product, number, "2024-05-01", 2);
            LoadIn(site, client, other, number, "2024-05-02", 1);
            // The same batch number is used for two products, and the last load-in has no lines.
            var empty = LoadIn(site, client, product, number, "2024-06-01");
            Assert.Equal(1, count("BatchList?keyword=" + number));
            Assert.Contains("\"ProductId\":\"" + other + "\"", site.Get("WebApi/BatchList?keyword=" + number + "&productId=" + other));
            // Both products have stock left with this client.
            Assert.Equal(2, count("ProductList?hasRemaining=true&clientid=" + client));

            var loadIns = site.Get("WebApi/LoadInList?clientid=" + client);
            // The newer, empty load-in is listed before the older one.
            Assert.InRange(loadIns.IndexOf(empty), 0, loadIns.IndexOf(older));
            // The filter for remaining stock leaves out the load-in that has no lines.
            Assert.DoesNotContain(empty, site.Get("WebApi/LoadInList?hasRemaining=true&clientid=" + client));

            Assert.Contains("data-lookup=\"/WebApi/BatchList\"", site.Get("ProductBatch"));
        }
    }
}
