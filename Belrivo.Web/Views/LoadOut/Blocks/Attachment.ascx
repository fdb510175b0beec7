<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<FieldBlockArgs<ClientTransfer>>" %>
<% var t = Model.Element; %>
<table border="1" cellpadding="2" width="100%">
    <tr><th>Product</th><th>Load-in</th><th>Batch code</th><th>Used by</th><th>Quantity</th><th>Unit</th><th>Total</th><th>Reference</th></tr>
    <% foreach (var item in t.ClientTransferItems) { %>
    <tr>
        <td><%: item.ProductBatch.Product.Title %></td>
        <td><%: item.MainTransferItem == null ? "" : item.MainTransferItem.ClientTransfer.Code %></td>
        <td><%: item.ProductBatch.Number %></td>
        <td><%= item.ProductBatch.UsedByDate.HasValue ? item.ProductBatch.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td>
        <td><%= item.Quantity %></td>
        <td><%= item.Unit %></td>
        <td><%= item.Quantity * item.Unit %></td>
        <td><%: item.Reference %></td>
    </tr>
    <% } %>
    <tr><td colspan="6">Total</td><td><%= t.ClientTransferItems.Sum(d => d.Quantity * d.Unit) %></td><td></td></tr>
</table>
