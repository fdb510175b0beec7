<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Belrivo.Web.Areas.Manage.Models.ClientAccountDataList>" %>
<table>
    <tr><th></th><th><a href="#" onclick="<%= this.GetSortScript("list", "name") %>return false;">User name</a></th><th>Client</th><th>Roles</th></tr>
    <% foreach (var item in Model.Items) { var client = Belrivo.ClientSystem.Models.ClientAccountExtensions.GetClient(item); %>
    <tr>
        <td><input type="checkbox" name="id" value="<%: item.Id %>" /></td>
        <td><%= Html.ActionLink(item.UserName, "Edit", new { id = item.Id }) %></td>
        <td><%: client != null ? client.Name : item.ClientId.ToString() %></td>
        <td><%: string.Join(", ", item.Roles.Select(d => d.Role.Name)) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %>
<%: Model.PageToString() %>
