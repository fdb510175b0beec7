<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<PackingSlipDataList>" %>
<table>
    <tr><th></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "ref") %>return false;">Reference</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "date") %>return false;">Date</a></th>
        <th>From</th><th>To</th><th>To RMP</th><th>Awb number</th><th>Load-outs</th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "c_date") %>return false;">Completed</a></th></tr>
    <% foreach (var item in Model.Items) { %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%= Html.ActionLink(item.Reference, "Details", "PackingSlip", new { id = item.ID }, null) %></td>
        <td><%= item.Date.ToString("dd/MM/yyyy HH:mm") %></td>
        <td><%: item.FromLocation %> (<%: item.FromRMP %>)</td>
        <td><%: item.ToLocation %></td>
        <td><%: item.ToRMP %></td>
        <td><%: item.AwbNumber %></td>
        <td><%= item.ClientTransfers.Count %></td>
        <td><%= item.Completed.HasValue ? item.Completed.Value.ToString("dd/MM/yyyy HH:mm") : "Draft" %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %>
<%: Model.PageToString() %>
