/*
 * Builds CSS class names and JavaScript snippets for sortable, refreshable list views. Sorting
 * reads the DataList model's OrderBy, formed as a column name plus "_asc" or "_desc". Every view
 * overload funnels into the UrlHelper overload, which returns either a partial update or a full
 * page navigation. The Show helpers put a placeholder in place of empty values.
 */
using System.Web.Mvc;
using System.Web.Routing;
using Obtanix.Web.Mvc;

namespace Belrivo.Web.Helpers
{
    public static class ListHelper
    {
        public static string GetSortCss<T>(this ViewUserControl<T> page,string orderType)  where T:DataList
        {
            var css = "sorting";
            // This is a prefix match, so orderType "Name" also matches an OrderBy of "NameX_asc".
            if (!string.IsNullOrEmpty(page.Model.OrderBy) && page.Model.OrderBy.StartsWith(orderType))
            {
                // OrderBy "Name_asc" with orderType "Name" gives "sorting_asc". Any other ending
                // gives "sorting_desc". A column not being sorted stays "sorting".
                css += page.Model.OrderBy.EndsWith("_asc") ? "_asc" : "_desc";
            }
            return css;
        }

        public static string GetSortScript<T>(this ViewUserControl<T> page, string listId, string orderType,string action=null,string controllerName=null) where T : DataList
        {
            // The route values are copied, so setting orderBy does not change the model's
            // RouteValueData.
            var args= new RouteValueDictionary( page.Model.RouteValueData);
            // Clicking a column toggles its direction. "Name_asc" becomes "Name_desc", and
            // "Name_desc" or a sort on another column becomes "Name_asc".
            args["orderBy"] = orderType + (page.Model.OrderBy == orderType + "_asc" ? "_desc" : "_asc");
            return page.GetUpdateListScript(listId, args,action,controllerName);
        }
        public static string GetUpdateListScript(this ViewUserControl page, string listId, object args, string action = null, string controllerName = null,bool? ajax=null)
        {
            // When ajax is not given, it follows the view's unobtrusive JavaScript setting.
            return GetUpdateListScript(page.Url, listId, new RouteValueDictionary(args), action, controllerName, ajax??page.ViewContext.UnobtrusiveJavaScriptEnabled);
        }
        public static string GetUpdateListScript(this ViewUserControl page, string listId, RouteValueDictionary args, string action = null, string controllerName = null, bool? ajax = null)
        {
            return GetUpdateListScript(page.Url, listId, args, action, controllerName, ajax ?? page.ViewContext.UnobtrusiveJavaScriptEnabled);
        }
        public static string GetUpdateListScript(this ViewPage page, string listId, object args=null, string action = null, string controllerName = null, bool? ajax = null)
        {
            return GetUpdateListScript(page.Url, listId, new RouteValueDictionary(args), action, controllerName, ajax ?? page.ViewContext.UnobtrusiveJavaScriptEnabled);
        }
        public static string GetUpdateListScript(this ViewPage page, string listId, RouteValueDictionary args, string action = null, string controllerName = null, bool? ajax = null)
        {
            return GetUpdateListScript(page.Url, listId, args, action, controllerName, ajax ?? page.ViewContext.UnobtrusiveJavaScriptEnabled);
        }
        /// <summary>
        /// The ajax form reloads only the element with id listId through obtanix.updatePartial.
        /// Otherwise the whole page navigates to the action URL.
        /// </summary>
        public static string GetUpdateListScript(UrlHelper Url, string listId, RouteValueDictionary args, string action = null, string controllerName = null, bool ajax = true)
        {
            // {0} is the element id and {1} the URL built from action, controller and args.
            return string.Format(ajax ? "obtanix.updatePartial('{1}','#{0}');" : "window.location='{1}';", listId, Url.Action(action, controllerName, args));
        }

        public static string Show(string value,string defaultValue=null)
        {
            // Show(null) and Show("") both return "-". Show("", "n/a") returns "n/a". A non-empty
            // value is returned unchanged.
            return string.IsNullOrEmpty(value)?(defaultValue ?? "-"):value;
        }

        public static string Show(this ViewPage page, string value, string defaultValue = null)
        {
            return Show(value,defaultValue);
        }

        public static string Show(this ViewUserControl page, string value, string defaultValue = null)
        {
            return Show(value, defaultValue);
        }
    }
}
