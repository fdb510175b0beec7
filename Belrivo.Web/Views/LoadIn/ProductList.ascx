<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<List<LoadInProduct>>" %>
<input type="hidden" id="CurrentLoadInProducts" name="CurrentLoadInProducts" value="<%: ViewContext.RouteData.Values["CurrentLoadInProducts"] %>" />
<table id="products">
    <tr><th>Product</th><th>Batch code</th><th>Used by date</th><th>Quantity</th><th>Unit</th><th>Reference</th><th></th></tr>
    <% foreach (var item in Model) { %>
    <tr>
        <td><%: item.Product == null ? "" : item.Product.Title %></td>
        <td><%: item.BatchNumber %></td>
        <td><%= item.UsedByDate.HasValue ? item.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td>
        <td><%= item.Quantity %></td>
        <td><%= item.Unit %></td>
        <td><%: item.Reference %></td>
        <td><a href="#" onclick="return loadIn.edit('<%= item.ID %>');">Change</a> <a href="#" onclick="return loadIn.products({ delItemId: '<%= item.ID %>' });">Remove</a></td>
    </tr>
    <% } %>
</table>
