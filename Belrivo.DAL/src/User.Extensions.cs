/*
 * Adds client and company IDs to the user, derives a type string from the authentication type and
 * the linked IDs, and checks roles by name.
 */
using System;
using System.Linq;
using Obtanix.Web.Account;
using System.Data.Linq;
using System.Security.Principal;
using System.Data.Linq.Mapping;
using System.ComponentModel.DataAnnotations;
using Obtanix.Localization;

namespace Belrivo.DAL
{
	public partial class User : BaseUser
	{
		public Guid? ClientId { get; set; }
		public Guid? CompanyId { get; set; }

		//Identity
		public String Type
		{
			// "User" maps to Client, whose value is also "User". "Admin" becomes Supplier if
			// SupplierId is set, otherwise Company if CompanyId is set, otherwise Admin. Any other
			// value gives an empty string.
			get
			{
				switch (AuthenticationType)
				{
					case "User":
						return ObjType.Client;
					case "Admin":
						if (SupplierId.HasValue) { return ObjType.Supplier; }
						if (CompanyId.HasValue) { return ObjType.Company; }
						return ObjType.Admin;
					default:
						return "";
				}
			}
		}


		public bool IsInRole(string roleName)
		{
			return this.Roles.Any(_ => _.Name == roleName);
		}
	}

	public class ObjType
	{
		public const string Admin = "Admin";
		public const string Company = "Company";
		public const string Client = "User";
		public const string Supplier = "Supplier";
	}
}
