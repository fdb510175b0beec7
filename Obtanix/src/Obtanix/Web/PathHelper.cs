using System;
using System.IO;
using System.Web.Hosting;

namespace Obtanix.Web
{
    public static class PathHelper
    {
        /// <summary>
        /// Maps a virtual path ("~/..." or "/...") to a physical one under the application's
        /// folder; any other path is returned as it is.
        /// </summary>
        public static string MapPath(string path)
        {
            if (string.IsNullOrEmpty(path) || !(path.StartsWith("~") || path.StartsWith("/")))
                return path;
            if (HostingEnvironment.IsHosted)
                return HostingEnvironment.MapPath(path);
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
