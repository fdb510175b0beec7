<%@ Page Title="Load-in print templates" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.Web.Areas.Manage.Models.TransferPrintTemplateModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-in print templates</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Load-in print templates</h1>
    <p>Placeholders: {{Code}} {{Date}} {{ClientName}} {{FromLocation}} {{FromRMP}} {{TransportCompany}} {{VehicleRegistration}} {{ConditionOfVehicle}} {{NonConformingProduct}} {{EdIdentification}} {{ExportTo}} {{Operator}} {{Notes}}</p>
    <% using (Html.BeginForm()) { %>
        <%= Html.ValidationSummary() %>
        <p><%= Html.LabelFor(m => m.Header) %><br /><%= Html.EditorFor(m => m.Header) %></p>
        <p><%= Html.LabelFor(m => m.Body) %> <%= Html.ValidationMessageFor(m => m.Body) %><br /><%= Html.EditorFor(m => m.Body) %></p>
        <p><%= Html.LabelFor(m => m.Footer) %><br /><%= Html.EditorFor(m => m.Footer) %></p>
        <p><input type="submit" value="Save" /></p>
    <% } %>
</asp:Content>
