<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientProductDataList>" %>
<% Model.SetRouteValue("template", "Stock"); %>
<table class="stock">
    <tr><th><a href="#" onclick="<%= this.GetSortScript("stock", "title", "ListBlock", "ClientProduct") %>return false;">Product</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("stock", "c_stock", "ListBlock", "ClientProduct") %>return false;">Stock</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("stock", "c_date", "ListBlock", "ClientProduct") %>return false;">Last load-in</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("stock", "batches", "ListBlock", "ClientProduct") %>return false;">Batches</a></th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr><td><%: item.Product.Title %></td><td><%= item.ClosingStock %></td>
        <td><%= item.ClosingDate.HasValue ? item.ClosingDate.Value.ToString("dd/MM/yyyy") : "" %></td><td><%= item.Batches %></td></tr>
    <% } %>
</table>
<%: Model.PageToString() %>
