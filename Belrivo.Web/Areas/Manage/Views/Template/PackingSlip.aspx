<%@ Page Title="Packing slip print templates" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.Web.Areas.Manage.Models.TransferPrintTemplateModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Packing slip print templates</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Packing slip print templates</h1>
    <p>Placeholders: {{Reference}} {{Date}} {{FromLocation}} {{FromRMP}} {{ToLocation}} {{ToRMP}} {{AwbNumber}} {{Operator}} {{Completed}} {{ProductList}}; in the header and footer {{PageNumber}} {{PageCount}}. The common blocks show on every page.</p>
    <%= Html.ValidationSummary(false) %>
    <% using (Html.BeginForm()) { %>
    <% foreach (var f in new[] { "Header", "Body", "Footer", "CommonBlock1", "CommonBlock2" }) { %>
    <p><%= Html.Label(f) %><br /><%= Html.Editor(f) %> <%= Html.ValidationMessage(f) %></p>
    <% } %>
    <input type="submit" value="Save" />
    <% } %>
</asp:Content>
