<%@ Page Title="Product batch" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ProductBatch>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Product batch</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= Model.ID == Guid.Empty ? "Add batch" : "Edit batch" %></h1>
    <% var products = ((Belrivo.Web.Controllers.BelrivoControllerBase)ViewContext.Controller).ProductRepository.Find().OrderBy(d => d.Title).ToList(); %>
    <% using (Html.BeginForm("Edit", "ProductBatch")) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.ID) %>
        <p><%= Html.LabelFor(m => m.ProductId) %> <%= Html.DropDownListFor(m => m.ProductId, new SelectList(products, "ID", "Title", Model.ProductId)) %></p>
        <p><%= Html.LabelFor(m => m.Number) %> <%= Html.TextBoxFor(m => m.Number) %> <%= Html.ValidationMessageFor(m => m.Number) %></p>
        <p><%= Html.LabelFor(m => m.InitialStock) %> <%= Html.TextBoxFor(m => m.InitialStock) %> <%= Html.ValidationMessageFor(m => m.InitialStock) %></p>
        <p><%= Html.LabelFor(m => m.Date) %> <%= Html.TextBoxFor(m => m.Date, "{0:yyyy-MM-dd}", new { type = "date" }) %> <%= Html.ValidationMessageFor(m => m.Date) %></p>
        <p><%= Html.LabelFor(m => m.UsedByDate) %> <%= Html.TextBoxFor(m => m.UsedByDate, "{0:yyyy-MM-dd}", new { type = "date" }) %> <%= Html.ValidationMessageFor(m => m.UsedByDate) %></p>
        <p><input type="submit" value="Save" /> <%= Html.ActionLink("Back to the list", "RedirectToIndex") %></p>
    <% } %>
</asp:Content>
