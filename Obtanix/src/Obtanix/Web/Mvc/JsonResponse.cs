/*
 * Shape of an ajax JSON reply: a success flag that starts false, a message that starts empty and
 * grows by appending, and free-form data.
 */
using System;

namespace Obtanix.Web.Mvc
{
    /// <summary>
    /// ajax执行返回json
    /// </summary>
    public class JsonResponse
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool success { get; set; }

        /// <summary>
        /// 信息内容
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// 额外数据
        /// </summary>
        public object data { get; set; }


        public JsonResponse()
        {
            this.success = false;
            this.message = string.Empty;
        }
        /// <summary>
        /// Empty messages are skipped. Each appended text is followed by the separator, so "a" then
        /// "b" gives "a&lt;br/&gt;b&lt;br/&gt;", and a null separator adds nothing.
        /// </summary>
        public void AppendMessage(string msg, string separator = "<br/>")
        {
            if (!string.IsNullOrEmpty(msg))
            {
                if (this.message == null)
                {
                    this.message = string.Empty;
                }
                this.message += msg + (separator ?? string.Empty);
            }
        }
        /// <summary>
        /// Only the exception's own Message is used, and a null exception is ignored.
        /// </summary>
        public void AppendMessage(Exception ex, string separator = "<br/>")
        {
            if (ex != null)
            {
                AppendMessage(ex.Message, separator);
            }
        }
    }
}
