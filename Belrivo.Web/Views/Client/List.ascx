<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientDataList>" %>
<table>
    <tr><th></th><th><a href="#" onclick="<%= this.GetSortScript("list", "name") %>return false;">Name</a></th><th>Email</th><th>Mobile phone</th><th>Phone</th><th>Phone 1</th><th></th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%= Html.ActionLink(item.Name, "Details", new { id = item.ID }) %></td>
        <td><%: item.Email %></td><td><%: item.MobilePhone %></td><td><%: item.Phone %></td><td><%: item.Phone1 %></td>
        <td><%= Html.ActionLink("Edit", "Edit", new { id = item.ID }) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %> <%: Model.PageToString() %>
