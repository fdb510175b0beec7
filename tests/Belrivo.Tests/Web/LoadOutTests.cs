/*
 * Drives the load-out and packing slip pages. Stock builds a client, a product with units 1 and 5,
 * and a completed load-in holding batch A (4 x 5, so 20 units) and batch B (7 x 1). It then reads
 * the ids of these lines from the options of the load-out product editor. Load-out lines travel in
 * CurrentLoadOutProducts as a JSON object with IsDraft and Products, and each product points at a
 * load-in line through RelatedTransferItemId. Left reads the count left for a batch, which the
 * tests use to follow stock through completing, reopening, refused edits and deletes. Slip, Clerk
 * and Pdf post packing slips, make a user without admin rights, and check PDF answers.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

using static Belrivo.Tests.Web.Site;

namespace Belrivo.Tests.Web
{
    public class LoadOutTests
    {
        /// <summary>
        /// A capture group for a 36-character key. Every pattern built with it returns the key that
        /// it captures.
        /// </summary>
        private const string Id = "([0-9a-f-]{36})";



        /// <summary>
        /// A client and its completed load-in of batch A (4 x 5) and batch B (7 x 1).
        /// </summary>
        private class Stock
        {
            /// <summary>
            /// Client and LoadIn are keys, Code is the load-in code, and A and B are the ids of the
            /// two load-in lines that the editor offers.
            /// </summary>
            public string Client, LoadIn, Code, A, B;

            public Stock(Site site)
            {
                var name = Unique("c");
                site.Post("Client/Edit", "Name", name);
                Client = Match(site.Get("WebApi/ClientList?keyword=" + name), Id);
                site.Post("Product/Edit", "Title", name, "DefaultUnit", "5", "AvailableUnit", "1,5");
                // A shared prefix holding the product id and the opening of BatchNumber. Each line
                // appends its own batch: A or B followed by Code.
                var line = "{\"ProductId\":\"" + Match(site.Get("WebApi/ProductList?keyword=" + name), Id) + "\",\"BatchNumber\":\"";
                Code = Unique("LI");
                // Posts two lines, 4 x 5 of batch A and 7 x 1 of batch B.
                site.Post("LoadIn/Edit", "Code", Code, "ClientId", Client, "Date", "2025-03-04 15:00", "FromLocation", "Farm", "FromRMP", "RF",
                    "TransportCompany", "T", "VehicleRegistration", "V", "ConditionOfVehicle", "Satisfactory", "CurrentLoadInProducts", "[" + line + "A" + Code + "\",\"Quantity\":4,\"Unit\":5}," + line + "B" + Code + "\",\"Quantity\":7,\"Unit\":1}]");
                LoadIn = Match(site.Location, "/LoadIn/Details/" + Id);
                // Completes the load-in before its lines are read from the load-out editor.
                site.Get("LoadIn/Details/" + LoadIn + "?isDraft=false");
                // The option text reads "… / A<code> (", and the value just before it is captured
                // as the line id.
                A = Offer(site, "A", "value=\"" + Id + "\">[^<]*");
                B = Offer(site, "B", "value=\"" + Id + "\">[^<]*");
            }

            /// <summary>
            /// Gets the product editor for this load-in and matches the text before, then " / ",
            /// the batch and code, " (", and the text after. Passing a capture in before returns
            /// the line id; passing one in after returns the count that follows the batch.
            /// </summary>
            private string Offer(Site site, string batch, string before, string after = "") =>
                Match(site.Get("LoadOut/EditProduct?loadInId=" + LoadIn, true), before + " / " + batch + Code + " \\(" + after);

            /// <summary>
            /// Counts in single units. Batch A starts at 20 (4 x 5), and completing a 2 x 5
            /// load-out leaves 10.
            /// </summary>
            public string Left(Site site, string batch) => Offer(site, batch, "", "(\\d+) left");

            /// <summary>
            /// A null id posts Guid.Empty for a new load-out. The date is fixed at 2025-04-01
            /// 17:00, and ToLocation is "Port " followed by the RMP.
            /// </summary>
            public string Save(Site site, string code, string products, string rmp = "RP", string id = null) =>
                site.Post("LoadOut/Edit", "ID", id ?? Guid.Empty.ToString(), "Code", code, "LoadInId", LoadIn, "ClientId", Client, "Date", "2025-04-01 17:00",
                    "ToLocation", "Port " + rmp, "ToRMP", rmp, "TransportCompany", "T", "VehicleRegistration", "V", "ConditionOfVehicle", "Satisfactory",
                    "CurrentLoadOutProducts", products);

            /// <summary>
            /// Saves a one-line draft load-out under the given or a new code and returns its id
            /// from the redirect Location.
            /// </summary>
            public string LoadOut(Site site, string line, int quantity, int unit, string rmp = "RP", string code = null)
            {
                Save(site, code ?? Unique("LO"), Lines(Product(line, quantity, unit)), rmp);
                return Match(site.Location, "/LoadOut/Details/" + Id);
            }
        }

        /// <summary>
        /// The id defaults to Guid.Empty for a new line; passing an existing line's id edits that
        /// line.
        /// </summary>
        private static string Product(string line, int quantity, int unit, string id = null) =>
            "{\"ID\":\"" + (id ?? Guid.Empty.ToString()) + "\",\"RelatedTransferItemId\":\"" + line + "\",\"Quantity\":" + quantity + ",\"Unit\":" + unit + "}";

        /// <summary>
        /// Every list is sent as a draft. With no products this gives the empty list that the line
        /// tests start from.
        /// </summary>
        private static string Lines(params string[] products) => "{\"IsDraft\":true,\"Products\":[" + string.Join(",", products) + "]}";

        private static string Hidden(string page) =>
            System.Net.WebUtility.HtmlDecode(Match(page, "name=\"CurrentLoadOutProducts\" value=\"([^\"]*)\""));

        /// <summary>
        /// Each load-out adds one LoadOutIds pair, so several ids are posted under the same field
        /// name. FromRMP is the to-RMP with an F appended.
        /// </summary>
        private static string Slip(Site site, string id, string reference, string to, params string[] loadOuts) =>
            site.Post("PackingSlip/Edit", new[] { "ID", id ?? Guid.Empty.ToString(), "Reference", reference, "Date", "2025-05-06 08:00", "FromLocation", "Here",
                "FromRMP", to + "F", "ToLocation", "Dock", "ToRMP", to, "AwbNumber", "AWB-7" }.Concat(loadOuts.SelectMany(d => new[] { "LoadOutIds", d })).ToArray());

        /// <summary>
        /// Creates a member user through the admin Site and returns a Site signed in as that user.
        /// </summary>
        private static Site Clerk(Site admin)
        {
            var clerk = Unique("clerk");
            admin.Post("Manage/MemberUser/Edit", "IsCreate", "true", "UserName", clerk, "Password", "clerk-pass", "Email", clerk + "@example.org");
            return Site.SignedIn(clerk, "clerk-pass");
        }

        private static string Pdf(Site site, int pages)
        {
            Assert.Equal("application/pdf", site.LastContentType);
            // ASCII decoding turns bytes above 127 into '?', which still leaves the PDF's own
            // syntax readable for searching.
            var pdf = Encoding.ASCII.GetString(site.LastBytes);
            Assert.StartsWith("%PDF", pdf);
            // Counts /Type /Page objects; the lookahead keeps the /Pages tree node from being
            // counted.
            Assert.Equal(pages, Regex.Matches(pdf, @"/Type\s*/Page(?!s)").Count);
            return pdf;
        }

        [Fact]
        public void RecordALoadOutWithItsLines()
        {
            var site = Site.SignedIn();
            var stock = new Stock(site);
            var page = site.Get("LoadOut/Edit");
            // The empty form proposes a default name and a time of 17:00:00.
            Assert.Contains("value=\"Belrivo Logistics\"", page);
            Assert.Contains(" 17:00:00\"", page);

            var none = Lines();
            // Batch A holds 4 of unit 5, so asking for 5 x 5 is refused, and the message states
            // that limit.
            Assert.Contains("The Quantity value not more than 4.", site.Post("LoadOut/EditProduct", true, "CurrentLoadOutProducts", none, "RelatedTransferItemId", stock.A, "Quantity", "5", "Unit", "5"));
            // Three is accepted with a JSON answer. The same post without true renders the row for
            // batch A with quantity 3.
            var answer = site.Post("LoadOut/EditProduct", true, "CurrentLoadOutProducts", none, "RelatedTransferItemId", stock.A, "Quantity", "3", "Unit", "5");
            Assert.Contains("\"success\":true", answer);
            Assert.Matches("A" + stock.Code + "</td>\\s*<td></td>\\s*<td>3</td>", site.Post("LoadOut/EditProduct", "CurrentLoadOutProducts", none, "RelatedTransferItemId", stock.A, "Quantity", "3", "Unit", "5"));

            // setAllInLoadInId fills the list with every line of the load-in at its full size: A
            // at 4 x 5 and B at 7 x 1.
            var all = site.Post("LoadOut/ProductList?setAllInLoadInId=" + stock.LoadIn, "CurrentLoadOutProducts", none);
            Assert.Matches("A" + stock.Code + "</td>\\s*<td></td>\\s*<td>4</td>\\s*<td>5</td>", all);
            Assert.Matches("B" + stock.Code + "</td>\\s*<td></td>\\s*<td>7</td>\\s*<td>1</td>", all);
            // Deleting the first line by its ID drops that ID from the answer, and clear=true
            // leaves no table cells at all.
            var first = Match(Hidden(all), "\"ID\":\"" + Id);
            Assert.DoesNotContain(first, site.Post("LoadOut/ProductList?delItemId=" + first, "CurrentLoadOutProducts", Hidden(all)));
            Assert.DoesNotContain("<td>", site.Post("LoadOut/ProductList?clear=true", "CurrentLoadOutProducts", Hidden(all)));

            // A code holding markup is shown HTML-encoded in the history.
            var code = Unique("LO") + "<i>";
            var rmp = Unique("R");
            var id = stock.LoadOut(site, stock.A, 2, 5, rmp, code);
            var details = site.Get("LoadOut/Details/" + id);
            Assert.Contains(">" + stock.Code + "</a>", details);
            Assert.Contains("created the Load-Out record " + code.Replace("<i>", "&lt;i&gt;"), details);
            // Saving also registers the to-RMP as a supplier that searchSMP can find.
            Assert.Contains("\"Rmp\":\"" + rmp + "\"", site.Get("WebApi/SupplierList?searchSMP=" + rmp));

            // Completing takes 2 x 5 = 10 of the 20 units of A, so 10 are left.
            site.Get("LoadOut/Details/" + id + "?isDraft=false");
            Assert.Equal("10", stock.Left(site, "A"));
            var line = Match(Hidden(site.Get("LoadOut/Edit/" + id)), "\"ID\":\"" + Id);
            // Editing this line to 5 x 5 is refused with the same limit of 4. The 10 units the
            // line already holds count back for it (10 left + 10 held = 20 = 4 x 5).
            Assert.Contains("The Quantity value not more than 4.", site.Post("LoadOut/EditProduct", true, "ID", line, "CurrentLoadOutProducts", none, "RelatedTransferItemId", stock.A, "Quantity", "5", "Unit", "5"));
            // Saving 5 x 5 on the record directly, without the product editor, is refused as an
            // inventory error, and 10 units are still left.
            Assert.Contains("inventory error.", stock.Save(site, code, Lines(Product(stock.A, 5, 5, line)), rmp, id));
            Assert.Equal("10", stock.Left(site, "A"));
        }

        [Fact]
        public void CompleteReopenBlocksAndCheckSheet()
        {
            var site = Site.SignedIn();
            var stock = new Stock(site);
            // Both drafts ask for all 20 units of batch A.
            var first = stock.LoadOut(site, stock.A, 4, 5);
            var second = stock.LoadOut(site, stock.A, 4, 5);
            Assert.Contains("completed the Load-Out record", site.Get("LoadOut/Details/" + first + "?isDraft=false"));
            // The first completion takes all 20 units, so completing the second is refused for
            // insufficient inventory and it stays Draft.
            Assert.Matches("insufficient inventory.[\\s\\S]*<td id=\"status\">Draft</td>", site.Get("LoadOut/Details/" + second + "?isDraft=false"));
            // Reopening the first returns its 20 units to batch A.
            Assert.Contains("uncompleted the Load-Out record", site.Get("LoadOut/Details/" + first + "?isDraft=true"));
            Assert.Equal("20", stock.Left(site, "A"));

            Assert.Contains("<td>A" + stock.Code + "</td>", site.Get("LoadOut/Details/" + first + "?template=Attachment"));
            Assert.Contains("<td>A" + stock.Code + "</td>", site.Get("LoadOut/Block/" + first + "?template=Attachment"));

            Assert.Contains("Saved.", site.Post("Manage/Template/LoadOutPrint", "Header", "<p>{{Code}}</p>", "Body", "<h1>Check sheet {{ClientName}}</h1>", "Footer", ""));
            site.Get("LoadOut/Details/" + first + "?template=checksheet");
            // The saved template prints the completed load-out as a two-page PDF.
            Pdf(site, 2);
        }

        [Fact]
        public void ListPackUnpackDeleteAndListBlock()
        {
            var site = Site.SignedIn();
            var stock = new Stock(site);
            var aCode = Unique("LO");
            // a and b each take 1 x 1 of batch B and go to R1; other takes 1 x 5 of batch A and
            // goes to R2.
            var a = stock.LoadOut(site, stock.B, 1, 1, "R1", aCode);
            var b = stock.LoadOut(site, stock.B, 1, 1, "R1");
            var otherCode = Unique("LO");
            var other = stock.LoadOut(site, stock.A, 1, 5, "R2", otherCode);
            var reference = Unique("PS");
            // Packing load-outs with different to-RMPs is refused. a and b share R1, so they pack
            // under the reference, after which a is refused as already packed.
            Assert.Contains("The to-RMP for", site.Post("LoadOut/Packing", "id", a, "id", other, "reference", reference));
            Assert.Contains("\"success\":true", site.Post("LoadOut/Packing", "id", a, "id", b, "reference", reference));
            Assert.Contains("is packed, can", site.Post("LoadOut/Packing", "id", a, "id", other, "reference", reference));
            // Takes the slip's id from the link beside the reference on a's details page.
            var slip = Match(site.Get("LoadOut/Details/" + a), "/PackingSlip/Details/" + Id + "\">" + reference);
            // The slip shows a from side and then the load-outs' port and RMP as its destination.
            Assert.Matches("Belrivo Warehouse \\(RMP-BELRIVO\\)[\\s\\S]*Port R1 \\(R1\\)", site.Get("PackingSlip/Details/" + slip));

            Assert.Contains("/LoadOut/Details/" + a, site.Get("LoadOut/ListBlock?template=LoadOuts&packingSlipId=" + slip));
            // remove=true unpacks a, so the slip's block then lists only b.
            site.Post("LoadOut/Packing", "id", a, "remove", "true");
            var block = site.Get("LoadOut/ListBlock?template=LoadOuts&packingSlipId=" + slip);
            Assert.DoesNotContain("/LoadOut/Details/" + a, block);
            Assert.Contains("/LoadOut/Details/" + b, block);

            // Completing other takes 1 x 5 from batch A.
            site.Get("LoadOut/Details/" + other + "?isDraft=false");
            var list = "LoadOut?clientId=" + stock.Client + "&partial=true";
            Assert.DoesNotContain("<html", site.Get(list));
            // Every filter together still finds other: completed, to R2, batch A sent in lower
            // case, and dated on its own day.
            Assert.Contains(">" + otherCode + "<", site.Get(list + "&isDraft=false&toRmp=R2&batchCode=a" + stock.Code.ToLower() + "&fromDate=2025-04-01&toDate=2025-04-01"));
            // Each single filter excludes a, which is a draft, goes to R1, draws batch B, is
            // unpacked again, and is dated after 2025-03-31.
            foreach (var filter in new[] { "&isDraft=false", "&toRmp=R2", "&batchCode=a" + stock.Code, "&isPacked=true", "&toDate=2025-03-31" })
                Assert.DoesNotContain(">" + aCode + "<", site.Get(list + filter));
            // Batch A is down from 20 to 15 while other is completed; deleting other, which the
            // clerk may not do, returns it to 20.
            Assert.Equal("15", stock.Left(site, "A"));
            Assert.Contains("Permission denied.", Clerk(site).Post("LoadOut/Delete", "id", other));
            Assert.Contains("\"success\":true", site.Post("LoadOut/Delete", "id", other));
            Assert.Equal("20", stock.Left(site, "A"));
        }

        [Fact]
        public void PackingSlipEditListDetailsPrintAndDelete()
        {
            var site = Site.SignedIn();
            var stock = new Stock(site);
            var a = stock.LoadOut(site, stock.B, 1, 1);
            var b = stock.LoadOut(site, stock.B, 1, 1);
            var reference = Unique("PS");
            var to = Unique("RT");
            // The new slip form offers load-out a to choose.
            Assert.Contains("/LoadOut/Details/" + a, site.Get("PackingSlip/Edit"));
            // A slip with no load-outs is refused.
            Assert.Contains("Please select some load-out.", Slip(site, null, reference, to));
            Slip(site, null, reference, to, a, b);
            var slip = Match(site.Location, "/PackingSlip/Details/" + Id);
            // Packing copies the slip's date and AWB number onto each load-out's details page.
            Assert.Matches("06/05/2025 08:00</td>[\\s\\S]*<td>AWB-7</td>", site.Get("LoadOut/Details/" + b));
            Assert.Contains("\"Rmp\":\"" + to + "\"", site.Get("WebApi/SupplierList?searchSMP=" + to));

            // A second new slip under the same reference is refused. Editing the slip to hold only
            // a leaves b with no packing slip, shown as a dash.
            Assert.Contains("is existed.", Slip(site, null, reference, to, a));
            Slip(site, slip, reference, to, a);
            Assert.Contains("<th>Packing slip</th><td>-</td>", site.Get("LoadOut/Details/" + b));

            // The partial list with every filter set to the slip's values finds it without the
            // page frame.
            var partial = site.Get("PackingSlip?keyword=" + reference + "&toRmp=" + to + "&isDraft=true&fromDate=2025-05-06&toDate=2025-05-06&partial=true");
            Assert.DoesNotContain("<html", partial);
            Assert.Contains(">" + reference + "<", partial);
            // The slip is still a draft, so asking for completed slips hides it.
            Assert.DoesNotContain(">" + reference + "<", site.Get("PackingSlip?toRmp=" + to + "&isDraft=false"));

            // Slips complete and reopen through a completed parameter, where load-ins and
            // load-outs use isDraft.
            Assert.Contains("completed the packing slip record " + reference, site.Get("PackingSlip/Details/" + slip + "?completed=true"));
            Assert.Contains("uncompleted the packing slip record " + reference, site.Get("PackingSlip/Details/" + slip + "?completed=false"));
            Assert.Contains("<td>B" + stock.Code + "</td>", site.Get("PackingSlip/Details/" + slip + "?template=ProductList"));
            Assert.Contains("<td>B" + stock.Code + "</td>", site.Get("PackingSlip/Block/" + slip + "?template=ProductList"));

            // The new site's own template prints the slip; none is saved before.
            site.Get("PackingSlip/Details/" + slip + "?template=print");
            // A MediaBox of 842 by 595 points is an A4 page in landscape.
            Assert.Matches(@"/MediaBox\s*\[\s*0\s+0\s+842\s+595\s*\]", Pdf(site, 1));
            // Saves a packing slip template with placeholders; reading it back needs HTML decoding
            // before the body is compared.
            Assert.Contains("Saved.", site.Post("Manage/Template/PackingSlip", "Header", "<p>{{Reference}}</p>", "Body", "<h1>Slip</h1>{{ProductList}}",
                "Footer", "<p>{{PageNumber}}/{{PageCount}}</p>", "CommonBlock1", "<p>Keep cool</p>", "CommonBlock2", ""));
            Assert.Contains("<h1>Slip</h1>{{ProductList}}", System.Net.WebUtility.HtmlDecode(site.Get("Manage/Template/PackingSlip")));

            // Deleting needs admin rights; after the delete the reference no longer appears in the
            // list.
            Assert.Contains("Permission denied.", Clerk(site).Post("PackingSlip/Delete", "id", slip));
            Assert.Contains("\"success\":true", site.Post("PackingSlip/Delete", "id", slip));
            Assert.DoesNotContain(">" + reference + "<", site.Get("PackingSlip?keyword=" + reference));
        }
    }
}
