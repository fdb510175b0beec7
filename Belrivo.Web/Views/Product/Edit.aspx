<%@ Page Title="Product" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Product>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Product</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= Model.ID == Guid.Empty ? "Add product" : "Edit product" %></h1>
    <% using (Html.BeginForm("Edit", "Product")) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.ID) %>
        <p><%= Html.LabelFor(m => m.Title) %> <%= Html.TextBoxFor(m => m.Title) %> <%= Html.ValidationMessageFor(m => m.Title) %></p>
        <p><%= Html.LabelFor(m => m.DefaultUnit) %> <%= Html.TextBoxFor(m => m.DefaultUnit) %> <%= Html.ValidationMessageFor(m => m.DefaultUnit) %></p>
        <p><%= Html.LabelFor(m => m.AvailableUnit) %> <%= Html.TextBoxFor(m => m.AvailableUnit) %> (e.g. 3,6,12) <%= Html.ValidationMessageFor(m => m.AvailableUnit) %></p>
        <p><input type="submit" value="Save" /> <%= Html.ActionLink("Back to the list", "RedirectToIndex") %></p>
    <% } %>
</asp:Content>
