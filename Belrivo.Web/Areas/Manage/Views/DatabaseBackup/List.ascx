<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Belrivo.Web.Areas.Manage.Models.DatabaseBackupDataList>" %>
<table>
    <tr>
        <th></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "datetime") %>return false;">Date time</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "operator") %>return false;">Operator</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "note") %>return false;">Note</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "size") %>return false;">File size</a></th>
        <th></th>
    </tr>
    <% foreach (var item in Model.Items) { var id = item.DateTime.ToString("yyyy-MM-dd HH-mm-ss"); %>
    <tr>
        <td><input type="checkbox" name="id" value="<%: id %>" /></td>
        <td><%: item.DateTime.ToString("yyyy-MM-dd HH:mm:ss") %></td>
        <td><%: item.Operator %></td>
        <td><%: item.Note %></td>
        <td><%: item.Size %></td>
        <td><button onclick="return confirm('Restore the database to <%: id %>?') && obtanix.post('<%= Url.Action("Restore") %>', { id: '<%: id %>' });">Restore</button></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %>
<%: Model.PageToString() %>
