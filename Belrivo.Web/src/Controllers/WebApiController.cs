/*
 * Returns short JSON lookup lists of members, clients, products, suppliers, batches, load-in
 * transfers and packing slips to authenticated users. Each action limits the requested length,
 * then queries a repository or the membership store. It projects the matches to Key/Title objects
 * and wraps them in a JsonResponse whose success flag is true only when no error message was
 * appended. Exceptions are caught and turned into messages, so the caller still gets a JSON reply,
 * and GET requests are allowed.
 */
using Belrivo.ClientSystem;
using Belrivo.DAL;
using Obtanix.User;
using Obtanix.Web.Mvc;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace Belrivo.Web.Controllers
{
    [Authorize]
    public class WebApiController : BelrivoControllerBase
    {
        public ActionResult MemberUserList(string keyword, int length=10)
        {
            // A length outside 0–50 is reset to 10 rather than clamped, so 80 becomes 10; 0 is
            // allowed and yields an empty list.
            if (length < 0 || length > 50)
                length = 10;
            var response = new JsonResponse();
            try
            {
                // Non-word characters are stripped from the keyword before it is wrapped in %, so
                // "o'neil" becomes %oneil% and a null keyword becomes %%. Every match is loaded
                // and sorted by full name in memory before Take trims it.
                response.data = Membership.FindUsersByName(string.Format("%{0}%", new System.Text.RegularExpressions.Regex(@"\W", System.Text.RegularExpressions.RegexOptions.Compiled).Replace(keyword ?? "", ""))).Cast<MembershipUser>()
                    .Select(d => new MemberUser(d))
                    .OrderBy(d => d.GetFullName("{FIRST} {LAST}"))
                    .Take(length)
                    .Select(d => new { Key = d.ProviderUserKey, Title = d.GetFullName("{FIRST} {LAST}") + " (" + d.UserName + ")" })
                    .ToList();
            }
            catch (Exception ex)
            {
                // The error is appended with a <br/> separator, and a non-empty message then marks
                // the response as failed.
                response.AppendMessage(ex, "<br/>");
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ClientList(string keyword, int length = 10)
        {
            if (length < 0 || length > 50)
                length = 10;
            var response = new JsonResponse();
            try
            {
                // This takes the first length matches in the order Find returns them; the title
                // combines the name, email and mobile phone.
                response.data = ClientRepository.Find(keyword).Take(length).Select(d => new { Key = d.ID, Title = string.Format("{0} (E:{1},M:{2})", d.Name, d.Email, d.MobilePhone) }).ToList();
            }
            catch (Exception ex)
            {
                response.AppendMessage(ex, "<br/>");
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ProductList(Guid? clientid, bool? hasRemaining, string keyword, int length = 10)
        {
            if (length < 0 || length > 50)
                length = 10;
            var response = new JsonResponse();
            try
            {
                response.data = ProductRepository.Find(keyword, clientid, hasRemaining).Take(length).Select(d => new { Key = d.ID, Title = d.Title }).ToList();
            }
            catch (Exception ex)
            {
                response.AppendMessage(ex, "<br/>");
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult SupplierList(string keyword, string searchName, string searchSMP, int length = 10)
        {
            if (length < 0 || length > 50)
                length = 10;
            var response = new JsonResponse();
            try
            {
                // Name and Rmp are returned as separate fields alongside Key and Title.
                response.data = SupplierRepository.Find(keyword, searchName, searchSMP).Take(length).Select(d => new { Key = d.ID, Title = string.Format("{0} ({1})", d.Name, d.RMPNumber), Name = d.Name, Rmp = d.RMPNumber }).ToList();
            }
            catch (Exception ex)
            {
                response.AppendMessage(ex, "<br/>");
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult BatchList(Guid? productId, string keyword, int length = 10)
        {
            if (length < 0 || length > 50)
                length = 10;
            var response = new JsonResponse();
            try
            {
                // Batches are grouped by Number and one is kept per number, so a repeated batch
                // number appears once. ToArray runs the query first, so the date formatting and
                // the Product.Title lookup happen in memory. UsedByDate comes out as null when
                // unset, otherwise as a two-digit dd/MM/yyyy string.
                response.data = ProductBatchRepository.Find(keyword, productId: productId).GroupBy(d => d.Number).Select(d => d.First()).OrderBy(d => d.Number).Take(length).ToArray().Select(d => new { Key = d.ID, Title = d.Number, Number = d.Number, ProductId = d.ProductId, ProductTitle = d.Product.Title, UsedByDate = d.UsedByDate?.ToString("dd/MM/yyyy") }).ToList();
            }
            catch (Exception ex)
            {
                response.AppendMessage(ex, "<br/>");
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult LoadInList(Guid? clientid, bool? hasRemaining, string keyword, int length = 10)
        {
            if (length < 0 || length > 50)
                length = 10;
            var response = new JsonResponse();
            try
            {
                // Only transfers that are neither local nor load-out are listed, newest first,
                // each titled with its code and date.
                response.data = ClientTransferRepository.Find(keyword, isLocal: false, isLoadOut: false, clientId: clientid, hasRemaining: hasRemaining).OrderByDescending(d => d.Date).Take(length).ToArray().Select(d => new { Key = d.ID, Title = string.Format("{0} ({1})", d.Code, d.Date.ToString("dd/MM/yyyy")) }).ToList();
            }
            catch (Exception ex)
            {
                response.AppendMessage(ex, "<br/>");
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult PackingSlipList(string keyword, int length = 10)
        {
            if (length < 0 || length > 50)
                length = 10;
            var response = new JsonResponse();
            try
            {
                // Reference is sent both as Title and as a field of its own.
                response.data = PackingSlipRepository.Find(keyword).Take(length).Select(d => new { Key = d.ID, Title = d.Reference, Reference = d.Reference }).ToList();
            }
            catch (Exception ex)
            {
                response.AppendMessage(ex, "<br/>");
            }
            response.success = string.IsNullOrEmpty(response.message);
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
