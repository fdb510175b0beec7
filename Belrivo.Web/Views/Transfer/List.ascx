<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientTransferDataList>" %>
<table>
    <tr><th></th><th><a href="#" onclick="<%= this.GetSortScript("list", "ref") %>return false;">Reference</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "date") %>return false;">Date</a></th>
        <th>Client</th><th>Kind</th><th>Lines</th><th>Status</th></tr>
    <% foreach (var item in Model.Items) { var controller = item.IsLocal ? "LocalTransfer" : item.IsLoadOut ? "LoadOut" : "LoadIn"; %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%= Html.ActionLink(item.Code, "Details", controller, new { id = item.IsLocal && !item.IsLoadOut ? item.TransferFromId : item.ID }, null) %></td>
        <td><%= item.Date.ToString("dd/MM/yyyy HH:mm") %></td>
        <td><%: item.Client == null ? "" : item.Client.Name %></td>
        <td><%= item.IsLocal ? "Local transfer" : item.IsLoadOut ? "Load-out" : "Load-in" %></td>
        <td><%= item.ClientTransferItems.Count %></td>
        <td><%= item.IsDraft ? "Draft" : "Completed" %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %> <%: Model.PageToString() %>
