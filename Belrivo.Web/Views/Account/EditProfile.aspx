<%@ Page Title="Profile" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<EditProfileModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Profile</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Profile</h1>
    <% using (Html.BeginForm()) { %>
        <%= Html.ValidationSummary() %>
        <p><%= Html.LabelFor(m => m.FirstName) %> <%= Html.TextBoxFor(m => m.FirstName) %></p>
        <p><%= Html.LabelFor(m => m.LastName) %> <%= Html.TextBoxFor(m => m.LastName) %></p>
        <p><%= Html.LabelFor(m => m.Email) %> <%= Html.TextBoxFor(m => m.Email) %></p>
        <p><input type="submit" value="Save" /></p>
    <% } %>
</asp:Content>
