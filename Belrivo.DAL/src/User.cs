using System;
using System.Collections.Generic;

namespace Belrivo.DAL
{
    public partial class User
    {
        /// <summary>
        /// Nullable, so a user need not belong to a supplier.
        /// </summary>
        public Guid? SupplierId { get; set; }

        public List<Role> Roles { get; set; }
    }

    public partial class Role
    {
        public string Name { get; set; }
    }
}
