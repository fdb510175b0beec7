<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientTransferDataList>" %>
<table>
    <tr><th></th><th><a href="#" onclick="<%= this.GetSortScript("list", "ref") %>return false;">Reference</a></th><th><a href="#" onclick="<%= this.GetSortScript("list", "date") %>return false;">Date</a></th><th>Client</th><th>Premises of origin</th><th>RMP</th><th>Lines</th><th>Status</th><th></th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%= Html.ActionLink(item.Code, "Details", new { id = item.ID }) %></td>
        <td><%= item.Date.ToString("dd/MM/yyyy HH:mm") %></td>
        <td><%: item.Client == null ? "" : item.Client.Name %></td>
        <td><%: item.FromLocation %></td>
        <td><%: item.FromRMP %></td>
        <td><%= item.ClientTransferItems.Count %></td>
        <td><%= item.IsDraft ? "Draft" : "Completed" %></td>
        <td><%= Html.ActionLink("Edit", "Edit", new { id = item.ID }) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %>
<%: Model.PageToString() %>
