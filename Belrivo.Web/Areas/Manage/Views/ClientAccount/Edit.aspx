<%@ Page Title="Client account" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.ClientSystem.Models.ClientAccount>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Client account</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= ViewBag.isNew == true ? "Add client account" : "Edit client account" %></h1>
    <% using (Html.BeginForm()) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.Id) %>
        <p><%= Html.LabelFor(m => m.UserName) %> <%= Html.TextBoxFor(m => m.UserName) %> <%= Html.ValidationMessageFor(m => m.UserName) %></p>
        <p><%= Html.LabelFor(m => m.ClientId) %> <%= Html.EditorFor(m => m.ClientId) %> <%= Html.ValidationMessageFor(m => m.ClientId) %></p>
        <p><label for="password"><%= ViewBag.isNew == true ? "Password" : "New password (leave empty to keep)" %></label> <input type="password" id="password" name="password" /></p>
        <p><input type="submit" value="Save" /> <%= Html.ActionLink("Back", "RedirectToIndex") %></p>
    <% } %>
</asp:Content>
