<%@ Page Title="Load-in table" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransfer>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-in <%: Model.Code %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Load-in <%: Model.Code %>: stock</h1>
    <p><%: Model.Client == null ? "" : Model.Client.Name %>, <%= Model.Date.ToString("dd/MM/yyyy HH:mm") %>, <%: Model.FromLocation %> (<%: Model.FromRMP %>) | <%= Html.ActionLink("Details", "Details", new { id = Model.ID }) %></p>
    <table>
        <tr><th>Product</th><th>Batch code</th><th>Quantity</th><th>Unit</th><th>Loaded in</th><th>Loaded out</th><th>Remaining stock</th></tr>
        <% foreach (var item in Model.ClientTransferItems) { %>
        <tr>
            <td><%: item.ProductBatch.Product.Title %></td>
            <td><%: item.ProductBatch.Number %></td>
            <td><%= item.Quantity %></td>
            <td><%= item.Unit %></td>
            <td><%= item.TotalLoadInQuantity %></td>
            <td><%= item.TotalLoadOutQuantity %></td>
            <td><%= item.RemainingStock %></td>
        </tr>
        <% } %>
    </table>
</asp:Content>
