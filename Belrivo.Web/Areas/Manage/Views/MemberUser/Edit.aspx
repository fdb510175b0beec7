<%@ Page Title="Employee" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.Web.Areas.Manage.Models.UserModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Employee</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= Model.IsCreate ? "Add employee" : "Edit employee" %></h1>
    <% using (Html.BeginForm()) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.IsCreate) %>
        <% if (Model.IsCreate) { %>
        <p><%= Html.LabelFor(m => m.UserName) %> <%= Html.TextBoxFor(m => m.UserName) %> <%= Html.ValidationMessageFor(m => m.UserName) %></p>
        <p><%= Html.LabelFor(m => m.Password) %> <%= Html.PasswordFor(m => m.Password) %> <%= Html.ValidationMessageFor(m => m.Password) %></p>
        <% } else { %>
        <p><%= Html.LabelFor(m => m.UserName) %> <%= Html.TextBoxFor(m => m.UserName, new { @readonly = "readonly" }) %></p>
        <% } %>
        <p><%= Html.LabelFor(m => m.Email) %> <%= Html.TextBoxFor(m => m.Email) %></p>
        <p><%= Html.LabelFor(m => m.FirstName) %> <%= Html.TextBoxFor(m => m.FirstName) %></p>
        <p><%= Html.LabelFor(m => m.LastName) %> <%= Html.TextBoxFor(m => m.LastName) %></p>
        <p><input type="submit" value="Save" /> <%= Html.ActionLink("Back", "RedirectToIndex") %></p>
    <% } %>
</asp:Content>
