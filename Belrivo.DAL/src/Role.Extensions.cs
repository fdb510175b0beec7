using Obtanix.Web.Account;
using System.Data.Linq;
using System.Security.Principal;

namespace Belrivo.DAL
{
	partial class Role : IRole
	{
		
	}
}
