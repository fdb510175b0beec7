<%@ Page Title="Sign in" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<LoginModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Sign in</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Sign in</h1>
    <% using (Html.BeginForm("Login", "Account", new { returnUrl = Request["returnUrl"] ?? Request["ReturnUrl"] })) { %>
        <%= Html.ValidationSummary() %>
        <p><%= Html.LabelFor(m => m.UserName) %> <%= Html.TextBoxFor(m => m.UserName) %></p>
        <p><%= Html.LabelFor(m => m.Password) %> <%= Html.PasswordFor(m => m.Password) %></p>
        <p><%= Html.CheckBoxFor(m => m.RememberMe) %> <%= Html.LabelFor(m => m.RememberMe) %></p>
        <p><input type="submit" value="Sign in" /></p>
    <% } %>
</asp:Content>
