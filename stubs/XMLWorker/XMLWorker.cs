// Stand-in for iTextSharp's XMLWorker: only the members that Obtanix.Web.Mvc.PdfFileResult calls.
// The HTML is parsed by iTextSharp.LGPLv2.Core's HtmlWorker; a CSS file's "selector { key: value; }"
// rules are loaded into its StyleSheet (a selector ".name" as a class style, any other as a tag style).
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

namespace iTextSharp.tool.xml
{
    /// <summary>
    /// XMLParser.Parse reads the HTML once. For each listener it parses the HTML with the style
    /// sheet built from the worker's pipeline when that pipeline is a CssResolverPipeline, and with
    /// an empty one otherwise. HtmlPipeline and CssResolverPipeline pass the element list on, and
    /// ElementHandlerPipeline appends it to its ElementList. ParseXHtml instead adds the elements
    /// straight to the document, starting a new page for each part of the split HTML.
    /// </summary>
    public interface ICssFile
    {
        string Text { get; }
    }

    public class CssFile : ICssFile
    {
        public CssFile(string text) { Text = text ?? ""; }

        public string Text { get; private set; }
    }

    public class CssFilesImpl : List<ICssFile>
    {
        public StyleSheet ToStyleSheet()
        {
            var sheet = new StyleSheet();
            foreach (var file in this)
            {
                foreach (Match rule in Regex.Matches(file.Text, @"([^{}]+)\{([^}]*)\}"))
                {
                    foreach (var selector in rule.Groups[1].Value.Split(','))
                    {
                        var name = selector.Trim();
                        foreach (Match decl in Regex.Matches(rule.Groups[2].Value, @"([\w-]+)\s*:\s*([^;]+)"))
                        {
                            if (name.StartsWith("."))
                                sheet.LoadStyle(name.Substring(1), decl.Groups[1].Value, decl.Groups[2].Value.Trim());
                            else
                                sheet.LoadTagStyle(name.ToLowerInvariant(), decl.Groups[1].Value, decl.Groups[2].Value.Trim());
                        }
                    }
                }
            }
            return sheet;
        }
    }

    public class ElementList : List<IElement>
    {
    }

    public interface IPipeline
    {
        void Add(List<IElement> elements);
    }

    public class XMLWorker
    {
        public XMLWorker(IPipeline pipeline, bool parseHtml)
        {
            Pipeline = pipeline;
        }

        public IPipeline Pipeline { get; private set; }
    }

    public class XMLWorkerHelper
    {
        public static XMLWorkerHelper GetInstance()
        {
            return new XMLWorkerHelper();
        }

        public static ICssFile GetCSS(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return new CssFile(reader.ReadToEnd());
            }
        }

        public ICssFile GetDefaultCSS()
        {
            // This stub's default CSS is empty, unlike XMLWorker's, which loads its built-in
            // default style sheet.
            return new CssFile("");
        }

        /// <summary>
        /// Parses the HTML (and the CSS, when given) and adds its elements to the open document.
        /// </summary>
        public void ParseXHtml(PdfWriter writer, Document document, Stream html, Stream css, Encoding encoding)
        {
            var cssFiles = new CssFilesImpl();
            if (css != null)
            {
                cssFiles.Add(GetCSS(css));
            }
            using (var reader = new StreamReader(html, encoding))
            {
                // A div styled page-break-after: always (as the check sheets put before their
                // attachment) ends the page: what follows it starts a new one.
                var pages = Regex.Split(reader.ReadToEnd(), @"<div[^>]*page-break-after\s*:\s*always[^>]*>.*?</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                for (int i = 0; i < pages.Length; i++)
                {
                    if (i > 0) document.NewPage();
                    foreach (var element in HtmlWorker.ParseToList(new StringReader(pages[i]), cssFiles.ToStyleSheet()))
                    {
                        document.Add(element);
                    }
                }
            }
        }
    }
}

namespace iTextSharp.tool.xml.css
{
    public class StyleAttrCSSResolver
    {
        public StyleAttrCSSResolver(CssFilesImpl cssFiles) { CssFiles = cssFiles; }

        public CssFilesImpl CssFiles { get; private set; }
    }
}

namespace iTextSharp.tool.xml.html
{
    public static class Tags
    {
        public static object GetHtmlTagProcessorFactory()
        {
            // This stub gives null, unlike XMLWorker, which returns its default tag processor
            // factory.
            return null;
        }
    }
}

namespace iTextSharp.tool.xml.pipeline.html
{
    public class HtmlPipelineContext
    {
        public HtmlPipelineContext(object cssAppliers) { }

        public HtmlPipelineContext SetAcceptUnknown(bool accept) { return this; }

        public HtmlPipelineContext AutoBookmark(bool autoBookmark) { return this; }

        public HtmlPipelineContext SetTagFactory(object factory) { return this; }
    }

    public class HtmlPipeline : IPipeline
    {
        private readonly IPipeline next;

        public HtmlPipeline(HtmlPipelineContext context, IPipeline next) { this.next = next; }

        public void Add(List<IElement> elements) { next.Add(elements); }
    }
}

namespace iTextSharp.tool.xml.pipeline.css
{
    public class CssResolverPipeline : IPipeline
    {
        private readonly IPipeline next;

        public CssResolverPipeline(iTextSharp.tool.xml.css.StyleAttrCSSResolver resolver, IPipeline next)
        {
            Resolver = resolver;
            this.next = next;
        }

        public iTextSharp.tool.xml.css.StyleAttrCSSResolver Resolver { get; private set; }

        public void Add(List<IElement> elements) { next.Add(elements); }
    }
}

namespace iTextSharp.tool.xml.pipeline.end
{
    public class ElementHandlerPipeline : IPipeline
    {
        private readonly ElementList elements;

        public ElementHandlerPipeline(ElementList elements, IPipeline next) { this.elements = elements; }

        public void Add(List<IElement> parsed) { elements.AddRange(parsed); }
    }
}

namespace iTextSharp.tool.xml.parser
{
    public class XMLParser
    {
        private readonly List<XMLWorker> listeners = new List<XMLWorker>();

        public void AddListener(XMLWorker worker)
        {
            listeners.Add(worker);
        }

        /// <summary>
        /// Parses the HTML with the CSS of the listener's resolver and hands the elements down its pipeline.
        /// </summary>
        public void Parse(TextReader reader)
        {
            var html = reader.ReadToEnd();
            foreach (var worker in listeners)
            {
                var cssPipeline = worker.Pipeline as iTextSharp.tool.xml.pipeline.css.CssResolverPipeline;
                var sheet = cssPipeline == null ? new StyleSheet() : cssPipeline.Resolver.CssFiles.ToStyleSheet();
                worker.Pipeline.Add(HtmlWorker.ParseToList(new StringReader(html), sheet));
            }
        }
    }
}
