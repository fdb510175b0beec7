/*
 * Lookup helpers over any sequence of client accounts: Get returns the first account whose Id
 * matches, or null, and Find builds a query from optional filters that runs only when enumerated.
 */
using Belrivo.ClientSystem.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrivo.ClientSystem
{
    public static class ClientAccountDalExtensions
    {
        public static ClientAccount Get(this IEnumerable<ClientAccount> source, string id)
        {
            return source.AsQueryable().FirstOrDefault(d => d.Id == id);
        }

        /// <summary>
        /// A filter is added only when its argument is given, so a call with no arguments returns
        /// every account. Filters that are given combine with AND. If the source is already an
        /// IQueryable, such as a context's Users set, the query provider translates the filters.
        /// </summary>
        public static IQueryable<ClientAccount> Find(this IEnumerable<ClientAccount> source, string keyword = null, Guid? clientId = null, IEnumerable<string> ids = null)
        {
            var query = source.AsQueryable();

            if (ids != null)
            {
                query = query.Where(d => ids.Contains(d.Id));
            }

            if (clientId != null)
            {
                query = query.Where(d => d.ClientId == clientId);
            }

            // A null or empty keyword adds no filter. Otherwise the filter keeps accounts whose
            // UserName contains the keyword as a substring.
            if (!string.IsNullOrEmpty(keyword))
            {
                query = query.Where(d => d.UserName.Contains(keyword));
            }

            return query;
        }
    }
}
