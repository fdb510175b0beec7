/*
 * Lists client transfer items filtered by client, product, batch and state flags, and renders
 * single items or item lists as named template blocks. Index first resolves the product, taking it
 * from the batch when a batch is given, and only uses its template path once a product is known.
 */
using System.Linq;
using System.Web.Mvc;
using Belrivo.DAL;
using Belrivo.Web.Models;
using Obtanix.Web.Mvc;

namespace Belrivo.Web.Controllers
{
    public class TransferItemController : BelrivoControllerBase
    {
        static readonly string[] _listKeys = ObtanixControllerBase.listKeys.ToArray();

        const string _preKey = "TransferItem_";
        
        public ActionResult Index(string template = null)
        {
            Response.Expires = 0;
            CacheArgs(_preKey, _listKeys);

            // Unlike ListBlock, this list is built without RouteData.
            var data = new ClientTransferItemDataList();
            data.Client = ClientRepository.Get(data.ClientId);
            data.ProductBatch = ProductBatchRepository.Get(data.BatchId);
            // A batch decides the product and overwrites any ProductId that was passed, so the
            // product filter always matches the batch.
            if(data.ProductBatch != null)
            {
                data.Product = data.ProductBatch.Product;
                data.ProductId = data.Product.ID;
            }
            else
            {
                data.Product = ProductRepository.Get(data.ProductId);
            }

            // The query is built before OrderBy is set. The ordering is only assigned to data
            // afterwards and takes effect through FillData.
            var qm = ClientTransferItemRepository.Find(
                data.Keyword, data.ClientId, data.ProductId, null,
                data.BatchId, data.IsLoadOut, data.IsDraft,
                data.IsMainItem, data.HasRemaining
            );
            // Date-ascending order is applied only when a product is known. A template is honoured
            // only in that case too, and without a product the normal view is returned.
            if (data.Product != null)
            {
                data.OrderBy = "t_date_asc";
                if(!string.IsNullOrEmpty(template))
                {
                    // Passes false as FillData's second argument, unlike the view path below.
                    data.FillData(qm, false);
                    RenderBlock(data, template);
                    return null;
                }
            }
            data.FillData(qm);
            return View(IsRequestPartial ? "List" : "Index", data);
        }

        public ActionResult RedirectToIndex()
        {
            return RedirectToAction("Index", GetCacheArgs(_preKey, _listKeys));
        }

        public void Block(TransferItemBlockArgs args)
        {
            // Loads the item by args.Id. An unknown id leaves Element null for the template.
            args.Element = ClientTransferItemRepository.Get(args.Id);
            RenderBlock(args, args.Template);
        }

        public void ListBlock(ListBlockArgs args)
        {
            // Built from RouteData, and filters by TransferId instead of the batch that Index
            // uses.
            var data = new ClientTransferItemDataList(RouteData);
            data.FillData(
                ClientTransferItemRepository.Find(
                    data.Keyword, data.ClientId, data.ProductId, data.TransferId,
                    null, data.IsLoadOut, data.IsDraft,
                    data.IsMainItem, data.HasRemaining
                )
            );
            RenderBlock(data, args.Template);
        }
    }
}
