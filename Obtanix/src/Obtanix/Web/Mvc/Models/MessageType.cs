namespace Obtanix.Web.Mvc.Models
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Names are lowercase, so ToString() gives "success" unchanged.
        /// </summary>
        success,
        error,
        info,
        warning,
        /// <summary>
        /// 提示
        /// </summary>
        note
    }
}
