/*
 * Navigation between a Client and its accounts, which live in separate data contexts. Each method
 * creates a context when none is passed.
 */
using Belrivo.DAL;
using Belrivo.Helpers;
using System.Linq;

namespace Belrivo.ClientSystem.Models
{
    public static class ClientAccountExtensions
    {
        public static ClientAccount[] GetAccounts(this Client client, ClientAccountDbContext db = null)
        {
            if (db == null) db = new ClientAccountDbContext();

            // ToArray runs the query at once and returns the results.
            return db.Users.Where(d => d.ClientId == client.ID).ToArray();
        }

        public static Client GetClient(this ClientAccount account, BelrivoDataContext db = null)
        {
            if (db == null) db = DbHelper.GetNewDB();

            // Returns null when no client has the account's ClientId.
            return db.Client.FirstOrDefault(d => d.ID == account.ClientId);
        }
    }
}
