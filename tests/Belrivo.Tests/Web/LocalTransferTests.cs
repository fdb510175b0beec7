/*
 * Moves stock from one client to another through local transfers. LoadIn creates a product with
 * units 1, 6 and 12 and a completed 5 x 6 load-in (30 units) for the sending client. Source reads
 * the line the transfer product editor offers and its text, which includes how many units are
 * left. Transfers post their lines as {"Products":[…]} in CurrentTransferProducts, and the
 * receiving side is tied to the transfer through ToID. The tests follow the counts left through
 * saving, editing, refused deletes and deletes in dependency order, and check the receiving
 * client's stock pages.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

using static Belrivo.Tests.Web.Site;

namespace Belrivo.Tests.Web
{
    public class LocalTransferTests
    {
        private static string Key(Site site, string path, string name)
        {
            // Looks a record up by name in a WebApi list and returns the captured key. The path is
            // given without the WebApi prefix, which is added here.
            return Match(site.Get("WebApi/" + path + "?keyword=" + name), "\"Key\":\"([0-9a-f-]{36})\"");
        }

        private static string NewClient(Site site, string name)
        {
            site.Post("Client/Edit", "Name", name);
            return Key(site, "ClientList", name);
        }

        // A completed load-in of 5 x 6 of a new product (units 1, 6, 12) for the client.
        private static string LoadIn(Site site, string clientId, string product)
        {
            site.Post("Product/Edit", "Title", product, "DefaultUnit", "6", "AvailableUnit", "1,6,12");
            var productId = Key(site, "ProductList", product);
            site.Post("LoadIn/Edit", "Code", Unique("I"), "ClientId", clientId, "Date", "2025-04-01 09:00", "FromLocation", "Farm", "FromRMP", "R1",
                "TransportCompany", "T", "VehicleRegistration", "V", "ConditionOfVehicle", "Satisfactory", "NonConformingProduct", "False",
                "CurrentLoadInProducts", "[{\"ID\":\"" + Guid.NewGuid() + "\",\"ProductId\":\"" + productId + "\",\"BatchNumber\":\"B-" + product + "\",\"Quantity\":5,\"Unit\":6}]");
            var id = Match(site.Location, "/LoadIn/Details/([0-9a-f-]{36})");
            // Completes the load-in so the transfer product editor offers its line.
            site.Get("LoadIn/Details/" + id + "?isDraft=false");
            return id;
        }

        // The load-in's line that the product editor offers, and its text.
        private static string[] Source(Site site, string loadInId)
        {
            // Takes the first option's value and text. Each load-in made here has only one line.
            var page = site.Get("LocalTransfer/EditProduct?loadInId=" + loadInId, true);
            return new[] { Match(page, "<option value=\"([0-9a-f-]{36})\">"), Match(page, "<option value=\"[0-9a-f-]{36}\">([^<]*)") };
        }

        private static string Lines(string lineId, string sourceId, int quantity, int unit)
        {
            // Writes a one-product list without an IsDraft flag. Quantity and unit are bare
            // numbers.
            return "{\"Products\":[{\"ID\":\"" + lineId + "\",\"RelatedTransferItemId\":\"" + sourceId + "\",\"Quantity\":" + quantity + ",\"Unit\":" + unit + "}]}";
        }

        private static string Save(Site site, string id, string toId, string code, string from, string to, string loadIn, string lines, string date = "2025-04-02 10:00:00")
        {
            // A new transfer posts an empty ID, and a null toId becomes Guid.Empty. The date
            // defaults to 2025-04-02 10:00:00, which the list date filters rely on.
            return site.Post("LocalTransfer/Edit", "ID", id ?? "", "ToID", toId ?? Guid.Empty.ToString(), "Code", code, "ClientId", from, "ToClientId", to,
                "LoadInId", loadIn, "Date", date, "Notes", "n", "CurrentTransferProducts", lines);
        }

        private static string Record(Site site, string code, string from, string to, string loadIn, int quantity)
        {
            // Always uses unit 6, so a quantity of 3 moves 18 of the load-in's 30 units.
            Save(site, null, null, code, from, to, loadIn, Lines(Guid.NewGuid().ToString(), Source(site, loadIn)[0], quantity, 6));
            return Match(site.Location, "/LocalTransfer/Details/([0-9a-f-]{36})");
        }

        private static string Hidden(string page)
        {
            // The form keeps the lines as HTML-encoded JSON in this hidden input; decoding it
            // gives the JSON to post back.
            return System.Net.WebUtility.HtmlDecode(Match(page, "id=\"CurrentTransferProducts\" name=\"CurrentTransferProducts\" value=\"([^\"]*)\""));
        }

        [Fact]
        public void ListFiltersAndPartial()
        {
            var site = Site.SignedIn();
            var code = Unique("T");
            var product = Unique("p");
            var from = NewClient(site, Unique("c"));
            var to = NewClient(site, Unique("c"));
            var loadIn = LoadIn(site, from, product);
            Record(site, code, from, to, loadIn, 1);

            var page = site.Get("LocalTransfer?clientId=" + from);
            Assert.Contains("<title>Local transfers", page);
            Assert.Contains(">" + code + "<", page);
            // Each query matches the record: its code, its receiving client, its own day as both
            // bounds, and its batch sent in lower case.
            foreach (var query in new[] { "keyword=" + code, "toClientId=" + to, "fromDate=2025-04-02&toDate=2025-04-02", "batchCode=b-" + product.ToLower() })
                Assert.Contains(">" + code + "<", site.Get("LocalTransfer?clientId=" + from + "&" + query));
            // Each query moves one condition off: a prefixed code, the sending client used as
            // receiver, the day after, the day before, and another batch.
            foreach (var query in new[] { "keyword=zz" + code, "toClientId=" + from, "fromDate=2025-04-03", "toDate=2025-04-01", "batchCode=other" })
                Assert.DoesNotContain(">" + code + "<", site.Get("LocalTransfer?clientId=" + from + "&" + query));

            // The partial answer is the list fragment only, and descending order by reference
            // offers the ascending order in its header.
            page = site.Get("LocalTransfer?partial=true&orderBy=ref_desc&keyword=" + code);
            Assert.DoesNotContain("<html", page);
            Assert.Contains(">" + code + "<", page);
            Assert.Contains("orderBy=ref_asc", page);
        }

        [Fact]
        public void RecordWithProductLinesAndTheRefusals()
        {
            var site = Site.SignedIn();
            var code = Unique("T");
            var product = Unique("p");
            var from = NewClient(site, Unique("c"));
            var toName = Unique("c");
            var to = NewClient(site, toName);
            var loadIn = LoadIn(site, from, product);

            // all that the load-in has left (30 = 5 x 6), then a second, unknown line removed again
            var page = site.Post("LocalTransfer/ProductList?setAllInLoadInId=" + loadIn, "CurrentTransferProducts", "");
            // The columns show the product, a cell, the batch, an empty cell, quantity 5 and unit
            // 6.
            Assert.Matches(@"<td>" + product + @"</td>\s*<td>[^<]*</td>\s*<td>B-" + product + @"</td>\s*<td></td>\s*<td>5</td>\s*<td>6</td>", page);
            var lines = Hidden(page);
            var line = Match(lines, "\"ID\":\"([0-9a-f-]{36})\"");
            var source = Source(site, loadIn)[0];
            Assert.Contains("\"RelatedTransferItemId\":\"" + source + "\"", lines);
            Assert.DoesNotContain(product, site.Post("LocalTransfer/ProductList?clear=true", "CurrentTransferProducts", lines));

            // Only 5 of unit 6 remain (30 / 6), so 6 x 6 is refused.
            page = site.Post("LocalTransfer/EditProduct", true, "CurrentTransferProducts", lines, "ID", line, "RelatedTransferItemId", source, "Quantity", "6", "Unit", "6");
            Assert.Contains("The Quantity value not more than 5.", page);
            // The reference is kept on the line; the lines come back escaped twice inside the
            // .val('…') call, so Regex.Unescape runs twice.
            var json = site.Post("LocalTransfer/EditProduct", true, "CurrentTransferProducts", lines, "ID", line, "RelatedTransferItemId", source, "Quantity", "3", "Unit", "6", "Reference", "ref1");
            Assert.Contains("\"success\":true", json);
            lines = Regex.Unescape(Regex.Unescape(Match(json, @"\.val\(\\u0027(.*)\\u0027\);")));
            Assert.Contains("\"Reference\":\"ref1\"", lines);
            // A Guid.Empty ID adds a new 2 x 1 line. Its row reads quantity 2, unit 1 and total 2.
            page = site.Post("LocalTransfer/EditProduct", "CurrentTransferProducts", lines, "ID", Guid.Empty.ToString(), "RelatedTransferItemId", source, "Quantity", "2", "Unit", "1");
            Assert.Matches(@"<td>2</td>\s*<td>1</td>\s*<td>2</td>", page);
            lines = site.Post("LocalTransfer/ProductList?delItemId=" + line, "CurrentTransferProducts", Hidden(page));
            Assert.DoesNotContain(product, lines);

            // Sending and receiving with the same client is refused.
            Assert.Contains("To client and From client cannot be the same.", Save(site, null, null, code, from, from, loadIn, Lines(line, source, 3, 6)));
            // 31 x 1 is one unit more than the 30 left, so the save is refused and all 30 units
            // stay.
            Assert.Contains("&quot;" + product + "&quot; inventory error.", Save(site, null, null, code, from, to, loadIn, Lines(line, source, 31, 1)));
            Assert.Contains("(30 left", Source(site, loadIn)[1]);

            page = Save(site, null, null, code, from, to, loadIn, Lines(line, source, 3, 6));
            Assert.StartsWith("/LocalTransfer/Details/", site.Location);
            Assert.Contains("<td id=\"toClient\">" + toName + "</td>", page);
            // The received time shows 10:00:01, one second after the 10:00:00 that was posted.
            Assert.Contains("<td id=\"received\">02/04/2025 10:00:01</td>", page);
            // A 3 x 6 line totals 18, and 12 of the 30 units are left on the load-in.
            Assert.Matches(@"<td>3</td>\s*<td>6</td>\s*<td>18</td>\s*<td></td>\s*<td>12</td>", page);
            Assert.Contains("created the Transfer record " + code, page);
            // A new transfer reusing the code is refused.
            Assert.Contains("Code &quot;" + code + "&quot; already exists.", Save(site, null, null, code, from, to, loadIn, Lines(Guid.NewGuid().ToString(), source, 1, 1)));
        }

        [Fact]
        public void DetailsAndEditAgain()
        {
            var site = Site.SignedIn();
            var code = Unique("T");
            var from = NewClient(site, Unique("c"));
            var to = NewClient(site, Unique("c"));
            var otherName = Unique("c");
            var other = NewClient(site, otherName);
            var loadIn = LoadIn(site, from, Unique("p"));
            var id = Record(site, code, from, to, loadIn, 3);

            var page = site.Get("LocalTransfer/Edit/" + id);
            // ToID holds the receiving side's id. Its line is offered as a source holding the 18
            // units received.
            var toId = Match(page, "name=\"ToID\" type=\"hidden\" value=\"([0-9a-f-]{36})\"");
            Assert.Contains("(18 left", Source(site, toId)[1]);
            // Edits the quantity by text replacement in the lines from the edit page, reducing it
            // from 3 to 1.
            var lines = Hidden(page).Replace("\"Quantity\":3", "\"Quantity\":1");

            // Moves the transfer to another client with a new date. The received time again shows
            // one second later, the line is 1 x 6 = 6, 24 are left on the load-in, and 6 on the
            // receiving side.
            page = Save(site, id, toId, code, from, other, loadIn, lines, "2025-05-06 07:08:09");
            Assert.Equal("/LocalTransfer/Details/" + id, site.Location);
            Assert.Contains("<td id=\"toClient\">" + otherName + "</td>", page);
            Assert.Contains("<td id=\"received\">06/05/2025 07:08:10</td>", page);
            Assert.Matches(@"<td>1</td>\s*<td>6</td>\s*<td>6</td>\s*<td></td>\s*<td>24</td>", page);
            Assert.Contains("edited the content of " + code, page);
            Assert.Contains("(6 left", Source(site, toId)[1]);
            Assert.Contains(">" + code + "<", site.Get("LocalTransfer?toClientId=" + other));
        }

        [Fact]
        public void UsedLinesAreKeptAndDeleteGivesStockBack()
        {
            var site = Site.SignedIn();
            var code = Unique("T");
            var onward = Unique("T");
            var product = Unique("p");
            var from = NewClient(site, Unique("c"));
            var to = NewClient(site, Unique("c"));
            var loadIn = LoadIn(site, from, product);
            var id = Record(site, code, from, to, loadIn, 3);
            var toId = Match(site.Get("LocalTransfer/Edit/" + id), "name=\"ToID\" type=\"hidden\" value=\"([0-9a-f-]{36})\"");
            // The onward transfer takes 1 x 6 of the 18 received units and sends it back to the
            // first client.
            var onwardId = Record(site, onward, to, from, toId, 1);

            // the line whose goods moved on stays, and the form shown again saves as it is
            var page = Save(site, id, toId, code, from, to, loadIn, "{\"Products\":[]}");
            // Saving with no lines would delete the line whose goods moved on, so the save is
            // refused and the page shows that line again.
            Assert.Contains("Can&#39;t delete &quot;" + product + "&quot;, because they have been used.", page);
            Assert.Matches(@"<td>" + product + @"</td>\s*<td>I[0-9a-f]{8}</td>", page);
            // Posting the shown lines back saves as they are and ends on the details page.
            Save(site, id, toId, code, from, to, loadIn, Hidden(page));
            Assert.Equal("/LocalTransfer/Details/" + id, site.Location);

            var clerk = Unique("k");
            site.Post("Manage/MemberUser/Edit", "IsCreate", "true", "UserName", clerk, "Password", "pass-" + clerk, "Email", clerk + "@example.org");
            Assert.Contains("Permission denied.", Site.SignedIn(clerk, "pass-" + clerk).Post("LocalTransfer/Delete", "id", id));
            // A GET to Delete answers NotFound.
            site.Get("LocalTransfer/Delete?id=" + onwardId);
            Assert.Equal(System.Net.HttpStatusCode.NotFound, site.LastStatus);

            // The transfer cannot go while the onward one uses its lines. Deleting the onward one
            // returns the receiving side to 18, and only then does the first delete succeed,
            // giving the load-in back its 30 units.
            Assert.Contains("Can't delete \"" + code + "\", because they have been used in.", Regex.Unescape(site.Post("LocalTransfer/Delete", "id", id)));
            Assert.Contains("\"success\":true", site.Post("LocalTransfer/Delete", "id", onwardId));
            Assert.Contains("(18 left", Source(site, toId)[1]);
            Assert.Contains("\"success\":true", site.Post("LocalTransfer/Delete", "id", id));
            Assert.Contains("(30 left", Source(site, loadIn)[1]);
            Assert.DoesNotContain(">" + code + "<", site.Get("LocalTransfer?clientId=" + from));
        }

        [Fact]
        public void TheReceivingClientsStockShowsTheLines()
        {
            var site = Site.SignedIn();
            var code = Unique("T");
            var product = Unique("p");
            var from = NewClient(site, Unique("c"));
            var to = NewClient(site, Unique("c"));
            var loadIn = LoadIn(site, from, product);
            var id = Record(site, code, from, to, loadIn, 2);

            // The receiving side links to the transfer itself, its sending record.
            var link = "/LocalTransfer/Details/" + id + "\">" + code + "</a>";
            // The receiving client's transfer list and item list both link to the sending
            // transfer.
            Assert.Contains(link, site.Get("Transfer?clientId=" + to));
            var page = site.Get("TransferItem?clientId=" + to);
            Assert.Contains(link, page);
            // The received item row reads direction In, the product and batch, and 2 x 6 = 12.
            Assert.Matches(">" + code + @"</a></td>\s*<td>[^<]*</td><td>In</td>\s*<td>" + product + @"</td><td>B-" + product + @"</td>\s*<td>2</td><td>6</td><td>12</td>", page);
            page = site.Get("ClientProduct/ListBlock?template=Stock&clientId=" + to);
            // The receiving client's stock block counts the 12 received units for the product.
            Assert.Matches("<td>" + product + @"</td><td>12</td>", page);
            // Sets an opening stock of 0 dated 2025-01-01, and the client product list then shows
            // 0, that date and the 12 units held.
            site.Post("ClientProduct/Edit", "ClientId", to, "ProductId", Key(site, "ProductList", product), "OpeningStock", "0", "OpeningDate", "2025-01-01");
            Assert.Matches("<td>" + product + @"</td>\s*<td>0</td><td>01/01/2025</td>\s*<td>12</td>", site.Get("ClientProduct?clientId=" + to));
        }
    }
}
