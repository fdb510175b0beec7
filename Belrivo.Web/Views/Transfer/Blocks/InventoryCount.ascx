<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientTransferDataList>" %>
<% var to = Model.ToDate ?? DateTime.Today.AddDays(1).AddSeconds(-1);
   var stock = Model.Client.ClientTransfers.Where(d => !d.IsDraft && d.Date <= to).SelectMany(d => d.ClientTransferItems)
       .GroupBy(d => d.ProductBatch.Product).Select(g => g.First().SiblingItems.Last(d => d.ClientTransfer.Date <= to))
       .OrderBy(d => d.ProductBatch.Product.Title).ToList(); %>
<h2>Inventory count of <%: Model.Client.Name %></h2>
<p>From <%= Model.FromDate.HasValue ? Model.FromDate.Value.ToString("dd/MM/yyyy") : "" %> to <%= to.ToString("dd/MM/yyyy") %></p>
<table border="1" cellpadding="4" cellspacing="0">
    <tr><th>Date</th><th>Reference</th><th>Kind</th><th>Product</th><th>Batch</th><th>In</th><th>Out</th><th>Balance</th></tr>
    <% foreach (var t in Model.Items) { foreach (var line in t.ClientTransferItems) { var amount = line.Quantity * line.Unit; %>
    <tr><td><%= t.Date.ToString("dd/MM/yyyy") %></td><td><%: t.Code %></td><td><%= t.IsLoadOut ? "Load-out" : "Load-in" %><%= t.IsDraft ? " (draft)" : "" %></td>
        <td><%: line.ProductBatch.Product.Title %></td><td><%: line.ProductBatch.Number %></td>
        <td><%= t.IsLoadOut ? "" : amount.ToString() %></td><td><%= t.IsLoadOut ? amount.ToString() : "" %></td>
        <td><%= t.IsDraft ? "" : line.Balance.ToString() %></td></tr>
    <% } } %>
</table>
<p><%= Model.Total %> transfer(s)</p>
<h3>Stock on <%= to.ToString("dd/MM/yyyy") %></h3>
<table border="1" cellpadding="4" cellspacing="0">
    <tr><th>Product</th><th>Stock</th></tr>
    <% foreach (var line in stock) { %><tr><td><%: line.ProductBatch.Product.Title %></td><td><%= line.Balance %></td></tr><% } %>
</table>
