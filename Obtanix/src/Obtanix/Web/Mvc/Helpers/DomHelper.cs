/*
 * Extensions that views and templates use to build HTML attribute sets from view data and
 * dictionaries, plus access to the template's visited-object set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Routing;

namespace Obtanix.Web.Mvc.Helpers
{
    public static class DomHelper
    {
        /// <summary>
        /// 从ViewData["attrs"]取得Html属性，属性名中的"_"替换为"-"
        /// </summary>
        public static RouteValueDictionary GetDomAttributes(this ViewDataDictionary viewData)
        {
            object attrs = viewData["attrs"];
            if (attrs == null)
            {
                return null;
            }
            // Accepts either a ready dictionary or any object whose properties become entries,
            // such as an anonymous object.
            RouteValueDictionary attributes = attrs is IDictionary<string, object>
                ? new RouteValueDictionary((IDictionary<string, object>)attrs)
                : new RouteValueDictionary(attrs);
            // The keys are copied with ToArray first because the loop renames entries in the same
            // dictionary. For example, data_id becomes data-id.
            foreach (string key in attributes.Keys.Where(k => k.Contains("_")).ToArray())
            {
                attributes[key.Replace("_", "-")] = attributes[key];
                attributes.Remove(key);
            }
            return attributes;
        }

        public static HashSet<object> GetVisitedObjects(this TemplateInfo templateInfo)
        {
            // Reads a non-public TemplateInfo property by reflection. The as cast gives null if
            // the value is not a HashSet<object>.
            return typeof(TemplateInfo).GetProperty("VisitedObjects", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(templateInfo) as HashSet<object>;
        }

        public static void AppendToValue(this IDictionary<string, object> dict, string key, string value)
        {
            object current = dict.ContainsKey(key) ? dict[key] : null;
            // A missing or null entry counts as empty, and no separator is added: "btn" plus "
            // active" gives "btn active".
            dict[key] = string.Concat(current ?? "", value);
        }

        public static void SetValueIfNull(this IDictionary<string, object> dict, string key, object value)
        {
            object current = dict.ContainsKey(key) ? dict[key] : null;
            if (current == null)
            {
                dict[key] = value;
            }
        }
    }
}
