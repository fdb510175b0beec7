<%@ Page Title="Packing slip" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PackingSlip>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Packing slip <%: Model.Reference %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Packing slip <%: Model.Reference %></h1>
    <p>
        <%= Html.ActionLink("Edit", "Edit", new { id = Model.ID }) %>
        | <%= Model.Completed == null ? Html.ActionLink("Complete", "Details", new { id = Model.ID, completed = true }) : Html.ActionLink("Reopen", "Details", new { id = Model.ID, completed = false }) %>
        | <%= Html.ActionLink("Print (PDF)", "Details", new { id = Model.ID, template = "print" }) %>
        | <%= Html.ActionLink("Back to the list", "RedirectToIndex") %>
    </p>
    <table>
        <tr><th>Status</th><td id="status"><%= Model.Completed.HasValue ? "Completed " + Model.Completed.Value.ToString("dd/MM/yyyy HH:mm") : "Draft" %></td></tr>
        <tr><th>Date</th><td><%= Model.Date.ToString("dd/MM/yyyy HH:mm") %></td></tr>
        <tr><th>From</th><td><%: Model.FromLocation %> (<%: Model.FromRMP %>)</td></tr>
        <tr><th>To</th><td><%: Model.ToLocation %> (<%: Model.ToRMP %>)</td></tr>
        <tr><th>Awb number</th><td><%: Model.AwbNumber %></td></tr>
        <tr><th>Operator</th><td><%: Model.Operator %></td></tr>
    </table>
    <h2>Load-outs</h2>
    <% Html.RenderAction("ListBlock", "LoadOut", new { template = "LoadOuts", packingSlipId = Model.ID }); %>
    <h2>Products</h2>
    <% Html.RenderPartial("Blocks/ProductList", new FieldBlockArgs<PackingSlip> { Id = Model.ID, Element = Model }); %>
    <h2>Log</h2>
    <div id="logs"><%= Model.Logs %></div>
</asp:Content>
