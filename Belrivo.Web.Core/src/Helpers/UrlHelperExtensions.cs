using System.Web.Mvc;

namespace Belrivo.Web.Helpers
{
    public static class UrlHelperExtensions
    {
        /// <summary>
        /// Each icon method turns an app-relative path into a URL through url.Content.
        /// </summary>
        public static string DraftIcon(this UrlHelper url)
        {
            return url.Content("~/Content/GrapeAdmin/img/icons/packs/silk/16x16/page_white_edit.png");
        }
        public static string LocalTransferIcon(this UrlHelper url)
        {
            return url.Content("~/Content/GrapeAdmin/img/icons/packs/fugue/16x16/inbox--arrow.png");
        }
        /// <summary>
        /// Load-outs (the default) get the upload icon and load-ins the download icon.
        /// </summary>
        public static string TransferIcon(this UrlHelper url,bool isLoadOut=true)
        {
            return url.Content($"~/Content/GrapeAdmin/img/icons/packs/fugue/16x16/{(isLoadOut?"inbox-upload.png":"inbox-download.png")}");
        }
    }
}
