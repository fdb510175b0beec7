using System;
using System.Web;
using System.Web.Mvc;

namespace Obtanix.Web.Mvc
{
    public class TimeSpanModelBinder : DefaultModelBinder
    {
        public override object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            HttpRequestBase request = controllerContext.HttpContext.Request;
            // Matches TimeSpan and generics whose first argument is TimeSpan, such as TimeSpan?.
            // Every other type binds to null.
            if (typeof(TimeSpan).IsAssignableFrom(bindingContext.ModelType)
                || bindingContext.ModelType.IsGenericType && typeof(TimeSpan).IsAssignableFrom(bindingContext.ModelType.GetGenericArguments()[0]))
            {
                string value = request[bindingContext.ModelName] ?? "";
                TimeSpan result;
                // Parsing uses the current culture. The exact formats come first, so a plain "45"
                // reads as seconds, not days. A missing or unparsable value gives null rather than
                // a model error.
                if (TimeSpan.TryParseExact(value, new string[] { "hh:mm", "ss" }, null, out result) || TimeSpan.TryParse(value, out result))
                {
                    return result;
                }
            }
            return null;
        }
    }
}
