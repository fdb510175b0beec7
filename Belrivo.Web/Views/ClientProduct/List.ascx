<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientProductDataList>" %>
<% var items = Model.Items.ToList(); var clientIds = items.Select(d => d.ClientId).Distinct().ToList();
   var clients = ((Belrivo.Web.Controllers.BelrivoControllerBase)ViewContext.Controller).ClientRepository.Find(d => clientIds.Contains(d.ID)).ToDictionary(d => d.ID, d => d.Name); %>
<table>
    <tr><th></th><th>Client</th><th><a href="#" onclick="<%= this.GetSortScript("list", "title") %>return false;">Product</a></th>
        <th>Opening stock</th><th>Opening date</th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "c_stock") %>return false;">Closing stock</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "c_date") %>return false;">Closing date</a></th><th></th></tr>
    <% foreach (var item in items) { %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%: clients.ContainsKey(item.ClientId) ? clients[item.ClientId] : "" %></td><td><%: item.Product.Title %></td>
        <td><%= item.OpeningStock %></td><td><%= item.OpeningDate.ToString("dd/MM/yyyy") %></td>
        <td><%= item.ClosingStock %></td><td><%= item.ClosingDate.HasValue ? item.ClosingDate.Value.ToString("dd/MM/yyyy") : "" %></td>
        <td><%= Html.ActionLink("Edit", "Edit", new { id = item.ID }) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %> <%: Model.PageToString() %>
