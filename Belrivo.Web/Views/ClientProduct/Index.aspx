<%@ Page Title="Client products" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientProductDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Client products</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Client products</h1>
    <% var products = ((Belrivo.Web.Controllers.BelrivoControllerBase)ViewContext.Controller).ProductRepository.Find().OrderBy(d => d.Title).ToList(); %>
    <form method="get" action="<%= Url.Action("Index") %>">
        Keyword <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        Product <%= Html.DropDownList("productId", new SelectList(products, "ID", "Title", Model.ProductId), "") %>
        Client <%= Html.EditorFor(m => m.ClientId, "ClientSelectList") %>
        <input type="hidden" name="orderBy" value="<%: Model.OrderBy %>" />
        <input type="submit" value="Search" />
    </form>
    <p><%= Html.ActionLink("Add client product", "Edit") %>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button></p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
