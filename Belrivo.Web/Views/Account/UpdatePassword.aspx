<%@ Page Title="Password" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PasswordUpdateModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Password</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Change password</h1>
    <% using (Html.BeginForm()) { %>
        <%= Html.ValidationSummary() %>
        <p><%= Html.LabelFor(m => m.CurrentPassword) %> <%= Html.PasswordFor(m => m.CurrentPassword) %></p>
        <p><%= Html.LabelFor(m => m.NewPassword) %> <%= Html.PasswordFor(m => m.NewPassword) %></p>
        <p><%= Html.LabelFor(m => m.ConfirmNewPassword) %> <%= Html.PasswordFor(m => m.ConfirmNewPassword) %></p>
        <p><input type="submit" value="Change" /></p>
    <% } %>
</asp:Content>
