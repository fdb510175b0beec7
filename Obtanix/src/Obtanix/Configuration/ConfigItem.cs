/*
 * Reads a tree of name/value entries from an XML file and turns one node's children into MVC
 * select-list items. The static Load reads the root element and passes it to the instance Load,
 * which recurses through nested "add" elements. Get then picks one child by name. ToSelectItemList
 * or SelectedItemList map that child's own children to SelectListItem objects, marking as selected
 * those whose value appears in a comma-separated string.
 */
using System.Web;
using Obtanix.Configuration;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Web.Mvc;
using Obtanix.Web;

namespace Obtanix.Configuration
{
    public class ConfigItem
    {

        #region [# property #]

        public string Name { get; set; }

        public string Value { get; set; }

        public List<ConfigItem> Items { get; set; }

        #endregion [#end#]

        public ConfigItem()
        {
            // Items is created here, so a node read from an element with no "add" children has an
            // empty list rather than null.
            this.Items = new List<ConfigItem>();
        }

        /// <summary>
        /// Every element, the root included, must carry both a name and a value attribute. Children
        /// are loaded depth-first and kept in document order.
        /// </summary>
        public void Load(XElement element)
        {
            Name = element.Attribute("name").Value;
            Value = element.Attribute("value").Value;
            foreach (var addNode in element.Elements("add"))
            {
                ConfigItem i = new ConfigItem();
                i.Load(addNode);
                Items.Add(i);
            }
        }

        /// <summary>
        /// Returns null when no child has this name, and SingleOrDefault throws if two children
        /// share it. The comparison is case-sensitive.
        /// </summary>
        public ConfigItem Get(string name)
        {
            return this.Items.SingleOrDefault(i => i.Name == name);
        }

        public List<SelectListItem> ToSelectItemList(string selectedValue, IEnumerable<SelectListItem> pExtItems = null, IEnumerable<SelectListItem> nExtItems = null)
        {
            if (string.IsNullOrEmpty(selectedValue))
            {
                selectedValue = "";
            }
            // The selection is a comma list, so "a,,b" gives ["a","b"]. Matching against item
            // values is exact.
            string[] selectedValues = selectedValue.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            List<SelectListItem> items = new List<SelectListItem>();

            // Items passed in before and after the configured ones keep their text and value, but
            // their Selected flag is recomputed from selectedValue.
            if (pExtItems != null && pExtItems.Count() > 0)
            {
                foreach (var item in pExtItems)
                {
                    items.Add(new SelectListItem()
                    {
                        Text = item.Text,
                        Value = item.Value,
                        Selected = selectedValues.Contains(item.Value)
                    });
                }
            }

            foreach (ConfigItem item in this.Items)
            {
                items.Add(new SelectListItem()
                {
                    Text = item.Name,
                    Value = item.Value,
                    Selected = selectedValues.Contains(item.Value)
                });
            }

            if (nExtItems != null && nExtItems.Count() > 0)
            {
                foreach (var item in nExtItems)
                {
                    items.Add(new SelectListItem()
                    {
                        Text = item.Text,
                        Value = item.Value,
                        Selected = selectedValues.Contains(item.Value)
                    });
                }
            }

            return items;
        }

        public List<SelectListItem> SelectedItemList(string selectedProperty, string selectedValue)
        {
            if (string.IsNullOrEmpty(selectedProperty))
            {
                selectedProperty = "";
            }

            // Only children whose Value is in this comma list are kept, so a null or empty
            // selectedProperty yields an empty list. For example, "1,3" over values 1, 2, 3
            // returns two items in the children's order.
            string[] property = selectedProperty.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

            List<SelectListItem> items = new List<SelectListItem>();

            if (string.IsNullOrEmpty(selectedValue))
            {
                selectedValue = "";
            }
            string[] selectedValues = selectedValue.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

            foreach (ConfigItem item in this.Items)
            {
                if (property.Contains(item.Value))
                {
                    items.Add(new SelectListItem()
                    {
                        Text = item.Name,
                        Value = item.Value,
                        Selected = selectedValues.Contains(item.Value)
                    });
                }
            }

            return items;
        }

        public static ConfigItem Load(string path = null)
        {
            // An explicit path is loaded as given. Otherwise the path comes from the "ConfigPath"
            // app setting passed through PathHelper.MapPath. The file is read on every call.
            var p = path ?? PathHelper.MapPath(ConfigHelper.GetAppSettingValue("ConfigPath"));
            XElement root = XElement.Load(p);
            ConfigItem c = new ConfigItem();
            c.Load(root);
            return c;
        }
    }
}
