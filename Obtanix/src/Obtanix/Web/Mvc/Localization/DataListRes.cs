namespace Obtanix.Web.Mvc.Localization
{
    /// <summary>
    /// Texts of the data list: its navigation, its counts, and the display names of its arguments.
    /// </summary>
    public static class DataListRes
    {
        public static string NoData { get { return "No data."; } }

        /// <summary>
        /// {0}: the current page, {1}: the number of pages.
        /// </summary>
        public static string PageToString { get { return "Page {0} of {1}"; } }

        /// <summary>
        /// {0}: the first item shown, {1}: the last item shown.
        /// </summary>
        public static string ItemToString { get { return "Items {0} to {1}"; } }

        public static string FirstPage { get { return "First"; } }

        public static string PreviousPage { get { return "Previous"; } }

        public static string NextPage { get { return "Next"; } }

        public static string LastPage { get { return "Last"; } }

        public static string OrderBy { get { return "Order by"; } }

        public static string Keyword { get { return "Keyword"; } }
    }
}
