/*
 * Drives the shipping parcel pages of the running site end to end. Each test gets its own
 * signed-in admin Site and an 8-character random tag. Every barcode starts with that tag, and list
 * queries filter by keyword=tag, so counts and orderings see only this test's parcels. Add creates
 * a parcel through the edit form and recovers its id from the redirect. Import uploads a file the
 * way a browser form does. Tests then compare HTML fragments from the Index list (full page,
 * partial fragment or Default view) and from Details.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Obtanix.Data.Writers;
using Xunit;

namespace Belrivo.Tests.Web
{
    public class ShippingParcelTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test signs in separately and gets its
        /// own tag.
        /// </summary>
        private readonly Site site = Site.SignedIn();
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Adds a parcel and returns its id, read from the details page the edit returns to.
        /// </summary>
        private string Add(string barcode, string comment = "", string shipped = "")
        {
            // An empty Guid ID means create. The returnUrl holds an {id} placeholder that the
            // redirect fills with the new id. An empty Shipped leaves the parcel unshipped.
            site.Post("ShippingParcels/Edit?returnUrl=" + Uri.EscapeDataString("/ShippingParcels/Details/{id}?view=Default"),
                "ID", Guid.Empty.ToString(), "Barcode", barcode, "Comment", comment, "Shipped", shipped);
            // When the post does not end on a Details page, such as after a validation error, this
            // returns an empty string rather than failing.
            return Regex.Match(site.Location, "Details/([0-9a-f-]{36})").Groups[1].Value;
        }

        private string Import(string fileName, byte[] bytes, bool autoMerge)
        {
            var content = new MultipartFormDataContent();
            // Part names are passed with their quotes so the Content-Disposition header carries
            // them quoted, as browsers send them.
            content.Add(new StringContent(autoMerge ? "true" : "false"), "\"AutoMerge\"");
            var file = new ByteArrayContent(bytes);
            file.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"file\"", FileName = "\"" + fileName + "\"" };
            content.Add(file);
            // Sent through Send because Post only builds url-encoded forms.
            return site.Send(new HttpRequestMessage(HttpMethod.Post, "ShippingParcels/Import?view=Default") { Content = content });
        }

        [Fact]
        public void ListFiltersSortsAndListView()
        {
            Add(tag + "-A", "plain");
            // Only B is shipped, at 2025-03-04 05:06, so every filter below can tell the two
            // parcels apart.
            Add(tag + "-B", "sent " + tag, "2025-03-04 05:06");

            var page = site.Get("ShippingParcels/Index?keyword=" + tag);
            Assert.Contains("id=\"list\"", page);
            Assert.Contains(tag + "-A", page);
            Assert.Contains(tag + "-B", page);

            // The partial view returns a list fragment without an html element.
            var list = site.Get("ShippingParcels/Index?partial=true&IsShipped=true&keyword=" + tag);
            Assert.DoesNotContain("<html", list);
            Assert.Contains(tag + "-B", list);
            Assert.DoesNotContain(tag + "-A", list);
            Assert.DoesNotContain(tag + "-B", site.Get("ShippingParcels/Index?partial=true&IsShipped=false&keyword=" + tag));
            // ShippedDate matches the whole day of the shipped time, and a StartShippedTime of the
            // next day excludes B.
            Assert.Contains(tag + "-B", site.Get("ShippingParcels/Index?partial=true&ShippedDate=2025-03-04&keyword=" + tag));
            Assert.DoesNotContain(tag + "-B", site.Get("ShippingParcels/Index?partial=true&StartShippedTime=2025-03-05&keyword=" + tag));
            Assert.Contains(tag + "-A", site.Get("ShippingParcels/Index?partial=true&Barcode=" + tag + "-A"));
            Assert.DoesNotContain(tag + "-B", site.Get("ShippingParcels/Index?partial=true&Barcode=" + tag + "-A"));
            // Both parcels were created today, so a 2020 CreatedDate matches neither.
            Assert.DoesNotContain(tag + "-", site.Get("ShippingParcels/Index?partial=true&CreatedDate=2020-01-01&keyword=" + tag));
            Assert.DoesNotContain(tag + "-", site.Get("ShippingParcels/Index?partial=true&IsDeleted=true&keyword=" + tag));

            list = site.Get("ShippingParcels/Index?partial=true&orderBy=barcode_asc&keyword=" + tag);
            Assert.InRange(list.IndexOf(tag + "-A"), 0, list.IndexOf(tag + "-B") - 1);
            list = site.Get("ShippingParcels/Index?partial=true&orderBy=barcode_desc&keyword=" + tag);
            Assert.InRange(list.IndexOf(tag + "-B"), 0, list.IndexOf(tag + "-A") - 1);

            // The Default view renders the comment in its own cell and a count line, here "2
            // parcels".
            list = site.Get("ShippingParcels/Index?view=Default&keyword=" + tag);
            Assert.Contains("<td>sent " + tag + "</td>", list);
            Assert.Contains("2 parcels", list);
        }

        [Fact]
        public void DetailsByIdOrBarcode()
        {
            // Details accepts either the id or the barcode in the path.
            var id = Add(tag + "-D", "details");
            Assert.Contains("<dd>" + tag + "-D</dd>", site.Get("ShippingParcels/Details/" + id + "?view=Default"));
            Assert.Contains("<dd>details</dd>", site.Get("ShippingParcels/Details/" + tag + "-D?view=Default"));
            Assert.Contains("No such parcel.", site.Get("ShippingParcels/Details/" + tag + "-none?view=Default"));
        }

        [Fact]
        public void AddAndEdit()
        {
            var id = Add(tag + "-E", "new");
            Assert.Equal("/ShippingParcels/Details/" + id + "?view=Default", site.Location);
            var details = site.Get("ShippingParcels/Details/" + id + "?view=Default");
            Assert.Contains("<dt>Operator</dt><dd>admin</dd>", details);
            // The created date is compared with the test machine's local date, so server and test
            // must agree on the day.
            Assert.Contains("<dt>Created</dt><dd>" + DateTime.Now.ToString("yyyy-MM-dd"), details);

            // A duplicate barcode on create is rejected with a field error. The quotes come back
            // HTML-encoded as &quot;.
            var page = site.Post("ShippingParcels/Edit", "ID", Guid.Empty.ToString(), "Barcode", tag + "-E");
            Assert.Contains("field-validation-error", page);
            Assert.Contains("Barcode &quot;" + tag + "-E&quot; is already in use.", page);

            Add(tag + "-F");
            // Editing a parcel to another parcel's barcode is refused in the same way.
            Assert.Contains("is already in use.", site.Post("ShippingParcels/Edit/" + id, "ID", id, "Barcode", tag + "-F"));

            // An external returnUrl is not followed: the redirect stays under /ShippingParcels.
            // BgColor is saved and shown on Details.
            site.Post("ShippingParcels/Edit/" + id + "?returnUrl=http%3A%2F%2Fexample.org%2F", "ID", id, "Barcode", tag + "-E2", "Comment", "edited", "BgColor", "#ff0");
            Assert.StartsWith("/ShippingParcels", site.Location);
            Assert.DoesNotContain("example.org", site.Location);
            details = site.Get("ShippingParcels/Details/" + id + "?view=Default");
            Assert.Contains("<dd>" + tag + "-E2</dd>", details);
            Assert.Contains("<dd>edited</dd>", details);
            Assert.Contains("#ff0", details);
        }

        [Fact]
        public void ImportCsvAndXlsx()
        {
            Add(tag + "-K", "known");
            // K already exists. Its row has an empty Created and a Shipped time, while C1 is new.
            var csv = "Barcode,Comment,Created,Shipped\r\n" + tag + "-C1,from csv,2025-01-05 10:00,\r\n" + tag + "-K,merged,,2025-02-02 08:00\r\n";
            // Without AutoMerge, only C1 is added, nothing is merged, and K keeps its comment.
            var page = Import("parcels.csv", Encoding.UTF8.GetBytes(csv), false);
            Assert.Contains("Added (1): " + tag + "-C1", page);
            Assert.Contains("Merged (0)", page);
            Assert.Contains("<dd>known</dd>", site.Get("ShippingParcels/Details/" + tag + "-K?view=Default"));

            // On the second import C1 exists too, so with AutoMerge both rows are merged and
            // nothing is added.
            page = Import("parcels.csv", Encoding.UTF8.GetBytes(csv), true);
            Assert.Contains("Added (0)", page);
            Assert.Contains("Merged (2): " + tag + "-C1, " + tag + "-K", page);
            var details = site.Get("ShippingParcels/Details/" + tag + "-K?view=Default");
            Assert.Contains("<dd>merged</dd>", details);
            Assert.Contains("<dt>Shipped</dt><dd>2025-02-02 08:00</dd>", details);

            // The sheet uses header text different from the CSV's. The assertions below expect its
            // four columns to land in barcode, comment, created and shipped.
            var table = new DataTable("Sheet1");
            foreach (var column in new[] { "单号", "备注", "入仓日期", "出仓日期" })
                table.Columns.Add(column);
            table.Rows.Add(tag + "-X1", "from xlsx", "2025-01-06", "2025-01-07 09:30");
            var path = Path.Combine(Path.GetTempPath(), tag + ".xlsx");
            new ExcelDataWriter(path).Write(table);
            page = Import("parcels.xlsx", File.ReadAllBytes(path), false);
            // The bytes are already read, so the temp file can go before the assertions.
            File.Delete(path);
            Assert.Contains("Added (1): " + tag + "-X1", page);
            details = site.Get("ShippingParcels/Details/" + tag + "-X1?view=Default");
            Assert.Contains("<dd>from xlsx</dd>", details);
            // A date-only Created value is shown with time 00:00.
            Assert.Contains("<dt>Created</dt><dd>2025-01-06 00:00</dd>", details);
            Assert.Contains("<dt>Shipped</dt><dd>2025-01-07 09:30</dd>", details);
            Assert.Contains("<dt>Operator</dt><dd>admin</dd>", details);

            // The file type is judged by extension: CSV content named .txt is refused and nothing
            // is imported.
            page = Import("parcels.txt", Encoding.UTF8.GetBytes(csv), true);
            Assert.Contains("Does not support file type &quot;.txt&quot;.", page);
            Assert.Contains("Nothing imported.", page);
        }

        [Fact]
        public void DeleteSoftlyOrPhysicallyAndRestore()
        {
            var soft = Add(tag + "-S");
            var gone = Add(tag + "-P");

            // A delete without physical is soft: the parcel is listed only under IsDeleted=true.
            Assert.Contains("\"success\":true", site.Post("ShippingParcels/Delete", true, "id", soft));
            var deleted = site.Get("ShippingParcels/Index?partial=true&IsDeleted=true&keyword=" + tag);
            Assert.Contains(tag + "-S", deleted);
            Assert.DoesNotContain(tag + "-P", deleted);
            Assert.DoesNotContain(tag + "-S", site.Get("ShippingParcels/Index?partial=true&IsDeleted=false&keyword=" + tag));

            Assert.Contains("\"success\":true", site.Post("ShippingParcels/Restore", true, "id", soft));
            Assert.DoesNotContain(tag + "-", site.Get("ShippingParcels/Index?partial=true&IsDeleted=true&keyword=" + tag));

            // physical=true removes the row, so Details no longer finds it.
            Assert.Contains("\"success\":true", site.Post("ShippingParcels/Delete", true, "id", gone, "physical", "true"));
            Assert.Contains("No such parcel.", site.Get("ShippingParcels/Details/" + gone + "?view=Default"));
            // The restored S is still in the default list.
            Assert.Contains(tag + "-S", site.Get("ShippingParcels/Index?partial=true&keyword=" + tag));

            Assert.Contains("Please select the Shipping Parcel to delete.", site.Post("ShippingParcels/Delete", true));
            Assert.Contains("Please select the Shipping Parcel to Restore.", site.Post("ShippingParcels/Restore", true));
        }
    }
}
