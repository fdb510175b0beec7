<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ShippingParcelDataList>" %>
<table>
    <tr>
        <th></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "barcode") %>return false;">Barcode</a></th>
        <th>Comment</th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "created") %>return false;">Created</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "shipped") %>return false;">Shipped</a></th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "deleted") %>return false;">Deleted</a></th>
        <th>Operator</th>
        <th></th>
    </tr>
    <% foreach (var item in Model.Items) { var op = item.OperatorId.HasValue ? Obtanix.User.MemberUser.GetUser(item.OperatorId.Value) : null; %>
    <tr style="<%: string.IsNullOrEmpty(item.BgColor) ? "" : "background-color:" + item.BgColor + ";" %><%: string.IsNullOrEmpty(item.FontColor) ? "" : "color:" + item.FontColor + ";" %>">
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%= Html.ActionLink(item.Barcode, "Edit", new { id = item.ID }) %></td>
        <td><%: item.Comment %></td>
        <td><%: item.Created.ToString("yyyy-MM-dd HH:mm") %></td>
        <td><%: string.Format("{0:yyyy-MM-dd HH:mm}", item.Shipped) %></td>
        <td><%= item.IsDeleted ? "deleted " + string.Format("{0:yyyy-MM-dd HH:mm}", item.Deleted) : "" %></td>
        <td><%: op == null ? "" : op.UserName %></td>
        <td><%= Html.ActionLink("Details", "Details", new { id = item.ID, view = "Default" }) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %>
<p><%: Model.PageToString() %></p>
