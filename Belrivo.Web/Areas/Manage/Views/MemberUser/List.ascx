<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Belrivo.Web.Areas.Manage.Models.MemberUserDataList>" %>
<table>
    <tr><th></th><th>User name</th><th>Name</th><th>Email</th><th>Status</th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ProviderUserKey %>" /></td>
        <td><%= Html.ActionLink(item.UserName, "Edit", new { id = item.ProviderUserKey }) %></td>
        <td><%: item.FirstName %> <%: item.LastName %></td>
        <td><%: item.Email %></td>
        <td><%= item.IsApproved && !item.IsLockedOut ? "Active" : "Locked out" %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %>
<%: Model.PageToString() %>
