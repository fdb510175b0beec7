/*
 * Entity Framework context for the client account identity store. It maps the ASP.NET Identity
 * user, login, claim, role and user-role entities onto fw_-prefixed tables.
 */
using Obtanix.Configuration;
using Belrivo.Configuration;
using System.Data.Entity;
using Microsoft.AspNet.Identity.EntityFramework;
using Belrivo.ClientSystem.Models;

namespace Belrivo.ClientSystem
{
    public class ClientAccountDbContext : IdentityDbContext<ClientAccount>
    {
        /// <summary>
        /// The parameterless constructor looks up the connection string through ConfigHelper, using
        /// the name set in BelrivoConfig.Current.
        /// </summary>
        public ClientAccountDbContext() : this(ConfigHelper.GetConnectionString(BelrivoConfig.Current.ConnectionStringName)) { }

        public ClientAccountDbContext(string nameOrConnectionString) : base(nameOrConnectionString) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base mapping runs first so the table names set below replace its defaults.
            base.OnModelCreating(modelBuilder);

            // The base and derived user types map to one table, so ClientAccount's ClientId column
            // is stored beside the standard user columns.
            modelBuilder.Entity<IdentityUser>().ToTable("fw_ClientAccounts");
            modelBuilder.Entity<ClientAccount>().ToTable("fw_ClientAccounts");

            modelBuilder.Entity<IdentityUserLogin>().ToTable("fw_ClientAccountLogins");
            modelBuilder.Entity<IdentityUserClaim>().ToTable("fw_ClientAccountClaims");

            modelBuilder.Entity<IdentityRole>().ToTable("fw_ClientRoles");
            modelBuilder.Entity<IdentityUserRole>().ToTable("fw_ClientAccountRoles");
        }
    }
}
