<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<SupplierDataList>" %>
<table>
    <tr><th></th><th>Name</th><th>RMP number</th><th></th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%: item.Name %></td><td><%: item.RMPNumber %></td>
        <td><%= Html.ActionLink("Edit", "Edit", new { id = item.ID }) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %> <%: Model.PageToString() %>
