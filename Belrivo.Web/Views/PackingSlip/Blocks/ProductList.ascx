<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<FieldBlockArgs<PackingSlip>>" %>
<% var items = Model.Element.ClientTransfers.OrderBy(d => d.Code).SelectMany(d => d.ClientTransferItems).ToList(); %>
<table border="1" cellpadding="2" width="100%">
    <tr><th>Load-out</th><th>Client</th><th>Product</th><th>Batch code</th><th>Used by</th><th>Quantity</th><th>Unit</th><th>Total</th><th>Reference</th></tr>
    <% foreach (var item in items) { %>
    <tr>
        <td><%: item.ClientTransfer.Code %></td>
        <td><%: item.ClientTransfer.Client.Name %></td>
        <td><%: item.ProductBatch.Product.Title %></td>
        <td><%: item.ProductBatch.Number %></td>
        <td><%= item.ProductBatch.UsedByDate.HasValue ? item.ProductBatch.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td>
        <td><%= item.Quantity %></td>
        <td><%= item.Unit %></td>
        <td><%= item.Quantity * item.Unit %></td>
        <td><%: item.Reference %></td>
    </tr>
    <% } %>
    <tr><td colspan="7">Total</td><td><%= items.Sum(d => d.Quantity * d.Unit) %></td><td></td></tr>
</table>
