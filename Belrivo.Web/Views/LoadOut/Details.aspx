<%@ Page Title="Load-out" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransfer>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-out <%: Model.Code %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Load-out <%: Model.Code %></h1>
    <p>
        <%= Html.ActionLink("Edit", "Edit", new { id = Model.ID }) %>
        | <%= Model.IsDraft ? Html.ActionLink("Complete", "Details", new { id = Model.ID, isDraft = false }) : Html.ActionLink("Reopen", "Details", new { id = Model.ID, isDraft = true }) %>
        | <%= Html.ActionLink("Check sheet (PDF)", "Details", new { id = Model.ID, template = "checksheet" }) %>
        | <%= Html.ActionLink("Attachment", "Details", new { id = Model.ID, template = "Attachment" }) %>
        | <%= Html.ActionLink("Back to the list", "RedirectToIndex") %>
    </p>
    <table>
        <tr><th>Status</th><td id="status"><%= Model.IsDraft ? "Draft" : "Completed" %></td></tr>
        <tr><th>Client</th><td><%: Model.Client == null ? "" : Model.Client.Name %></td></tr>
        <tr><th>Dispatch date &amp; time</th><td><%= Model.Date.ToString("dd/MM/yyyy HH:mm") %></td></tr>
        <tr><th>Load-ins</th><td><% if (Model.TransferFrom != null) { %><%= Html.ActionLink(Model.TransferFrom.Code, "Details", "LoadIn", new { id = Model.TransferFromId }, null) %> <% } %><% foreach (var rel in Model.ClientTransferRelations1) { %><%= Html.ActionLink(rel.ClientTransfer.Code, "Details", "LoadIn", new { id = rel.TransferId }, null) %> <% } %></td></tr>
        <tr><th>Destination</th><td><%: Model.ToLocation %></td></tr>
        <tr><th>RMP</th><td><%: Model.ToRMP %></td></tr>
        <tr><th>Transport company</th><td><%: Model.TransportCompany %></td></tr>
        <tr><th>Vehicle registration</th><td><%: Model.VehicleRegistration %></td></tr>
        <tr><th>Condition of vehicle</th><td><%: Model.ConditionOfVehicle %></td></tr>
        <tr><th>Non-conforming product</th><td><%= Model.NonConformingProduct ? "Yes" : "No" %></td></tr>
        <tr><th>Container number</th><td><%: Model.ContainerNumber %></td></tr>
        <tr><th>Seal number</th><td><%: Model.SealNumber %></td></tr>
        <tr><th>Can number</th><td><%: Model.CanNumber %></td></tr>
        <tr><th>Awb number</th><td><%: Model.AwbNumber %></td></tr>
        <tr><th>ED Identification</th><td><%: Model.EdIdentification %></td></tr>
        <tr><th>Export to</th><td><%: Model.ExportTo %></td></tr>
        <tr><th>Packing slip</th><td><%= Model.PackingSlip == null ? "-" : Html.ActionLink(Model.PackingSlip.Reference, "Details", "PackingSlip", new { id = Model.PackingSlipId }, null).ToHtmlString() %></td></tr>
        <tr><th>Operator</th><td><%: Model.Operator %></td></tr>
        <tr><th>Notes</th><td><%: Model.Notes %></td></tr>
    </table>
    <h2>Products</h2>
    <% Html.RenderPartial("Blocks/Attachment", new FieldBlockArgs<ClientTransfer> { Id = Model.ID, Element = Model }); %>
    <h2>Log</h2>
    <div id="logs"><%= Model.Logs %></div>
</asp:Content>
