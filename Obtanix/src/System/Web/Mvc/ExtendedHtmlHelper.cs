/*
 * Razor HTML helpers that build checkbox lists, drop-down lists and labels from sections of the
 * XML configuration read by ConfigItem. Each config-based helper reloads the file through
 * GetConfig, picks a section with ConfigItem.Get and converts its children to SelectListItem
 * objects. It then renders them with the hand-built CheckBoxList markup or the standard MVC
 * DropDownList. The named section must exist, since the result of Get is used directly.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using Obtanix.Configuration;



namespace System.Web.Mvc {



    public static class ExtendedHtmlHelper {



        /// <summary>

        /// 生成Html

        /// Render a list of checkboxes using a collection of SelectListItems.

        /// </summary>

        /// <param name="helper"></param>

        /// <param name="name"></param>

        /// <param name="items"></param>

        /// <returns></returns>

        public static MvcHtmlString CheckBoxList(this HtmlHelper helper, string name, IEnumerable<SelectListItem> items, string @class = "", bool selectAllBtn = true, string labelID = "selectall") {

            string result = "";

            string encodedName = HttpUtility.HtmlEncode(name);

            // Each checkbox gets the id name_value and a label linked to it; name "tags" and value
            // "a" give id 'tags_a'. Name, value, text and class are HTML-encoded.
            foreach (var item in items) {

                result += string.Format("<input id='{0}_{1}' type='checkbox' name='{0}' value='{1}' {2} class='{4}'/><label for='{0}_{1}'>{3}</label>"

                    , encodedName, HttpUtility.HtmlEncode(item.Value), item.Selected ? "checked='checked'" : "", HttpUtility.HtmlEncode(item.Text), HttpUtility.HtmlEncode(@class));

            }

            if (selectAllBtn) {

                string encodedLabelID = HttpUtility.HtmlEncode(labelID);

                // The select-all checkbox has no name attribute, so browsers do not post it with
                // the form. Its rel holds the group name.
                result += @"<label for='" + encodedLabelID + @"' class='selectall'>全选</label><input type='checkbox' class='selectall' id='" + encodedLabelID + "' rel='" + encodedName + "' />";

            }

            return MvcHtmlString.Create(result);

        }


        public static Obtanix.Configuration.ConfigItem GetConfig() {
            // Needs HttpContext.Current, so it works only inside a request. The config file is
            // read from disk on every call.
            return ConfigItem.Load(HttpContext.Current.Server.MapPath(ConfigurationManager.AppSettings.Get("ConfigPath")));
        }

        /// <summary>

        /// 生成配置文件的下拉列表

        /// </summary>

        /// <param name="helper"></param>

        /// <param name="name"></param>

        /// <param name="selectedValue"></param>

        /// <param name="sectionName">配置文件section名称</param>

        /// <returns></returns>

        public static MvcHtmlString DropDownList(this HtmlHelper helper, string name, string sectionName, string selectedValue, string @class = "", IEnumerable<SelectListItem> pExtItems = null, IEnumerable<SelectListItem> nExtItems = null) {

            ConfigItem config = GetConfig();

            // Items from pExtItems come before the configured ones and nExtItems after them. The
            // selection is a comma list matched against values.
            List<SelectListItem> items = config.Get(sectionName).ToSelectItemList(selectedValue, pExtItems, nExtItems);

            return Html.SelectExtensions.DropDownList(helper, name, items, new { @class = @class });

        }



        public static MvcHtmlString CheckBoxList(this HtmlHelper helper, string name, string sectionName, string selectedValues, string @class = "", bool selectAllBtn = true, string labelID = "selectall") {

            ConfigItem config = GetConfig();

            List<SelectListItem> items = config.Get(sectionName).ToSelectItemList(selectedValues);



            return CheckBoxList(helper, name, items, @class, selectAllBtn, labelID);

        }


        /// <summary>

        /// 属性下拉列表

        /// </summary>

        /// <param name="helper"></param>

        /// <param name="name"></param>

        /// <param name="sectionName"></param>

        /// <param name="selectedProperty">展示的属性属性值用,分割</param>

        /// <param name="selectedValues"></param>

        /// <param name="class"></param>

        /// <returns></returns>

        public static MvcHtmlString ProDropDownList(this HtmlHelper helper, string name, string sectionName, string selectedProperty, string selectedValues, string @class = "") {

            ConfigItem config = GetConfig();

            // Only children whose values are listed in selectedProperty are offered.
            List<SelectListItem> items = config.Get(sectionName).SelectedItemList(selectedProperty, selectedValues);

            return Html.SelectExtensions.DropDownList(helper, name, items, new { @class = @class });
        }


        /// <summary>

        /// 生成label

        /// </summary>

        /// <param name="helper"></param>

        /// <param name="sectionName"></param>

        /// <param name="selectedValues"></param>

        /// <returns></returns>

        public static MvcHtmlString ToLabel(this HtmlHelper helper, string sectionName, string selectedValues) {

            if (!string.IsNullOrEmpty(selectedValues)) {

                var config = GetConfig();
                // The match is by substring, not equality: a selectedValues of "1" matches a child
                // valued "12" if that child comes first, and the Name of the first match is shown.
                return helper.Label(config.Get(sectionName).Items.Where(d => d.Value.Contains(selectedValues)).FirstOrDefault().Name);

            }

            // Without a value, fixed placeholder text is rendered.
            return MvcHtmlString.Create("暂无");

        }

    }



}
