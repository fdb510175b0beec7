<%@ Page Title="Product batches" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ProductBatchDataList>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Product batches</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Product batches<%: Model.Product != null ? " of " + Model.Product.Title : "" %></h1>
    <% var products = ((Belrivo.Web.Controllers.BelrivoControllerBase)ViewContext.Controller).ProductRepository.Find().OrderBy(d => d.Title).ToList(); %>
    <form method="get" action="<%= Url.Action("Index") %>">
        Keyword <input type="text" name="keyword" value="<%: Model.Keyword %>" />
        <%= Html.LabelFor(m => m.Number) %> <%= Html.EditorFor(m => m.Number) %>
        <%= Html.LabelFor(m => m.ProductId) %> <%= Html.DropDownList("productId", new SelectList(products, "ID", "Title", Model.ProductId), "") %>
        <%= Html.LabelFor(m => m.FromDate) %> <input type="date" name="fromDate" value="<%= Model.FromDate.HasValue ? Model.FromDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        <%= Html.LabelFor(m => m.ToDate) %> <input type="date" name="toDate" value="<%= Model.ToDate.HasValue ? Model.ToDate.Value.ToString("yyyy-MM-dd") : "" %>" />
        <input type="hidden" name="orderBy" value="<%: Model.OrderBy %>" />
        <input type="submit" value="Search" />
    </form>
    <p><%= Html.ActionLink("Add batch", "Edit") %>
        <button onclick="var ids = $('#list input[name=id]:checked').serialize(); if (ids) window.open('<%= Url.Action("Index") %>?template=Table&' + ids); return false;">Show selected</button>
        <button onclick="return obtanix.postChecked('<%= Url.Action("Delete") %>', '#list');">Delete selected</button></p>
    <div id="list"><% Html.RenderPartial("List", Model); %></div>
</asp:Content>
