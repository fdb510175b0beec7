<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ShippingParcelDataList>" %>
<table class="parcels">
    <tr><th>Barcode</th><th>Comment</th><th>Created</th><th>Shipped</th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr><td><%: item.Barcode %></td><td><%: item.Comment %></td><td><%: item.Created.ToString("yyyy-MM-dd HH:mm") %></td><td><%: string.Format("{0:yyyy-MM-dd HH:mm}", item.Shipped) %></td></tr>
    <% } %>
</table>
<p><%: Model.Total %> parcels</p>
