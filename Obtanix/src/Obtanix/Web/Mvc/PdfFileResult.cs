/*
 * Produces a PDF download from HTML with iTextSharp's XML worker. WriteFile first renders Body
 * into an in-memory document, widening its top and bottom margins by the measured heights of the
 * header and footer. When there is a header, footer or common block, it then reopens those bytes
 * with a stamper and draws them on every page, filling {{PageNumber}} and {{PageCount}}
 * placeholders through ToPdfPTable. Page size, margins, CSS path and placeholder format are read
 * at write time, so they may be changed after construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml;

namespace Obtanix.Web.Mvc
{
    public class PdfFileResult : FileResult
    {
        private string _Body;
        private string _DataKeyFormat;
        private iTextSharp.text.Rectangle _PageSize;

        /// <summary>
        /// 头部
        /// </summary>
        public string Header { get; set; }
        /// <summary>
        /// 页脚
        /// </summary>
        public string Footer { get; set; }
        /// <summary>
        /// 主体
        /// </summary>
        public string Body
        {
            get
            {
                return _Body;
            }
            set
            {
                // Body may not be null or empty, so constructing with an empty body throws
                // ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Body");
                }
                _Body = value;
            }
        }

        /// <summary>
        /// CSS样式文件路径
        /// </summary>
        public string CssFilePath { get; set; }

        /// <summary>
        /// 公共块列表（每页都会显示公共块内容）
        /// </summary>
        public List<CommonBlock> CommonBlocks { get; set; }


        /// <summary>
        /// Placeholder pattern in which "{0}" stands for the data key. Empty values are rejected.
        /// </summary>
        public string DataKeyFormat
        {
            get
            {
                return _DataKeyFormat;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("DataKeyFormat");
                }
                _DataKeyFormat = value;
            }
        }

        /// <summary>
        /// 左边距
        /// </summary> 
        public float MarginLeft { get; set; }

        /// <summary>
        /// 右边距
        /// </summary> 
        public float MarginRight { get; set; }

        /// <summary>
        /// 上边距
        /// </summary> 
        public float MarginTop { get; set; }

        /// <summary>
        /// 下边距
        /// </summary> 
        public float MarginBottom { get; set; }

        /// <summary>
        /// 纸张大小
        /// </summary> 
        public iTextSharp.text.Rectangle PageSize
        {
            get
            {
                return _PageSize;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("PageSize");
                }
                _PageSize = value;
            }
        }




        /// <summary>
        /// Uses the default CSS, since no CSS path is given.
        /// </summary>
        public PdfFileResult(string header, string footer, string body, IEnumerable<CommonBlock> commonBlocks = null)
            : this(header, footer, body, null, commonBlocks)
        {

        }


        public PdfFileResult(string header, string footer, string body, string cssFilePath, IEnumerable<CommonBlock> commonBlocks = null)
            : base("application/pdf")
        {
            Body = body;
            Header = header;
            Footer = footer;
            CssFilePath = cssFilePath;
            // The blocks are copied into a new list, so a null argument becomes an empty list.
            CommonBlocks = (commonBlocks ?? new List<CommonBlock>()).ToList();
            // Defaults are A4 paper and 20-point margins on every side; iTextSharp measures in
            // points of 1/72 inch.
            PageSize = iTextSharp.text.PageSize.A4;
            MarginLeft = MarginRight = MarginTop = MarginBottom = 20f;
            DataKeyFormat = "{{{0}}}";
        }

        /// <summary>
        /// 将Html内容转换成PdfPTable
        /// </summary>
        /// <param name="content"></param>
        /// <param name="data"></param>
        /// <param name="maxWidth"></param>
        /// <returns></returns>
        public PdfPTable ToPdfPTable(string content, Dictionary<string, string> data = null, bool maxWidth = false)
        {
            // Builds a single-column table with a fixed width. By default this is the page width
            // minus the side margins, e.g. 595 - 20 - 20 = 555 points on A4, or the full page
            // width when maxWidth is set.
            PdfPTable pTable = new PdfPTable(1);
            if (maxWidth)
            {
                pTable.TotalWidth = PageSize.Width;
            }
            else
            {
                pTable.TotalWidth = PageSize.Width - MarginLeft - MarginRight;
            }
            pTable.LockedWidth = true;
            // Empty content returns the table without any cell.
            if (!string.IsNullOrEmpty(content))
            {
                PdfPCell pCell = new PdfPCell();
                pCell.Border = PdfPCell.NO_BORDER;

                if (data != null)
                {
                    string key;
                    foreach (KeyValuePair<string, string> item in data)
                    {
                        // Replace is literal, not string.Format: the default "{{{0}}}" with key
                        // PageNumber becomes "{{PageNumber}}", which is then replaced by the value
                        // everywhere in the HTML.
                        key = DataKeyFormat.Replace("{0}", item.Key);
                        content = content.Replace(key, item.Value);
                    }
                }

                using (StringReader reader = new StringReader(content))
                {
                    // When set, the CSS file is opened on each call and must exist. Without one,
                    // the worker's default CSS is used.
                    using (FileStream file = string.IsNullOrEmpty(CssFilePath) ? null : new FileStream(CssFilePath, FileMode.Open, FileAccess.Read))
                    {
                        ElementList elements = new ElementList();
                        XMLWorkerHelper helper = XMLWorkerHelper.GetInstance();
                        CssFilesImpl cssFiles = new CssFilesImpl();
                        cssFiles.Add(file == null ? helper.GetDefaultCSS() : XMLWorkerHelper.GetCSS(file));

                        var cssResolver = new iTextSharp.tool.xml.css.StyleAttrCSSResolver(cssFiles);
                        var hpc = new iTextSharp.tool.xml.pipeline.html.HtmlPipelineContext(null);


                        // Unknown tags are accepted rather than rejected. The HTML pipeline feeds
                        // parsed elements into the list collected below instead of into a
                        // document.
                        hpc.SetAcceptUnknown(true).AutoBookmark(true).SetTagFactory(iTextSharp.tool.xml.html.Tags.GetHtmlTagProcessorFactory());
                        iTextSharp.tool.xml.IPipeline pipeline = new iTextSharp.tool.xml.pipeline.css.CssResolverPipeline(cssResolver, new iTextSharp.tool.xml.pipeline.html.HtmlPipeline(hpc, new iTextSharp.tool.xml.pipeline.end.ElementHandlerPipeline(elements, null)));
                        iTextSharp.tool.xml.XMLWorker worker = new iTextSharp.tool.xml.XMLWorker(pipeline, true);
                        iTextSharp.tool.xml.parser.XMLParser parser = new iTextSharp.tool.xml.parser.XMLParser();
                        parser.AddListener(worker);
                        parser.Parse(reader);
                        foreach (IElement item in elements)
                        {
                            // All parsed elements go into one borderless cell, so the whole
                            // fragment lays out as a single table row.
                            pCell.AddElement(item);
                        }
                    }
                }
                pTable.AddCell(pCell);

            }
            return pTable;
        }


        protected override void WriteFile(HttpResponseBase response)
        {
            Stream outputStream = response.OutputStream;
            //PDF文档   
            byte[] pdfData;
            //公共块
            List<PdfPTable> extCommonBlock = new List<PdfPTable>();

            // Common blocks are converted once, without page data, so any placeholders in them
            // stay as written. Blocks with empty content are skipped.
            if (CommonBlocks != null)
            {
                foreach (var item in CommonBlocks)
                {
                    if (item != null && !string.IsNullOrEmpty(item.Content))
                    {
                        extCommonBlock.Add(ToPdfPTable(item.Content, null));
                    }
                }
            }

            using (MemoryStream ms = new MemoryStream())
            {
                using (Document document = new Document(PageSize))
                {
                    PdfWriter writer = PdfWriter.GetInstance(document, new BufferedStream(ms));

                    // Header and footer are built here without data only to measure their heights.
                    // Those heights reserve room so body text does not run under them.
                    PdfPTable hTable = ToPdfPTable(Header);
                    PdfPTable fTable = ToPdfPTable(Footer);

                    var marginLeft = 0f;
                    var marginRight = 0f;
                    var marginTop = hTable.TotalHeight;
                    var marginBottom = fTable.TotalHeight;

                    //写入页面设置
                    document.SetMargins(MarginLeft + marginLeft, MarginRight + marginRight, MarginTop + marginTop, MarginBottom + marginBottom);

                    // Margins are set before Open so they apply from the first page.
                    document.Open();
                    using (MemoryStream src = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Body)))
                    {
                        using (FileStream file = string.IsNullOrEmpty(CssFilePath) ? null : new FileStream(CssFilePath, FileMode.Open, FileAccess.Read))
                        {
                            // The body is parsed as UTF-8 XHTML, with the CSS file stream, or null
                            // when no path is set.
                            XMLWorkerHelper.GetInstance().ParseXHtml(writer, document, src,file, System.Text.Encoding.UTF8);
                        }
                    }
                    document.Close();

                    // The bytes are taken only after Close, once the writer has finished the file.
                    pdfData = ms.ToArray();
                }


                // The second pass runs only when something must be stamped; otherwise the
                // first-pass bytes are sent unchanged.
                if (!string.IsNullOrEmpty(Header) || !string.IsNullOrEmpty(Footer) || extCommonBlock.Count > 0)
                {
                    using (MemoryStream newMs = new MemoryStream())
                    {
                        PdfReader reader = new PdfReader(pdfData);
                        PdfStamper stamper = new PdfStamper(reader, new BufferedStream(newMs));
                        //总也数
                        int numberOfPages = reader.NumberOfPages;
                        Dictionary<string, string> pData = new Dictionary<string, string>();//页眉页脚数据
                        // PageCount is set once. PageNumber is overwritten for each page, counting
                        // from 1, before the header and footer are rebuilt with it.
                        pData["PageCount"] = numberOfPages.ToString();

                        for (int page = 1; page <= numberOfPages; page++)
                        {
                            pData["PageNumber"] = page.ToString();
                            var hT = 0f;//header 高度    
                            var fT = 0f;//footer 高度

                            if (!string.IsNullOrEmpty(Header))
                            {
                                PdfPTable hTable = ToPdfPTable(Header, pData);
                                hT += hTable.TotalHeight;
                                // WriteSelectedRows takes the table's top edge, so the header
                                // hangs down from MarginTop below the top of the page.
                                hTable.WriteSelectedRows(0, -1, MarginLeft, PageSize.Height - MarginTop, stamper.GetOverContent(page));
                            }

                            if (!string.IsNullOrEmpty(Footer))
                            {
                                PdfPTable fTable = ToPdfPTable(Footer, pData);
                                fT += fTable.TotalHeight;
                                // The top edge is placed at MarginBottom plus the footer height so
                                // the footer's bottom sits on the bottom margin. For example, a
                                // 30-point footer with the 20-point margin is drawn from y = 50.
                                fTable.WriteSelectedRows(0, -1, MarginLeft, MarginBottom + fT, stamper.GetOverContent(page));
                            }

                            foreach (var item in extCommonBlock)
                            {
                                // Every common block is drawn at the same spot, at the left margin
                                // just under the header.
                                item.WriteSelectedRows(0, -1, MarginLeft, PageSize.Height - MarginTop - hT, stamper.GetOverContent(page));
                            }
                        }
                        stamper.Close();
                        // Read after stamper.Close so the stamped file is complete.
                        pdfData = newMs.ToArray();
                    }
                }

                outputStream.Write(pdfData, 0, pdfData.Length);
            }

        }





        /// <summary>
        /// 公共块
        /// </summary>
        public class CommonBlock
        {
            /// <summary>
            /// html内容
            /// </summary>
            public string Content { get; set; }


            public CommonBlock() { }

            public CommonBlock(string content)
            {
                Content = content;
            }


        }







    }

}
