<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ProductDataList>" %>
<table>
    <tr><th></th><th><a href="#" onclick="<%= this.GetSortScript("list", "title") %>return false;">Title</a></th><th>Default unit</th><th>Available units</th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "batche_count") %>return false;">Batches</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "stock") %>return false;">Stock</a></th><th></th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%= Html.ActionLink(item.Title, "Edit", new { id = item.ID }) %></td>
        <td><%= item.DefaultUnit %></td><td><%: item.AvailableUnit %></td>
        <td><%= Html.ActionLink(item.ProductBatchs.Count.ToString(), "Index", "ProductBatch", new { productId = item.ID }, null) %></td>
        <td><%= item.Stock %></td>
        <td><%= Html.ActionLink("Edit", "Edit", new { id = item.ID }) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %> <%: Model.PageToString() %>
