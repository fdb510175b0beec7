/*
 * Unit tests for the data readers and writer, the template, the configuration items, the paging
 * lists, the model binder, the PDF result and the stock rules, with no web server or database
 * involved. xUnit makes a new instance for each test, so each test gets its own temporary folder:
 * the constructor creates it, WriteFile puts input files in it, and Dispose deletes it with all
 * its contents. Cells turns a DataTable into string arrays, with null for DBNull, so whole tables
 * compare against literals. Small HttpRequestBase, HttpResponseBase and HttpContextBase subclasses
 * supply query values to the binders and lists, and they capture what a result writes to the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Belrivo.DAL;
using Obtanix.Configuration;
using Obtanix.Data.Readers;
using Obtanix.Data.Writers;
using Obtanix.Web.Mvc;
using Xunit;

namespace Belrivo.Tests
{
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets a folder name
        /// that no other run shares.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "belrivo-lib-" + Guid.NewGuid().ToString("N"));

        public LibraryTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// The recursive flag is needed because the tests leave files in the folder, and a
        /// non-recursive delete of a non-empty folder throws.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Returns the full path that the readers are built with. The readers name the table after
        /// the file name without its extension, so "plain.csv" gives the table "plain".
        /// </summary>
        private string WriteFile(string name, string text)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static string[][] Cells(DataTable t)
        {
            // The cast to string throws for any non-string cell, so this only works for readers
            // that produce string columns. Even the int column written to Excel is expected back
            // as "30".
            return t.Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(v => v == DBNull.Value ? null : (string)v).ToArray()).ToArray();
        }

        [Fact]
        public void CsvReaderTakesHeaderFromFirstRecordOrFirstNonBlankRecord()
        {
            // The quoted field keeps its inner comma as one value. The short record "2" leaves
            // column B as DBNull, which Cells turns into null.
            var plain = new CSVDataReader(WriteFile("plain.csv", "A,B\n1,\"x, y\"\n2\n")).ToDataTable();
            Assert.Equal("plain", plain.TableName);
            Assert.Equal(new[] { "A", "B" }, plain.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { new[] { "1", "x, y" }, new[] { "2", null } }, Cells(plain));

            // A spreadsheet's CSV with blank leading records: the header is the first non-blank one.
            var excel = new CSVDataReader(WriteFile("excel.csv", ",,\n,,\nName,Age,City\nAnn,30,Rome\n")).ToDataTable();
            // The two leading ",," records are skipped rather than kept as rows or used as column
            // names.
            Assert.Equal(new[] { "Name", "Age", "City" }, excel.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { new[] { "Ann", "30", "Rome" } }, Cells(excel));

            // A blank record and then a header with no data gives two columns and zero rows.
            var headerOnly = new CSVDataReader(WriteFile("head.csv", ",,\nName,Age\n")).ToDataTable();
            Assert.Equal(2, headerOnly.Columns.Count);
            Assert.Empty(headerOnly.Rows);

            // All blank: no columns, no rows.
            var blank = new CSVDataReader(WriteFile("blank.csv", ",,\n,,\n")).ToDataTable();
            Assert.Empty(blank.Columns);
        }

        [Fact]
        public void JsonReaderUnitesKeysInFirstSeenOrder()
        {
            // Columns come from the union of keys in the order they are first seen: "a" from the
            // first object, then "b". Values go into columns by key, not by position, so the
            // second object's "a" lands in the first column and gives the row {"3","2"}. A key
            // that is missing from an object leaves null.
            var table = new JsonDataReader(WriteFile("people.json", "[{\"a\":\"1\"},{\"b\":\"2\",\"a\":\"3\"}]")).ToDataTable();
            Assert.Equal("people", table.TableName);
            Assert.Equal(new[] { "a", "b" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { new[] { "1", null }, new[] { "3", "2" } }, Cells(table));
            // An empty array yields a table with no columns.
            Assert.Empty(new JsonDataReader(WriteFile("empty.json", "[]")).ToDataTable().Columns);
        }

        [Fact]
        public void ExcelWriterOutputIsReadBackByExcelReader()
        {
            var source = new DataTable("People");
            source.Columns.Add("Name");
            // A typed int column and a DBNull cell check how non-string values come back from the
            // round trip.
            source.Columns.Add("Age", typeof(int));
            source.Rows.Add("Ann", 30);
            source.Rows.Add("Bob", DBNull.Value);
            var path = Path.Combine(dir, "people.xlsx");
            new ExcelDataWriter(path).Write(source);

            // Both readers, one with no sheet name and one naming the "People" sheet, must give
            // the same table. The sheet name written from DataTable.TableName comes back as the
            // table name.
            foreach (var read in new[] { new ExcelDataReader(path).ToDataTable(), new ExcelDataReader(path, "People").ToDataTable() })
            {
                Assert.Equal("People", read.TableName);
                Assert.Equal(new[] { "Name", "Age" }, read.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // The int 30 is read back as the string "30", and DBNull is read back as "" rather
                // than null, unlike a short CSV record.
                Assert.Equal(new[] { new[] { "Ann", "30" }, new[] { "Bob", "" } }, Cells(read));
            }
            // Reading asks for read access only: a workbook that another reader holds open, sharing it for reading alone, still loads.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The reader is opened while this stream holds the file with read sharing only.
                Assert.Equal(2, new ExcelDataReader(path).ToDataTable().Rows.Count);
            }
        }

        [Fact]
        public void TemplateFillsKnownKeysAndKeepsOrEmptiesUnknownOnes()
        {
            // The content repeats one key and has a key that the data lacks, so both replacing
            // every occurrence and handling unknown keys are checked.
            var template = new Template { Content = "Hi {{Name}}, {{Name}} of {{City}}{{Missing}}" };
            var data = new Dictionary<string, string> { { "Name", "Ann" }, { "City", "Rome" } };
            // Without the flag, an unknown placeholder is left as it is. With true as the second
            // argument, it is removed.
            Assert.Equal("Hi Ann, Ann of Rome{{Missing}}", template.GenerateContent(data));
            Assert.Equal("Hi Ann, Ann of Rome", template.GenerateContent(data, true));

            // A new Content recomputes the keys.
            template.Content = "{{City}}!";
            Assert.Equal("Rome!", template.GenerateContent(data));
        }

        [Fact]
        public void ConfigItemLoadsSettingsAndBuildsSelectItems()
        {
            // Only the "add" children of the root become Items, so the "other" element is left
            // out. The add nested under Green is reached through Get on Green, not from the
            // top-level Items.
            var config = ConfigItem.Load(WriteFile("settings.xml",
                "<settings name='Colours' value=''><add name='Red' value='r'/><add name='Green' value='g'><add name='Lime' value='l'/></add>" +
                "<add name='Blue' value='b'/><other name='x' value='x'/></settings>"));
            Assert.Equal(new[] { "Red", "Green", "Blue" }, config.Items.Select(i => i.Name));
            Assert.Equal("l", config.Get("Green").Get("Lime").Value);

            // The comma-separated value marks items as selected. The empty entry between the
            // commas does not select the "All" item, whose value is also empty. Leading items go
            // before the configured ones and trailing items go after them.
            var items = config.ToSelectItemList("r,,b", new[] { new SelectListItem { Text = "All", Value = "" } }, new[] { new SelectListItem { Text = "Other", Value = "o" } });
            Assert.Equal(new[] { "All:", "Red:r", "Green:g", "Blue:b", "Other:o" }, items.Select(i => i.Text + ":" + i.Value));
            Assert.Equal(new[] { "r", "b" }, items.Where(i => i.Selected).Select(i => i.Value));

            // Only the listed values are returned, and they come in configuration order (Red
            // before Blue) rather than in the given order. Only the items in the second argument
            // are marked selected.
            var chosen = config.SelectedItemList("b,r", "b");
            Assert.Equal(new[] { "Red", "Blue" }, chosen.Select(i => i.Text));
            Assert.Equal(new[] { false, true }, chosen.Select(i => i.Selected));
        }

        [Fact]
        public void DataListPagingFigures()
        {
            // With Total 40, the default PageSize of 15 and page 2: TotalPage = ceil(40/15) = 3,
            // FromIndex = (2-1)*15 = 15, and ToIndex = min(2*15, 40) = 30. ItemToString shows
            // FromIndex+1, so it reads "Items 16 to 30".
            var list = new DataList { Total = 40, CurrentPage = 2 };
            Assert.Equal(15, list.PageSize);
            Assert.Equal(new[] { 3, 15, 30 }, new[] { list.TotalPage, list.FromIndex, list.ToIndex });
            Assert.Equal("Page 2 of 3", list.PageToString());
            Assert.Equal("Items 16 to 30", list.ItemToString());

            list.CurrentPage = 3;
            // On the last page, ToIndex is capped at Total: the range is 30 to min(45, 40) = 40.
            Assert.Equal(new[] { 30, 40 }, new[] { list.FromIndex, list.ToIndex });

            list.PageSize = 600; // above 500: back to 15
            list.PageSize = 0;   // ignored
            // A page number of 0 becomes 1.
            list.CurrentPage = 0;
            Assert.Equal(new[] { 15, 1 }, new[] { list.PageSize, list.CurrentPage });

            // Ten items fit on one page of 15, and ItemToString then returns an empty string.
            list.Total = 10;
            Assert.Equal("", list.ItemToString());
            list.Total = 0;
            Assert.Equal("No data.", list.PageToString());
            Assert.Equal("", list.ItemToString());
            // With no data, ItemToString gives "No data." only when it is passed true.
            Assert.Equal("No data.", list.ItemToString(true));
        }

        [Fact]
        public void DataListsKeepKeywordOrderPageAndSizeInRouteValues()
        {
            // The Keyword property returns the trimmed text, while RouteValueData keeps the raw
            // value under the short keys k, ob and ps.
            var list = new DataList { Keyword = " tea ", OrderBy = "Name", PageSize = 20 };
            Assert.Equal("tea", list.Keyword);
            Assert.Equal(" tea ", list.RouteValueData["k"]);
            Assert.Equal("Name", list.RouteValueData["ob"]);
            Assert.Equal(20, list.RouteValueData["ps"]);
            // Setting a null keyword removes the "k" entry instead of storing null.
            list.Keyword = null;
            Assert.False(list.RouteValueData.ContainsKey("k"));

            const string query = "keyword=a&pageNumber=2&pageSize=5";
            var request = new FakeRequest(query);
            // ExtDataList reads keyword, pageNumber and pageSize from the request and turns the
            // page values into ints. OrderBy becomes "" when it is absent. Its RouteValueData uses
            // these long names instead of k and ps.
            var ext = new ExtDataList<object>(new RouteData(), request);
            Assert.Equal(new object[] { "a", 2, 5, "" }, new object[] { ext.Keyword, ext.CurrentPage, ext.PageSize, ext.OrderBy });
            Assert.Equal("a", ext.RouteValueData["keyword"]);
            Assert.Equal(5, ext.RouteValueData["pageSize"]);

            // Route values come before the query string.
            var routeData = new RouteData();
            routeData.Values["pageNumber"] = "4";
            // The route value "4" wins over pageNumber=2 in the query string.
            Assert.Equal(4, new ExtDataList<object>(routeData, request).CurrentPage);
        }

        [Fact]
        public void DataListBecomesAListOfObjectsOfTheSamePage()
        {
            var list = new DataList<string> { Keyword = "tea", OrderBy = "Name", PageSize = 2, CurrentPage = 2 };
            // FillData takes the whole sequence: Total becomes 5, and page 2 of size 2 keeps the
            // items at indexes 2 and 3, which are "c" and "d".
            list.FillData(new[] { "a", "b", "c", "d", "e" });
            // The implicit conversion to DataList<object> carries over the page items, the counts,
            // the keyword and the sort order.
            DataList<object> objects = list;
            Assert.Equal(new object[] { "c", "d" }, objects.Items);
            Assert.Equal(new object[] { 5, 2, 2, "tea", "Name" }, new object[] { objects.Total, objects.CurrentPage, objects.PageSize, objects.Keyword, objects.OrderBy });
        }

        // A real HttpRequest (like HttpUtility) would start Mono's web configuration, which then
        // hides this test assembly's own configuration file from the database tests.
        private class FakeRequest : HttpRequestBase
        {
            private readonly Dictionary<string, string> values;
            /// <summary>
            /// Each pair is split at '=' and the values are not URL-decoded. A repeated key makes
            /// ToDictionary throw.
            /// </summary>
            public FakeRequest(string query) { values = query.Split('&').Select(d => d.Split('=')).ToDictionary(d => d[0], d => d[1]); }
            /// <summary>
            /// A key that is not in the query gives null, which is what a missing form or query
            /// value looks like to the binders.
            /// </summary>
            public override string this[string key] { get { string v; return values.TryGetValue(key, out v) ? v : null; } }
        }

        private class FakeResponse : HttpResponseBase
        {
            /// <summary>
            /// Keeps the output in memory so RenderPdf can read the bytes back. The ContentType
            /// auto-property records what the result sets.
            /// </summary>
            private readonly MemoryStream output = new MemoryStream();
            public override Stream OutputStream { get { return output; } }
            public override string ContentType { get; set; }
        }

        private class FakeContext : HttpContextBase
        {
            private readonly FakeResponse response = new FakeResponse();
            private readonly FakeRequest request;
            /// <summary>
            /// The default query "t=" is enough for callers that never read the request, such as
            /// RenderPdf.
            /// </summary>
            public FakeContext(string query = "t=") { request = new FakeRequest(query); }
            public override HttpResponseBase Response { get { return response; } }
            public override HttpRequestBase Request { get { return request; } }
        }

        [Fact]
        public void TimeSpanBinderReadsPlainSecondsAndHoursMinutes()
        {
            // The binder looks up the value under the model name "t" and binds it as a nullable
            // TimeSpan.
            Func<string, object> bind = query => new TimeSpanModelBinder().BindModel(new ControllerContext { HttpContext = new FakeContext(query) },
                new ModelBindingContext { ModelName = "t", ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(TimeSpan?)) });
            Assert.Equal(TimeSpan.FromSeconds(45), bind("t=45"));
            // The value "10:30" is read as 10 hours and 30 minutes, while a bare number is read as
            // seconds.
            Assert.Equal(new TimeSpan(10, 30, 0), bind("t=10:30"));
        }

        private static byte[] RenderPdf(string body)
        {
            var context = new FakeContext();
            // A header with page-number placeholders, a fixed footer and the given HTML body. The
            // result writes the PDF into the fake response's stream.
            new PdfFileResult("<p>Page {{PageNumber}} of {{PageCount}}</p>", "<p>Footer</p>", body)
                .ExecuteResult(new ControllerContext { HttpContext = context });
            Assert.Equal("application/pdf", context.Response.ContentType);
            // The cast holds because FakeResponse always returns its MemoryStream.
            return ((MemoryStream)context.Response.OutputStream).ToArray();
        }

        [Fact]
        public void PdfFileResultWritesPagesForTheBody()
        {
            var shortPdf = RenderPdf("<p>Hello</p>");
            // "%PDF" is the signature that opens every PDF file.
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(shortPdf, 0, 4));
            Assert.Equal(1, new iTextSharp.text.pdf.PdfReader(shortPdf).NumberOfPages);

            // Three hundred paragraphs overflow a single page, so the body must flow onto more
            // pages.
            var longPdf = RenderPdf(string.Concat(Enumerable.Repeat("<p>A line of the long body.</p>", 300)));
            Assert.True(new iTextSharp.text.pdf.PdfReader(longPdf).NumberOfPages > 1);
        }

        private static ClientTransferItem Line(int quantity, int unit, bool loadOut, bool draft = false, Guid? transferFrom = null, ClientTransferItem main = null)
        {
            var item = new ClientTransferItem
            {
                Quantity = quantity,
                Unit = unit,
                ClientTransfer = new ClientTransfer { IsLoadOut = loadOut, IsDraft = draft, TransferFromId = transferFrom },
            };
            // The test below relies on this assignment to make main's totals include the line.
            item.MainTransferItem = main;
            return item;
        }

        [Fact]
        public void StockRulesCountLoadInsAndCompletedLoadOuts()
        {
            var main = Line(10, 2, false);
            var loadOut = Line(3, 2, true, main: main);
            Line(4, 1, true, draft: true, main: main);                    // draft load-out: not counted
            Line(5, 1, false, transferFrom: Guid.NewGuid(), main: main);  // transferred in
            Line(7, 1, false, main: main);                                // load-in without a source: not counted

            // Load-in total = main's own 10×2 plus the transferred-in 5×1 = 25. Load-out total =
            // the completed 3×2 = 6, with the draft left out.
            Assert.Equal(25, main.TotalLoadInQuantity);
            Assert.Equal(6, main.TotalLoadOutQuantity);
            main.RefreshRemainingStock();
            // Remaining stock = 25 − 6 = 19.
            Assert.Equal(19, main.RemainingStock);

            loadOut.Quantity = 4;
            main.RefreshRemainingStock();
            // The load-out becomes 4×2 = 8, so the remaining stock is 25 − 8 = 17.
            Assert.Equal(17, main.RemainingStock);

            // A load-out line counts only its own quantity times unit as load-out, and
            // RefreshRemainingStock sets its remaining stock to 0.
            Assert.Equal(new[] { 0, 8 }, new[] { loadOut.TotalLoadInQuantity, loadOut.TotalLoadOutQuantity });
            loadOut.RemainingStock = 99;
            loadOut.RefreshRemainingStock();
            Assert.Equal(0, loadOut.RemainingStock);

            // Batch stock sums the remaining stock of completed load-in lines only.
            loadOut.RemainingStock = 2;

            var batch = new ProductBatch();
            main.ProductBatch = batch;
            var draft = Line(3, 1, false, draft: true);
            draft.RemainingStock = 3;
            draft.ProductBatch = batch;
            loadOut.ProductBatch = batch;
            // Only main's 17 counts: the draft load-in's 3 and the load-out's 2 are both left out.
            Assert.Equal(17, batch.Stock);
        }
    }
}
