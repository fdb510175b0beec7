/*
 * Keeps the paging state of a list (total count, current page, page size, search keyword and sort
 * order) and renders pager markup as plain, Ajax or named-route links. Page size, keyword and
 * order live in one RouteValueDictionary, also read through a dynamic wrapper built over it, so
 * the values that drive paging are the same values that go into each link. TotalPage, FromIndex
 * and ToIndex are derived from Total, PageSize and CurrentPage, so Total must be set before the
 * navigation methods are called or they return null. To build each link, a navigation method
 * writes the target page into the shared dictionary, optionally prefixes its keys with Flag, then
 * merges in the caller's route values.
 */
using Obtanix.Dynamic;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Mvc.Html;
using System.Web.Routing;
using LE = Obtanix.Web.Mvc.Localization;

namespace Obtanix.Web.Mvc
{
	/// <summary>
	/// 数据列表
	/// </summary>
	public class DataList
	{
		/// <summary>
		/// 当前页码键
		/// </summary>
		string _curPageKey = "p";
		/// <summary>
		/// 每页条数键
		/// </summary>
		string _pageSizeKey = "ps";
		/// <summary>
		/// 网页导航元素
		/// </summary>
		public string navigationClothes = "<ul>{0}</ul>";
		/// <summary>
		/// 网页导航单元元素
		/// </summary>
		public string navigationItemClothes = "<li class='{1}'>{0}</li>";
		/// <summary>
		/// 网页导航当前元素
		/// </summary>
		public string navigationItemSelectedClothes = "<span class='selected'>{0}</span>";
		/// <summary>
		/// 总条数
		/// </summary>
		public Int32 Total;
		/// <summary>
		/// 当前页码关键字
		/// </summary>
		public virtual String CurrentPageKey
		{
			get { return _curPageKey; }
			// A blank or whitespace value restores "p", so the page key is never empty.
			set { _curPageKey = string.IsNullOrWhiteSpace(value) ? "p" : value; }
		}
		/// <summary>
		/// 每页条数关键字
		/// </summary>
		public virtual String PageSizeKey
		{
			get { return _pageSizeKey; }
			// A blank or whitespace value restores "ps", so the page-size key is never empty.
			set { _pageSizeKey = string.IsNullOrWhiteSpace(value) ? "ps" : value; }
		}
		/// <summary>
		/// 数据项
		/// </summary>
		public virtual IEnumerable<Object> Items { get; set; }
		/// <summary>
		/// 数据列表参数
		/// </summary>
		RouteValueDictionary routeValues = new RouteValueDictionary();
		/// <summary>
		/// 数据列表参数
		/// </summary>
		public RouteValueDictionary RouteValueData
		{
			get { return routeValues; }
			set
			{
				routeValues = value;
				// The wrapper is rebuilt so that OrderBy, Keyword and ShowPagination read from the
				// dictionary that was just assigned.
				RouteValues = new DynamicDictionary(routeValues);
			}
		}
		/// <summary>
		/// OrderBy, Keyword and ShowPagination read this dynamic view through the member names ob,
		/// k and sp.
		/// </summary>
		public dynamic RouteValues { get; private set; }
		/// <summary>
		/// 新建
		/// </summary>
		public DataList()
		{
			// The wrapper starts out over the initial empty dictionary; assigning RouteValueData
			// replaces both.
			RouteValues = new DynamicDictionary(routeValues);
		}
		/// <summary>
		/// 设置参数;【值为Null或空字符时，清除关键字】
		/// </summary>
		/// <param name="key">关键字</param>
		/// <param name="value">值</param>
		public String SetRouteValue(String key, String value)
		{
			// The cast to Object picks the other overload, so a null string removes the key and
			// the same string comes back.
			return SetRouteValue(key, (Object)value) as String;
		}
		/// <summary>
		/// 设置参数;【值为Null或空字符时，清除关键字】
		/// </summary>
		/// <param name="key">关键字</param>
		/// <param name="value">值</param>
		public Object SetRouteValue(String key, Object value)
		{
			// Only null removes the key. Any other value, including an empty string, is stored or
			// overwrites the existing one, and then goes into the generated links.
			if (value == null)
				RouteValueData.Remove(key);
			else
				RouteValueData[key] = value;
			return value;
		}
		/// <summary>
		/// 排序关键字
		/// </summary>
		[Display(Name="OrderBy",ResourceType=typeof(LE.DataListRes))]
		public virtual String OrderBy { get { return RouteValues.ob as String; } set { SetRouteValue("ob", value); } }
		/// <summary>
		/// 数据：当前页码
		/// </summary>
		Int32 currentPage = 1;
		/// <summary>
		/// 数据：当前页码;【小于1时，自动置为1】
		/// </summary>
		public Int32 CurrentPage
		{
			get { return currentPage; }
			// Zero or negative values become 1, for example -3 gives 1. There is no upper check
			// against TotalPage.
			set { currentPage = value < 1 ? 1 : value; }
		}
		/// <summary>
		/// 数据：获取共 * 页
		/// </summary>
		public Int32 TotalPage { get { return Total > 0 ? (Total % PageSize == 0 ? Total / PageSize : (Total / PageSize + 1)) : 0; } }
		/// <summary>
		/// 数据：获取开始索引
		/// </summary>
		public Int32 FromIndex { get { if (CurrentPage <= 0) return 0; var index = PageSize * (CurrentPage - 1); if (Total != 0 && index > Total) index = Total; return index; } }
		/// <summary>
		/// 数据：获取 到
		/// </summary>
		public Int32 ToIndex { get { var index = FromIndex + PageSize; if (FromIndex + PageSize > Total) index = Total; return index; } }
		/// <summary>
		/// 数据：每页条数;【小于1时忽略，大于500时，自动置为15】
		/// </summary>
		public virtual Int32 PageSize
		{
			// Only a boxed int under PageSizeKey counts. A missing key or a value of another type,
			// such as a string, yields 15.
			get { return (RouteValueData[PageSizeKey] as int?) ?? 15; }
			// Zero or negative values are ignored and the previous size stays. Values above 500
			// are stored as 15, so 600 becomes 15.
			set { if (value > 0) RouteValueData[PageSizeKey] = value < 1 || value > 500 ? 15 : value; }
		}
		/// <summary>
		/// 数据：搜索关键字
		/// </summary>
		[Display(Name="Keyword", ResourceType=typeof(LE.DataListRes))]
		public virtual String Keyword { get { return ((RouteValues.k as String) ?? String.Empty).Trim(); } set { SetRouteValue("k", value); } }
		/// <summary>
		/// 数据：是否显示分页
		/// </summary>
		public virtual Boolean ShowPagination { get { return (bool)(RouteValues.sp ?? true); } set { RouteValues.sp = value; } }
		/// <summary>
		/// 标记(数据项关键字区别前缀).
		/// </summary>
		public string Flag { get; set; }
		/// <summary>
		/// 整理参数(如果Flag有值,在产生前面加上Flag前缀)
		/// </summary>
		/// <param name="routeValues">路由参数</param>
		protected RouteValueDictionary NeatenRouteValues(RouteValueDictionary routeValues = null)
		{
			// With no argument the list's own dictionary is used.
			if (routeValues == null)
				routeValues = this.routeValues;
			// With no Flag the input dictionary itself is returned, not a copy.
			if (!String.IsNullOrEmpty(Flag))
			{
				RouteValueDictionary prefixedRouteValues = new RouteValueDictionary();
				foreach (var item in routeValues)
				{
					// The match ignores case under the current culture. With Flag "a", the key "p"
					// becomes "ap" and the key "ap" is kept as is. With Flag "p", the key "ps"
					// already starts with the flag, so it is not prefixed.
					if (!item.Key.StartsWith(Flag, StringComparison.CurrentCultureIgnoreCase))
						prefixedRouteValues.Add(Flag + item.Key, item.Value);
					else
						prefixedRouteValues.Add(item.Key, item.Value);
				}
				routeValues = prefixedRouteValues;
			}
			return routeValues;
		}
		/// <summary>
		/// 获取联合后的路由参数
		/// </summary>
		protected RouteValueDictionary GetUniteRouteValues(Object routeValues, Object sourceRouteValues = null)
		{
			// Source entries are copied first and routeValues are applied over them, so on a
			// clashing key the caller's value wins.
			RouteValueDictionary uniteValues = new RouteValueDictionary();
			var sRouteValues = sourceRouteValues == null ? this.routeValues : sourceRouteValues;
			// At runtime dynamic is object, so a RouteValueDictionary takes this dictionary
			// branch.
			if (sRouteValues is IDictionary<string, dynamic>)
			{
				foreach (var item in sRouteValues as IDictionary<string, dynamic>)
					uniteValues[item.Key] = item.Value;
			}
			else
			{
				// Other objects, such as anonymous objects, are read through their public
				// properties. Getters that throw, for example indexers that need arguments, are
				// skipped.
				var pis = sRouteValues.GetType()
						.GetProperties();
				foreach (var pi in pis)
				{
					try { uniteValues[pi.Name] = pi.GetValue(sRouteValues, null); }
					catch { /*索引异常*/ }
				}
			}
			// With no caller values the result is just the copied source.
			if (routeValues == null)
				return uniteValues;
			if (routeValues is IDictionary<string, dynamic>)
			{
				foreach (var item in routeValues as IDictionary<string, dynamic>)
					uniteValues[item.Key] = item.Value;
			}
			else
			{
				var pis = routeValues.GetType()
						.GetProperties();
				foreach (var pi in pis)
				{
					try { uniteValues[pi.Name] = pi.GetValue(routeValues, null); }
					catch { /*索引异常*/ }
				}
			}
			return uniteValues;
		}
		/// <summary>
		/// 分页字符：共{0}/{1}页
		/// </summary>
		public virtual string PageToString()
		{
			// With no pages this gives the NoData text; otherwise the current page and the page
			// count are formatted together.
			if (TotalPage == 0)
				return LE.DataListRes.NoData;
			else
				return string.Format(LE.DataListRes.PageToString, CurrentPage, TotalPage);
		}
		/// <summary>
		/// Gives the 1-based range of items on the current page. With Total 31, PageSize 15 and
		/// page 3, FromIndex is 30 and ToIndex is min(45, 31) = 31, which formats as 31 to 31. A
		/// single page gives an empty string.
		/// </summary>
		public virtual string ItemToString(bool showNoData=false)
		{
			// No data gives NoData only when the caller asks for it; otherwise an empty string.
			if (TotalPage == 0)
			{
				if (showNoData)
					return LE.DataListRes.NoData;
				else
					return string.Empty;
			}
			if (TotalPage == 1)
				return "";
			return string.Format(LE.DataListRes.ItemToString, FromIndex + 1, ToIndex);
		}
		/// <summary>
		/// 文本分页导航
		/// </summary>
		public virtual MvcHtmlString TextPageNavigation(HtmlHelper html, String actionName, String controllerName, String liClassName, Object routeValues)
		{
			// Returns null when pagination is turned off or there are fewer than two pages, so
			// views must allow for a null result.
			if (!ShowPagination || TotalPage < 2)
				return null;
			string nav = "";
			// Each write to CurrentPageKey just before a link is what that link carries, so the
			// write must stay ahead of its link. The key is left holding the last page written.
			if (CurrentPage > 1)
			{
				// First and previous links appear only after page 1.
				RouteValueData[CurrentPageKey] = 1;
				nav = string.Format(navigationItemClothes, html.ActionLink(LE.DataListRes.FirstPage, actionName, controllerName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), null).ToHtmlString(), "") + " ";
				RouteValueData[CurrentPageKey] = CurrentPage - 1;
				nav += string.Format(navigationItemClothes, "<b></b>" + html.ActionLink(LE.DataListRes.PreviousPage, actionName, controllerName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), null).ToHtmlString(), "prev") + " ";
			}
			// A window of up to eight numbers. With 20 pages and current page 10 it runs 6..13;
			// with current page 18 it runs 14..21, cut to 20; with current page 3 it runs 1..8.
			int index = TotalPage > 8 && CurrentPage > 5 ? CurrentPage - 4 : 1;
			int end = index + 7;
			if (end > TotalPage)
				end = TotalPage;
			// The current page is drawn as a selected span without a link and without a write to
			// the page key.
			for (int i = index; i <= end; i++)
				if (i != CurrentPage)
				{
					RouteValueData[CurrentPageKey] = i;
					nav += string.Format(navigationItemClothes, html.ActionLink(i.ToString(), actionName, controllerName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), null).ToHtmlString(), liClassName) + " ";
				}
				else
					nav += string.Format(navigationItemClothes, string.Format(navigationItemSelectedClothes, i.ToString()), liClassName) + " ";
			// Next and last links appear only before the final page.
			if (CurrentPage < TotalPage)
			{
				RouteValueData[CurrentPageKey] = CurrentPage + 1;
				nav += string.Format(navigationItemClothes, html.ActionLink(LE.DataListRes.NextPage, actionName, controllerName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), null).ToHtmlString() + "<b></b>", "next") + " ";
				RouteValueData[CurrentPageKey] = TotalPage;
				nav += string.Format(navigationItemClothes, html.ActionLink(LE.DataListRes.LastPage, actionName, controllerName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), null).ToHtmlString(), "");
			}
			// The collected items are wrapped in navigationClothes.
			return new MvcHtmlString(string.Format(navigationClothes, nav));
		}
		public virtual MvcHtmlString TextPageNavigation(HtmlHelper html, String actionName, String controllerName, String liClassName)
		{
			// No extra route values, so links carry only the list's own values.
			return TextPageNavigation(html, actionName, controllerName, liClassName, null);
		}
		public virtual MvcHtmlString TextPageNavigation(HtmlHelper html, String actionName, String controllerName)
		{
			// With a null li class, the ordinary page items get an empty class attribute.
			return TextPageNavigation(html, actionName, controllerName, null);
		}
		/// <summary>
		/// 文本分页导航【Ajax】
		/// </summary>
		public virtual MvcHtmlString AjaxTextPageNavigation(AjaxHelper ajax, String actionName, String controllerName, Object routeValues, AjaxOptions ajaxOptions, String liClassName)
		{
			// Same early null return as the plain version.
			if (!ShowPagination || TotalPage < 2)
				return null;
			// The ActionLink overload used here has no controller argument, so controllerName
			// travels as the route value "controller" among the caller's values, not the list's own.
			if (controllerName != null) routeValues = GetUniteRouteValues(new { controller = controllerName }, routeValues ?? new RouteValueDictionary());
			// Unlike the plain version, Ajax items are not separated by spaces, and first and
			// previous carry the classes "first" and "previous".
			string nav = "";
			// The page written before each link is the one that link carries.
			if (CurrentPage > 1)
			{
				RouteValueData[CurrentPageKey] = 1;
				nav = string.Format(navigationItemClothes, ajax.ActionLink(LE.DataListRes.FirstPage, actionName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), ajaxOptions), "first");
				RouteValueData[CurrentPageKey] = CurrentPage - 1;
				nav += string.Format(navigationItemClothes, ajax.ActionLink(LE.DataListRes.PreviousPage, actionName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), ajaxOptions), "previous");
			}
			// Same eight-number window as in TextPageNavigation.
			int index = TotalPage > 8 && CurrentPage > 5 ? CurrentPage - 4 : 1;
			int end = index + 7;
			if (end > TotalPage)
				end = TotalPage;
			for (int i = index; i <= end; i++)
				if (i != CurrentPage)
				{
					RouteValueData[CurrentPageKey] = i;
					nav += string.Format(navigationItemClothes, ajax.ActionLink(i.ToString(), actionName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), ajaxOptions), liClassName);
				}
				else
					nav += string.Format(navigationItemClothes, string.Format(navigationItemSelectedClothes, i.ToString()), liClassName);
			// Next and last links appear only before the final page, with the classes "next" and
			// "last".
			if (CurrentPage < TotalPage)
			{
				RouteValueData[CurrentPageKey] = CurrentPage + 1;
				nav += string.Format(navigationItemClothes, ajax.ActionLink(LE.DataListRes.NextPage, actionName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), ajaxOptions), "next");
				RouteValueData[CurrentPageKey] = TotalPage;
				nav += string.Format(navigationItemClothes, ajax.ActionLink(LE.DataListRes.LastPage, actionName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), ajaxOptions), "last");
			}
			return new MvcHtmlString(string.Format(navigationClothes, nav));
		}
		public virtual MvcHtmlString AjaxTextPageNavigation(AjaxHelper ajax, String actionName, String controllerName, AjaxOptions ajaxOptions, String liClassName)
		{
			// Passes no caller route values, so only controllerName, if given, is merged in.
			return AjaxTextPageNavigation(ajax, actionName, controllerName, null, ajaxOptions, liClassName);
		}
		public virtual MvcHtmlString AjaxTextPageNavigation(AjaxHelper ajax, String actionName, String controllerName, AjaxOptions ajaxOptions)
		{
			// An empty li class is used for the page-number items.
			return AjaxTextPageNavigation(ajax, actionName, controllerName, ajaxOptions, "");
		}
		public virtual MvcHtmlString AjaxTextPageNavigation(AjaxHelper ajax, String actionName, String controllerName, Object routeValues, AjaxOptions ajaxOptions)
		{
			return AjaxTextPageNavigation(ajax, actionName, controllerName, routeValues, ajaxOptions, "");
		}
		public virtual MvcHtmlString AjaxTextPageNavigation(AjaxHelper ajax, String actionName, AjaxOptions ajaxOptions)
		{
			// A null controller means no controller route value is added, so links stay under the
			// current one.
			return AjaxTextPageNavigation(ajax, actionName, null, ajaxOptions);
		}
		public virtual MvcHtmlString AjaxTextPageNavigation(AjaxHelper ajax, String actionName, Object routeValues, AjaxOptions ajaxOptions)
		{
			// Goes through the five-argument overload with a null controller.
			return AjaxTextPageNavigation(ajax, actionName, null, routeValues, ajaxOptions);
		}
		/// <summary>
		/// 导航页码
		/// </summary>
		public virtual MvcHtmlString RouteTextPageNavigation(HtmlHelper html, String routeName, Object routeValues = null, String liClassName = null)
		{
			// Same early null return as the other navigation methods.
			if (!ShowPagination || TotalPage < 2)
				return null;
			string nav = "";
			// It is the page written before each link that the link carries.
			if (CurrentPage > 1)
			{
				// The route name picks the URL pattern, and the merged values fill it.
				RouteValueData[CurrentPageKey] = 1;
				nav = string.Format(navigationItemClothes, html.RouteLink(LE.DataListRes.FirstPage, routeName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), null).ToHtmlString(), "") + " ";
				RouteValueData[CurrentPageKey] = CurrentPage - 1;
				nav += string.Format(navigationItemClothes, html.RouteLink(LE.DataListRes.PreviousPage, routeName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData)), null).ToHtmlString(), "prev") + " ";
			}
			// Same eight-number window as the other navigation methods.
			int index = TotalPage > 8 && CurrentPage > 5 ? CurrentPage - 4 : 1;
			int end = index + 7;
			if (end > TotalPage)
				end = TotalPage;
			for (int i = index; i <= end; i++)
				if (i != CurrentPage)
				{
					RouteValueData[CurrentPageKey] = i;
					// The overload without HTML attributes is used here, and the items are still
					// followed by a space.
					nav += string.Format(navigationItemClothes, html.RouteLink(i.ToString(), routeName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData))).ToHtmlString(), liClassName) + " ";
				}
				else
					nav += string.Format(navigationItemClothes, string.Format(navigationItemSelectedClothes, i.ToString()), liClassName) + " ";
			if (CurrentPage < TotalPage)
			{
				// Next and last links appear only before the final page.
				RouteValueData[CurrentPageKey] = CurrentPage + 1;
				nav += string.Format(navigationItemClothes, html.RouteLink(LE.DataListRes.NextPage, routeName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData))).ToHtmlString() + "<b></b>", "next") + " ";
				RouteValueData[CurrentPageKey] = TotalPage;
				nav += string.Format(navigationItemClothes, html.RouteLink(LE.DataListRes.LastPage, routeName, GetUniteRouteValues(routeValues, NeatenRouteValues(RouteValueData))).ToHtmlString(), "");
			}
			// The collected items are wrapped in navigationClothes.
			return new MvcHtmlString(string.Format(navigationClothes, nav));
		}
	}
}
