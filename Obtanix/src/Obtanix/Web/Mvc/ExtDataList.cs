/*
 * Reads a data list's paging, keyword and sort arguments from the current web request, and offers
 * typed lookups of any named request value. Every lookup goes through GetReqString, which checks
 * route values first, then the request's own collection when enabled, then route data tokens, and
 * returns an empty string when none has the key. Keyword and OrderBy keep their values in
 * RouteValues through SetRouteValue. When no request is passed in, the constructor uses the
 * current HTTP context.
 */
using System;
using System.Web;
using System.Web.Routing;

namespace Obtanix.Web.Mvc
{
    public partial class ExtDataList<T> : DataList<T>
    {
        /// <summary>
        /// Separator is a const, so its value is already there even though it is declared below;
        /// SeparatorChars holds its characters for use as split separators.
        /// </summary>
        protected static readonly char[] SeparatorChars = Separator.ToCharArray();
        protected const string Separator = ",";

        /// <summary>
        /// Null when no request is passed and there is no current HTTP context. In that case the
        /// constructor reads no arguments and every lookup returns an empty string or null.
        /// </summary>
        protected readonly HttpRequestBase Request;

        protected readonly RouteData RouteData;

        /// <summary>
        /// When false, lookups skip the request indexer, which searches the query string, form,
        /// cookies and server variables. Only route values and data tokens are used then.
        /// </summary>
        private readonly bool _FindInRequestParams;

        #region 查询参数

        [System.ComponentModel.DataAnnotations.Display(Name = "Keyword", ResourceType = typeof(Localization.DataListRes))]
        public override string Keyword
        {
            // Yields an empty string when the stored value is missing or is not a string, so
            // callers never see null.
            get { return RouteValues.keyword as string ?? string.Empty; }
            set { SetRouteValue("keyword", value); }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "OrderBy", ResourceType = typeof(Localization.DataListRes))]
        public override string OrderBy
        {
            get { return RouteValues.orderBy as string ?? string.Empty; }
            set { SetRouteValue("orderBy", value); }
        }

        #endregion

        public ExtDataList(RouteData routeData = null, HttpRequestBase request = null, bool initArgs = true, bool findInRequestParams = true)
        {
            _FindInRequestParams = findInRequestParams;
            // An explicit request wins over the ambient HttpContext.Current. This lets callers and
            // tests supply their own request.
            Request = request ?? (HttpContext.Current == null ? null : new HttpRequestWrapper(HttpContext.Current.Request));
            // Without explicit route data, the route data matched for this request is used.
            RouteData = routeData ?? (Request != null ? Request.RequestContext.RouteData : null);

            // The key names must be set before the reads below, because those reads look up these
            // keys.
            CurrentPageKey = "pageNumber";
            PageSizeKey = "pageSize";

            if (initArgs && Request != null)
            {
                int i;
                // Only a value that parses as an int replaces CurrentPage. For example, "abc" or a
                // missing key leaves the base class value unchanged.
                if (int.TryParse(GetReqString(CurrentPageKey), out i))
                    CurrentPage = i;
                if (int.TryParse(GetReqString(PageSizeKey), out i))
                    PageSize = i;
                // Always assigned, so a missing keyword stores an empty string rather than leaving
                // the previous value.
                Keyword = GetReqString("keyword");
                OrderBy = GetReqString("orderBy");
            }
        }

        #region RouteData&QueryString

        /// <summary>
        /// 获取指定参数 优先RouteData 其次QueryString
        /// </summary>
        public TValue? GetReqValue<TValue>(string key) where TValue : struct
        {
            return GetReqValue<TValue>(null, key);
        }

        /// <summary>
        /// The request value under the key converted to TValue, or defaultValue when it is
        /// missing or does not convert.
        /// </summary>
        public TValue? GetReqValue<TValue>(TValue? defaultValue, string key) where TValue : struct
        {
            return Obtanix.Common.Utility.To<TValue>(GetReqString(key), defaultValue);
        }

        /// <summary>
        /// 获取指定参数 优先RouteData 其次QueryString
        /// </summary>
        public string GetReqString(string key)
        {
            // An empty key is rejected as well as null, and both throw ArgumentNullException.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
            if (Request == null)
                return string.Empty;
            // Route values take priority. With route value pageNumber=2 and query string
            // pageNumber=5, the result is "2".
            object ret = RouteData.Values[key];
            if (ret != null)
                return ret.ToString();
            if (_FindInRequestParams)
            {
                string parms = Request[key];
                if (parms != null)
                    return parms;
            }
            // The last fallback is the route's data tokens, with an empty string when the key is
            // absent there too.
            return (RouteData.DataTokens[key] ?? string.Empty).ToString();
        }

        /// <summary>
        /// 获取指定参数 优先RouteData 其次QueryString
        /// </summary>
        public bool? GetReqBool(string key)
        {
            string value = GetReqString(key);
            bool b;
            // A missing value and an unparsable value both give null. For example, "yes" gives
            // null, while "true" or "True" gives true.
            if (string.IsNullOrEmpty(value) || !bool.TryParse(value, out b))
                return null;
            return b;
        }

        /// <summary>
        /// 获取指定参数 优先RouteData 其次QueryString
        /// </summary>
        public DateTime? GetReqDateTime(string key)
        {
            string value = GetReqString(key);
            DateTime dt;
            // DateTime.TryParse uses the current culture, so the same text can parse differently
            // under different culture settings.
            if (string.IsNullOrEmpty(value) || !DateTime.TryParse(value, out dt))
                return null;
            return dt;
        }

        /// <summary>
        /// 获取指定参数 优先RouteData 其次QueryString
        /// </summary>
        public int? GetReqInt(string key)
        {
            string value = GetReqString(key);
            int i;
            if (string.IsNullOrEmpty(value) || !int.TryParse(value, out i))
                return null;
            return i;
        }

        /// <summary>
        /// 获取指定参数 优先RouteData 其次QueryString
        /// </summary>
        public decimal? GetReqDecimal(string key)
        {
            string value = GetReqString(key);
            decimal d;
            if (string.IsNullOrEmpty(value) || !decimal.TryParse(value, out d))
                return null;
            return d;
        }

        /// <summary>
        /// 获取指定参数 优先RouteData 其次QueryString
        /// </summary>
        public Guid? GetReqGuid(string key)
        {
            string value = GetReqString(key);
            Guid g;
            if (string.IsNullOrEmpty(value) || !Guid.TryParse(value, out g))
                return null;
            return g;
        }

        #endregion
    }
}
