using System;
using System.Linq;
using Belrivo.ClientSystem;
using Belrivo.ClientSystem.Models;
using Belrivo.DAL;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Xunit;

namespace Belrivo.Tests
{
    public class ClientAccountTests
    {
        private static UserManager<ClientAccount> Users(ClientAccountDbContext db)
        {
            return new UserManager<ClientAccount>(new UserStore<ClientAccount>(db));
        }

        // As ClientAccountController's Edit (create, role, password) and Delete use the context.
        [Fact]
        public void AccountIsCreatedInClientsRoleFoundFilteredByClientAndDeleted()
        {
            TestDb.Reset();
            var client = new Client { ID = Guid.NewGuid() };
            string id, hash;
            using (var db = new ClientAccountDbContext())
            {
                var userMgr = Users(db);
                Assert.True(userMgr.Create(new ClientAccount { UserName = "jane", ClientId = client.ID }).Succeeded);
                Assert.True(userMgr.Create(new ClientAccount { UserName = "other", ClientId = Guid.NewGuid() }).Succeeded);
                var item = userMgr.FindByName("jane");
                Assert.False(item.Roles.Any(d => d.Role.Name == "Clients"));
                var roleMgr = new RoleManager<IdentityRole>(new RoleStore<IdentityRole>(db));
                if (roleMgr.FindByName("Clients") == null)
                {
                    Assert.True(roleMgr.Create(new IdentityRole { Name = "Clients" }).Succeeded);
                }
                Assert.True(userMgr.AddToRole(item.Id, "Clients").Succeeded);
                item.PasswordHash = hash = userMgr.PasswordHasher.HashPassword("secret");
                Assert.True(userMgr.Update(item).Succeeded);
                id = item.Id;
            }
            using (var db = new ClientAccountDbContext())
            {
                var found = Users(db).FindById(id);
                Assert.Equal("jane", found.UserName);
                Assert.Equal(hash, found.PasswordHash);
                Assert.Equal(client.ID, found.ClientId);
                Assert.Equal(new[] { "Clients" }, found.Roles.Select(d => d.Role.Name));
                Assert.Equal(new[] { id }, db.Users.Find(clientId: client.ID).Select(d => d.Id));
                Assert.Equal(new[] { id }, db.Users.Find(keyword: "AN").Select(d => d.Id));
                Assert.Equal(new[] { id }, client.GetAccounts(db).Select(d => d.Id));
                foreach (var item in db.Users.Find(ids: new[] { id }).ToArray())
                {
                    db.Users.Remove(item);
                }
                db.SaveChanges();
            }
            using (var db = new ClientAccountDbContext())
            {
                Assert.Null(Users(db).FindById(id));
                Assert.Equal(new[] { "other" }, db.Users.Select(d => d.UserName));
                Assert.Empty(db.Set<IdentityUserRole>());
                Assert.Equal(new[] { "Clients" }, db.Roles.Select(d => d.Name));
            }
        }
    }
}
