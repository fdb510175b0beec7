/*
 * End-to-end checks of the transfer history, inventory count, e-mail and stock line pages, made by
 * requesting pages from a signed-in site and matching their HTML text. Each test builds its own
 * Scenario, so every test starts from the same four transfers. Scenario.Codes turns a page into a
 * string of transfer letters in display order, and most assertions compare such strings. Row
 * narrows a check to one table row. Mail narrows it to the mail files sent to the scenario's
 * client.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

using static Belrivo.Tests.Web.Site;

namespace Belrivo.Tests.Web
{
    public class TransferTests
    {
        /// <summary>
        /// One client and product with load-ins A (10 days ago, 5), B (3 days ago, 7, draft) and
        /// C (60 days ago, 2), and load-out D (yesterday 17:00, 2 from A): the balances in
        /// transfer date order are C 2, A 7, D 5.
        /// </summary>
        private class Scenario
        {
            public readonly Site Site = Site.SignedIn();
            /// <summary>
            /// Eight hex digits of a fresh GUID, appended to every code, name, batch and e-mail
            /// address below. Codes and Row build their patterns from it, so a page that also lists
            /// other runs' transfers still yields only this scenario's letters.
            /// </summary>
            public readonly string U = Guid.NewGuid().ToString("N").Substring(0, 8);
            public readonly string Client, Product, A, D;

            public Scenario()
            {
                // The new client's key is read back from the client list searched by its unique
                // name, capturing the 36-character GUID after "Key". Its e-mail address is the one
                // Mail filters on later.
                Site.Post("Client/Edit", "Name", "Client" + U, "Email", "client" + U + "@example.org");
                Client = Key("WebApi/ClientList?keyword=Client" + U);
                Site.Post("Product/Edit", "Title", "Prod" + U, "DefaultUnit", "1", "AvailableUnit", "1");
                Product = Key("WebApi/ProductList?keyword=Prod" + U);
                // Only A's id is kept. B is left incomplete so it stays a draft, which the draft
                // filters rely on. C shares batch b1 with A.
                A = LoadIn("A", -10, "b1", 5, true);
                LoadIn("B", -3, "b2", 7, false);
                LoadIn("C", -60, "b1", 2, true);
                // The first hidden id input in the stock line search for A is A's single line, the
                // one D draws its 2 units from.
                var line = Match(Site.Get("TransferItem?keyword=A" + U), "name=\"id\" value=\"([0-9a-f-]{36})\"");
                // D is posted as a draft dated yesterday at 17:00, later than every load-in, so it
                // is the newest transfer.
                Site.Post("LoadOut/Edit", "Code", "D" + U, "LoadInId", A, "ClientId", Client, "Date", Day(-1) + " 17:00", "ToLocation", "Shop",
                    "ToRMP", "R" + U, "TransportCompany", "Trucks", "VehicleRegistration", "V-1", "ConditionOfVehicle", "Good", "NonConformingProduct", "False",
                    "CurrentLoadOutProducts", "{\"IsDraft\":true,\"Products\":[{\"RelatedTransferItemId\":\"" + line + "\",\"Quantity\":2,\"Unit\":1}]}");
                // D's id is captured from the Details path in Site.Location. The details request
                // with isDraft=false then completes D, the same step LoadIn uses for A and C.
                D = Match(Site.Location, "/LoadOut/Details/([0-9a-f-]{36})");
                Site.Get("LoadOut/Details/" + D + "?isDraft=false");
            }

            private string Key(string path)
            {
                return Match(Site.Get(path), "\"Key\":\"([0-9a-f-]{36})\"");
            }

            /// <summary>
            /// Posts a load-in with one product line under a new line GUID, dated the given number
            /// of days from today at 10:00, and captures its id from Site.Location. The batch
            /// number gets U appended. Completion is a second request to the details page with
            /// isDraft=false; without it the load-in stays a draft.
            /// </summary>
            private string LoadIn(string code, int days, string batch, int quantity, bool complete)
            {
                Site.Post("LoadIn/Edit", "Code", code + U, "ClientId", Client, "Date", Day(days) + " 10:00", "FromLocation", "Farm", "FromRMP", "R" + U,
                    "TransportCompany", "Trucks", "VehicleRegistration", "V-1", "ConditionOfVehicle", "Good", "NonConformingProduct", "False",
                    "CurrentLoadInProducts", "[{\"ID\":\"" + Guid.NewGuid() + "\",\"ProductId\":\"" + Product + "\",\"BatchNumber\":\"" + batch + U + "\",\"Quantity\":" + quantity + ",\"Unit\":1}]");
                var id = Match(Site.Location, "/LoadIn/Details/([0-9a-f-]{36})");
                if (complete)
                    Site.Get("LoadIn/Details/" + id + "?isDraft=false");
                return id;
            }

            /// <summary>
            /// The codes of the scenario's transfers in the order the page shows them.
            /// </summary>
            public string Codes(string page)
            {
                // A letter counts only where the coded text follows '>' directly and is followed
                // by '<' or a space, so attribute values holding a code are skipped. A code shown
                // twice adds its letter twice. For example, a history listing D, B, A, C gives
                // "DBAC".
                return string.Concat(Regex.Matches(page, ">([ABCD])" + U + "[< ]").Cast<Match>().Select(m => m.Groups[1].Value));
            }

            /// <summary>
            /// The row of the transfer's code, from the code to the end of the row.
            /// </summary>
            public string Row(string page, string code)
            {
                // Uses the first place the code appears as element text. The slice stops before
                // the next </tr>, so EndsWith checks see the row's last cell.
                var start = page.IndexOf(">" + code + U);
                return page.Substring(start, page.IndexOf("</tr>", start) - start).TrimEnd();
            }
        }

        private static string Day(int days)
        {
            // Local date in the yyyy-MM-dd form used in posted Date fields and in the
            // fromDate/toDate filters; negative days count back from today.
            return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");
        }


        [Fact]
        public void TransferHistoryFiltersOrderAndPaging()
        {
            var s = new Scenario();
            var list = "Transfer?clientId=" + s.Client;
            // Newest first: D (yesterday), B (-3), A (-10), C (-60). The draft B is listed when
            // isDraft is absent.
            Assert.Equal("DBAC", s.Codes(s.Site.Get(list)));
            Assert.Equal("B", s.Codes(s.Site.Get(list + "&isDraft=true")));
            Assert.Equal("A", s.Codes(s.Site.Get(list + "&keyword=A" + s.U)));
            Assert.Equal("D", s.Codes(s.Site.Get(list + "&fromDate=" + Day(-1) + "&toDate=" + Day(-1))));
            // With one row per page, page 2 holds the second newest transfer, B, and four
            // transfers make four pages. With partial=true the response is a fragment without an
            // html element.
            var page = s.Site.Get(list + "&pageSize=1&pageNumber=2&partial=true");
            Assert.Equal("B", s.Codes(page));
            Assert.Contains("Page 2 of 4", page);
            Assert.DoesNotContain("<html", page);
        }

        [Fact]
        public void InventoryCountBlocks()
        {
            var s = new Scenario();
            var page = s.Site.Get("Transfer?template=InventoryCount&clientId=" + s.Client);
            Assert.DoesNotContain("<html", page);
            // C is not listed, yet its 2 units count. A's last cell is C 2 + A 5 = 7, D's is 7 − 2
            // = 5, and the product total is 5.
            Assert.Equal("ABD", s.Codes(page));
            Assert.EndsWith("<td>7</td>", s.Row(page, "A"));
            Assert.EndsWith("<td>5</td>", s.Row(page, "D"));
            Assert.Contains("Prod" + s.U + "</td><td>5</td>", page);

            // Up to five days ago, B and D fall outside the range, so only A shows and the product
            // total is C 2 + A 5 = 7.
            page = s.Site.Get("Transfer?template=InventoryCount&clientId=" + s.Client + "&toDate=" + Day(-5));
            Assert.Equal("A", s.Codes(page));
            Assert.Contains("Prod" + s.U + "</td><td>7</td>", page);

            // The e-mail template returns a whole HTML document, and isDraft=false drops the draft
            // B.
            page = s.Site.Get("Transfer?template=EmailInventoryCount&isDraft=false&clientId=" + s.Client);
            Assert.StartsWith("<!DOCTYPE html>", page.Trim());
            Assert.EndsWith("</html>", page.Trim());
            Assert.Equal("AD", s.Codes(page));
        }

        [Fact]
        public void EmailTheInventoryCount()
        {
            var s = new Scenario();
            var email = "client" + s.U + "@example.org";
            // The address is unique to this scenario, so Single asserts that exactly one mail went
            // to it. Without a subject parameter the mail is titled Inventory Count and lists A
            // and D.
            Assert.Contains("\"success\":true", s.Site.Get("Client/SendEmailToClient/" + s.Client, true));
            var mail = Mail(email).Single();
            Assert.Contains("From: \"Belrivo Warehouse\" <warehouse@belrivo.example>", mail);
            Assert.Contains("Subject: Inventory Count", mail);
            Assert.Equal("AD", s.Codes(mail));

            // A second send with the subject Count U. Single with a predicate passes when exactly
            // one of the now two mails has that subject.
            Assert.Contains("Email has been sent to Client" + s.U, s.Site.Get("Client/SendEmailToClient/" + s.Client + "?subject=Count+" + s.U));
            Assert.Single(Mail(email), m => m.Contains("Subject: Count " + s.U));

            // An unknown client id yields the not-found message instead of success.
            Assert.Contains("Not found this client.", s.Site.Get("Client/SendEmailToClient/" + Guid.NewGuid(), true));
        }

        /// <summary>
        /// The .eml files in the site's pickup folder (App_Data/Mail) sent to the address.
        /// </summary>
        private static string[] Mail(string address)
        {
            // BELRIVO_SITE overrides the site folder; otherwise the path goes five levels up from
            // the test binaries to Belrivo.Web. A file counts when its text contains the
            // X-Receiver header for the address, one file per send.
            var site = Environment.GetEnvironmentVariable("BELRIVO_SITE") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../Belrivo.Web");
            return Directory.GetFiles(Path.Combine(site, "App_Data/Mail"), "*.eml").Select(File.ReadAllText)
                .Where(m => m.Contains("X-Receiver: " + address)).ToArray();
        }

        [Fact]
        public void StockLinesFiltersAndBalances()
        {
            var s = new Scenario();
            var page = s.Site.Get("TransferItem?productId=" + s.Product);
            // Stock lines for a product run oldest first, the reverse of the history order, with
            // the draft B placed by its date between A and D.
            Assert.Equal("CABD", s.Codes(page));
            // The paired cells hold the running balances C 2, A 2 + 5 = 7 and D 7 − 2 = 5.
            Assert.Contains("<td>2</td><td>2</td>", s.Row(page, "C"));
            Assert.Contains("<td>7</td><td>7</td>", s.Row(page, "A"));
            Assert.Contains("<td>5</td><td>5</td>", s.Row(page, "D"));

            // b2 is B's batch, while A and C share b1, so b2 isolates a single line.
            var batch = Match(page, "<option value=\"([0-9a-f-]{36})\">b2" + s.U);
            page = s.Site.Get("TransferItem?batchId=" + batch);
            Assert.Contains("Prod" + s.U + ", batch b2" + s.U + "</h1>", page);
            Assert.Equal("B", s.Codes(page));

            var list = "TransferItem?partial=true&clientId=" + s.Client;
            Assert.Equal("D", s.Codes(s.Site.Get(list + "&isLoadOut=true")));
            // Sorted, because this assertion leaves the order of A and C open.
            Assert.Equal("AC", string.Concat(s.Codes(s.Site.Get(list + "&isLoadOut=false&isDraft=false")).OrderBy(c => c)));
            // Only D's load-out line comes back without remaining stock or as a non-main item. The
            // load-in lines keep stock, A included after D took 2 of its 5.
            Assert.Equal("D", s.Codes(s.Site.Get(list + "&hasRemaining=false")));
            Assert.Equal("D", s.Codes(s.Site.Get(list + "&isMainItem=false")));

            // Despite pageSize=1, the Table template lists all three completed lines in date order
            // and reports their count.
            page = s.Site.Get("TransferItem?template=Table&isDraft=false&pageSize=1&productId=" + s.Product);
            Assert.DoesNotContain("<html", page);
            Assert.Equal("CAD", s.Codes(page));
            Assert.Contains("3 line(s)", page);
        }

        [Fact]
        public void LineAndTransferLineBlocks()
        {
            var s = new Scenario();
            // D's single line, found by keyword. Its details name A as the source and show the
            // balance 7 − 2 = 5.
            var line = Match(s.Site.Get("TransferItem?keyword=D" + s.U), "name=\"id\" value=\"([0-9a-f-]{36})\"");
            var page = s.Site.Get("TransferItem/Block/" + line + "?template=Details");
            Assert.Contains("<th>Taken from</th><td>A" + s.U + "</td>", page);
            Assert.Contains("<th>Balance</th><td>5</td>", page);

            // Limited to transfer A, the list block shows only A's one line.
            page = s.Site.Get("TransferItem/ListBlock?template=Table&transferId=" + s.A);
            Assert.Equal("A", s.Codes(page));
            Assert.Contains("1 line(s)", page);
        }
    }
}
