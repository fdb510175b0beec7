/*
 * Lets a Web Forms page use MVC helpers by building a route, controller context and view context
 * for a "System" controller around the current HTTP request.
 */
using Obtanix.Common;

namespace Belrivo.Web
{
    public class SysViewPage : System.Web.Mvc.ViewPage
    {
        public void InitPage(string page, string viewPath = null)
        {
            // For example, page "Help" with no viewPath maps to "~/Help.aspx".
            if (string.IsNullOrEmpty(viewPath)) viewPath = "~/" + page + ".aspx";

            var routeData = new System.Web.Routing.RouteData();
            routeData.Values["controller"] = "System";
            routeData.Values["action"] = page;

            var requestContext = new System.Web.Routing.RequestContext(new System.Web.HttpContextWrapper(System.Web.HttpContext.Current), routeData);
            var c = new TController();
            var controllerContext = new System.Web.Mvc.ControllerContext(requestContext, c);
            // The view writes to this page's response output and shares the empty controller's
            // ViewData and TempData.
            ViewContext = new System.Web.Mvc.ViewContext(controllerContext, new System.Web.Mvc.WebFormView(controllerContext, viewPath), c.ViewData, c.TempData, Response.Output);
            InitHelpers();
        }

        private class TController : System.Web.Mvc.Controller { }
    }
}
