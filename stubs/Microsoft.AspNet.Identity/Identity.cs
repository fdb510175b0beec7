// Stand-in for ASP.NET Identity 1.x (Microsoft.AspNet.Identity): the members ClientAccountController
// and ClientAccountDbContext call. The managers check names and hash passwords; the stores in
// EntityFramework.cs keep the data.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Microsoft.AspNet.Identity
{
    public class IdentityResult
    {
        /// <summary>
        /// Unlike ASP.NET Identity, where this constructor always gives a failed result and success
        /// comes from IdentityResult.Success, no errors here means success.
        /// </summary>
        public IdentityResult(params string[] errors)
        {
            Errors = errors ?? new string[0];
        }

        public bool Succeeded { get { return !Errors.Any(); } }

        public IEnumerable<string> Errors { get; private set; }

        internal static IdentityResult Check(string name, bool taken)
        {
            if (string.IsNullOrWhiteSpace(name)) return new IdentityResult("Name cannot be null or empty.");
            return taken ? new IdentityResult(string.Format("Name {0} is already taken.", name)) : new IdentityResult();
        }
    }

    /// <summary>
    /// Hashes are base64 of a random 16-byte salt followed by 32 bytes of PBKDF2 (1000 rounds).
    /// </summary>
    public class PasswordHasher
    {
        public string HashPassword(string password)
        {
            if (password == null) throw new ArgumentNullException("password");
            using (var kdf = new Rfc2898DeriveBytes(password, 16, 1000))
            {
                // Unlike ASP.NET Identity, which puts a zero format byte first (49 bytes in all),
                // these 48 bytes are the salt and subkey alone.
                return Convert.ToBase64String(kdf.Salt.Concat(kdf.GetBytes(32)).ToArray());
            }
        }
    }

    public class UserManager<TUser> where TUser : IdentityUser
    {
        private readonly UserStore<TUser> store;

        public UserManager(UserStore<TUser> store)
        {
            this.store = store;
            PasswordHasher = new PasswordHasher();
        }

        public PasswordHasher PasswordHasher { get; set; }

        public TUser FindById(string userId)
        {
            return userId == null ? null : store.Users.Find(userId);
        }

        public TUser FindByName(string userName)
        {
            return store.Users.FirstOrDefault(d => d.UserName == userName);
        }

        public IdentityResult Create(TUser user)
        {
            var result = Validate(user);
            if (result.Succeeded) store.Create(user);
            return result;
        }

        public IdentityResult Update(TUser user)
        {
            var result = Validate(user);
            if (result.Succeeded) store.Update(user);
            return result;
        }

        public IdentityResult AddToRole(string userId, string role)
        {
            var user = FindById(userId);
            var found = store.Context.Set<IdentityRole>().FirstOrDefault(d => d.Name == role);
            // Unlike ASP.NET Identity, which throws InvalidOperationException for an unknown user
            // or role, this returns a failed result.
            if (user == null) return new IdentityResult(string.Format("User {0} not found.", userId));
            if (found == null) return new IdentityResult(string.Format("Role {0} does not exist.", role));
            if (user.Roles.Any(d => d.RoleId == found.Id)) return new IdentityResult("User already in role.");
            user.Roles.Add(new IdentityUserRole { UserId = user.Id, RoleId = found.Id, Role = found });
            store.Context.SaveChanges();
            return new IdentityResult();
        }

        private IdentityResult Validate(TUser user)
        {
            return IdentityResult.Check(user.UserName, store.Users.Any(d => d.UserName == user.UserName && d.Id != user.Id));
        }
    }

    public class RoleManager<TRole> where TRole : IdentityRole
    {
        private readonly RoleStore<TRole> store;

        public RoleManager(RoleStore<TRole> store)
        {
            this.store = store;
        }

        public TRole FindByName(string roleName)
        {
            return store.Roles.FirstOrDefault(d => d.Name == roleName);
        }

        public IdentityResult Create(TRole role)
        {
            var result = IdentityResult.Check(role.Name, store.Roles.Any(d => d.Name == role.Name));
            if (result.Succeeded)
            {
                store.Roles.Add(role);
                store.Context.SaveChanges();
            }
            return result;
        }
    }
}
