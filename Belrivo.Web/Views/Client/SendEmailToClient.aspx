<%@ Page Title="Email" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Client>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Email</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Inventory count for <%: Model.Name %></h1>
    <%= Html.ValidationSummary() %>
    <% if (ViewData.ModelState.IsValid) { %><p>Email has been sent to <%: Model.Name %> (<%: Model.Email %>).</p><% } %>
    <p><%= Html.ActionLink("Back to the client", "Details", new { id = Model.ID }) %></p>
</asp:Content>
