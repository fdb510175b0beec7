// Stand-in for Elmah's ErrorLog and Error: the members Belrivo.Web.Helpers.Logger calls. Each
// error is appended to App_Data/errors.log under the application's folder.
using System;
using System.IO;
using System.Web;

namespace Elmah
{
    public class Error
    {
        public Error(Exception exception, HttpContext context)
        {
            Exception = exception;
            Time = DateTime.Now;
            Url = context == null ? null : context.Request.RawUrl;
        }

        public Exception Exception { get; private set; }

        public DateTime Time { get; private set; }

        public string Url { get; private set; }

        public string ApplicationName { get; set; }
    }

    public class ErrorLog
    {
        private static readonly object sync = new object();

        public string ApplicationName { get; set; }

        public string FilePath { get; private set; }

        public static ErrorLog GetDefault(HttpContext context)
        {
            var root = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory;
            return new ErrorLog
            {
                ApplicationName = System.Web.Hosting.HostingEnvironment.ApplicationVirtualPath ?? "/",
                FilePath = Path.Combine(root, "App_Data", "errors.log")
            };
        }

        /// <summary>
        /// Returns nothing here, while Elmah's Log returns the new entry's id.
        /// </summary>
        public void Log(Error error)
        {
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.AppendAllText(FilePath, string.Format("{0:u} [{1}] {2}{3}{4}{3}{3}", error.Time, error.ApplicationName, error.Url, Environment.NewLine, error.Exception));
            }
        }
    }
}
