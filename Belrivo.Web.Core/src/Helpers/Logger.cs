/*
 * Writes exceptions to the default ELMAH error log for the given HTTP context, or the current one
 * if none is given. The entry takes the log's application name. Any failure while logging goes to
 * Trace, so Log never throws to its caller.
 */
using System;
using System.Diagnostics;
using System.Web;
using Elmah;

namespace Belrivo.Web.Helpers
{
    public static class Logger
    {
        public static ErrorLog GetErrorLog(HttpContext context=null)
        {
            return ErrorLog.GetDefault(context ?? HttpContext.Current);
        }
        public static void Log(Exception ex,HttpContext context = null)
        {
            try
            {
                if (context == null) context = HttpContext.Current;
                var error = new Error(ex,context);
                var log = GetErrorLog(context);
                error.ApplicationName = log.ApplicationName;
                log.Log(error);
            }
            catch(Exception exception)
            {
                Trace.WriteLine(exception);
            }
        }
    }
}
