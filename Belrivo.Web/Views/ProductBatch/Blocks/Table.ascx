<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ProductBatchDataList>" %>
<table class="batches">
    <caption><%: Model.Client != null ? Model.Client.Name + ": " : "" %><%: Model.Product != null ? Model.Product.Title : "Batches" %></caption>
    <tr><th>Batch code</th><th>Product</th><th>Date</th><th>Used by</th><th>Stock</th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr><td><%: item.Number %></td><td><%: item.Product.Title %></td><td><%= item.Date.ToString("dd/MM/yyyy") %></td>
        <td><%= item.UsedByDate.HasValue ? item.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td><td><%= item.Stock %></td></tr>
    <% } %>
</table>
