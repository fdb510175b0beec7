<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<LocalTransferProduct>" %>
<% var ctl = (Belrivo.Web.Controllers.LocalTransferController)ViewContext.Controller;
   var plain = ViewData["plain"] != null;
   var loadInId = ViewData["loadInId"] as string ?? Request["loadInId"];
   var ids = Obtanix.Common.Utility.ToGuids(loadInId, ",", true).ToList();
   var lines = ctl.ClientTransferItemRepository.Find(isLoadOut: false, isDraft: false, hasRemaining: true);
   if (ids.Count > 0) lines = lines.Where(d => ids.Contains(d.TransferId));
   var items = lines.ToList();
   if (Model.RelatedTransferItem != null && !items.Contains(Model.RelatedTransferItem)) items.Add(Model.RelatedTransferItem);
   var options = items.Select(d => new SelectListItem { Value = d.ID.ToString(), Text = d.ClientTransfer.Code + " / " + d.ProductBatch.Product.Title + " / " + d.ProductBatch.Number + " (" + d.RemainingStock + " left; units " + d.ProductBatch.Product.AvailableUnit + ")" }); %>
<form action="<%= Url.Action("EditProduct", "LocalTransfer") %>" method="post"<% if (!plain) { %> data-ajax="true" data-target="#editProduct"<% } %>>
    <% if (plain) { Html.RenderPartial("ProductList", ctl.TransferProducts); } else { %>
    <input type="hidden" name="CurrentTransferProducts" value="<%: ViewContext.RouteData.Values["CurrentTransferProducts"] %>" />
    <% } %>
    <input type="hidden" name="loadInId" value="<%: loadInId %>" />
    <%= Html.HiddenFor(m => m.ID) %>
    <%= Html.LabelFor(m => m.RelatedTransferItemId) %> <%= Html.DropDownListFor(m => m.RelatedTransferItemId, options, "(choose a load-in line)") %> <%= Html.ValidationMessageFor(m => m.RelatedTransferItemId) %><br />
    <%= Html.LabelFor(m => m.Quantity) %> <%= Html.TextBoxFor(m => m.Quantity) %> <%= Html.ValidationMessageFor(m => m.Quantity) %><br />
    <%= Html.LabelFor(m => m.Unit) %> <%= Html.TextBoxFor(m => m.Unit) %> <%= Html.ValidationMessageFor(m => m.Unit) %><br />
    <%= Html.LabelFor(m => m.Reference) %> <%= Html.TextBoxFor(m => m.Reference) %> <%= Html.ValidationMessageFor(m => m.Reference) %><br />
    <input type="submit" value="Save line" />
</form>
