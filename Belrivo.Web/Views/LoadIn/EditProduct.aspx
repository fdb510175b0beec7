<%@ Page Title="Product line" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<LoadInProduct>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Product line</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Product line</h1>
    <% Html.RenderPartial("AjaxEditProduct", Model, new ViewDataDictionary(ViewData) { { "plain", true } }); %>
    <h2>Products</h2>
    <% Html.RenderPartial("ProductList", ((Belrivo.Web.Controllers.LoadInController)ViewContext.Controller).LoadInProducts); %>
</asp:Content>
