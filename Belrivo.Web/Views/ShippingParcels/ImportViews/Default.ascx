<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ImportDataModel>" %>
<div class="import">
    <% foreach (var state in ViewContext.Controller.ViewData.ModelState.Values) { foreach (var error in state.Errors) { %>
    <p class="error"><%: error.ErrorMessage %></p>
    <% } } %>
    <p><%: Model.Success ? "Imported." : "Nothing imported." %></p>
    <p>Added (<%= Model.ImportItems.Count %>): <%: string.Join(", ", Model.ImportItems.Select(d => d.Barcode)) %></p>
    <p>Merged (<%= Model.MergeItems.Count %>): <%: string.Join(", ", Model.MergeItems.Select(d => d.Barcode)) %></p>
    <p><a href="<%= Url.Action("Index") %>">Back to the list</a></p>
</div>
