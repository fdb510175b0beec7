/*
 * Reads and updates Client rows. It offers a null-safe ID lookup and a keyword search across the
 * name, email and phone columns. Its update requires the row to exist before attaching the edited
 * client against it.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Linq;
using Obtanix.Data;
using Obtanix.Localization;

namespace Belrivo.DAL
{
    public class ClientRepository : RepositoryBase<Client>
    {
        public ClientRepository(BelrivoDataContext db) : base(db) { }
        public Client Get(Guid? id)
        {
            if(id == null)
            {
                return null;
            }
            return Get(d => d.ID == id);
        }
        
        /// <summary>
        /// A null or empty keyword returns every row. Otherwise a row matches if the keyword is a
        /// substring of any one of the five columns, and the query is returned unexecuted.
        /// </summary>
        public IQueryable<Client> Find(string keyword = null)
        {
            var query = GetAll();

            if (!string.IsNullOrEmpty(keyword))
            {
                query = query.Where(d => d.Name.Contains(keyword)
                    || d.Email.Contains(keyword)
                    || d.MobilePhone.Contains(keyword)
                    || d.Phone.Contains(keyword)
                    || d.Phone1.Contains(keyword));
            }

            return query;
        }

        /// <summary>
        /// Throws ArgumentException when no stored client has obj.ID. Conflicts raised by the
        /// attach are resolved in favour of the local changes rather than rethrown.
        /// </summary>
        public override void Update(Client obj)
        {
            RepositoryBase.CheckArg(obj, "obj");
            var m = Get(obj.ID);
            if (m == null)
            {
                throw new ArgumentException(String.Format(OperatorRes.NotFindEditingObj, "Client"));
            }
            try
            {
                Table.Attach(obj, m);
            }
            catch (InvalidOperationException)
            {
                DB.ChangeConflicts.ResolveAll(RefreshMode.KeepChanges);
            }
        }
    }
}
