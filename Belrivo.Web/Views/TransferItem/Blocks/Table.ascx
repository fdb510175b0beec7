<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientTransferItemDataList>" %>
<table border="1" cellpadding="4" cellspacing="0" class="stock-lines">
    <caption><%: Model.Client == null ? "" : Model.Client.Name + ": " %><%: Model.Product == null ? "Stock lines" : Model.Product.Title %></caption>
    <tr><th>Date</th><th>Reference</th><th>Client</th><th>Product</th><th>Batch</th><th>In</th><th>Out</th><th>Remaining</th><th>Balance</th><th>Global balance</th></tr>
    <% foreach (var item in Model.Items) { var t = item.ClientTransfer; var amount = item.Quantity * item.Unit; %>
    <tr><td><%= t.Date.ToString("dd/MM/yyyy") %></td><td><%: t.Code %><%= t.IsDraft ? " (draft)" : "" %></td><td><%: t.Client.Name %></td>
        <td><%: item.ProductBatch.Product.Title %></td><td><%: item.ProductBatch.Number %></td>
        <td><%= t.IsLoadOut ? "" : amount.ToString() %></td><td><%= t.IsLoadOut ? amount.ToString() : "" %></td><td><%= t.IsLoadOut ? "" : item.RemainingStock.ToString() %></td>
        <td><%= t.IsDraft ? "" : item.Balance.ToString() %></td><td><%= t.IsDraft ? "" : item.GlobalBalance.ToString() %></td></tr>
    <% } %>
</table>
<p><%= Model.Total %> line(s)</p>
