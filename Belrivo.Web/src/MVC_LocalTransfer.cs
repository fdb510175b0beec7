namespace Belrivo.Web
{
    /// <summary>
    /// The names of LocalTransferController's views.
    /// </summary>
    public static class MVC_LocalTransfer
    {
        public static class Views
        {
            public const string Index = "Index";
            public const string List = "List";
            public const string AjaxEditProduct = "AjaxEditProduct";
        }
    }
}
