<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<LoadInProduct>" %>
<% var products = ((Belrivo.Web.Controllers.BelrivoControllerBase)ViewContext.Controller).ProductRepository.GetAll().OrderBy(d => d.Title).ToList(); %>
<form action="<%= Url.Action("EditProduct") %>" method="post"<%= ViewData["plain"] == null ? " data-ajax=\"true\" data-target=\"#productEditor\"" : "" %>>
    <%= Html.ValidationSummary() %>
    <input type="hidden" name="CurrentLoadInProducts" value="<%: ViewContext.RouteData.Values["CurrentLoadInProducts"] %>" />
    <%= Html.HiddenFor(m => m.ID) %>
    <%= Html.LabelFor(m => m.ProductId) %> <%= Html.DropDownListFor(m => m.ProductId, products.Select(d => new SelectListItem { Value = d.ID.ToString(), Text = d.Title + " (units " + d.AvailableUnit + ")" }), "") %> <%= Html.ValidationMessageFor(m => m.ProductId) %>
    <%= Html.LabelFor(m => m.BatchNumber) %> <%= Html.EditorFor(m => m.BatchNumber) %> <%= Html.ValidationMessageFor(m => m.BatchNumber) %>
    <%= Html.LabelFor(m => m.UsedByDate) %> <%= Html.TextBoxFor(m => m.UsedByDate, "{0:yyyy-MM-dd}", new { size = 10 }) %> <%= Html.ValidationMessageFor(m => m.UsedByDate) %>
    <%= Html.LabelFor(m => m.Quantity) %> <%= Html.TextBoxFor(m => m.Quantity, new { size = 5 }) %> <%= Html.ValidationMessageFor(m => m.Quantity) %>
    <%= Html.LabelFor(m => m.Unit) %> <%= Html.TextBoxFor(m => m.Unit, new { size = 5 }) %> <%= Html.ValidationMessageFor(m => m.Unit) %>
    <%= Html.LabelFor(m => m.Reference) %> <%= Html.TextBoxFor(m => m.Reference) %>
    <input type="submit" value="<%= Model.ID == Guid.Empty ? "Add" : "Save line" %>" />
</form>
