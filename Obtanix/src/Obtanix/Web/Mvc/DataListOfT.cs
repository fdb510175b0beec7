using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Obtanix.Data;
using System.Web.Routing;

namespace Obtanix.Web.Mvc
{
	/// <summary>
	/// 数据列表
	/// </summary>
	/// <typeparam name="T">数据项类型</typeparam>
	public class DataList<T> : DataList
	{
		/// <summary>
		/// 数据列表项
		/// </summary>
		public virtual IEnumerable<T> Items { get { if (base.Items == null) return new List<T>(); else return base.Items.Cast<T>(); } set { base.Items = value == null ? null : value.Cast<Object>(); } }
		/// <summary>
		/// 数据：原始数据
		/// </summary>
		public virtual IEnumerable<T> SourceData { get; protected set; }
		/// <summary>
		/// 填充数据列表数据项
		/// </summary>
		public virtual void FillData(IEnumerable<T> data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			SourceData = data;
			// Filtering runs before ordering, and ordering before paging. CurrentPage and PageSize
			// must be set before this call because FromIndex is read here. Total is passed by ref.
			Items = OrderingData(FilterData(data)).GetPartialData(FromIndex, PageSize, ref Total);
		}
		/// <summary>
		/// 过滤数据
		/// </summary>
		public virtual IQueryable<T> FilterData(IEnumerable<T> data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			// The base class returns the data unfiltered. Override this to filter.
			return data.AsQueryable();
		}
		/// <summary>
		/// 排序数据
		/// </summary>
		public virtual IQueryable<T> OrderingData(IEnumerable<T> data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			// The base class keeps the source order. Override this to sort, for example by
			// OrderBy.
			return data.AsQueryable();
		}
		/// <summary>
		/// 将数据列表类型转化为数据列表(相当于作转化)
		/// </summary>
		public static implicit operator DataList<Object>(DataList<T> value)
		{
			// The same page: its items, total, current page and a copy of its route values (page
			// size, keyword, order).
			return new DataList<Object> { Total = value.Total, CurrentPage = value.CurrentPage, CurrentPageKey = value.CurrentPageKey, PageSizeKey = value.PageSizeKey, Flag = value.Flag, RouteValueData = new RouteValueDictionary(value.RouteValueData), Items = value.Items.Cast<Object>() };
		}
	}
}
