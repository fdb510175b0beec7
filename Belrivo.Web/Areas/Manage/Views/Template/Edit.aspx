<%@ Page Title="Template" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Belrivo.DAL.Template>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Template</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Template: <%: Model.Type %></h1>
    <% using (Html.BeginForm()) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.Type) %>
        <p><%= Html.LabelFor(m => m.Content) %><br /><%= Html.EditorFor(m => m.Content) %> <%= Html.ValidationMessageFor(m => m.Content) %></p>
        <p><input type="submit" value="Save" /></p>
    <% } %>
</asp:Content>
