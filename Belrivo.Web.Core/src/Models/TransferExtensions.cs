/*
 * Picks the controller that handles a client transfer: IsLocal takes priority, so a local load-out
 * maps to LocalTransfer, and every other transfer maps to LoadIn.
 */
using Belrivo.DAL;

namespace Belrivo.Web.Models
{
    public static class TransferExtensions
    {
        public static string GetControllerName(this ClientTransfer transfer)
        {
            if (transfer.IsLocal)
            {
                return "LocalTransfer";
            }
            else if (transfer.IsLoadOut)
            {
                return "LoadOut";
            }
            else
            {
                return "LoadIn";
            }
        }
    }
}
