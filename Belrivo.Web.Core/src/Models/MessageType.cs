/*
 * Kinds of user message, set on MessageInfo.Type.
 */
using System.Web;

namespace Belrivo.Web.Models
{
    public enum MessageType
    {
        success,
        error,
        info,
        warning,
        note
    }
}
