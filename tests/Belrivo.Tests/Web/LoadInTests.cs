/*
 * Exercises the load-in pages end to end through a signed-in Site. The helpers create a client and
 * a product through their edit forms and read their keys back from the WebApi lists. They then
 * save a load-in whose product lines travel as a JSON array in the CurrentLoadInProducts field.
 * Record takes the new record's id from the redirect Location, and Hidden decodes the lines the
 * server wrote back into the form, so a later post carries them on. The tests cover list filters,
 * line editing and merging, completing and reopening, attached blocks and PDF check sheets, and
 * refusals to delete lines or records that a load-out has drawn on.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

using static Belrivo.Tests.Web.Site;

namespace Belrivo.Tests.Web
{
    public class LoadInTests
    {
        /// <summary>
        /// Looks a record up by name in a WebApi list and returns the key the pattern captures. The
        /// pattern takes 36 lowercase hex digits or dashes, which is the usual text form of a Guid.
        /// </summary>
        private static string Key(Site site, string path, string name)
        {
            return Match(site.Get(path + "?keyword=" + name), "\"Key\":\"([0-9a-f-]{36})\"");
        }

        private static string NewClient(Site site, string name)
        {
            site.Post("Client/Edit", "Name", name, "Email", name + "@example.org");
            return Key(site, "WebApi/ClientList", name);
        }

        private static string NewProduct(Site site, string title)
        {
            // Units 5 and 10 are both allowed, so RecordWithProductLines can post a 3 x 10 line
            // and a 4 x 5 line for the same product and batch.
            site.Post("Product/Edit", "Title", title, "DefaultUnit", "5", "AvailableUnit", "5,10");
            return Key(site, "WebApi/ProductList", title);
        }

        private static string Line(string productId, string batch, int quantity, int unit)
        {
            // Each call writes a fresh Guid as the line ID, so two lines never share one. For
            // example, Line(p, "B-L1", 10, 5) gives
            // {"ID":"…","ProductId":"p","BatchNumber":"B-L1","Quantity":10,"Unit":5}, with the
            // numbers left unquoted.
            return "{\"ID\":\"" + Guid.NewGuid() + "\",\"ProductId\":\"" + productId + "\",\"BatchNumber\":\"" + batch + "\",\"Quantity\":" + quantity + ",\"Unit\":" + unit + "}";
        }

        /// <summary>
        /// Posts Edit; the answer is the page it ends on (Details when saved).
        /// </summary>
        private static string Save(Site site, string id, string code, string clientId, string rmp, string lines)
        {
            // A null id posts Guid.Empty, which is how these tests ask for a new record; an
            // existing id edits that record. The date is fixed at 2025-03-04 15:00, which the list
            // date filters rely on. FromLocation is "Farm " followed by the RMP, so the supplier
            // list can later be searched by it.
            return site.Post("LoadIn/Edit", "ID", id ?? Guid.Empty.ToString(), "Code", code, "ClientId", clientId, "Date", "2025-03-04 15:00",
                "FromLocation", "Farm " + rmp, "FromRMP", rmp, "TransportCompany", "Trucks", "VehicleRegistration", "V-1",
                "ConditionOfVehicle", "Satisfactory", "NonConformingProduct", "False", "CurrentLoadInProducts", lines);
        }

        private static string Record(Site site, string code, string clientId, string productId, string rmp = "R1")
        {
            // Saves one line of 10 x 5 whose batch is "B-" plus the code, so batch filters and
            // tables can find the record by its code.
            Save(site, null, code, clientId, rmp, "[" + Line(productId, "B-" + code, 10, 5) + "]");
            // A successful save ends on the details page, so the record's id is read from the
            // Location the site followed.
            return Match(site.Location, "/LoadIn/Details/([0-9a-f-]{36})");
        }

        private static string Hidden(string page)
        {
            // The form holds the lines as HTML-encoded JSON in this hidden input. Decoding it
            // gives the raw JSON that the next post must send back, because the tests pass lines
            // from request to request only through this field.
            return System.Net.WebUtility.HtmlDecode(Match(page, "id=\"CurrentLoadInProducts\" name=\"CurrentLoadInProducts\" value=\"([^\"]*)\""));
        }

        [Fact]
        public void ListFiltersAndPartial()
        {
            var site = Site.SignedIn();
            var code = Unique("L");
            var client = NewClient(site, Unique("c"));
            var rmp = Unique("R");
            Record(site, code, client, NewProduct(site, Unique("p")), rmp);

            // Restricting the list to the new client keeps records made by other tests out of the
            // check.
            var page = site.Get("LoadIn?clientId=" + client);
            Assert.Contains("<title>Load-ins", page);
            Assert.Contains(">" + code + "<", page);
            // Each query matches the saved record. Both date bounds are set to the record's own
            // day, the record is still a draft, and the batch is sent in lower case although it
            // was stored as "B-" plus the code.
            foreach (var query in new[] { "keyword=" + code, "fromRmp=" + rmp, "fromDate=2025-03-04&toDate=2025-03-04", "isDraft=true", "batchCode=b-" + code.ToLower() })
                Assert.Contains(">" + code + "<", site.Get("LoadIn?clientId=" + client + "&" + query));
            // Each query moves exactly one condition off the record: a prefixed keyword, a
            // prefixed RMP, the day after, the day before, completed instead of draft, and a
            // different batch.
            foreach (var query in new[] { "keyword=zz" + code, "fromRmp=X" + rmp, "fromDate=2025-03-05", "toDate=2025-03-03", "isDraft=false", "batchCode=other" })
                Assert.DoesNotContain(">" + code + "<", site.Get("LoadIn?clientId=" + client + "&" + query));

            // With partial=true the answer is only the list fragment. Ordering by reference
            // descending makes the header link offer the ascending order.
            page = site.Get("LoadIn?partial=true&orderBy=ref_desc&keyword=" + code);
            Assert.DoesNotContain("<html", page);
            Assert.Contains(">" + code + "<", page);
            Assert.Contains("orderBy=ref_asc", page);
        }

        [Fact]
        public void RecordWithProductLines()
        {
            var site = Site.SignedIn();
            var code = Unique("L");
            var client = NewClient(site, Unique("c"));
            var product = NewProduct(site, Unique("p"));
            var page = site.Get("LoadIn/Edit");
            // The empty form proposes today's date at 15:00 and renders the vehicle condition as
            // radio buttons.
            Assert.Contains("value=\"" + DateTime.Today.ToString("yyyy-MM-dd") + " 15:00\"", page);
            Assert.Contains("name=\"ConditionOfVehicle\" type=\"radio\" value=\"Unsatisfactory\"", page);

            // The overload with true gets a JSON answer. The new lines come inside a .val('…')
            // script call and are escaped twice, so two Regex.Unescape passes are needed to get
            // plain JSON. The used-by date 2025-06-30 is shown later as 30/06/2025.
            var json = site.Post("LoadIn/EditProduct", true, "CurrentLoadInProducts", "", "ID", Guid.Empty.ToString(), "ProductId", product, "BatchNumber", "B1", "UsedByDate", "2025-06-30", "Quantity", "3", "Unit", "10");
            Assert.Contains("\"success\":true", json);
            var lines = Regex.Unescape(Regex.Unescape(Match(json, @"\.val\(\\u0027(.*)\\u0027\);")));
            Assert.Contains(product, lines);

            // the plain form: the same product and batch merge into the smaller unit (3 x 10 + 4 x 5 = 10 x 5)
            page = site.Post("LoadIn/EditProduct", "CurrentLoadInProducts", lines, "ID", Guid.Empty.ToString(), "ProductId", product, "BatchNumber", "B1", "Quantity", "4", "Unit", "5");
            // The merged row keeps the first line's used-by date, although the second post sent
            // none.
            Assert.Matches(@"<td>B1</td>\s*<td>30/06/2025</td>\s*<td>10</td>\s*<td>5</td>", page);
            // Posting the lines read from the page adds B2 as a separate line, because its batch
            // differs from B1.
            page = site.Post("LoadIn/EditProduct", "CurrentLoadInProducts", Hidden(page), "ID", Guid.Empty.ToString(), "ProductId", product, "BatchNumber", "B2", "Quantity", "1", "Unit", "5");
            Assert.Contains("<td>B2</td>", page);
            lines = Hidden(page);
            // Captures the ID of the object that also names "B2", which relies on ID coming before
            // BatchNumber within each object.
            var b2 = Match(lines, "\"ID\":\"([0-9a-f-]{36})\"[^}]*\"B2\"");
            // The delItemId query value removes that line from the posted list, and the answer
            // re-renders the remaining lines.
            page = site.Post("LoadIn/ProductList?delItemId=" + b2, "CurrentLoadInProducts", lines);
            Assert.DoesNotContain("<td>B2</td>", page);

            // Using "R" plus the code as the RMP makes the supplier search below find only this
            // record's farm.
            page = Save(site, null, code, client, "R" + code, Hidden(page));
            var id = Match(site.Location, "^/LoadIn/Details/([0-9a-f-]{36})");
            // The columns are batch, used-by date, quantity 10, unit 5, an empty cell, and total
            // 50 (10 x 5).
            Assert.Matches(@"<td>B1</td>\s*<td>30/06/2025</td>\s*<td>10</td>\s*<td>5</td>\s*<td></td>\s*<td>50</td>", page);
            Assert.Contains("created the Load-In record " + code, page);
            // Saving also registers batch B1 for the product and the farm as a supplier.
            Assert.Contains("\"Number\":\"B1\"", site.Get("WebApi/BatchList?productId=" + product));
            Assert.Contains("Farm R" + code, site.Get("WebApi/SupplierList?keyword=R" + code));

            // A second new record with the same code is refused, and the quotes in the message
            // come back HTML-encoded.
            Assert.Contains("for &quot;Code&quot; is existed", Save(site, null, code, client, "R1", "[]"));

            // Reading the lines from the edit page and posting them back unchanged keeps the B1
            // line and logs an edit rather than a creation.
            page = site.Get("LoadIn/Edit/" + id);
            Assert.Contains("<td>B1</td>", page);
            page = Save(site, id, code, client, "R" + code, Hidden(page));
            Assert.Contains("edited the content of " + code, page);
            Assert.Contains("<td>B1</td>", page);
        }

        [Fact]
        public void CompleteReopenTableAttachmentAndBlocks()
        {
            var site = Site.SignedIn();
            var code = Unique("L");
            var clientName = Unique("c");
            var client = NewClient(site, clientName);
            var id = Record(site, code, client, NewProduct(site, Unique("p")));

            // isDraft=false completes the record and isDraft=true reopens it. After both, the
            // history on the page names both events.
            Assert.Contains("(completed)", site.Get("LoadIn/Details/" + id + "?isDraft=false"));
            var page = site.Get("LoadIn/Details/" + id + "?isDraft=true");
            Assert.Contains("(draft)", page);
            Assert.Contains("completed the Load-In record " + code, page);
            Assert.Contains("uncompleted the Load-In record " + code, page);

            // The table view and the attachment view each render the record's line or attachment
            // text without any prior setup.
            Assert.Contains("<td>B-" + code + "</td>", site.Get("LoadIn/Table/" + id));
            Assert.Contains("Attachment: load-in " + code, site.Get("LoadIn/Attachment/" + id));
            // The Attachment template on Details answers a fragment without the page frame.
            page = site.Get("LoadIn/Details/" + id + "?template=Attachment");
            Assert.DoesNotContain("<html", page);
            Assert.Contains("<td>B-" + code + "</td>", page);
            // A block asked for with a clientId also shows that client's name.
            page = site.Get("LoadIn/Block?id=" + id + "&template=Attachment&clientId=" + client);
            Assert.Contains("Client: " + clientName, page);
            Assert.Contains("<td>B-" + code + "</td>", page);
        }

        [Fact]
        public void PrintTemplatesMakeTheCheckSheet()
        {
            var site = Site.SignedIn();
            var code = Unique("L");
            var id = Record(site, code, NewClient(site, Unique("c")), NewProduct(site, Unique("p")));
            // Saves the LoadInPrint template with header, body and footer placeholders for fields
            // of the record.
            var page = site.Post("Manage/Template/LoadInPrint", "Header", "<p>Head {{Code}}</p>", "Body", "<p>Sheet {{Code}} vehicle {{VehicleRegistration}}</p>", "Footer", "<p>Foot</p>");
            Assert.Contains("Saved.", page);
            // The stored template is shown HTML-encoded inside the form, so it is decoded before
            // being compared.
            Assert.Contains("Sheet {{Code}} vehicle {{VehicleRegistration}}", System.Net.WebUtility.HtmlDecode(site.Get("Manage/Template/LoadInPrint")));

            // The checksheet template answers a PDF. Its inflated text shows the placeholders
            // filled with the code and the V-1 registration that Save posts, followed by the
            // attachment and the footer.
            site.Get("LoadIn/Details/" + id + "?template=checksheet");
            Assert.Equal("application/pdf", site.LastContentType);
            var text = PdfText(site.LastBytes);
            Assert.Contains("Head " + code, text);
            Assert.Contains("Sheet " + code + " vehicle V-1", text);
            Assert.Contains("Attachment: load-in " + code, text);
            Assert.Contains("Foot", text);
        }

        [Fact]
        public void DrawnOnLinesAndLoadInsAreKept()
        {
            var site = Site.SignedIn();
            var client = NewClient(site, Unique("c"));
            var product = NewProduct(site, Unique("p"));
            var used = Unique("L");
            var usedId = Record(site, used, client, product);
            var free = Unique("L");
            var freeId = Record(site, free, client, product);
            // The first row id on the completed load-in's details page is its one line's id. The
            // load-out below draws 2 x 5 from that line.
            var item = Match(site.Get("LoadIn/Details/" + usedId + "?isDraft=false"), "<tr id=\"([0-9a-f-]{36})\"");
            site.Post("LoadOut/Edit", "Code", Unique("O"), "LoadInId", usedId, "ClientId", client, "Date", "2025-03-05 10:00", "ToLocation", "Port",
                "ToRMP", "R2", "TransportCompany", "T", "VehicleRegistration", "V-2", "ConditionOfVehicle", "Satisfactory", "NonConformingProduct", "False",
                "CurrentLoadOutProducts", "{\"Products\":[{\"ID\":\"" + Guid.NewGuid() + "\",\"RelatedTransferItemId\":\"" + item + "\",\"Quantity\":2,\"Unit\":5}]}");

            // Saving the used load-in with no lines asks to delete the drawn-on line. The save is
            // refused and the line stays on the record.
            var page = Save(site, usedId, used, client, "R1", "[]");
            Assert.Contains("Can&#39;t delete &quot;", page);
            Assert.Contains("because they have been used.", page);
            Assert.Contains("<td>B-" + used + "</td>", site.Get("LoadIn/Details/" + usedId));

            var clerk = Unique("k");
            // A new member user is made with the admin Site; signed in as that user, the delete is
            // refused for lack of permission.
            site.Post("Manage/MemberUser/Edit", "IsCreate", "true", "UserName", clerk, "Password", "pass-" + clerk, "Email", clerk + "@example.org");
            Assert.Contains("Permission denied.", Site.SignedIn(clerk, "pass-" + clerk).Post("LoadIn/Delete", "id", freeId));
            // A GET to Delete answers NotFound, while the POSTs to Delete below get an answer.
            site.Get("LoadIn/Delete?id=" + freeId);
            Assert.Equal(System.Net.HttpStatusCode.NotFound, site.LastStatus);
            // A code holding markup appears HTML-encoded in the record's history.
            var marked = Record(site, "<i>" + free + "</i>", client, product);
            Assert.Contains("created the Load-In record &lt;i&gt;" + free, site.Get("LoadIn/Details/" + marked));

            // The JSON answer escapes its quotes, so it is unescaped before searching. Asking for
            // both records at once is refused, naming the used one. The unused one then deletes on
            // its own, and the list keeps only the used one.
            Assert.Contains("Can't delete \"" + used + "\"", Regex.Unescape(site.Post("LoadIn/Delete", "id", usedId, "id", freeId)));
            Assert.Contains("\"success\":true", site.Post("LoadIn/Delete", "id", freeId));
            page = site.Get("LoadIn?clientId=" + client);
            Assert.Contains(">" + used + "<", page);
            Assert.DoesNotContain(">" + free + "<", page);
        }

        // The PDF's content streams, inflated (zlib: DeflateStream after the 2-byte header).
        private static string PdfText(byte[] pdf)
        {
            // Latin-1 maps every byte to one char and back to the same byte, so stream data
            // survives the round trip through a string.
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var raw = latin1.GetString(pdf);
            var text = new StringBuilder();
            // The lazy, Singleline match takes each stream body up to its own endstream.
            foreach (Match m in Regex.Matches(raw, "stream\r?\n(.*?)endstream", RegexOptions.Singleline))
            {
                var bytes = latin1.GetBytes(m.Groups[1].Value);
                try
                {
                    // Skips the 2-byte zlib header so DeflateStream can read the raw deflate data
                    // that follows it.
                    using (var inflate = new DeflateStream(new MemoryStream(bytes, 2, bytes.Length - 2), CompressionMode.Decompress))
                    using (var reader = new StreamReader(inflate, latin1))
                        text.Append(reader.ReadToEnd());
                }
                catch (InvalidDataException)
                {
                }
            }
            return text.ToString();
        }
    }
}
