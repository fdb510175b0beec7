using System.Web;

namespace Belrivo.Web.Models
{
    /// <summary>
    /// The staff roles.
    /// </summary>
    public enum RoleType
    {
        Administrator
    }

    public static class BelrivoRoles
    {
        /// <summary>
        /// Whether the signed-in user is in the Administrator role.
        /// </summary>
        public static bool IsAdministrator()
        {
            var user = HttpContext.Current == null ? null : HttpContext.Current.User;
            return user != null && user.IsInRole(RoleType.Administrator.ToString());
        }
    }
}
