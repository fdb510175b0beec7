<%@ Page Title="Local transfer" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransfer>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Local transfer <%: Model.Code %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var to = Model.TransferTos.FirstOrDefault(); %>
    <h1>Local transfer <%: Model.Code %></h1>
    <p><%= Html.ActionLink("Edit", "Edit", new { id = Model.ID }) %> | <%= Html.ActionLink("Back to the list", "RedirectToIndex") %></p>
    <table>
        <tr><th>From client</th><td id="fromClient"><%: Model.Client == null ? "" : Model.Client.Name %></td></tr>
        <tr><th>To client</th><td id="toClient"><%: to == null || to.Client == null ? "" : to.Client.Name %></td></tr>
        <tr><th>Date &amp; time</th><td><%= Model.Date.ToString("dd/MM/yyyy HH:mm:ss") %></td></tr>
        <tr><th>Received</th><td id="received"><%= to == null ? "" : to.Date.ToString("dd/MM/yyyy HH:mm:ss") %></td></tr>
        <tr><th>Load-ins</th><td><% foreach (var rel in Model.ClientTransferRelations1) { %><%= Html.ActionLink(rel.ClientTransfer.Code, "Details", "LoadIn", new { id = rel.TransferId }, null) %> <% } %></td></tr>
        <tr><th>Operator</th><td><%: Model.Operator %></td></tr>
        <tr><th>Notes</th><td><%: Model.Notes %></td></tr>
    </table>
    <h2>Products</h2>
    <table id="lines">
        <tr><th>Product</th><th>From load-in</th><th>Batch code</th><th>Used by date</th><th>Quantity</th><th>Unit</th><th>Total</th><th>Reference</th><th>Left in load-in</th></tr>
        <% foreach (var item in Model.ClientTransferItems) { var main = item.MainTransferItem; %>
        <tr>
            <td><%: item.ProductBatch.Product.Title %></td>
            <td><%: main == null ? "" : main.ClientTransfer.Code %></td>
            <td><%: item.ProductBatch.Number %></td>
            <td><%= item.ProductBatch.UsedByDate.HasValue ? item.ProductBatch.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td>
            <td><%= item.Quantity %></td>
            <td><%= item.Unit %></td>
            <td><%= item.Quantity * item.Unit %></td>
            <td><%: item.Reference %></td>
            <td><%= main == null ? "" : main.RemainingStock.ToString() %></td>
        </tr>
        <% } %>
    </table>
    <h2>Log</h2>
    <div id="logs"><%= Model.Logs %></div>
</asp:Content>
