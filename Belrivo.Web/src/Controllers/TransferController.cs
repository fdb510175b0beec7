/*
 * Lists client transfers filtered by client, draft state, keyword and a date range widened to
 * whole days. With a template and a known client, it renders that template as a block instead of a
 * view. Inventory-count templates get date ordering, a default range of one month and no paging.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Belrivo.DAL;
using Belrivo.Web.Models;
using Obtanix.Web.Mvc;

namespace Belrivo.Web.Controllers
{
    public class TransferController : BelrivoControllerBase
    {
        /// <summary>
        /// Only the base controller's list keys are cached, and RedirectToIndex restores the same
        /// set.
        /// </summary>
        static readonly string[] _listKeys = ObtanixControllerBase.listKeys.ToArray();

        const string _preKey = "Transfer_";

        public ActionResult Index(string template = null)
        {
            Response.Expires = 0;
            CacheArgs(_preKey, _listKeys);
            
            var data = new ClientTransferDataList(RouteData);
            data.Client = ClientRepository.Get(data.ClientId);
            // ToDate moves to the last second of its day, so a value of 10:00 becomes 23:59:59
            // that day. FromDate moves back to midnight, which makes the range cover whole days.
            if (data.ToDate.HasValue) data.ToDate = data.ToDate.Value.Date.AddDays(1).AddSeconds(-1);
            if (data.FromDate.HasValue) data.FromDate = data.FromDate.Value.Date;
            // The template branch needs a resolved client. Without one, the template is ignored
            // and the normal view is returned.
            if (!string.IsNullOrEmpty(template) && data.Client != null)
            {
                var isInventoryCount = template.EndsWith("InventoryCount", StringComparison.OrdinalIgnoreCase);
                if (isInventoryCount)
                {
                    data.OrderBy = "date_asc";
                    // With no ToDate, the range ends tonight at 23:59:59. With no FromDate, it
                    // starts at midnight one month before ToDate's day.
                    if (!data.ToDate.HasValue)
                        data.ToDate = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                    if (!data.FromDate.HasValue)
                        data.FromDate = data.ToDate.Value.Date.AddMonths(-1);
                }
                // Paging is off only for inventory-count templates, so those receive every
                // transfer in the range.
                data.FillData(
                    ClientTransferRepository.Find(
                        data.Keyword, null, data.IsDraft, null,
                        data.ClientId, null, null, null, null,
                        data.FromDate, data.ToDate, null, null, null,
                        null, null, null, null
                    ), ordered: null, paging: !isInventoryCount
                );
                RenderBlock(data, template);
                return null;
            }
            data.FillData(
                ClientTransferRepository.Find(
                    data.Keyword, null, data.IsDraft, null,
                    data.ClientId, null, null, null, null,
                    data.FromDate, data.ToDate, null, null, null,
                    null, null, null, null
                ), ordered: null
            );
            return View(IsRequestPartial ? "List" : "Index", data);
        }

        public ActionResult RedirectToIndex()
        {
            return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
        }
    }
}
