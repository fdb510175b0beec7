<%@ Page Title="Client product" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ClientProduct>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Client product</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><%= Model.ID == Guid.Empty ? "Add client product" : "Edit client product" %></h1>
    <% var products = ((Belrivo.Web.Controllers.BelrivoControllerBase)ViewContext.Controller).ProductRepository.Find().OrderBy(d => d.Title).ToList(); %>
    <% using (Html.BeginForm("Edit", "ClientProduct")) { %>
        <%= Html.ValidationSummary() %>
        <%= Html.HiddenFor(m => m.ID) %>
        <p><%= Html.LabelFor(m => m.ClientId) %> <%= Html.EditorFor(m => m.ClientId, "ClientSelectList") %></p>
        <p><%= Html.LabelFor(m => m.ProductId) %> <%= Html.DropDownListFor(m => m.ProductId, new SelectList(products, "ID", "Title", Model.ProductId)) %></p>
        <p><%= Html.LabelFor(m => m.OpeningStock) %> <%= Html.TextBoxFor(m => m.OpeningStock) %> <%= Html.ValidationMessageFor(m => m.OpeningStock) %></p>
        <p><%= Html.LabelFor(m => m.OpeningDate) %> <%= Html.TextBoxFor(m => m.OpeningDate, "{0:yyyy-MM-dd}", new { type = "date" }) %> <%= Html.ValidationMessageFor(m => m.OpeningDate) %></p>
        <% if (Model.ID != Guid.Empty) { %><p>Closing stock <%= Model.ClosingStock %> on <%= Model.ClosingDate.HasValue ? Model.ClosingDate.Value.ToString("dd/MM/yyyy") : "" %></p><% } %>
        <p><input type="submit" value="Save" /> <%= Html.ActionLink("Back to the list", "RedirectToIndex") %></p>
    <% } %>
</asp:Content>
