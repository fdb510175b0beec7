<%@ Page Title="Load-in attachment" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientTransfer>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Load-in <%: Model.Code %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p><%= Html.ActionLink("Details", "Details", new { id = Model.ID }) %></p>
    <% Html.RenderPartial("Blocks/Attachment", new LoadInBlockArgs { Id = Model.ID, LoadIn = Model, Template = "Attachment" }); %>
</asp:Content>
