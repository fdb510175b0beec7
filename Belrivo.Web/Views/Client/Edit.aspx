<%@ Page Title="Client" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Client>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Client</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= Model.ID == Guid.Empty ? "Add client" : "Edit client" %></h1>
    <% using (Html.BeginForm("Edit", "Client")) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.ID) %>
        <p><%= Html.LabelFor(m => m.Name) %> <%= Html.TextBoxFor(m => m.Name) %> <%= Html.ValidationMessageFor(m => m.Name) %></p>
        <p><%= Html.LabelFor(m => m.Email) %> <%= Html.TextBoxFor(m => m.Email) %> <%= Html.ValidationMessageFor(m => m.Email) %></p>
        <p><%= Html.LabelFor(m => m.MobilePhone) %> <%= Html.TextBoxFor(m => m.MobilePhone) %> <%= Html.ValidationMessageFor(m => m.MobilePhone) %></p>
        <p><%= Html.LabelFor(m => m.Phone) %> <%= Html.TextBoxFor(m => m.Phone) %> <%= Html.ValidationMessageFor(m => m.Phone) %></p>
        <p><%= Html.LabelFor(m => m.Phone1) %> <%= Html.TextBoxFor(m => m.Phone1) %> <%= Html.ValidationMessageFor(m => m.Phone1) %></p>
        <p><input type="submit" value="Save" /> <%= Html.ActionLink("Back to the list", "RedirectToIndex") %></p>
    <% } %>
</asp:Content>
