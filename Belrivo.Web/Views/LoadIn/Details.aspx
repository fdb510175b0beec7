<%@ Page Title="Load-in" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransfer>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-in <%: Model.Code %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Load-in <%: Model.Code %> (<%= Model.IsDraft ? "draft" : "completed" %>)</h1>
    <p>
        <%= Html.ActionLink("Edit", "Edit", new { id = Model.ID }) %>
        | <% if (Model.IsDraft) { %><%= Html.ActionLink("Complete", "Details", new { id = Model.ID, isDraft = false }) %><% } else { %><%= Html.ActionLink("Reopen", "Details", new { id = Model.ID, isDraft = true }) %><% } %>
        | <%= Html.ActionLink("Table", "Table", new { id = Model.ID }) %>
        | <%= Html.ActionLink("Attachment", "Attachment", new { id = Model.ID }) %>
        | <%= Html.ActionLink("Check sheet (PDF)", "Details", new { id = Model.ID, template = "checksheet" }) %>
        | <%= Html.ActionLink("Back to the list", "RedirectToIndex") %>
    </p>
    <table>
        <tr><th>Client</th><td><%: Model.Client == null ? "" : Model.Client.Name %></td></tr>
        <tr><th>Receive date &amp; time</th><td><%= Model.Date.ToString("dd/MM/yyyy HH:mm") %></td></tr>
        <tr><th>Premises of origin</th><td><%: Model.FromLocation %></td></tr>
        <tr><th>RMP</th><td><%: Model.FromRMP %></td></tr>
        <tr><th>Transport company</th><td><%: Model.TransportCompany %></td></tr>
        <tr><th>Vehicle registration</th><td><%: Model.VehicleRegistration %></td></tr>
        <tr><th>Condition of vehicle</th><td><%: Model.ConditionOfVehicle %></td></tr>
        <tr><th>Non-conforming product</th><td><%= Model.NonConformingProduct ? "Yes" : "No" %></td></tr>
        <tr><th>ED Identification</th><td><%: Model.EdIdentification %></td></tr>
        <tr><th>Export To (Country)</th><td><%: Model.ExportTo %></td></tr>
        <tr><th>Operator</th><td><%: Model.Operator %></td></tr>
        <tr><th>Notes</th><td><%: Model.Notes %></td></tr>
    </table>
    <h2>Products</h2>
    <table>
        <tr><th>Product</th><th>Batch code</th><th>Used by date</th><th>Quantity</th><th>Unit</th><th>Reference</th><th>Remaining stock</th></tr>
        <% foreach (var item in Model.ClientTransferItems) { %>
        <tr id="<%= item.ID %>">
            <td><%: item.ProductBatch.Product.Title %></td>
            <td><%: item.ProductBatch.Number %></td>
            <td><%= item.ProductBatch.UsedByDate.HasValue ? item.ProductBatch.UsedByDate.Value.ToString("dd/MM/yyyy") : "" %></td>
            <td><%= item.Quantity %></td>
            <td><%= item.Unit %></td>
            <td><%: item.Reference %></td>
            <td><%= item.RemainingStock %></td>
        </tr>
        <% } %>
    </table>
    <h2>Log</h2>
    <div id="logs"><%= Model.Logs %></div>
</asp:Content>
