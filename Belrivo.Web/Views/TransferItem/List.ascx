<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ClientTransferItemDataList>" %>
<table>
    <tr><th></th><th><a href="#" onclick="<%= this.GetSortScript("list", "t_date") %>return false;">Transfer date</a></th><th>Reference</th><th>Client</th><th>Kind</th><th>Product</th>
        <th><a href="#" onclick="<%= this.GetSortScript("list", "date") %>return false;">Batch</a></th><th>Quantity</th><th>Unit</th><th>Remaining</th>
        <% if (Model.Product != null) { %><th>Balance</th><th>Global balance</th><% } %><th></th></tr>
    <% foreach (var item in Model.Items) { var t = item.ClientTransfer; %>
    <tr>
        <td><input type="checkbox" name="id" value="<%= item.ID %>" /></td>
        <td><%= t.Date.ToString("dd/MM/yyyy HH:mm") %></td>
        <td><%= Html.ActionLink(t.Code, "Details", t.IsLocal ? "LocalTransfer" : t.IsLoadOut ? "LoadOut" : "LoadIn", new { id = t.IsLocal && !t.IsLoadOut ? t.TransferFromId : t.ID }, null) %></td>
        <td><%: t.Client.Name %></td><td><%= t.IsLoadOut ? "Out" : "In" %><%= t.IsDraft ? " (draft)" : "" %></td>
        <td><%: item.ProductBatch.Product.Title %></td><td><%: item.ProductBatch.Number %></td>
        <td><%= item.Quantity %></td><td><%= item.Unit %></td><td><%= t.IsLoadOut ? "" : item.RemainingStock.ToString() %></td>
        <% if (Model.Product != null) { %><td><%= t.IsDraft ? "" : item.Balance.ToString() %></td><td><%= t.IsDraft ? "" : item.GlobalBalance.ToString() %></td><% } %>
        <td><%= Html.ActionLink("Line", "Block", new { id = item.ID, template = "Details" }) %></td>
    </tr>
    <% } %>
</table>
<%= Model.TextPageNavigation(Html, "Index", null) %> <%: Model.PageToString() %>
