<%@ Page Title="Supplier" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Supplier>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Supplier</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= Model.ID == Guid.Empty ? "Add supplier" : "Edit supplier" %></h1>
    <% using (Html.BeginForm("Edit", "Supplier", new { area = "Manage" })) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.ID) %>
        <p><%= Html.LabelFor(m => m.Name) %> <%= Html.TextBoxFor(m => m.Name) %> <%= Html.ValidationMessageFor(m => m.Name) %></p>
        <p><%= Html.LabelFor(m => m.RMPNumber) %> <%= Html.TextBoxFor(m => m.RMPNumber) %> <%= Html.ValidationMessageFor(m => m.RMPNumber) %></p>
        <p><input type="submit" value="Save" /> <%= Html.ActionLink("Back to the list", "RedirectToIndex") %></p>
    <% } %>
</asp:Content>
