/*
 * Holds filter and sort state for a list of client accounts, adding an optional client filter to
 * the base data list. When initArgs is set, the constructor reads clientId from the request.
 * FilterData narrows the list by keyword and client, and OrderingData sorts it by user name.
 */
using Belrivo.ClientSystem;
using Belrivo.ClientSystem.Models;
using Belrivo.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Routing;
using System.Web.UI;
using System.ComponentModel.DataAnnotations;

namespace Belrivo.Web.Areas.Manage.Models
{
    public class ClientAccountDataList : BelrivoDataList<ClientAccount>
    {
        [Display(Name = "Client")]
        [UIHint("ClientSelectList")]
        public Guid? ClientId
        {
            // The value is kept in RouteValues rather than a field, so the filter travels with the
            // list's route values; a value that is not a Guid reads back as null.
            get { return RouteValues.clientId as Guid?; }
            set { RouteValues.clientId = value; }
        }

        public ClientAccountDataList(RouteData routeData = null, HttpRequestBase request = null, bool initArgs = true, bool findInRequestParams = true)
            : base(routeData, request, initArgs, findInRequestParams)
        {
            if (initArgs)
            {
                ClientId = GetReqGuid("clientId");
            }
        }

        public override IQueryable<ClientAccount> FilterData(IEnumerable<ClientAccount> data)
        {
            return data.Find(Keyword, clientId: ClientId);
        }

        public override IQueryable<ClientAccount> OrderingData(IEnumerable<ClientAccount> data)
        {
            var query = data.AsQueryable();
            switch (OrderBy)
            {
                case "name_asc":
                // Any unrecognised or null OrderBy falls through here and sorts by user name
                // ascending.
                default:
                    query = query.OrderBy(d => d.UserName);
                    break;
                case "name_desc":
                    query = query.OrderByDescending(d => d.UserName);
                    break;
            }

            return query;
        }
    }
}
