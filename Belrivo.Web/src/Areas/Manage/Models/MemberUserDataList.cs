/*
 * Data list of member users that adds nothing but a parameterless constructor; all of its
 * behaviour comes from BelrivoDataList.
 */
using System.Web;
using System.Web.Routing;
using System.Web.UI;
using System.ComponentModel.DataAnnotations;
using System.Web.Security;
using Obtanix.User;
using Belrivo.Web.Models;

namespace Belrivo.Web.Areas.Manage.Models
{
    public class MemberUserDataList: BelrivoDataList<MemberUser>
    {
        public MemberUserDataList()
            : base(null, null, true, true)
        {
        }
    }
}
