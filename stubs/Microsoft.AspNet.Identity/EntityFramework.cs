// Stand-in for ASP.NET Identity 1.x (Microsoft.AspNet.Identity.EntityFramework): the members
// ClientAccountController and ClientAccountDbContext call. Users, roles and their links are EF6
// entities of an IdentityDbContext; the stores read and write them through that context.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser
    {
        public IdentityUser()
        {
            Id = Guid.NewGuid().ToString();
            Roles = new List<IdentityUserRole>();
            Logins = new List<IdentityUserLogin>();
            Claims = new List<IdentityUserClaim>();
        }

        public string Id { get; set; }

        public string UserName { get; set; }

        public string PasswordHash { get; set; }

        public string SecurityStamp { get; set; }

        public virtual ICollection<IdentityUserRole> Roles { get; private set; }

        public virtual ICollection<IdentityUserLogin> Logins { get; private set; }

        public virtual ICollection<IdentityUserClaim> Claims { get; private set; }
    }

    public class IdentityRole
    {
        public IdentityRole()
        {
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }

        public string Name { get; set; }
    }

    public class IdentityUserRole
    {
        public string UserId { get; set; }

        public string RoleId { get; set; }

        public virtual IdentityUser User { get; set; }

        public virtual IdentityRole Role { get; set; }
    }

    public class IdentityUserLogin
    {
        public string UserId { get; set; }

        public string LoginProvider { get; set; }

        public string ProviderKey { get; set; }
    }

    public class IdentityUserClaim
    {
        public int Id { get; set; }

        public string UserId { get; set; }

        public string ClaimType { get; set; }

        public string ClaimValue { get; set; }
    }

    /// <summary>
    /// This stub's model names no tables, so EF6 names them by its own conventions, unlike ASP.NET
    /// Identity, which maps them to AspNetUsers, AspNetRoles, AspNetUserRoles, AspNetUserLogins and
    /// AspNetUserClaims.
    /// </summary>
    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        public IdentityDbContext(string nameOrConnectionString) : base(nameOrConnectionString) { }

        public virtual IDbSet<TUser> Users { get; set; }

        public virtual IDbSet<IdentityRole> Roles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            var user = modelBuilder.Entity<IdentityUser>();
            user.HasMany(d => d.Roles).WithRequired(d => d.User).HasForeignKey(d => d.UserId);
            user.HasMany(d => d.Logins).WithRequired().HasForeignKey(d => d.UserId);
            user.HasMany(d => d.Claims).WithRequired().HasForeignKey(d => d.UserId);
            modelBuilder.Entity<IdentityUserRole>().HasKey(d => new { d.UserId, d.RoleId })
                .HasRequired(d => d.Role).WithMany().HasForeignKey(d => d.RoleId);
            modelBuilder.Entity<IdentityUserLogin>().HasKey(d => new { d.UserId, d.LoginProvider, d.ProviderKey });
        }
    }

    public class UserStore<TUser> where TUser : IdentityUser
    {
        /// <summary>
        /// A null context is accepted here and fails only on first use, unlike ASP.NET Identity,
        /// whose UserStore and RoleStore constructors throw ArgumentNullException.
        /// </summary>
        public UserStore(DbContext context)
        {
            Context = context;
        }

        public DbContext Context { get; private set; }

        internal DbSet<TUser> Users { get { return Context.Set<TUser>(); } }

        internal void Create(TUser user)
        {
            Users.Add(user);
            Context.SaveChanges();
        }

        /// <summary>
        /// An untracked user is attached as modified; EF6 refuses it when another instance with
        /// its Id is tracked already.
        /// </summary>
        internal void Update(TUser user)
        {
            var entry = Context.Entry(user);
            if (entry.State == EntityState.Detached)
                entry.State = EntityState.Modified;
            Context.SaveChanges();
        }
    }

    public class RoleStore<TRole> where TRole : IdentityRole
    {
        public RoleStore(DbContext context)
        {
            Context = context;
        }

        public DbContext Context { get; private set; }

        internal DbSet<TRole> Roles { get { return Context.Set<TRole>(); } }
    }
}
