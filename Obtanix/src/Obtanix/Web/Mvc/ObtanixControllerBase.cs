using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Web.Routing;
using Obtanix.User;

namespace Obtanix.Web.Mvc
{
    /// <summary>
    /// The base of the application's controllers: list arguments kept between visits, partial
    /// and ajax requests, the signed-in user, and blocks, partials and actions rendered on demand.
    /// </summary>
    public abstract class ObtanixControllerBase : Controller
    {
        /// <summary>
        /// The list arguments that every list page keeps (those ExtDataList reads).
        /// </summary>
        public static IEnumerable<string> listKeys = new[] { "keyword", "orderBy", "pageNumber", "pageSize" };

        private MemberUser currUser;

        /// <summary>
        /// Whether the page asks for its content alone (obtanix.updatePartial adds partial=true).
        /// </summary>
        public bool IsRequestPartial
        {
            get { return string.Equals(Request["partial"], "true", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsAjaxRequest
        {
            get { return Request.IsAjaxRequest(); }
        }

        /// <summary>
        /// The signed-in staff user, or null.
        /// </summary>
        public MemberUser CurrUser
        {
            get
            {
                if (currUser == null && User != null && User.Identity.IsAuthenticated)
                    currUser = MemberUser.GetUser(User.Identity.Name, true);
                return currUser;
            }
        }

        /// <summary>
        /// Keeps the request's values of the keys in the session, under preKey.
        /// </summary>
        protected void CacheArgs(string preKey, string[] keys)
        {
            var args = new RouteValueDictionary();
            foreach (var key in keys)
            {
                var value = RouteData.Values[key] ?? Request.QueryString[key];
                if (value != null)
                    args[key] = value;
            }
            Session[preKey] = args;
        }

        /// <summary>
        /// The values that CacheArgs kept for the keys under preKey.
        /// </summary>
        protected RouteValueDictionary GetCacheArgs(string preKey, string[] keys)
        {
            var cached = Session[preKey] as RouteValueDictionary ?? new RouteValueDictionary();
            var args = new RouteValueDictionary();
            foreach (var key in keys.Where(cached.ContainsKey))
                args[key] = cached[key];
            return args;
        }

        /// <summary>
        /// Leaves the distinct ids other than Guid.Empty; false when none is left.
        /// </summary>
        protected bool IsValidValue(ref Guid[] ids)
        {
            ids = (ids ?? new Guid[0]).Where(d => d != Guid.Empty).Distinct().ToArray();
            return ids.Length > 0;
        }

        /// <summary>
        /// Writes the block named by the template (a partial under the controller's Blocks folder,
        /// or the folder given) to the response. The view data is the given one, the controller's
        /// own when keepViewData is set, or new.
        /// </summary>
        protected void RenderBlock(object model, string template, ViewDataDictionary viewData = null, string folder = null, bool keepViewData = false)
        {
            viewData = viewData ?? (keepViewData ? ViewData : new ViewDataDictionary());
            viewData.Model = model;
            RenderPartial((folder ?? "Blocks") + "/" + template, viewData, Response.Output);
        }

        /// <summary>
        /// The output of the partial view at that path, as a string.
        /// </summary>
        public string PartialInternal(string path, object model = null)
        {
            using (var writer = new StringWriter())
            {
                RenderPartial(path, new ViewDataDictionary(ViewData) { Model = model }, writer);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The output of another action, run as a child request, as a string.
        /// </summary>
        public string ActionInternal(string action, string controller, RouteValueDictionary routeValues)
        {
            using (var writer = new StringWriter())
            {
                var viewContext = new ViewContext(ControllerContext, new WebFormView(ControllerContext, "~/"), ViewData, TempData, writer);
                return new HtmlHelper(viewContext, new ViewPage()).Action(action, controller, routeValues).ToHtmlString();
            }
        }

        private void RenderPartial(string path, ViewDataDictionary viewData, TextWriter writer)
        {
            var result = ViewEngines.Engines.FindPartialView(ControllerContext, path);
            if (result.View == null)
                throw new InvalidOperationException("The partial view '" + path + "' was not found in: " + string.Join(", ", result.SearchedLocations));
            result.View.Render(new ViewContext(ControllerContext, result.View, viewData, TempData, writer), writer);
            result.ViewEngine.ReleaseView(ControllerContext, result.View);
        }
    }
}
