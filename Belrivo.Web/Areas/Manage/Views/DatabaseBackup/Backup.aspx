<%@ Page Title="Back up" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.Web.Areas.Manage.Models.DatabaseBackup>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Back up</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Back up the database</h1>
    <% if (Request.HttpMethod == "POST" && ViewData.ModelState.IsValid) { %><p id="done">Backed up.</p><% } %>
    <% using (Html.BeginForm()) { %>
        <%= Html.ValidationSummary() %>
        <p><%= Html.LabelFor(m => m.Note) %> <%= Html.TextBoxFor(m => m.Note) %> <%= Html.ValidationMessageFor(m => m.Note) %></p>
        <p><input type="submit" value="Back up" /> <%= Html.ActionLink("Backups", "RedirectToIndex") %></p>
    <% } %>
</asp:Content>
