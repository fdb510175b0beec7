<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientTransferDataList>" %>
<table>
    <tr><th></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "ref") %>return false;">Reference</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "date") %>return false;">Dispatch date</a></th>
        <th>Client</th><th>Destination</th><th>To RMP</th><th>Packing slip</th><th>Status</th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%= Html.ActionLink(item.Code, "Details", "LoadOut", new { id = item.ID }, null) %></td>
        <td><%= item.Date.ToString("dd/MM/yyyy HH:mm") %></td>
        <td><%: item.Client == null ? "" : item.Client.Name %></td>
        <td><%: item.ToLocation %></td>
        <td><%: item.ToRMP %></td>
        <td><%= item.PackingSlip == null ? "-" : Html.ActionLink(item.PackingSlip.Reference, "Details", "PackingSlip", new { id = item.PackingSlipId }, null).ToHtmlString() %></td>
        <td><%= item.IsDraft ? "Draft" : "Completed" %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %>
<%: Model.PageToString() %>
