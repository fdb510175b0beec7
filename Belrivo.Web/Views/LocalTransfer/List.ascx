<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientTransferDataList>" %>
<table>
    <tr><th></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "ref") %>return false;">Reference</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "date") %>return false;">Date</a></th>
        <th>From client</th><th>To client</th><th>Lines</th><th>Operator</th><th></th></tr>
    <% foreach (var item in Model.Items) { var to = item.TransferTos.FirstOrDefault(); %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%= Html.ActionLink(item.Code, "Details", "LocalTransfer", new { id = item.ID }, null) %></td>
        <td><%= item.Date.ToString("dd/MM/yyyy HH:mm") %></td>
        <td><%: item.Client == null ? "" : item.Client.Name %></td>
        <td><%: to == null || to.Client == null ? "" : to.Client.Name %></td>
        <td><%= item.ClientTransferItems.Count %></td>
        <td><%: item.Operator %></td>
        <td><%= Html.ActionLink("Edit", "Edit", "LocalTransfer", new { id = item.ID }, null) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %>
<%: Model.PageToString() %>
