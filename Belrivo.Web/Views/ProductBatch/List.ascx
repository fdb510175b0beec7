<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ProductBatchDataList>" %>
<table>
    <tr><th></th><th><a href="#" onclick="<%= this.GetSortScript("list", "code") %>return false;">Batch code</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "product_title") %>return false;">Product</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "date") %>return false;">Date</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "used_by_date") %>return false;">Used by</a></th>
        <th>Initial stock</th><th><a href="#" onclick="<%= this.GetSortScript("list", "stock") %>return false;">Stock</a></th><th></th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%: item.Number %></td><td><%: item.Product.Title %></td>
        <td><%= item.Date.ToString("dd/MM/yyyy") %></td><td><%= item.UsedByDate.HasValue ? item.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td>
        <td><%= item.InitialStock %></td><td><%= item.Stock %></td>
        <td><%= Html.ActionLink("Edit", "Edit", new { id = item.ID }) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %> <%: Model.PageToString() %>
