/*
 * Lets a Web Forms view page render without normal MVC routing. It builds its own route data,
 * request context, controller context and ViewContext around an empty controller. InitPage must
 * run before the page's helpers are used.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Obtanix.Web.Mvc
{
    public class SysViewPage : ViewPage
    {
        public void InitPage(string page, string viewPath = null)
        {
            if (string.IsNullOrEmpty(viewPath))
                viewPath = string.Concat("~/", page, ".aspx");

            RouteData routeData = new RouteData();
            routeData.Values["controller"] = "System";
            routeData.Values["action"] = page;

            RequestContext rc = new RequestContext(new HttpContextWrapper(HttpContext.Current), routeData);

            TController controller = new TController();

            ControllerContext cc = new ControllerContext(rc, controller);

            // Output goes to this page's response writer. InitHelpers runs afterwards so the
            // helpers are built on this ViewContext.
            ViewContext = new ViewContext(cc, new WebFormView(cc, viewPath), controller.ViewData, controller.TempData, Response.Output);

            InitHelpers();
        }

        /// <summary>
        /// An empty controller, used only to satisfy ControllerContext and to supply ViewData and
        /// TempData.
        /// </summary>
        private class TController : Controller
        {
        }
    }
}
