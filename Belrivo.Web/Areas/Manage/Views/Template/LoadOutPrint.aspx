<%@ Page Title="Load-out print templates" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.Web.Areas.Manage.Models.TransferPrintTemplateModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-out print templates</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Load-out print templates</h1>
    <p>Placeholders: {{Code}} {{Date}} {{ClientName}} {{ToLocation}} {{ToRMP}} {{TransportCompany}} {{VehicleRegistration}} {{ConditionOfVehicle}} {{NonConformingProduct}} {{ContainerNumber}} {{SealNumber}} {{CanNumber}} {{AwbNumber}} {{EdIdentification}} {{ExportTo}} {{Operator}} {{Notes}}; in the header and footer {{PageNumber}} {{PageCount}}.</p>
    <%= Html.ValidationSummary(false) %>
    <% using (Html.BeginForm()) { %>
    <% foreach (var f in new[] { "Header", "Body", "Footer" }) { %>
    <p><%= Html.Label(f) %><br /><%= Html.Editor(f) %> <%= Html.ValidationMessage(f) %></p>
    <% } %>
    <input type="submit" value="Save" />
    <% } %>
</asp:Content>
