<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<LoadOutProductList>" %>
<% var plain = ViewData["plain"] != null; %>
<input type="hidden" id="CurrentLoadOutProducts" name="CurrentLoadOutProducts" value="<%: ViewContext.RouteData.Values["CurrentLoadOutProducts"] %>" />
<table id="productLines">
    <tr><th>Product</th><th>Load-in</th><th>Batch code</th><th>Used by</th><th>Quantity</th><th>Unit</th><th>Total</th><th>Left in load-in</th><th>Reference</th><th></th></tr>
    <% foreach (var p in Model.Products) { var i = p.RelatedTransferItem; %>
    <tr>
        <td><%: i == null ? "" : i.ProductBatch.Product.Title %></td>
        <td><%: i == null ? "" : i.ClientTransfer.Code %></td>
        <td><%: p.BatchNumber %></td>
        <td><%= p.UsedByDate.HasValue ? p.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td>
        <td><%= p.Quantity %></td>
        <td><%= p.Unit %></td>
        <td><%= p.Quantity * p.Unit %></td>
        <td><%= p.RemainingNow %></td>
        <td><%: p.Reference %></td>
        <td><% if (!plain) { %><a href="#" onclick="return editLine('<%= p.ID %>');">Edit</a> <a href="#" onclick="return productList('delItemId=<%= p.ID %>');">Remove</a><% } %></td>
    </tr>
    <% } %>
</table>
